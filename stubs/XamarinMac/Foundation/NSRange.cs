// Stand-in for macOS Foundation: a range of characters or items.
namespace Foundation
{
	/// <summary>
	/// A location and a length.
	/// </summary>
	public struct NSRange
	{
		public NSRange(nint start, nint len)
		{
			Location = start;
			Length = len;
		}

		/// <summary>
		/// The first index.
		/// </summary>
		public nint Location;

		/// <summary>
		/// The number of indexes.
		/// </summary>
		public nint Length;
	}
}
