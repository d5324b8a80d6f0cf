namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Settings shared by the remote database data sources.
	/// </summary>
	public static class RemoteDataSourceDatabaseGenericCfg
	{
		/// <summary>
		/// Kinds of backup of a remote database data source.
		/// </summary>
		public static class BackupTypes
		{
			/// <summary>
			/// No backup.
			/// </summary>
			public const Daldevel.RemoteDesktopManager.BackupConnectionType NoBackup = Daldevel.RemoteDesktopManager.BackupConnectionType.None;
		}
	}
}
