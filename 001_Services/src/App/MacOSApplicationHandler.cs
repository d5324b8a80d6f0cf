using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of macOS Application entries (no port): opens them with <c>open -a {Host}</c>.
	/// </summary>
	public sealed class MacOSApplicationHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public MacOSApplicationHandler()
			: base(ConnectionType.MacOSApp, "macOS Application", 0, "open -a {Host}")
		{
		}
	}
}
