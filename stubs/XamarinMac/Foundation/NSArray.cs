// Stand-in for macOS Foundation: an NSArray is a plain object holding its items.
using System;
using System.Collections.Generic;
using ObjCRuntime;

namespace Foundation
{
	/// <summary>
	/// An ordered collection of objects.
	/// </summary>
	public class NSArray : NSObject
	{
		internal readonly List<NSObject> Items = new List<NSObject>();

		public NSArray()
		{
		}

		internal NSArray(IEnumerable<NSObject> items)
		{
			Items.AddRange(items);
		}

		public NSArray(IntPtr handle) : base(handle)
		{
			var peer = Runtime.LookupPeer(handle) as NSArray;
			if (peer != null)
				Items.AddRange(peer.Items);
		}

		/// <summary>
		/// An array of the given objects.
		/// </summary>
		public static NSArray FromNSObjects(params NSObject[] items)
		{
			return new NSArray(items);
		}

		/// <summary>
		/// The number of items.
		/// </summary>
		public int Count
		{
			get { return Items.Count; }
		}

		/// <summary>
		/// The items of the array behind a handle, as managed objects of type <typeparamref name="T"/>; null
		/// for a nil handle.
		/// </summary>
		public static T[] ArrayFromHandle<T>(IntPtr handle) where T : NSObject
		{
			if (handle == IntPtr.Zero)
				return null;
			var array = Runtime.GetNSObject<NSArray>(handle);
			if (array == null)
				return null;
			var result = new T[array.Items.Count];
			for (var i = 0; i < result.Length; i++)
			{
				var item = array.Items[i];
				result[i] = item as T ?? (item == null ? null : Runtime.GetNSObject<T>(item.Handle));
			}
			return result;
		}

		/// <inheritdoc/>
		public override string Description
		{
			get { return PropertyList.Describe(this, 0); }
		}
	}
}
