// Stand-in for macOS AppKit: an image is a plain object holding its encoded image data (read from a file
// or made by the stand-in) and its size; conversions use System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// An image.
	/// </summary>
	public class NSImage : NSObject
	{
		static readonly string[] imageExtensions = { "", ".png", ".tiff", ".tif", ".jpg", ".jpeg", ".gif", ".bmp", ".ico" };
		static readonly Dictionary<string, NSImage> named = new Dictionary<string, NSImage>(StringComparer.Ordinal);

		byte[] data;

		public NSImage()
		{
		}

		public NSImage(CGSize size)
		{
			Size = size;
		}

		/// <summary>
		/// The image in a file; an unreadable file gives an image without content.
		/// </summary>
		public NSImage(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (File.Exists(fileName))
				SetData(File.ReadAllBytes(fileName));
		}

		public NSImage(IntPtr handle) : base(handle)
		{
			var peer = ObjCRuntime.Runtime.LookupPeer(handle) as NSImage;
			if (peer != null)
			{
				data = peer.data;
				Size = peer.Size;
			}
		}

		internal NSImage(byte[] data)
		{
			SetData(data);
		}

		/// <summary>
		/// The image size in points.
		/// </summary>
		public CGSize Size { get; set; }

		/// <summary>
		/// The image of a name: a picture file of that name in the main bundle's resources; null when there is none.
		/// </summary>
		public static NSImage ImageNamed(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			lock (named)
			{
				NSImage image;
				if (named.TryGetValue(name, out image))
					return image;
				var folder = NSBundle.MainBundle.ResourcePath;
				foreach (var extension in imageExtensions)
				{
					var path = Path.Combine(folder, name + extension);
					if (File.Exists(path))
					{
						image = new NSImage(path);
						if (image.data != null)
						{
							named[name] = image;
							return image;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// A copy of the image.
		/// </summary>
		public NSObject Copy()
		{
			var copy = new NSImage { Size = Size };
			copy.data = data;
			return copy;
		}

		/// <summary>
		/// The image as TIFF data; null when it has no content.
		/// </summary>
		public NSData AsTiff()
		{
			if (data == null)
				return null;
			try
			{
				using (var input = new MemoryStream(data))
				using (var image = Image.FromStream(input))
				using (var output = new MemoryStream())
				{
					image.Save(output, ImageFormat.Tiff);
					return NSData.FromArray(output.ToArray());
				}
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		void SetData(byte[] bytes)
		{
			try
			{
				using (var input = new MemoryStream(bytes))
				using (var image = Image.FromStream(input))
				{
					data = bytes;
					Size = new CGSize(image.Width, image.Height);
				}
			}
			catch (ArgumentException)
			{
				data = null;
			}
		}
	}
}
