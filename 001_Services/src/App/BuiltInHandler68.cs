using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of macOS Application entries (no port): opens them with <c>open -a {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler68 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler68()
			: base(ConnectionType.MacOSApp, "macOS Application", 0, "open -a {Host}")
		{
		}
	}
}
