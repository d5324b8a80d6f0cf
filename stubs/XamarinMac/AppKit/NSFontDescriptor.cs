// Stand-in for macOS AppKit: a font descriptor is a plain object holding the font's traits.
using Foundation;

namespace AppKit
{
	/// <summary>
	/// The attributes of a font.
	/// </summary>
	public class NSFontDescriptor : NSObject
	{
		internal NSFontDescriptor(NSFontSymbolicTraits traits)
		{
			SymbolicTraits = traits;
		}

		/// <summary>
		/// The font's traits.
		/// </summary>
		public NSFontSymbolicTraits SymbolicTraits { get; private set; }
	}
}
