using System;
using System.Collections.Concurrent;
using System.IO;

namespace App
{
	/// <summary>
	/// Loads the program's images. The built-in icons are blank placeholders named after their key, made once
	/// and shared.
	/// </summary>
	public static class ImageLoader
	{
		private static readonly ConcurrentDictionary<string, ImageResource> images =
			new ConcurrentDictionary<string, ImageResource>(StringComparer.Ordinal);

		/// <summary>
		/// Returns the built-in icon named <paramref name="key"/> (see <see cref="ImageKey"/>).
		/// </summary>
		public static ImageResource LoadImage(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}

			return images.GetOrAdd(key, name => new NamedImage { Name = name });
		}

		/// <summary>
		/// Reads an image from a stream.
		/// </summary>
		public static ImageResource FromStream(Stream stream)
		{
			return ImageReader.FromStream(stream);
		}
	}
}
