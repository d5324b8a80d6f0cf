using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of File Explorer entries (no port): opens them with <c>url file://{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler31 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler31()
			: base(ConnectionType.FileExplorerConnection, "File Explorer", 0, "url file://{Host}")
		{
		}
	}
}
