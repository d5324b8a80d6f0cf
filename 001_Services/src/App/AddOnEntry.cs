using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// An application tool brought by an add-on, as listed among the tools.
	/// </summary>
	public class AddOnEntry
	{
		/// <summary>
		/// Initializes the entry of an application tool add-on.
		/// </summary>
		public AddOnEntry(IApplicationToolAddOn addOn)
		{
			AddOn = addOn;
		}

		/// <summary>Gets the add-on.</summary>
		public IApplicationToolAddOn AddOn { get; private set; }

		/// <summary>Gets or sets whether the tool was loaded from an add-on file (rather than built in).</summary>
		public bool IsAddOn { get; set; }
	}
}
