using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Check Point SecureClient VPN type.
	/// </summary>
	public sealed class VPNAddOnElementSecureClient : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementSecureClient()
			: base(VPNApplication.CheckPointVPN, string.Empty, "Check Point SecureClient")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("snx", "-s", VpnName(c), string.IsNullOrEmpty(VpnUser(c)) ? null : "-u", VpnUser(c)), (name, c) => Command("snx", "-d"));
		}
	}
}
