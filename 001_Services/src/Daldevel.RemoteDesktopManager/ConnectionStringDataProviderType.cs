namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Data provider a database connection string is written for.
	/// </summary>
	public enum ConnectionStringDataProviderType
	{
		/// <summary>.NET Framework data provider for SQL Server.</summary>
		DataProviderMSSQL,

		/// <summary>.NET Framework data provider for Oracle.</summary>
		DataProviderOracle,

		/// <summary>.NET Framework data provider for OLE DB.</summary>
		DataProviderOLEDB,

		/// <summary>.NET Framework data provider for ODBC.</summary>
		DataProviderODBC,

		/// <summary>A provider named by the user.</summary>
		DataProviderCustom
	}
}
