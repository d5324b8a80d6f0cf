using System;

namespace App
{
	/// <summary>
	/// The part every add-on has: its identity, name and image.
	/// </summary>
	public interface IAddOn
	{
		/// <summary>Gets the unique identifier of the add-on.</summary>
		Guid AddOnID { get; }

		/// <summary>Gets the display name of the add-on.</summary>
		string Name { get; }

		/// <summary>Gets the small (16x16) image of the add-on.</summary>
		ImageResource SmallImage { get; }
	}
}
