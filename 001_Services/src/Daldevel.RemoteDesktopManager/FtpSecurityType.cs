namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// TLS of an FTP server: none, implicit (from the first byte) or explicit (AUTH TLS).
	/// </summary>
	public enum FtpSecurityType
	{
		None = 0,
		Implicit,
		Explicit
	}
}
