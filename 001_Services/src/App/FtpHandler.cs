using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of FTP entries (port 21): opens them with <c>url ftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class FtpHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public FtpHandler()
			: base(ConnectionType.FtpConnection, "FTP", 21, "url ftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
