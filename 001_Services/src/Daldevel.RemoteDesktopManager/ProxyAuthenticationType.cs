namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an FTP/SFTP connection logs in to its proxy.
	/// </summary>
	public enum ProxyAuthenticationType
	{
		None = 0,
		Provided,
		Ntlm
	}
}
