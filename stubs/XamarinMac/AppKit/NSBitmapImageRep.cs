// Stand-in for macOS AppKit: a bitmap image representation holding decoded pixels (System.Drawing).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A bitmap image representation.
	/// </summary>
	public class NSBitmapImageRep : NSImageRep
	{
		readonly Bitmap bitmap;

		internal NSBitmapImageRep(Bitmap bitmap)
		{
			this.bitmap = bitmap;
			Size = new CoreGraphics.CGSize(bitmap.Width, bitmap.Height);
		}

		/// <summary>
		/// A representation of the pixels of a bitmap image.
		/// </summary>
		public NSBitmapImageRep(CoreGraphics.CGImage cgImage) : this(new Bitmap(cgImage.Bitmap))
		{
		}

		internal Bitmap Bitmap
		{
			get { return bitmap; }
		}

		/// <inheritdoc/>
		public override bool DrawInRect(CoreGraphics.CGRect rect)
		{
			return NSImage.DrawInFocus(bitmap, rect);
		}

		/// <summary>
		/// The bitmap encoded in a file format.
		/// </summary>
		public NSData RepresentationUsingTypeProperties(NSBitmapImageFileType storageType, NSDictionary properties)
		{
			ImageFormat format;
			switch (storageType)
			{
				case NSBitmapImageFileType.Png:
					format = ImageFormat.Png;
					break;
				default:
					throw new ArgumentOutOfRangeException("storageType", storageType, "Unsupported file type.");
			}
			using (var output = new MemoryStream())
			{
				bitmap.Save(output, format);
				return NSData.FromArray(output.ToArray());
			}
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				bitmap.Dispose();
			base.Dispose(disposing);
		}
	}
}
