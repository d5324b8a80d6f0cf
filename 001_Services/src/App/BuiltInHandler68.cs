using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of macOS Application entries (no port): opens them with <c>open -a {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler68 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler68()
			: base(ConnectionType.MacOSApp, "macOS Application", 0, "open -a {Host}")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
