using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Vasco Digipass VPN VPN type.
	/// </summary>
	public sealed class VPNAddOnElementVasco : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementVasco()
			: base(VPNApplication.None, "Vasco", "Vasco Digipass VPN")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("openconnect", string.IsNullOrEmpty(VpnUser(c)) ? null : "--user=" + VpnUser(c), VpnName(c)), null);
		}
	}
}
