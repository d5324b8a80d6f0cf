using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Second version of the VPN add-on contract: adds the description and version.
	/// </summary>
	public interface IVPNAddOn2 : IVPNAddOn
	{
		/// <summary>Gets the description of the add-on.</summary>
		string AddOnDescription { get; }

		/// <summary>Gets the version of the add-on.</summary>
		string AddOnVersion { get; }
	}
}
