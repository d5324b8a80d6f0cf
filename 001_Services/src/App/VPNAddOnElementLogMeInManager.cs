using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The LogMeIn Hamachi VPN type.
	/// </summary>
	public sealed class VPNAddOnElementLogMeInManager : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementLogMeInManager()
			: base(VPNApplication.LOGMEIN_HAMMACHI, string.Empty, "LogMeIn Hamachi")
		{
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("hamachi", "go-online", VpnName(c)), (name, c) => Command("hamachi", "go-offline", name));
		}
	}
}
