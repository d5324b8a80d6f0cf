namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Change recorded for an entry in the intelligent cache.
	/// </summary>
	public enum IntelligentCacheAction
	{
		None = 0,
		Unchanged,
		Add,
		Update,
		Delete,
		Deleted,
		Sync,
		Custom,
		UpdateConnectionList
	}
}
