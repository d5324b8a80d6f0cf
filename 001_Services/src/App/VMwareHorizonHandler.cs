using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of VMware Horizon entries (port 443): opens them with <c>vmware-view --serverURL={Host} [--userName={UserName}] [--domainName={Domain}]</c>.
	/// </summary>
	public sealed class VMwareHorizonHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public VMwareHorizonHandler()
			: base(ConnectionType.VmwareView, "VMware Horizon", 443, "vmware-view --serverURL={Host} [--userName={UserName}] [--domainName={Domain}]")
		{
		}
	}
}
