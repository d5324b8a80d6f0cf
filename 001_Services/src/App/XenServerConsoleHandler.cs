using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of XenServer Console entries (port 443): opens them with <c>url https://{Host}:{Port}/</c>.
	/// </summary>
	public sealed class XenServerConsoleHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public XenServerConsoleHandler()
			: base(ConnectionType.XenCenterConnection, "XenServer Console", 443, "url https://{Host}:{Port}/")
		{
		}
	}
}
