// Stand-in for macOS Foundation: a coder passed to initWithCoder: initializers.
using System;

namespace Foundation
{
	/// <summary>
	/// An archiver/unarchiver of objects.
	/// </summary>
	public class NSCoder : NSObject
	{
		public NSCoder()
		{
		}

		public NSCoder(IntPtr handle) : base(handle)
		{
		}
	}
}
