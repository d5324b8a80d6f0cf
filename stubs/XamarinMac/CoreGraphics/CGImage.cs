// Stand-in for macOS CoreGraphics: a bitmap image holding decoded pixels (System.Drawing).
using System;
using System.Drawing;

namespace CoreGraphics
{
	/// <summary>
	/// A bitmap image.
	/// </summary>
	public class CGImage : IDisposable
	{
		internal readonly Bitmap Bitmap;

		internal CGImage(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public int Width
		{
			get { return Bitmap.Width; }
		}

		public int Height
		{
			get { return Bitmap.Height; }
		}

		public void Dispose()
		{
			Bitmap.Dispose();
		}
	}
}
