// Stand-in for the macOS Objective-C runtime: classes are interned names with a stable handle each.
using System;
using System.Collections.Generic;
using Foundation;

namespace ObjCRuntime
{
	/// <summary>
	/// An Objective-C class known to the runtime.
	/// </summary>
	public class Class
	{
		static readonly object sync = new object();
		static readonly Dictionary<string, Class> byName = new Dictionary<string, Class>();
		static readonly Dictionary<IntPtr, Class> byHandle = new Dictionary<IntPtr, Class>();

		Class(string name, IntPtr handle)
		{
			Name = name;
			Handle = handle;
		}

		/// <summary>
		/// The class name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The class handle.
		/// </summary>
		public IntPtr Handle { get; private set; }

		/// <summary>
		/// Returns the handle of the class with the given name, registering it on first use.
		/// </summary>
		public static IntPtr GetHandle(string name)
		{
			return Lookup(name).Handle;
		}

		internal static Class Lookup(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			lock (sync)
			{
				Class cls;
				if (!byName.TryGetValue(name, out cls))
				{
					cls = new Class(name, Runtime.NextHandle());
					byName.Add(name, cls);
					byHandle.Add(cls.Handle, cls);
				}
				return cls;
			}
		}

		internal static Class FromHandle(IntPtr handle)
		{
			lock (sync)
			{
				Class cls;
				byHandle.TryGetValue(handle, out cls);
				return cls;
			}
		}

		/// <summary>
		/// The Objective-C name a managed type is registered under: its [Register] name, else its own name.
		/// </summary>
		internal static string GetName(Type type)
		{
			foreach (RegisterAttribute attribute in type.GetCustomAttributes(typeof(RegisterAttribute), false))
			{
				if (!string.IsNullOrEmpty(attribute.Name))
					return attribute.Name;
			}
			return type.Name;
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return Name;
		}
	}
}
