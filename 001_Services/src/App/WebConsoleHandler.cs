using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Web Console entries (port 443): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class WebConsoleHandler : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public WebConsoleHandler()
			: base(ConnectionType.WebConsoleConnection, "Web Console", 443, "url {Address}")
		{
		}
	}
}
