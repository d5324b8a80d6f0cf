using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Shortcut entries (no port): opens them with <c>url {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler72 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler72()
			: base(ConnectionType.Shortcut, "Shortcut", 0, "url {Host}")
		{
		}
	}
}
