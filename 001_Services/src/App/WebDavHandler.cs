using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of WebDAV entries (port 443): opens them with <c>url davs://{Host}:{Port}</c>.
	/// </summary>
	public sealed class WebDavHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public WebDavHandler()
			: base(ConnectionType.WebDavSession, "WebDAV", 443, "url davs://{Host}:{Port}")
		{
		}
	}
}
