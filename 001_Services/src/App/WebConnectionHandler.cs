using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Base of the handlers of entries opened as a web address (<c>url {Address}</c>): the address is the
	/// entry's URL, else its host as an https address.
	/// </summary>
	public abstract class WebConnectionHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes a handler for an entry type.
		/// </summary>
		/// <param name="connectionType">The entry type served.</param>
		/// <param name="displayName">The display name of the type.</param>
		/// <param name="defaultPort">The port used when the entry has none (0 when the type has no port).</param>
		/// <param name="commandTemplate">The command line that opens an entry.</param>
		protected WebConnectionHandler(ConnectionType connectionType, string displayName, int defaultPort, string commandTemplate)
			: base(connectionType, displayName, defaultPort, commandTemplate)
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
