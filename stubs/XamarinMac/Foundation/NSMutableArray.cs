// Stand-in for macOS Foundation: a mutable NSArray.
using System;

namespace Foundation
{
	/// <summary>
	/// An ordered collection of objects that can be added to.
	/// </summary>
	public class NSMutableArray : NSArray
	{
		public NSMutableArray()
		{
		}

		public NSMutableArray(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Appends an object.
		/// </summary>
		public void Add(NSObject obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			Items.Add(obj);
		}
	}
}
