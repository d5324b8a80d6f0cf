using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The SSTP VPN VPN type.
	/// </summary>
	public sealed class VPNAddOnElementSSTPVPN : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementSSTPVPN()
			: base(VPNApplication.VPNC, "SSTP", "SSTP VPN")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("sstpc", string.IsNullOrEmpty(VpnUser(c)) ? null : "--user", VpnUser(c), VpnName(c)), null);
		}
	}
}
