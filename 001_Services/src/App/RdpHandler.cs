using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Remote Desktop (RDP) entries (port 3389): opens them with <c>xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]</c>.
	/// </summary>
	public sealed class RdpHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public RdpHandler()
			: base(ConnectionType.RdpConnection, "Remote Desktop (RDP)", 3389, "xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]")
		{
		}

		/// <summary>Gets whether an entry without a host keeps its address in its URL (an .rdp file's "full address").</summary>
		protected override bool AddressInUrl
		{
			get { return true; }
		}

		/// <summary>Gets whether the session has a console (admin) mode.</summary>
		public override bool SupportConsole
		{
			get { return true; }
		}

		/// <summary>Gets whether the session spans two monitors.</summary>
		public override bool SupportDualMonitor
		{
			get { return true; }
		}

		/// <summary>Gets whether the session opens full screen.</summary>
		public override bool SupportFullscreen
		{
			get { return true; }
		}

		/// <summary>Gets whether the remote session can be logged off.</summary>
		public override bool SupportLogoff
		{
			get { return true; }
		}
	}
}
