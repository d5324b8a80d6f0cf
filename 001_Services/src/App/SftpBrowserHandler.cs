using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SFTP Browser entries (port 22): opens them with <c>url sftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class SftpBrowserHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SftpBrowserHandler()
			: base(ConnectionType.SFTP, "SFTP Browser", 22, "url sftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
