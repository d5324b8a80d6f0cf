using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The IPSec VPN (vpnc) VPN type.
	/// </summary>
	public sealed class VPNAddOnElementIPSecVPN : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementIPSecVPN()
			: base(VPNApplication.VPNC, string.Empty, "IPSec VPN (vpnc)")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("vpnc", "--gateway", VpnName(c), string.IsNullOrEmpty(VpnUser(c)) ? null : "--username", VpnUser(c), "--no-detach"), (name, c) => Command("vpnc-disconnect"));
		}
	}
}
