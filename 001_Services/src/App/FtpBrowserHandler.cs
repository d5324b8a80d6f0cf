using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of FTP Browser entries (port 21): opens them with <c>url ftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class FtpBrowserHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public FtpBrowserHandler()
			: base(ConnectionType.FTP, "FTP Browser", 21, "url ftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
