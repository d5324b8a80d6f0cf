// Stand-in for macOS Foundation: an NSDictionary is a plain object holding its entries; it reads and
// writes property list files.
using System;
using System.Collections.Generic;
using ObjCRuntime;

namespace Foundation
{
	/// <summary>
	/// A collection of objects by key.
	/// </summary>
	public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
	{
		internal readonly Dictionary<NSObject, NSObject> Entries = new Dictionary<NSObject, NSObject>();

		public NSDictionary()
		{
		}

		/// <summary>
		/// Reads a property list file whose root is a dictionary.
		/// </summary>
		public NSDictionary(string fileName)
		{
			var root = PropertyList.ReadFile(fileName) as NSDictionary;
			if (root == null)
				throw new Exception("Could not initialize an instance of the type 'Foundation.NSDictionary': the native 'initWithContentsOfFile:' method returned nil.");
			foreach (var entry in root.Entries)
				Entries.Add(entry.Key, entry.Value);
		}

		public NSDictionary(IntPtr handle) : base(handle)
		{
			var peer = Runtime.LookupPeer(handle) as NSDictionary;
			if (peer != null)
			{
				foreach (var entry in peer.Entries)
					Entries.Add(entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// Reads a property list file whose root is a dictionary; null when it is missing or is not one.
		/// </summary>
		public static NSDictionary FromFile(string path)
		{
			return PropertyList.ReadFile(path) as NSDictionary;
		}

		/// <summary>
		/// A dictionary of one entry.
		/// </summary>
		public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			if (key == null)
				throw new ArgumentNullException("key");
			var result = new NSDictionary();
			result.Entries.Add(key, obj);
			return result;
		}

		/// <summary>
		/// The number of entries.
		/// </summary>
		public int Count
		{
			get { return Entries.Count; }
		}

		/// <summary>
		/// Whether the dictionary has an entry for a key.
		/// </summary>
		public bool ContainsKey(NSObject key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			return Entries.ContainsKey(key);
		}

		/// <summary>
		/// Looks a key up.
		/// </summary>
		public bool TryGetValue(NSObject key, out NSObject value)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			return Entries.TryGetValue(key, out value);
		}

		/// <summary>
		/// The object for a key; null when there is none.
		/// </summary>
		public override NSObject ValueForKey(NSString key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			NSObject value;
			return Entries.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// The entries.
		/// </summary>
		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator()
		{
			return Entries.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Writes the dictionary as an XML property list; with <paramref name="useAuxiliaryFile"/> it is written
		/// to a temporary file first and then moved into place.
		/// </summary>
		public bool WriteToFile(string path, bool useAuxiliaryFile)
		{
			return PropertyList.WriteFile(this, path, useAuxiliaryFile);
		}

		/// <summary>
		/// The entries in property list text form.
		/// </summary>
		public override string Description
		{
			get { return PropertyList.Describe(this, 0); }
		}
	}
}
