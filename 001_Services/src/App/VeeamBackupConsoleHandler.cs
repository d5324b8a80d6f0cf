using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Veeam Backup Console entries (port 9392): opens them with <c>url https://{Host}:{Port}/</c>.
	/// </summary>
	public sealed class VeeamBackupConsoleHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public VeeamBackupConsoleHandler()
			: base(ConnectionType.VeeamSession, "Veeam Backup Console", 9392, "url https://{Host}:{Port}/")
		{
		}
	}
}
