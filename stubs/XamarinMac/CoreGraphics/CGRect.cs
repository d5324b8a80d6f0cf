// Stand-in for macOS CoreGraphics: a plain rectangle value.
using System;

namespace CoreGraphics
{
	/// <summary>
	/// A rectangle: an origin and a size.
	/// </summary>
	[Serializable]
	public struct CGRect
	{
		public static readonly CGRect Empty;

		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
		{
			Location = new CGPoint(x, y);
			Size = new CGSize(width, height);
		}

		public CGRect(CGPoint location, CGSize size)
		{
			Location = location;
			Size = size;
		}

		public CGPoint Location { get; set; }

		public CGSize Size { get; set; }

		public nfloat X
		{
			get { return Location.X; }
		}

		public nfloat Y
		{
			get { return Location.Y; }
		}

		public nfloat Width
		{
			get { return Size.Width; }
		}

		public nfloat Height
		{
			get { return Size.Height; }
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return string.Format("{{X={0}, Y={1}, Width={2}, Height={3}}}", X, Y, Width, Height);
		}
	}
}
