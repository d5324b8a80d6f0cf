// Stand-in for the macOS Objective-C runtime: selectors are interned names with a stable handle each.
using System;
using System.Collections.Generic;

namespace ObjCRuntime
{
	/// <summary>
	/// An Objective-C selector: a message name the runtime dispatches on.
	/// </summary>
	public class Selector
	{
		static readonly object sync = new object();
		static readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr>();
		static readonly Dictionary<IntPtr, string> names = new Dictionary<IntPtr, string>();

		/// <summary>
		/// Returns the handle of the selector with the given name, registering it on first use.
		/// </summary>
		public static IntPtr GetHandle(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			lock (sync)
			{
				IntPtr handle;
				if (!handles.TryGetValue(name, out handle))
				{
					handle = Runtime.NextHandle();
					handles.Add(name, handle);
					names.Add(handle, name);
				}
				return handle;
			}
		}

		internal static string GetName(IntPtr handle)
		{
			lock (sync)
			{
				string name;
				if (!names.TryGetValue(handle, out name))
					throw new ArgumentException(string.Format("0x{0:x} is not a selector handle.", handle.ToInt64()), "handle");
				return name;
			}
		}
	}
}
