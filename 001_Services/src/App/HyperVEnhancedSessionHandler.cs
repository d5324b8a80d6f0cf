using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Hyper-V Enhanced Session entries (port 2179): opens them with <c>xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]</c>.
	/// </summary>
	public sealed class HyperVEnhancedSessionHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public HyperVEnhancedSessionHandler()
			: base(ConnectionType.HyperVEnhanced, "Hyper-V Enhanced Session", 2179, "xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]")
		{
		}
	}
}
