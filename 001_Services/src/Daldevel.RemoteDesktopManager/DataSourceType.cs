namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of storage behind a data source; stored as a number in the options file.
	/// </summary>
	public enum DataSourceType
	{
		XML = 0,
		SQLServer = 1,
		MySql = 2,
		SQLite = 3,
		Ftp = 4,
		WebDav = 5,
		DropBox = 6,
		AmazonS3 = 7,
		JetBrains = RemoteDesktopManagerOnline,
		RemoteDesktopManagerOnline = 8,
		Daldevel_Server = 9,
		RDMS = Daldevel_Server,
		SQL = SQLServer,
		AddOn = 10,
		SFTP = 11,
		WebConnection = 12,
		GoogleDrive = 13,
		DaldevelOnlineDrive = 14,
		MariaDBConnection = 15
	}
}
