using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Persistent Folders entries (no port): opens them with <c>url file://{Host}</c>.
	/// </summary>
	public sealed class PersistentFoldersHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public PersistentFoldersHandler()
			: base(ConnectionType.PersistentFolders, "Persistent Folders", 0, "url file://{Host}")
		{
		}
	}
}
