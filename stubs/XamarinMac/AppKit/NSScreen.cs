// Stand-in for macOS AppKit: screens. The stand-in host has no display attached, so there is no main screen.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A display.
	/// </summary>
	public class NSScreen : NSObject
	{
		NSScreen()
		{
		}

		/// <summary>
		/// The screen with the key window; null when no display is attached.
		/// </summary>
		public static NSScreen MainScreen
		{
			get { return null; }
		}

		/// <summary>
		/// Device pixels per point.
		/// </summary>
		public nfloat BackingScaleFactor { get; private set; }
	}
}
