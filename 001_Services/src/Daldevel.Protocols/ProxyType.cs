namespace Daldevel.Protocols
{
	/// <summary>
	/// Proxy a protocol client connects through.
	/// </summary>
	public enum ProxyType
	{
		None = 0,
		Http = 1,
		HTTP = Http,
		Https = 2,
		Socks4 = 3,
		SOCKS4 = Socks4,
		Socks4A = 4,
		SOCKS4A = Socks4A,
		Socks5 = 5,
		SOCKS5 = Socks5,
		Ssh = 6,
		SSH = Ssh
	}
}
