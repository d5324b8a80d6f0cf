namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Cipher suites an FTPS connection may use.
	/// </summary>
	public enum FtpAllowedSuite
	{
		All = 0,
		Strong128
	}
}
