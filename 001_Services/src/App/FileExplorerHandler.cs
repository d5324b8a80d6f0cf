using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of File Explorer entries (no port): opens them with <c>url file://{Host}</c>.
	/// </summary>
	public sealed class FileExplorerHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public FileExplorerHandler()
			: base(ConnectionType.FileExplorerConnection, "File Explorer", 0, "url file://{Host}")
		{
		}
	}
}
