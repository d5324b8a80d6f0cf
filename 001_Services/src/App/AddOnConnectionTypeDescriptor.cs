using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A data entry type brought by an add-on; its sub type is the add-on's identifier.
	/// </summary>
	public sealed class AddOnConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor of an add-on.
		/// </summary>
		public AddOnConnectionTypeDescriptor(IDataEntryAddOn addOn)
			: base(Daldevel.RemoteDesktopManager.DataEntryConnectionType.AddOn, addOn.AddOnID.ToString(), addOn.Name)
		{
			AddOn = addOn;
		}

		/// <summary>Gets the add-on.</summary>
		internal IDataEntryAddOn AddOn { get; private set; }

		/// <summary>Gets the add-on's small image.</summary>
		public override ImageResource GetSmallIcon(string subType)
		{
			return AddOn.SmallImage ?? base.GetSmallIcon(subType);
		}
	}
}
