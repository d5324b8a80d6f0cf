using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Cisco AnyConnect VPN type.
	/// </summary>
	public sealed class VPNAddOnElementCiscoAnyConnect : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementCiscoAnyConnect()
			: base(VPNApplication.CiscoAnyConnect, string.Empty, "Cisco AnyConnect")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("openconnect", string.IsNullOrEmpty(VpnUser(c)) ? null : "--user=" + VpnUser(c), VpnName(c)), null);
		}
	}
}
