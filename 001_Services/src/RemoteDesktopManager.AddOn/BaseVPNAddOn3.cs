using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Base of the VPN add-ons: the defaults every VPN add-on shares.
	/// </summary>
	public abstract class BaseVPNAddOn3 : BaseAddOn, IVPNAddOn2
	{
		/// <summary>Opens the VPN.</summary>
		public abstract OpenResult2 Open(string parameters);

		/// <summary>Closes the VPN.</summary>
		public virtual bool Close(string vpnName, string parameters)
		{
			return true;
		}
	}
}
