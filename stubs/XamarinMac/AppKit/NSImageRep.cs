// Stand-in for macOS AppKit: an image representation decoded from image data.
using System;
using System.Drawing;
using System.IO;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// One rendition of an image.
	/// </summary>
	public class NSImageRep : NSObject
	{
		internal NSImageRep()
		{
		}

		/// <summary>
		/// The size in points.
		/// </summary>
		public CoreGraphics.CGSize Size { get; set; }

		/// <summary>
		/// Draws the representation into a rectangle of the image that has the focus; false when none has it.
		/// </summary>
		public virtual bool DrawInRect(CoreGraphics.CGRect rect)
		{
			return false;
		}

		/// <summary>
		/// A bitmap representation of image data (TIFF, PNG, JPEG, GIF, BMP); null when the data is not an image.
		/// </summary>
		public static NSImageRep ImageRepFromData(NSData data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			try
			{
				using (var input = new MemoryStream(data.ToArray()))
				using (var image = Image.FromStream(input))
					return new NSBitmapImageRep(new Bitmap(image));
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}
}
