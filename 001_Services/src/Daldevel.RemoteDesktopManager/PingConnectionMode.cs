namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Whether hosts are checked for availability.
	/// </summary>
	public enum PingConnectionMode
	{
		Default = 0,
		Disable = 1,
		Enable = 2
	}
}
