using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Microsoft Remote Desktop entries (port 3389): opens them with <c>xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]</c>.
	/// </summary>
	public sealed class MicrosoftRemoteDesktopHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public MicrosoftRemoteDesktopHandler()
			: base(ConnectionType.RemoteDesktop, "Microsoft Remote Desktop", 3389, "xfreerdp /v:{Host}:{Port} [/u:{UserName}] [/d:{Domain}]")
		{
		}

		/// <summary>Gets whether an entry without a host keeps its address in its URL (an .rdp file's "full address").</summary>
		protected override bool AddressInUrl
		{
			get { return true; }
		}
	}
}
