// Stand-in for macOS AppKit: a button is a plain view that keeps its title and state.
using System;
using CoreGraphics;

namespace AppKit
{
	/// <summary>
	/// A push or toggle button.
	/// </summary>
	public class NSButton : NSView
	{
		public NSButton()
		{
		}

		public NSButton(CGRect frameRect) : base(frameRect)
		{
		}

		public NSButton(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The button's title.
		/// </summary>
		public string Title { get; set; }
	}
}
