using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The GlobalProtect VPN type.
	/// </summary>
	public sealed class VPNAddOnElementVpnLibAddOn : OpenConnectVpnDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementVpnLibAddOn()
			: base(VPNApplication.GlobalProtect, string.Empty, "GlobalProtect", "gp")
		{
		}
	}
}
