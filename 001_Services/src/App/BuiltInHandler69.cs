using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Terminal entries (no port): opens them with <c>xterm</c>.
	/// </summary>
	public sealed class BuiltInHandler69 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler69()
			: base(ConnectionType.Terminal, "Terminal", 0, "xterm")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
