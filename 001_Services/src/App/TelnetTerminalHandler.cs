using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Telnet Terminal entries (port 23): opens them with <c>telnet {Host} {Port}</c>.
	/// </summary>
	public sealed class TelnetTerminalHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public TelnetTerminalHandler()
			: base(ConnectionType.Telnet, "Telnet Terminal", 23, "telnet {Host} {Port}")
		{
		}
	}
}
