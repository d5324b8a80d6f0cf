using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of AS/400 Terminal entries (port 23): opens them with <c>tn5250 {Host}:{Port}</c>.
	/// </summary>
	public sealed class AS400TerminalHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public AS400TerminalHandler()
			: base(ConnectionType.AS400Terminal, "AS/400 Terminal", 23, "tn5250 {Host}:{Port}")
		{
		}
	}
}
