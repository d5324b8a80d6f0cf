// Stand-in for Microsoft.Data.ConnectionUI.DataProvider: the four .NET Framework data providers and their display names.
namespace Microsoft.Data.ConnectionUI
{
	/// <summary>
	/// A .NET Framework data provider a data source can be reached through.
	/// </summary>
	public class DataProvider
	{
		private static readonly DataProvider sqlDataProvider = new DataProvider(".NET Framework Data Provider for SQL Server");
		private static readonly DataProvider oracleDataProvider = new DataProvider(".NET Framework Data Provider for Oracle");
		private static readonly DataProvider oleDBDataProvider = new DataProvider(".NET Framework Data Provider for OLE DB");
		private static readonly DataProvider odbcDataProvider = new DataProvider(".NET Framework Data Provider for ODBC");

		private DataProvider(string displayName)
		{
			DisplayName = displayName;
		}

		/// <summary>Gets the provider for SQL Server (System.Data.SqlClient).</summary>
		public static DataProvider SqlDataProvider
		{
			get { return sqlDataProvider; }
		}

		/// <summary>Gets the provider for Oracle (System.Data.OracleClient).</summary>
		public static DataProvider OracleDataProvider
		{
			get { return oracleDataProvider; }
		}

		/// <summary>Gets the provider for OLE DB (System.Data.OleDb).</summary>
		public static DataProvider OleDBDataProvider
		{
			get { return oleDBDataProvider; }
		}

		/// <summary>Gets the provider for ODBC (System.Data.Odbc).</summary>
		public static DataProvider OdbcDataProvider
		{
			get { return odbcDataProvider; }
		}

		/// <summary>Gets the name shown to the user.</summary>
		public string DisplayName { get; private set; }
	}
}
