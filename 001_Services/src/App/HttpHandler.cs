using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Web Browser (http/https) entries (no port): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class HttpHandler : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public HttpHandler()
			: base(ConnectionType.HttpConnection, "Web Browser (http/https)", 0, "url {Address}")
		{
		}
	}
}
