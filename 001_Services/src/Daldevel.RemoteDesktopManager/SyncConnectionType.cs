namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of a synchronizer entry.
	/// </summary>
	public enum SyncConnectionType
	{
		DaldevelCloud = 0
	}
}
