namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How files are transferred to an FTP server.
	/// </summary>
	public enum FtpTransferType
	{
		Binary = 0,
		Ascii
	}
}
