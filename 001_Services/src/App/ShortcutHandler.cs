using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Shortcut entries (no port): opens them with <c>url {Host}</c>.
	/// </summary>
	public sealed class ShortcutHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public ShortcutHandler()
			: base(ConnectionType.Shortcut, "Shortcut", 0, "url {Host}")
		{
		}
	}
}
