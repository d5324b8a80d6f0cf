using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Terminal entries (no port): opens them with <c>xterm</c>.
	/// </summary>
	public sealed class TerminalHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public TerminalHandler()
			: base(ConnectionType.Terminal, "Terminal", 0, "xterm")
		{
		}
	}
}
