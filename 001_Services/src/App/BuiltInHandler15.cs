using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of AnyDesk entries (no port): opens them with <c>anydesk {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler15 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler15()
			: base(ConnectionType.AnyDeskSession, "AnyDesk", 0, "anydesk {Host}")
		{
		}
	}
}
