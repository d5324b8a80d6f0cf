using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SFTP entries (port 22): opens them with <c>sftp [-i {KeyFile}] -P {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class SftpHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SftpHandler()
			: base(ConnectionType.SftpSession, "SFTP", 22, "sftp [-i {KeyFile}] -P {Port} [{UserName}@]{Host}")
		{
		}
	}
}
