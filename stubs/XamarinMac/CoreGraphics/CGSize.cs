// Stand-in for macOS CoreGraphics: a plain size value.
using System;

namespace CoreGraphics
{
	/// <summary>
	/// A width and a height.
	/// </summary>
	[Serializable]
	public struct CGSize
	{
		public static readonly CGSize Empty;

		public CGSize(nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}

		public nfloat Width { get; set; }

		public nfloat Height { get; set; }

		/// <inheritdoc/>
		public override string ToString()
		{
			return string.Format("{{Width={0}, Height={1}}}", Width, Height);
		}
	}
}
