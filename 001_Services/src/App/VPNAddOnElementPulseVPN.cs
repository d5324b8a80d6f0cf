using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Pulse Secure VPN type.
	/// </summary>
	public sealed class VPNAddOnElementPulseVPN : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementPulseVPN()
			: base(VPNApplication.PulseSecure, string.Empty, "Pulse Secure")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("openconnect", "--protocol=pulse", string.IsNullOrEmpty(VpnUser(c)) ? null : "--user=" + VpnUser(c), VpnName(c)), null);
		}
	}
}
