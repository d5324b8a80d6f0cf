namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of database a database connection string points at.
	/// </summary>
	public enum ConnectionStringDataSourceType
	{
		/// <summary>Microsoft SQL Server.</summary>
		DataSourceMSSQL,

		/// <summary>Microsoft SQL Server database file.</summary>
		DataSourceMSSQLFile,

		/// <summary>Oracle database.</summary>
		DataSourceOracle,

		/// <summary>Microsoft Access database file.</summary>
		DataSourceAccess,

		/// <summary>ODBC data source.</summary>
		DataSourceODBC,

		/// <summary>A data source named by the user.</summary>
		DataSourceCustom
	}
}
