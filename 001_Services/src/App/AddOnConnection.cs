using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// A VPN type brought by an add-on; its sub type is the add-on's identifier.
	/// </summary>
	public abstract class AddOnConnection : VpnApplicationDescriptor
	{
		/// <summary>
		/// Initializes the VPN type of an add-on.
		/// </summary>
		protected AddOnConnection(IVPNAddOn addOn)
			: base(Daldevel.RemoteDesktopManager.VPNApplication.AddOn, addOn.AddOnID.ToString(), addOn.Name)
		{
			AddOn = addOn;
		}

		/// <summary>Gets the add-on.</summary>
		public IVPNAddOn AddOn { get; private set; }

		/// <summary>Gets the add-on's small image.</summary>
		public override ImageResource SmallImage
		{
			get { return AddOn.SmallImage ?? base.SmallImage; }
		}
	}
}
