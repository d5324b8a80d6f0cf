namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// What a data source is used for.
	/// </summary>
	public enum DataSourceUsage
	{
		Connection = 0,
		ReadWrite,
		Savable,
		Database,
		File,
		Multiple,
		Offline,
		Production,
		Backup,
		Sharing,
		RepositoryProvider,
		AddOn,
		All
	}
}
