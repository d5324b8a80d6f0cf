using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Folder Link entries (no port): opens them with <c>url file://{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler73 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler73()
			: base(ConnectionType.FolderLink, "Folder Link", 0, "url file://{Host}")
		{
		}
	}
}
