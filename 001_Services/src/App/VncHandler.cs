using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of VNC entries (port 5900): opens them with <c>vncviewer {Host}::{Port}</c>.
	/// </summary>
	public sealed class VncHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public VncHandler()
			: base(ConnectionType.VncConnection, "VNC", 5900, "vncviewer {Host}::{Port}")
		{
		}
	}
}
