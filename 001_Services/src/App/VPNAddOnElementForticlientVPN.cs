using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The FortiClient VPN VPN type.
	/// </summary>
	public sealed class VPNAddOnElementForticlientVPN : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementForticlientVPN()
			: base(VPNApplication.FortiClient, string.Empty, "FortiClient VPN")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("openfortivpn", VpnName(c), string.IsNullOrEmpty(VpnUser(c)) ? null : "-u", VpnUser(c)), null);
		}
	}
}
