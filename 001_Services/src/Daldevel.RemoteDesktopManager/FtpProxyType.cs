namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Proxy kind set on an FTP/SFTP data source.
	/// </summary>
	public enum FtpProxyType
	{
		None = 0,
		Http,
		Socks4,
		Socks4A,
		Socks5,
		FtpSite,
		FtpUser,
		FtpOpen,
		Socks4a = Socks4A,
		HttpConnect = Http
	}
}
