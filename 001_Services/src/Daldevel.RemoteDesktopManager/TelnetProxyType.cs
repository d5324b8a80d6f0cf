namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of proxy a telnet terminal goes through.
	/// </summary>
	public enum TelnetProxyType
	{
		None = 0,
		Https = 1,
		Socks4 = 2,
		Socks5 = 3
	}
}
