using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Telnet Terminal entries (port 23): opens them with <c>telnet {Host} {Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler53 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler53()
			: base(ConnectionType.Telnet, "Telnet Terminal", 23, "telnet {Host} {Port}")
		{
		}
	}
}
