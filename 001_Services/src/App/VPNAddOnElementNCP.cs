using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The NCP Secure Entry VPN type.
	/// </summary>
	public sealed class VPNAddOnElementNCP : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementNCP()
			: base(VPNApplication.NetExpress, string.Empty, "NCP Secure Entry")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("ncpclientcmd", "/connect", VpnName(c)), (name, c) => Command("ncpclientcmd", "/disconnect"));
		}
	}
}
