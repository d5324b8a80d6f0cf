using System;
using App;

namespace RemoteDesktopManager.AddOn.OfficeAddOn
{
	/// <summary>
	/// Imports office documents as document entries.
	/// </summary>
	public class ImportOfficeAddOn : ISessionImportAddOn
	{
		/// <summary>Gets the identifier of the add-on.</summary>
		public Guid AddOnID
		{
			get { return new Guid("8B3F5D1E-7C2A-4D9B-A6E0-3F1C2D4B5E77"); }
		}

		/// <summary>Gets the name of the add-on.</summary>
		public string Name
		{
			get { return "Office Document Import"; }
		}

		/// <summary>Gets the small image of the add-on (none).</summary>
		public ImageResource SmallImage
		{
			get { return null; }
		}
	}
}
