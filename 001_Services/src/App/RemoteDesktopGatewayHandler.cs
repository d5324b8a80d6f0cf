using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Remote Desktop Gateway entries (port 443): opens them with <c>xfreerdp /g:{Host}:{Port} [/gu:{UserName}] [/gd:{Domain}]</c>.
	/// </summary>
	public sealed class RemoteDesktopGatewayHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public RemoteDesktopGatewayHandler()
			: base(ConnectionType.RemoteDesktopGatewayConnection, "Remote Desktop Gateway", 443, "xfreerdp /g:{Host}:{Port} [/gu:{UserName}] [/gd:{Domain}]")
		{
		}
	}
}
