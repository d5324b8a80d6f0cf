using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of AnyDesk entries (no port): opens them with <c>anydesk {Host}</c>.
	/// </summary>
	public sealed class AnyDeskHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public AnyDeskHandler()
			: base(ConnectionType.AnyDeskSession, "AnyDesk", 0, "anydesk {Host}")
		{
		}
	}
}
