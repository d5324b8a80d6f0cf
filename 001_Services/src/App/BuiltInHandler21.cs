using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Hyper-V Console entries (port 2179): opens them with <c>xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]</c>.
	/// </summary>
	public sealed class BuiltInHandler21 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler21()
			: base(ConnectionType.HyperVConsoleSession, "Hyper-V Console", 2179, "xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]")
		{
		}
	}
}
