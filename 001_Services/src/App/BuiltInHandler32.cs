using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Persistent Folders entries (no port): opens them with <c>url file://{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler32 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler32()
			: base(ConnectionType.PersistentFolders, "Persistent Folders", 0, "url file://{Host}")
		{
		}
	}
}
