using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of VMware Console entries (port 902): opens them with <c>vmrc vmrc://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class VMwareConsoleHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public VMwareConsoleHandler()
			: base(ConnectionType.VMWareConsoleSession, "VMware Console", 902, "vmrc vmrc://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
