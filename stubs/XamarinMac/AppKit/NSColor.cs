// Stand-in for macOS AppKit: a color.
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A color.
	/// </summary>
	public class NSColor : NSObject
	{
		public NSColor(IntPtr handle) : base(handle)
		{
		}
	}
}
