using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Oracle VirtualBox entries (no port): opens them with <c>VBoxManage startvm {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler24 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler24()
			: base(ConnectionType.OracleVmVirtualBoxConnection, "Oracle VirtualBox", 0, "VBoxManage startvm {Host}")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
