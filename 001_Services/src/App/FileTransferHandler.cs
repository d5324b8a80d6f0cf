using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of File Transfer entries (port 22): opens them with <c>url sftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class FileTransferHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public FileTransferHandler()
			: base(ConnectionType.FileTransferConnection, "File Transfer", 22, "url sftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
