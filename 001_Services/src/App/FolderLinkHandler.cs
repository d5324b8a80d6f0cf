using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Folder Link entries (no port): opens them with <c>url file://{Host}</c>.
	/// </summary>
	public sealed class FolderLinkHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public FolderLinkHandler()
			: base(ConnectionType.FolderLink, "Folder Link", 0, "url file://{Host}")
		{
		}
	}
}
