using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of File Transfer entries (port 22): opens them with <c>url sftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler33 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler33()
			: base(ConnectionType.FileTransferConnection, "File Transfer", 22, "url sftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
