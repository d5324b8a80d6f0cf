using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Dropbox entries (port 443): opens them with <c>url https://www.dropbox.com/home</c>.
	/// </summary>
	public sealed class DropboxHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public DropboxHandler()
			: base(ConnectionType.DropBoxSession, "Dropbox", 443, "url https://www.dropbox.com/home")
		{
		}
	}
}
