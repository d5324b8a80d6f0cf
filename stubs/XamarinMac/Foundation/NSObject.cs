// Stand-in for macOS Foundation: NSObject is the managed peer of a native object in the stand-in
// Objective-C runtime (ObjCRuntime.Runtime); subclasses are plain objects that keep what is set on them.
using System;
using System.Collections.Generic;
using ObjCRuntime;

namespace Foundation
{
	/// <summary>
	/// The root of the Objective-C class hierarchy.
	/// </summary>
	public class NSObject : IDisposable
	{
		static readonly IntPtr selInitHandle = Selector.GetHandle("init");
		static readonly IntPtr selClassHandle = Selector.GetHandle("class");

		/// <summary>
		/// Serializes the work sent to the main thread: the stand-in process has no run loop, so the calling
		/// thread runs the action while holding the main thread.
		/// </summary>
		internal static readonly object MainThread = new object();

		/// <summary>
		/// Values set through key-value coding on this object.
		/// </summary>
		Dictionary<string, NSObject> keyedValues;

		/// <summary>
		/// Keeps the native object alive as long as its peer is (the retain a managed peer holds).
		/// </summary>
		NativeObject native;

		/// <summary>
		/// Creates a new native object and initializes it.
		/// </summary>
		public NSObject() : this(NSObjectFlag.Empty)
		{
			IsDirectBinding = true;
			InitializeHandle((IntPtr)LibObjC.objc_msgSend(Handle, selInitHandle), "init");
		}

		/// <summary>
		/// Allocates the native object only; the caller sends the initializer.
		/// </summary>
		protected NSObject(NSObjectFlag x)
		{
			native = Runtime.Alloc(Class.GetHandle(Class.GetName(GetType())), GetType());
			Handle = native.Handle;
			Runtime.RegisterPeer(this);
		}

		/// <summary>
		/// Wraps an existing native object; nil gives an object without a native side.
		/// </summary>
		public NSObject(IntPtr handle)
		{
			Handle = handle;
			if (handle != IntPtr.Zero)
			{
				native = Runtime.LookupNative(handle);
				Runtime.RegisterPeer(this);
			}
		}

		~NSObject()
		{
			Dispose(false);
		}

		/// <summary>
		/// The handle of the native object.
		/// </summary>
		public IntPtr Handle { get; private set; }

		/// <summary>
		/// The handle messages to the superclass implementation are sent to.
		/// </summary>
		public IntPtr SuperHandle
		{
			get { return Handle; }
		}

		/// <summary>
		/// True when the object is an instance of a bound type itself, not of a managed subclass.
		/// </summary>
		public bool IsDirectBinding { get; protected set; }

		/// <summary>
		/// The handle of the Objective-C class of the type.
		/// </summary>
		public virtual IntPtr ClassHandle
		{
			get { return Class.GetHandle(Class.GetName(GetType())); }
		}

		/// <summary>
		/// The Objective-C class of the native object.
		/// </summary>
		public Class Class
		{
			get { return Handle == IntPtr.Zero ? null : Class.FromHandle((IntPtr)LibObjC.objc_msgSend(Handle, selClassHandle)); }
		}

		/// <summary>
		/// A textual description of the object.
		/// </summary>
		public virtual string Description
		{
			get { return string.Format("<{0}: 0x{1:x}>", Handle == IntPtr.Zero ? GetType().Name : Class.Name, Handle.ToInt64()); }
		}

		/// <summary>
		/// Takes the handle an initializer returned.
		/// </summary>
		protected void InitializeHandle(IntPtr handle, string initSelector)
		{
			if (handle == IntPtr.Zero)
				throw new Exception(string.Format("Could not initialize an instance of the type '{0}': the native '{1}' method returned nil.", GetType().FullName, initSelector));
			if (handle == Handle)
				return;
			Runtime.UnregisterPeer(this, Handle);
			Handle = handle;
			native = Runtime.LookupNative(handle);
			Runtime.RegisterPeer(this);
		}

		/// <summary>
		/// Takes the handle an initializer returned.
		/// </summary>
		protected void InitializeHandle(IntPtr handle)
		{
			InitializeHandle(handle, "init*");
		}

		/// <summary>
		/// Wraps a managed value: strings become NSString, numbers and booleans NSNumber, byte arrays NSData,
		/// dates NSDate; an NSObject is returned as is.
		/// </summary>
		public static NSObject FromObject(object obj)
		{
			if (obj == null)
				return null;
			var nsObject = obj as NSObject;
			if (nsObject != null)
				return nsObject;
			var text = obj as string;
			if (text != null)
				return new NSString(text);
			var bytes = obj as byte[];
			if (bytes != null)
				return NSData.FromArray(bytes);
			if (obj is DateTime)
				return NSDate.FromDateTime((DateTime)obj);
			if (obj is bool || obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long || obj is ulong || obj is float || obj is double || obj is decimal)
				return NSNumber.FromValue(obj);
			throw new ArgumentException(string.Format("Can not wrap a {0} in an NSObject.", obj.GetType().FullName), "obj");
		}

		/// <summary>
		/// Runs an action on the main thread and waits for it.
		/// </summary>
		public void InvokeOnMainThread(Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			lock (MainThread)
			{
				action();
			}
		}

		/// <summary>
		/// Sets the value of a key (key-value coding).
		/// </summary>
		public virtual void SetValueForKey(NSObject value, NSString key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			lock (this)
			{
				if (keyedValues == null)
					keyedValues = new Dictionary<string, NSObject>();
				keyedValues[key.ToString()] = value;
			}
		}

		/// <summary>
		/// The value of a key (key-value coding); null when none was set.
		/// </summary>
		public virtual NSObject ValueForKey(NSString key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			lock (this)
			{
				NSObject value;
				return keyedValues != null && keyedValues.TryGetValue(key.ToString(), out value) ? value : null;
			}
		}

		/// <summary>
		/// Releases the native object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the native object.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (Handle == IntPtr.Zero)
				return;
			Runtime.UnregisterPeer(this, Handle);
			native = null;
			Handle = IntPtr.Zero;
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return Description;
		}
	}
}
