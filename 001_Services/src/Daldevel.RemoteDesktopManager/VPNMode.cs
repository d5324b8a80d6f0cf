namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// When the VPN of an entry is opened.
	/// </summary>
	public enum VPNMode
	{
		Default = 0,
		Inherited = 1,
		Configuration = 2,
		NetworkAdapter = 3,
		None = 4,
		OpenConnection = 5,
		Ping = 6,
		PingAndPrompt = 7,
		Prompt = 8,
		VPN_ONLY = 9,
		VPN_SAME_TAB = 10
	}
}
