using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the handlers of entry types that use no credentials (local programs, files, serial ports).
	/// </summary>
	public abstract class NoCredentialConnectionHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes a handler for an entry type.
		/// </summary>
		/// <param name="connectionType">The entry type served.</param>
		/// <param name="displayName">The display name of the type.</param>
		/// <param name="defaultPort">The port used when the entry has none (0 when the type has no port).</param>
		/// <param name="commandTemplate">The command line that opens an entry.</param>
		protected NoCredentialConnectionHandler(ConnectionType connectionType, string displayName, int defaultPort, string commandTemplate)
			: base(connectionType, displayName, defaultPort, commandTemplate)
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
