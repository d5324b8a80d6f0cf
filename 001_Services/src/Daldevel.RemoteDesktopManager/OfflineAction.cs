namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Pending change of an entry in the offline cache.
	/// </summary>
	public enum OfflineAction
	{
		None = 0,
		Added = 1,
		ADD = Added,
		Updated = 2,
		Update = Updated,
		Deleted = 3,
		Download,
		CacheOnLoad
	}
}
