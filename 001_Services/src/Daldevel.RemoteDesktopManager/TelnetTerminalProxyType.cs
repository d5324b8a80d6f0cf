namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of proxy a terminal goes through.
	/// </summary>
	public enum TelnetTerminalProxyType
	{
		None = 0,
		HTTP = 1,
		Socks4 = 2,
		Socks5 = 3
	}
}
