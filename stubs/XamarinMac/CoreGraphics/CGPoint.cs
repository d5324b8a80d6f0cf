// Stand-in for macOS CoreGraphics: plain point, size and rectangle values.
using System;

namespace CoreGraphics
{
	/// <summary>
	/// A point.
	/// </summary>
	[Serializable]
	public struct CGPoint
	{
		public static readonly CGPoint Empty;

		public CGPoint(nfloat x, nfloat y)
		{
			X = x;
			Y = y;
		}

		public nfloat X { get; set; }

		public nfloat Y { get; set; }

		/// <inheritdoc/>
		public override string ToString()
		{
			return string.Format("{{X={0}, Y={1}}}", X, Y);
		}
	}
}
