namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of proxy a tunnel goes through.
	/// </summary>
	public enum ProxyTunnelType
	{
		Undefined = 0,
		HTTP = 1,
		HTTPS = 2,
		Socks5 = 3
	}
}
