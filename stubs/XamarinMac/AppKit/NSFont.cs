// Stand-in for macOS AppKit: a font is a plain object holding its name, size and descriptor.
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A font.
	/// </summary>
	public class NSFont : NSObject
	{
		NSFont(string fontName, nfloat fontSize)
		{
			FontName = fontName;
			PointSize = fontSize;
			var traits = NSFontSymbolicTraits.None;
			if (fontName.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0)
				traits |= NSFontSymbolicTraits.BoldTrait;
			if (fontName.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || fontName.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0)
				traits |= NSFontSymbolicTraits.ItalicTrait;
			FontDescriptor = new NSFontDescriptor(traits);
		}

		/// <summary>
		/// The font of a PostScript name, e.g. "Helvetica-Bold"; the traits follow from the name.
		/// </summary>
		public static NSFont FromFontName(string fontName, nfloat fontSize)
		{
			if (string.IsNullOrEmpty(fontName))
				return null;
			return new NSFont(fontName, fontSize);
		}

		/// <summary>
		/// The PostScript name.
		/// </summary>
		public string FontName { get; private set; }

		/// <summary>
		/// The size in points.
		/// </summary>
		public nfloat PointSize { get; private set; }

		/// <summary>
		/// The font's attributes.
		/// </summary>
		public NSFontDescriptor FontDescriptor { get; private set; }
	}
}
