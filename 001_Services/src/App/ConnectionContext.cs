using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The machine a remote command runs on: an entry and the host name it resolves to.
	/// </summary>
	public class ConnectionContext
	{
		/// <summary>
		/// Initializes the target of an entry's machine.
		/// </summary>
		public ConnectionContext(Connection connection)
		{
			Connection = connection;
			MachineName = connection == null ? string.Empty : connection.Host ?? string.Empty;
		}

		/// <summary>Gets the entry.</summary>
		public Connection Connection { get; private set; }

		/// <summary>Gets the host name of the machine.</summary>
		public string MachineName { get; private set; }
	}
}
