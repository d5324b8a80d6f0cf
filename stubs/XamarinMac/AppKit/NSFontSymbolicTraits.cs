// Stand-in for macOS AppKit: traits of a font, with the Cocoa values.
using System;

namespace AppKit
{
	/// <summary>
	/// Stylistic traits of a font.
	/// </summary>
	[Flags]
	public enum NSFontSymbolicTraits : uint
	{
		None = 0,
		ItalicTrait = 1,
		BoldTrait = 2,
	}
}
