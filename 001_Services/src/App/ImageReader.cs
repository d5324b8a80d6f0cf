using System;
using System.IO;

namespace App
{
	/// <summary>
	/// Reads images from streams. The size is read from the PNG, GIF, BMP or JPEG header; other data gives a
	/// 0 x 0 image that still keeps its bytes.
	/// </summary>
	public static class ImageReader
	{
		/// <summary>
		/// Reads the whole stream as an image.
		/// </summary>
		public static EncodedImage FromStream(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			byte[] data;
			using (var buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				data = buffer.ToArray();
			}

			int width, height;
			ReadSize(data, out width, out height);
			return new EncodedImage(data, width, height);
		}

		/// <summary>
		/// Reads the pixel size written in the header of an encoded image.
		/// </summary>
		internal static void ReadSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data == null)
			{
				return;
			}

			// PNG: signature, then the IHDR chunk with big-endian width and height.
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				width = BigEndian(data, 16);
				height = BigEndian(data, 20);
				return;
			}

			// GIF: "GIF8", then little-endian 16-bit width and height.
			if (data.Length >= 10 && data[0] == 0x47 && data[1] == 0x49 && data[2] == 0x46 && data[3] == 0x38)
			{
				width = data[6] | (data[7] << 8);
				height = data[8] | (data[9] << 8);
				return;
			}

			// BMP: "BM", then the info header with little-endian 32-bit width and height.
			if (data.Length >= 26 && data[0] == 0x42 && data[1] == 0x4D)
			{
				width = BitConverter.ToInt32(data, 18);
				height = Math.Abs(BitConverter.ToInt32(data, 22));
				return;
			}

			// JPEG: walk the segments up to a start-of-frame marker.
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				var i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					var marker = data[i + 1];
					var length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return;
					}

					i += 2 + length;
				}
			}
		}

		private static int BigEndian(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}
	}
}
