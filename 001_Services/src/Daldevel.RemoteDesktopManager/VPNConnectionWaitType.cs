namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How to wait for a VPN to come up.
	/// </summary>
	public enum VPNConnectionWaitType
	{
		DELAY = 0,
		USE_OS_DEFAULT = 1
	}
}
