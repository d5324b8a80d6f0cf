using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Cisco AnyConnect VPN type.
	/// </summary>
	public sealed class VPNAddOnElementCiscoAnyConnect : OpenConnectVpnDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementCiscoAnyConnect()
			: base(VPNApplication.CiscoAnyConnect, string.Empty, "Cisco AnyConnect", null)
		{
		}
	}
}
