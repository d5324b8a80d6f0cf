using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Hyper-V Console entries (port 2179): opens them with <c>xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]</c>.
	/// </summary>
	public sealed class HyperVConsoleHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public HyperVConsoleHandler()
			: base(ConnectionType.HyperVConsoleSession, "Hyper-V Console", 2179, "xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]")
		{
		}
	}
}
