namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Ftp application an entry opens with.
	/// </summary>
	public enum FtpApplication
	{
		Default = 0
	}
}
