// Stand-in for macOS AppKit: the base of objects that take part in event handling (views, windows).
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// An object in the responder chain.
	/// </summary>
	public class NSResponder : NSObject
	{
		public NSResponder()
		{
		}

		protected NSResponder(NSObjectFlag t) : base(t)
		{
		}

		public NSResponder(IntPtr handle) : base(handle)
		{
		}
	}
}
