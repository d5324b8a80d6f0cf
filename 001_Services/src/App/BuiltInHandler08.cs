using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SFTP entries (port 22): opens them with <c>sftp [-i {KeyFile}] -P {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler08 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler08()
			: base(ConnectionType.SftpSession, "SFTP", 22, "sftp [-i {KeyFile}] -P {Port} [{UserName}@]{Host}")
		{
		}
	}
}
