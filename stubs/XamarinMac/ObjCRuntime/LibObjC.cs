// Stand-in for the macOS Objective-C runtime library (libobjc.dylib): objc_msgSend and
// objc_msgSendSuper dispatch by selector name to the native objects in the handle table.
using System;

namespace ObjCRuntime
{
	/// <summary>
	/// Message sending entry points of the Objective-C runtime.
	/// </summary>
	public static class LibObjC
	{
		/// <summary>
		/// Sends a message to an instance or a class; returns the result (an IntPtr for objects, null for void
		/// or for a message to nil).
		/// </summary>
		public static object objc_msgSend(IntPtr receiver, IntPtr selector, params object[] args)
		{
			var name = Selector.GetName(selector);
			if (receiver == IntPtr.Zero)
				return null;
			var cls = Class.FromHandle(receiver);
			if (cls != null)
				return NativeObject.SendToClass(cls, name, args ?? new object[0]);
			var native = Runtime.LookupNative(receiver);
			if (native == null)
				throw new InvalidOperationException(string.Format("Message '{0}' sent to released or unknown object 0x{1:x}.", name, receiver.ToInt64()));
			return native.Send(name, args ?? new object[0]);
		}

		/// <summary>
		/// Sends a message to the superclass implementation. Each native class of this runtime has a single
		/// implementation that managed subclasses inherit, so the message reaches the same native object.
		/// </summary>
		public static object objc_msgSendSuper(IntPtr super, IntPtr selector, params object[] args)
		{
			return objc_msgSend(super, selector, args);
		}
	}
}
