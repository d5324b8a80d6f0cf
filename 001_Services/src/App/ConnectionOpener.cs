using System.Diagnostics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Opens an entry with its handler's client program: settles the open mode, builds the command line and
	/// starts it through the <see cref="ClientLauncher"/>.
	/// </summary>
	public class ConnectionOpener
	{
		private readonly ConnectionHandler handler;

		/// <summary>
		/// Initializes an opener for a handler.
		/// </summary>
		public ConnectionOpener(ConnectionHandler handler)
		{
			this.handler = handler;
		}

		/// <summary>
		/// Settles how the entry opens: an entry whose type has no embedded view opens in its external program.
		/// </summary>
		public void PrepareOpenMode(Connection connection, OpenConnectionMode mode)
		{
			if (connection == null)
			{
				return;
			}
			if (mode == OpenConnectionMode.EmbeddedOnly && !handler.SupportEmbedded)
			{
				connection.OpenEmbedded = false;
			}
			else if (mode == OpenConnectionMode.ExternalOnly || !handler.SupportEmbedded)
			{
				connection.OpenEmbedded = false;
			}
		}

		/// <summary>
		/// Starts the client program of the entry. Returns null when the program could not be started.
		/// </summary>
		public OpenResult Open(Connection connection, OpenConnectionMode mode, ConnectionOpenContext context)
		{
			if (connection == null)
			{
				return null;
			}
			Process process = handler.StartClient(connection, context);
			if (process == null)
			{
				return null;
			}
			return new ProcessBackedConnection(connection, process);
		}
	}
}
