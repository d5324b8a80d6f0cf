// Stand-in for Microsoft.Data.ConnectionUI.DataSource: the five known kinds of database and the providers that reach each.
using System.Collections.Generic;

namespace Microsoft.Data.ConnectionUI
{
	/// <summary>
	/// A kind of database, with the data providers it can be reached through.
	/// </summary>
	public class DataSource
	{
		private static readonly DataSource sqlDataSource = new DataSource("Microsoft SQL Server", DataProvider.SqlDataProvider, DataProvider.OleDBDataProvider);
		private static readonly DataSource sqlFileDataSource = new DataSource("Microsoft SQL Server Database File", DataProvider.SqlDataProvider);
		private static readonly DataSource oracleDataSource = new DataSource("Oracle Database", DataProvider.OracleDataProvider, DataProvider.OleDBDataProvider);
		private static readonly DataSource accessDataSource = new DataSource("Microsoft Access Database File", DataProvider.OleDBDataProvider);
		private static readonly DataSource odbcDataSource = new DataSource("Microsoft ODBC Data Source", DataProvider.OdbcDataProvider);

		private DataSource(string displayName, params DataProvider[] providers)
		{
			DisplayName = displayName;
			Providers = new List<DataProvider>(providers);
		}

		/// <summary>Gets the Microsoft SQL Server data source.</summary>
		public static DataSource SqlDataSource
		{
			get { return sqlDataSource; }
		}

		/// <summary>Gets the Microsoft SQL Server database file data source.</summary>
		public static DataSource SqlFileDataSource
		{
			get { return sqlFileDataSource; }
		}

		/// <summary>Gets the Oracle data source.</summary>
		public static DataSource OracleDataSource
		{
			get { return oracleDataSource; }
		}

		/// <summary>Gets the Microsoft Access database file data source.</summary>
		public static DataSource AccessDataSource
		{
			get { return accessDataSource; }
		}

		/// <summary>Gets the ODBC data source.</summary>
		public static DataSource OdbcDataSource
		{
			get { return odbcDataSource; }
		}

		/// <summary>Gets the name shown to the user.</summary>
		public string DisplayName { get; private set; }

		/// <summary>Gets the data providers the data source can be reached through.</summary>
		public ICollection<DataProvider> Providers { get; private set; }
	}
}
