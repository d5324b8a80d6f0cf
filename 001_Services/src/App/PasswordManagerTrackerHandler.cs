using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Password Manager Tracker entries (port 443): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class PasswordManagerTrackerHandler : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public PasswordManagerTrackerHandler()
			: base(ConnectionType.PMTrack, "Password Manager Tracker", 443, "url {Address}")
		{
		}
	}
}
