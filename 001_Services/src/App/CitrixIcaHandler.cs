using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Citrix ICA entries (port 1494): opens them with <c>wfica {Host}</c>.
	/// </summary>
	public sealed class CitrixIcaHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public CitrixIcaHandler()
			: base(ConnectionType.CitrixICA, "Citrix ICA", 1494, "wfica {Host}")
		{
		}
	}
}
