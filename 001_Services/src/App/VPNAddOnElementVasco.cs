using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Vasco Digipass VPN VPN type.
	/// </summary>
	public sealed class VPNAddOnElementVasco : OpenConnectVpnDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public VPNAddOnElementVasco()
			: base(VPNApplication.AddOn, "Vasco", "Vasco Digipass VPN", null)
		{
		}
	}
}
