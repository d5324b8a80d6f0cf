using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Oracle VirtualBox entries (no port): opens them with <c>VBoxManage startvm {Host}</c>.
	/// </summary>
	public sealed class OracleVirtualBoxHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public OracleVirtualBoxHandler()
			: base(ConnectionType.OracleVmVirtualBoxConnection, "Oracle VirtualBox", 0, "VBoxManage startvm {Host}")
		{
		}
	}
}
