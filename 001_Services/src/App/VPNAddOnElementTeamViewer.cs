using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The TeamViewer VPN VPN type.
	/// </summary>
	public sealed class VPNAddOnElementTeamViewer : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementTeamViewer()
			: base(VPNApplication.TEAMVIEWER, string.Empty, "TeamViewer VPN")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("teamviewer", "--id", VpnName(c)), null);
		}
	}
}
