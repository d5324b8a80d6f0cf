// Stand-in for the macOS Objective-C runtime: the native side of an object. NSObject answers the root
// messages; the classes a binding in this process needs (MMTabBarView and its helpers) have small
// working implementations registered by class name.
using System;
using System.Collections.Generic;

namespace ObjCRuntime
{
	/// <summary>
	/// A native Objective-C instance: its handle, its class and the messages it answers.
	/// </summary>
	internal class NativeObject
	{
		static readonly Dictionary<string, Func<NativeObject>> factories = new Dictionary<string, Func<NativeObject>>
		{
			{ "MMTabBarView", () => new MMTabBarViewNative() },
			{ "MMTabDragAssistant", () => new MMTabDragAssistantNative() },
			{ "MMTabPasteboardItem", () => new MMTabPasteboardItemNative() },
		};

		/// <summary>
		/// Stored properties answered by their getter name and set by "set&lt;Name&gt;:".
		/// </summary>
		protected readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

		public IntPtr Handle { get; internal set; }

		public Class Class { get; private set; }

		/// <summary>
		/// A new instance of a class. A managed subclass registered under its own name gets the native
		/// implementation of the nearest bound class it derives from.
		/// </summary>
		internal static NativeObject Create(Class cls, Type managedType)
		{
			var native = CreateNamed(cls.Name);
			for (var type = managedType; native == null && type != null; type = type.BaseType)
				native = CreateNamed(Class.GetName(type));
			native = native ?? new NativeObject();
			native.Class = cls;
			return native;
		}

		static NativeObject CreateNamed(string name)
		{
			Func<NativeObject> factory;
			if (factories.TryGetValue(name, out factory))
				return factory();
			if (name.StartsWith("MM", StringComparison.Ordinal) && name.EndsWith("TabStyle", StringComparison.Ordinal))
				return new MMTabStyleNative();
			return null;
		}

		/// <summary>
		/// Creates and registers a native instance of the named class, as +alloc/-init would.
		/// </summary>
		internal static NativeObject New(string className)
		{
			return Runtime.Alloc(Class.GetHandle(className));
		}

		/// <summary>
		/// Class methods.
		/// </summary>
		internal static object SendToClass(Class cls, string selector, object[] args)
		{
			switch (selector)
			{
				case "class":
					return cls.Handle;
				case "sharedDragAssistant":
					if (cls.Name == "MMTabDragAssistant")
						return MMTabDragAssistantNative.Shared.Handle;
					break;
			}
			throw new InvalidOperationException(string.Format("+[{0} {1}]: unrecognized selector sent to class 0x{2:x}", cls.Name, selector, cls.Handle.ToInt64()));
		}

		/// <summary>
		/// Instance methods; subclasses answer their own and fall back to these.
		/// </summary>
		public virtual object Send(string selector, object[] args)
		{
			switch (selector)
			{
				case "init":
				case "initWithCoder:":
					return Handle;
				case "class":
					return Class.Handle;
				case "self":
					return Handle;
			}
			object result;
			if (TrySendProperty(selector, args, out result))
				return result;
			throw new InvalidOperationException(string.Format("-[{0} {1}]: unrecognized selector sent to instance 0x{2:x}", Class.Name, selector, Handle.ToInt64()));
		}

		bool TrySendProperty(string selector, object[] args, out object result)
		{
			result = null;
			if (Properties.ContainsKey(selector) && args.Length == 0)
			{
				result = Properties[selector];
				return true;
			}
			if (selector.Length > 4 && selector.StartsWith("set", StringComparison.Ordinal) && selector.EndsWith(":", StringComparison.Ordinal) && args.Length == 1)
			{
				var key = char.ToLowerInvariant(selector[3]) + selector.Substring(4, selector.Length - 5);
				object current;
				if (Properties.TryGetValue(key, out current))
				{
					Properties[key] = current == null ? args[0] : Convert.ChangeType(args[0], current.GetType());
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The handle of an object held weakly, or nil once it is gone.
		/// </summary>
		protected static IntPtr Weak(IntPtr handle)
		{
			return handle != IntPtr.Zero && (Runtime.LookupPeer(handle) != null || Runtime.LookupNative(handle) != null) ? handle : IntPtr.Zero;
		}

		protected static T Arg<T>(object[] args, int index) where T : Foundation.NSObject
		{
			var handle = (IntPtr)args[index];
			var value = Runtime.GetNSObject<T>(handle);
			if (value == null && handle != IntPtr.Zero)
				throw new InvalidOperationException(string.Format("Argument 0x{0:x} is not a live {1}.", handle.ToInt64(), typeof(T).Name));
			return value;
		}
	}
}
