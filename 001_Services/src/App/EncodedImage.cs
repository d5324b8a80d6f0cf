namespace App
{
	/// <summary>
	/// An image decoded from data (an entry's own icon): its encoded bytes and its size in pixels.
	/// </summary>
	public class EncodedImage : TaggedImage, IImageSource, IIconProvider
	{
		/// <summary>
		/// Creates an image from its encoded bytes and its size.
		/// </summary>
		public EncodedImage(byte[] data, int width, int height)
		{
			this.Data = data ?? new byte[0];
			this.Width = width;
			this.Height = height;
		}

		/// <summary>
		/// The encoded image.
		/// </summary>
		public byte[] Data { get; private set; }

		/// <summary>
		/// The width in pixels.
		/// </summary>
		public int Width { get; private set; }

		/// <summary>
		/// The height in pixels.
		/// </summary>
		public int Height { get; private set; }

		/// <summary>
		/// The image decoded for drawing.
		/// </summary>
		public AppKit.NSImage Icon => AppKit.NSImage.FromStream(new System.IO.MemoryStream(this.Data));
	}
}
