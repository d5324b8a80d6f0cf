// Stand-in for macOS AppKit: a window is a plain object that keeps its content view and first responder.
using System;
using CoreGraphics;

namespace AppKit
{
	/// <summary>
	/// A window.
	/// </summary>
	public class NSWindow : NSResponder
	{
		NSView contentView;

		public NSWindow()
		{
		}

		public NSWindow(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The window's top view.
		/// </summary>
		public NSView ContentView
		{
			get { return contentView; }
			set
			{
				if (contentView != null)
					contentView.ContentOf = null;
				contentView = value;
				if (value != null)
					value.ContentOf = this;
			}
		}

		/// <summary>
		/// The responder that receives key events first.
		/// </summary>
		public NSResponder FirstResponder { get; private set; }

		/// <summary>
		/// Makes a responder (or, with null, the window itself) the first responder.
		/// </summary>
		public bool MakeFirstResponder(NSResponder aResponder)
		{
			var view = aResponder as NSView;
			if (view != null && view.Window != this)
				return false;
			FirstResponder = aResponder ?? this;
			return true;
		}
	}
}
