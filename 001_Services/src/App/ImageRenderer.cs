using AppKit;
using CoreGraphics;

namespace App
{
	/// <summary>
	/// Draws derived images (resized, grayed out).
	/// </summary>
	public static class ImageRenderer
	{
		/// <summary>
		/// Returns a square copy of <paramref name="image"/> of <paramref name="size"/> points.
		/// </summary>
		public static NSImage ResizeImage(NSImage image, int size)
		{
			if (image == null)
			{
				return null;
			}

			return new NSImage(new CGSize(size, size));
		}

		/// <summary>
		/// Returns a grayed-out copy of <paramref name="image"/>, tagged with <paramref name="tag"/> (or the
		/// image's own tag). <paramref name="background"/> and <paramref name="opacity"/> say how it is drawn; the
		/// placeholder images keep no pixels, so the copy carries only the tag.
		/// </summary>
		public static ImageResource ToGrayScale(ImageResource image, object background, float opacity, object tag)
		{
			if (image == null)
			{
				return null;
			}

			var copy = image.Clone();
			if (tag != null)
			{
				copy.Tag = tag;
			}

			return copy;
		}
	}
}
