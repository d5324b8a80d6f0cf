using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Terminal Services entries (port 3389): opens them with <c>xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]</c>.
	/// </summary>
	public sealed class TerminalServicesHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public TerminalServicesHandler()
			: base(ConnectionType.TerminalServicesConnection, "Terminal Services", 3389, "xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]")
		{
		}
	}
}
