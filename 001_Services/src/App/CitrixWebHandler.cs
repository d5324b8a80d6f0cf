using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Citrix Web entries (port 443): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class CitrixWebHandler : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public CitrixWebHandler()
			: base(ConnectionType.CitrixXenAppConnection, "Citrix Web", 443, "url {Address}")
		{
		}
	}
}
