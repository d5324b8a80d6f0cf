using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Web Browser entries (no port): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class WebBrowserHandler : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public WebBrowserHandler()
			: base(ConnectionType.WebBrowser, "Web Browser", 0, "url {Address}")
		{
		}
	}
}
