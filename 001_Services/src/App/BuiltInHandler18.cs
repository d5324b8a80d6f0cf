using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Citrix ICA entries (port 1494): opens them with <c>wfica {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler18 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler18()
			: base(ConnectionType.CitrixICA, "Citrix ICA", 1494, "wfica {Host}")
		{
		}
	}
}
