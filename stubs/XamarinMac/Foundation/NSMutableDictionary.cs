// Stand-in for macOS Foundation: a mutable NSDictionary.
using System;

namespace Foundation
{
	/// <summary>
	/// A collection of objects by key that can be changed.
	/// </summary>
	public class NSMutableDictionary : NSDictionary
	{
		public NSMutableDictionary()
		{
		}

		/// <summary>
		/// Reads a property list file whose root is a dictionary.
		/// </summary>
		public NSMutableDictionary(string fileName) : base(fileName)
		{
		}

		public NSMutableDictionary(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Sets the object of a key, replacing any previous one.
		/// </summary>
		public void Add(NSObject key, NSObject value)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			if (value == null)
				throw new ArgumentNullException("value");
			Entries[key] = value;
		}

		/// <summary>
		/// Sets the object of a key; null removes the entry.
		/// </summary>
		public override void SetValueForKey(NSObject value, NSString key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			if (value == null)
				Entries.Remove(key);
			else
				Entries[key] = value;
		}
	}
}
