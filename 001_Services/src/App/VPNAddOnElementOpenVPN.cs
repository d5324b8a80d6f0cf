using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The OpenVPN VPN type.
	/// </summary>
	public sealed class VPNAddOnElementOpenVPN : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementOpenVPN()
			: base(VPNApplication.OpenVPN, string.Empty, "OpenVPN")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("openvpn", "--config", VpnName(c)), null);
		}
	}
}
