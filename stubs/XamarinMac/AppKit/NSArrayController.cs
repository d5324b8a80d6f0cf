// Stand-in for macOS AppKit: an array controller is a plain object that keeps its content objects.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A controller of an array of objects.
	/// </summary>
	public class NSArrayController : NSObject
	{
		readonly List<NSObject> content = new List<NSObject>();

		public NSArrayController()
		{
		}

		public NSArrayController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Appends an object.
		/// </summary>
		public void AddObject(NSObject aObject)
		{
			if (aObject == null)
				throw new ArgumentNullException("aObject");
			content.Add(aObject);
		}

		/// <summary>
		/// The objects in their arranged order.
		/// </summary>
		public NSObject[] ArrangedObjects()
		{
			return content.ToArray();
		}

		/// <summary>
		/// Removes the object at an index of the arranged objects.
		/// </summary>
		public void RemoveAt(nint index)
		{
			content.RemoveAt((int)index);
		}
	}
}
