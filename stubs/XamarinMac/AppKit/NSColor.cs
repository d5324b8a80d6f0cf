// Stand-in for macOS AppKit: a color is a plain object holding its red, green, blue and alpha components.
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A color.
	/// </summary>
	public class NSColor : NSObject
	{
		NSColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			RedComponent = red;
			GreenComponent = green;
			BlueComponent = blue;
			AlphaComponent = alpha;
		}

		public NSColor(IntPtr handle) : base(handle)
		{
		}

		public nfloat RedComponent { get; private set; }

		public nfloat GreenComponent { get; private set; }

		public nfloat BlueComponent { get; private set; }

		public nfloat AlphaComponent { get; private set; }

		public static NSColor White
		{
			get { return new NSColor(1, 1, 1, 1); }
		}

		public static NSColor DarkGray
		{
			get { return new NSColor(1 / 3f, 1 / 3f, 1 / 3f, 1); }
		}

		public static NSColor LightGray
		{
			get { return new NSColor(2 / 3f, 2 / 3f, 2 / 3f, 1); }
		}

		/// <summary>
		/// A color of the calibrated RGB space.
		/// </summary>
		public static NSColor FromCalibratedRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			return new NSColor(red, green, blue, alpha);
		}

		/// <summary>
		/// A color of the application's asset catalog; null when it has none of that name (the stand-in
		/// application has no asset catalog).
		/// </summary>
		public static NSColor FromName(string name)
		{
			return null;
		}
	}
}
