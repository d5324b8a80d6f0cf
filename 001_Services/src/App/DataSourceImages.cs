namespace App
{
	/// <summary>
	/// Icons of the data source kinds (placeholders loaded through <see cref="ImageLoader"/>).
	/// </summary>
	public static class DataSourceImages
	{
		/// <summary>
		/// The icon: Amazon Logo 260 x 68.
		/// </summary>
		public static ImageResource Amazon_Logo_260x68 => ImageLoader.LoadImage("Amazon_Logo_260x68");

		/// <summary>
		/// The icon: DS Amazon 18.
		/// </summary>
		public static ImageResource DS_Amazon_18 => ImageLoader.LoadImage("DS_Amazon_18");

		/// <summary>
		/// The icon: DS Amazon 42.
		/// </summary>
		public static ImageResource DS_Amazon_42 => ImageLoader.LoadImage("DS_Amazon_42");

		/// <summary>
		/// The large (32 x 32) icon: Daldevel Online Drive.
		/// </summary>
		public static ImageResource DaldevelOnlineDriveLarge => ImageLoader.LoadImage("DaldevelOnlineDriveLarge");

		/// <summary>
		/// The small (16 x 16) icon: Daldevel Online Drive.
		/// </summary>
		public static ImageResource DaldevelOnlineDriveSmall => ImageLoader.LoadImage("DaldevelOnlineDriveSmall");

		/// <summary>
		/// The icon: Dashboard Daldevel Online Drive.
		/// </summary>
		public static ImageResource DashboardDaldevelOnlineDrive => ImageLoader.LoadImage("DashboardDaldevelOnlineDrive");

		/// <summary>
		/// The icon: Default Icon.
		/// </summary>
		public static ImageResource DefaultIcon => ImageLoader.LoadImage("DefaultIcon");

		/// <summary>
		/// The icon: Details Image.
		/// </summary>
		public static ImageResource DetailsImage => ImageLoader.LoadImage("DetailsImage");

		/// <summary>
		/// The large (32 x 32) icon: Dropbox Dashboard.
		/// </summary>
		public static ImageResource DropboxDashboardLarge => ImageLoader.LoadImage("DropboxDashboardLarge");

		/// <summary>
		/// The large (32 x 32) icon: Dropbox.
		/// </summary>
		public static ImageResource DropboxLarge => ImageLoader.LoadImage("DropboxLarge");

		/// <summary>
		/// The small (16 x 16) icon: Dropbox.
		/// </summary>
		public static ImageResource DropboxSmall => ImageLoader.LoadImage("DropboxSmall");

		/// <summary>
		/// The icon: Expand Image.
		/// </summary>
		public static ImageResource ExpandImage => ImageLoader.LoadImage("ExpandImage");

		/// <summary>
		/// The icon: File Connection.
		/// </summary>
		public static ImageResource FileConnection => ImageLoader.LoadImage("FileConnection");

		/// <summary>
		/// The large (32 x 32) icon: File Connection.
		/// </summary>
		public static ImageResource FileConnectionLarge => ImageLoader.LoadImage("FileConnectionLarge");

		/// <summary>
		/// The small (16 x 16) icon: File Connection.
		/// </summary>
		public static ImageResource FileConnectionSmall => ImageLoader.LoadImage("FileConnectionSmall");

		/// <summary>
		/// The icon: Icon Unknown Connection 16.
		/// </summary>
		public static ImageResource IconUnknownConnection16 => ImageLoader.LoadImage("IconUnknownConnection16");

		/// <summary>
		/// The icon: Icon Unknown Connection 256.
		/// </summary>
		public static ImageResource IconUnknownConnection256 => ImageLoader.LoadImage("IconUnknownConnection256");

		/// <summary>
		/// The icon: Icon Xml Webpage.
		/// </summary>
		public static ImageResource IconXmlWebpage => ImageLoader.LoadImage("IconXmlWebpage");

		/// <summary>
		/// The icon: Icon Xml Webpage 128.
		/// </summary>
		public static ImageResource IconXmlWebpage128 => ImageLoader.LoadImage("IconXmlWebpage128");

		/// <summary>
		/// The icon: Icon Xml Webpage 16.
		/// </summary>
		public static ImageResource IconXmlWebpage16 => ImageLoader.LoadImage("IconXmlWebpage16");

		/// <summary>
		/// The large (32 x 32) icon: Maria DB.
		/// </summary>
		public static ImageResource MariaDBLarge => ImageLoader.LoadImage("MariaDBLarge");

		/// <summary>
		/// The icon: Maria DB My SQL Skin Black Logo.
		/// </summary>
		public static ImageResource MariaDBMySQLSkinBlackLogo => ImageLoader.LoadImage("MariaDBMySQLSkinBlackLogo");

		/// <summary>
		/// The small (16 x 16) icon: Maria DB.
		/// </summary>
		public static ImageResource MariaDBSmall => ImageLoader.LoadImage("MariaDBSmall");

		/// <summary>
		/// The large (32 x 32) icon: My Sql Dashboard.
		/// </summary>
		public static ImageResource MySqlDashboardLarge => ImageLoader.LoadImage("MySqlDashboardLarge");

		/// <summary>
		/// The large (32 x 32) icon: My Sql.
		/// </summary>
		public static ImageResource MySqlLarge => ImageLoader.LoadImage("MySqlLarge");

		/// <summary>
		/// The small (16 x 16) icon: My Sql.
		/// </summary>
		public static ImageResource MySqlSmall => ImageLoader.LoadImage("MySqlSmall");

		/// <summary>
		/// The icon: No Machine.
		/// </summary>
		public static ImageResource NoMachine => ImageLoader.LoadImage("NoMachine");

		/// <summary>
		/// The icon: No Machine 16.
		/// </summary>
		public static ImageResource NoMachine16 => ImageLoader.LoadImage("NoMachine16");

		/// <summary>
		/// The icon: Power Shell.
		/// </summary>
		public static ImageResource PowerShell => ImageLoader.LoadImage("PowerShell");

		/// <summary>
		/// The icon: SQL Server 24.
		/// </summary>
		public static ImageResource SQLServer24 => ImageLoader.LoadImage("SQLServer24");

		/// <summary>
		/// The icon: SQL Server 48.
		/// </summary>
		public static ImageResource SQLServer48 => ImageLoader.LoadImage("SQLServer48");

		/// <summary>
		/// The icon: SQL Server Azure 24.
		/// </summary>
		public static ImageResource SQLServerAzure24 => ImageLoader.LoadImage("SQLServerAzure24");

		/// <summary>
		/// The icon: SQL Server Azure 48.
		/// </summary>
		public static ImageResource SQLServerAzure48 => ImageLoader.LoadImage("SQLServerAzure48");

		/// <summary>
		/// The icon: SQL Server Azure Dashboard 48.
		/// </summary>
		public static ImageResource SQLServerAzureDashboard48 => ImageLoader.LoadImage("SQLServerAzureDashboard48");

		/// <summary>
		/// The icon: SQL Server Dashboard 48.
		/// </summary>
		public static ImageResource SQLServerDashboard48 => ImageLoader.LoadImage("SQLServerDashboard48");

		/// <summary>
		/// The large (32 x 32) icon: Server Dashboard.
		/// </summary>
		public static ImageResource ServerDashboardLarge => ImageLoader.LoadImage("ServerDashboardLarge");

		/// <summary>
		/// The large (32 x 32) icon: Server.
		/// </summary>
		public static ImageResource ServerLarge => ImageLoader.LoadImage("ServerLarge");

		/// <summary>
		/// The small (16 x 16) icon: Server.
		/// </summary>
		public static ImageResource ServerSmall => ImageLoader.LoadImage("ServerSmall");

		/// <summary>
		/// The large (32 x 32) icon: Sqlite Dashboard.
		/// </summary>
		public static ImageResource SqliteDashboardLarge => ImageLoader.LoadImage("SqliteDashboardLarge");

		/// <summary>
		/// The large (32 x 32) icon: Sqlite.
		/// </summary>
		public static ImageResource SqliteLarge => ImageLoader.LoadImage("SqliteLarge");

		/// <summary>
		/// The small (16 x 16) icon: Sqlite.
		/// </summary>
		public static ImageResource SqliteSmall => ImageLoader.LoadImage("SqliteSmall");

		/// <summary>
		/// The icon: google drive 16.
		/// </summary>
		public static ImageResource google_drive_16 => ImageLoader.LoadImage("google_drive_16");

		/// <summary>
		/// The icon: google drive 32.
		/// </summary>
		public static ImageResource google_drive_32 => ImageLoader.LoadImage("google_drive_32");

		/// <summary>
		/// The icon: google drive dashboard 32.
		/// </summary>
		public static ImageResource google_drive_dashboard_32 => ImageLoader.LoadImage("google_drive_dashboard_32");

		/// <summary>
		/// The icon: rdmonline 32.
		/// </summary>
		public static ImageResource rdmonline_32 => ImageLoader.LoadImage("rdmonline_32");

		/// <summary>
		/// The icon: rdmonline 48.
		/// </summary>
		public static ImageResource rdmonline_48 => ImageLoader.LoadImage("rdmonline_48");

		/// <summary>
		/// The icon: rdmonline 96.
		/// </summary>
		public static ImageResource rdmonline_96 => ImageLoader.LoadImage("rdmonline_96");
	}
}
