namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// When the VPN of an entry is closed.
	/// </summary>
	public enum VPNCloseMode
	{
		Ask = 0,
		WhenParentConnectionCloses = 1
	}
}
