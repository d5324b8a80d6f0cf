using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The GlobalProtect VPN type.
	/// </summary>
	public sealed class VPNAddOnElementVpnLibAddOn : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementVpnLibAddOn()
			: base(VPNApplication.GlobalProtect, string.Empty, "GlobalProtect")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("openconnect", "--protocol=gp", string.IsNullOrEmpty(VpnUser(c)) ? null : "--user=" + VpnUser(c), VpnName(c)), null);
		}
	}
}
