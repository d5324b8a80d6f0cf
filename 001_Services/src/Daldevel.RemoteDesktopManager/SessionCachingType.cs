namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where a data source caches its sessions.
	/// </summary>
	public enum SessionCachingType
	{
		AppData = 0,
		IntelligentCaching,
		RemoteDesktopManagerOnline,
		NoSessionCreated
	}
}
