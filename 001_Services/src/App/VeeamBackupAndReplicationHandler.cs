using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Veeam Backup & Replication entries (port 9392): opens them with <c>url https://{Host}:{Port}/</c>.
	/// </summary>
	public sealed class VeeamBackupAndReplicationHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public VeeamBackupAndReplicationHandler()
			: base(ConnectionType.VeeamBackupSession, "Veeam Backup & Replication", 9392, "url https://{Host}:{Port}/")
		{
		}
	}
}
