namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How a data source server is checked before going online.
	/// </summary>
	public enum PingOnlineMethod
	{
		None = 0,
		Bypass = 1,
		ByPassPing = 2,
		NoPing = 3,
		Ping = 4
	}
}
