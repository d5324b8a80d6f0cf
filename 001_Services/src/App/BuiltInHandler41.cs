using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Handler of Web Browser entries (no port): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class BuiltInHandler41 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler41()
			: base(ConnectionType.WebBrowser, "Web Browser", 0, "url {Address}")
		{
		}

		/// <summary>Gets the address opened: the entry's URL, else the host.</summary>
		public override string GetAddress(Connection connection)
		{
			string url = GetUrl(connection);
			if (!string.IsNullOrEmpty(url))
			{
				return url;
			}
			string host = GetHostName(connection);
			if (string.IsNullOrEmpty(host) || host.Contains("://"))
			{
				return host;
			}
			return "https://" + host;
		}
	}
}
