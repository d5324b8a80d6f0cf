using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Pulse Secure VPN type.
	/// </summary>
	public sealed class VPNAddOnElementPulseVPN : OpenConnectVpnDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementPulseVPN()
			: base(VPNApplication.PulseSecure, string.Empty, "Pulse Secure", "pulse")
		{
		}
	}
}
