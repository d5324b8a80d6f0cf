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

		[ThreadStatic]
		static Bitmap focusCanvas;

		readonly List<NSImageRep> representations = new List<NSImageRep>();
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
		/// The name of the image.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The image's pixels: its data, else its largest bitmap representation; null when it has none.
		/// </summary>
		public CGImage CGImage
		{
			get
			{
				var rep = BestRepresentation(new CGRect(0, 0, Size.Width, Size.Height), null, null) as NSBitmapImageRep;
				return rep == null ? null : new CGImage(new Bitmap(rep.Bitmap));
			}
		}

		/// <summary>
		/// The image read from a stream; null when the data is not an image.
		/// </summary>
		public static NSImage FromStream(Stream stream)
		{
			using (var buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				var image = new NSImage(buffer.ToArray());
				return image.data == null ? null : image;
			}
		}

		/// <summary>
		/// Adds a representation (a rendition at another resolution ...).
		/// </summary>
		public void AddRepresentation(NSImageRep imageRep)
		{
			representations.Add(imageRep);
		}

		/// <summary>
		/// The representations added to the image.
		/// </summary>
		public NSImageRep[] Representations()
		{
			return representations.ToArray();
		}

		/// <summary>
		/// The representation to draw in a rectangle: the one with the most pixels (of the image data when no
		/// representation was added); null when the image has no content.
		/// </summary>
		public NSImageRep BestRepresentation(CGRect rect, NSGraphicsContext referenceContext, NSDictionary hints)
		{
			NSImageRep best = null;
			foreach (var rep in representations)
			{
				var bitmap = rep as NSBitmapImageRep;
				var bestBitmap = best as NSBitmapImageRep;
				if (best == null || (bitmap != null && (bestBitmap == null || bitmap.Bitmap.Width * bitmap.Bitmap.Height > bestBitmap.Bitmap.Width * bestBitmap.Bitmap.Height)))
					best = rep;
			}
			return best ?? (data == null ? null : NSImageRep.ImageRepFromData(NSData.FromArray(data)));
		}

		/// <summary>
		/// Makes the image the destination of drawing, on a blank canvas of its size.
		/// </summary>
		public void LockFocus()
		{
			focusCanvas = new Bitmap(Math.Max(1, (int)Size.Width), Math.Max(1, (int)Size.Height));
		}

		/// <summary>
		/// Ends drawing: what was drawn becomes the image's content.
		/// </summary>
		public void UnlockFocus()
		{
			using (var canvas = focusCanvas)
			using (var output = new MemoryStream())
			{
				focusCanvas = null;
				canvas.Save(output, ImageFormat.Png);
				data = output.ToArray();
			}
		}

		internal static bool DrawInFocus(Bitmap bitmap, CGRect rect)
		{
			if (focusCanvas == null)
				return false;
			using (var graphics = Graphics.FromImage(focusCanvas))
				graphics.DrawImage(bitmap, (float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
			return true;
		}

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
			var copy = new NSImage { Size = Size, Name = Name };
			copy.data = data;
			copy.representations.AddRange(representations);
			return copy;
		}

		/// <summary>
		/// The image as TIFF data; null when it has no content.
		/// </summary>
		public NSData AsTiff()
		{
			var rep = data == null ? BestRepresentation(CGRect.Empty, null, null) as NSBitmapImageRep : null;
			if (data == null && rep == null)
				return null;
			try
			{
				using (var input = new MemoryStream(data ?? new byte[0]))
				using (var image = rep != null ? new Bitmap(rep.Bitmap) : Image.FromStream(input))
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
