using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An add-on that opens and closes a VPN from its stored parameters.
	/// </summary>
	public interface IVPNAddOn : IParameterizedAddOn
	{
		/// <summary>Opens the VPN.</summary>
		OpenResult2 Open(string parameters);

		/// <summary>Closes the VPN.</summary>
		bool Close(string vpnName, string parameters);
	}
}
