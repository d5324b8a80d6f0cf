using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Dropbox entries (port 443): opens them with <c>url https://www.dropbox.com/home</c>.
	/// </summary>
	public sealed class BuiltInHandler38 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler38()
			: base(ConnectionType.DropBoxSession, "Dropbox", 443, "url https://www.dropbox.com/home")
		{
		}
	}
}
