using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Telnet entries (port 23): opens them with <c>telnet {Host} {Port}</c>.
	/// </summary>
	public sealed class TelnetHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public TelnetHandler()
			: base(ConnectionType.TelnetConnection, "Telnet", 23, "telnet {Host} {Port}")
		{
		}
	}
}
