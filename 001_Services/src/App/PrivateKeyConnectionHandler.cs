using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the handlers of entries whose session can authenticate with a private key (SSH and the like).
	/// </summary>
	public abstract class PrivateKeyConnectionHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes a handler for an entry type.
		/// </summary>
		/// <param name="connectionType">The entry type served.</param>
		/// <param name="displayName">The display name of the type.</param>
		/// <param name="defaultPort">The port used when the entry has none (0 when the type has no port).</param>
		/// <param name="commandTemplate">The command line that opens an entry.</param>
		protected PrivateKeyConnectionHandler(ConnectionType connectionType, string displayName, int defaultPort, string commandTemplate)
			: base(connectionType, displayName, defaultPort, commandTemplate)
		{
		}

		/// <summary>Gets whether the session authenticates with a private key.</summary>
		public override bool SupportPrivateKey
		{
			get { return true; }
		}
	}
}
