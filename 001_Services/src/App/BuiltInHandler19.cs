using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of VMware Horizon entries (port 443): opens them with <c>vmware-view --serverURL={Host} [--userName={UserName}] [--domainName={Domain}]</c>.
	/// </summary>
	public sealed class BuiltInHandler19 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler19()
			: base(ConnectionType.VmwareView, "VMware Horizon", 443, "vmware-view --serverURL={Host} [--userName={UserName}] [--domainName={Domain}]")
		{
		}
	}
}
