// Stand-in for the macOS Objective-C runtime: a handle table that maps IntPtr handles to native
// objects and to their managed peers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Foundation;

namespace ObjCRuntime
{
	/// <summary>
	/// The bridge between native handles and managed objects.
	/// </summary>
	public static class Runtime
	{
		static readonly object sync = new object();
		static readonly Dictionary<IntPtr, WeakReference> natives = new Dictionary<IntPtr, WeakReference>();
		static readonly Dictionary<IntPtr, WeakReference> peers = new Dictionary<IntPtr, WeakReference>();
		static long lastHandle = 0x10000;
		static int sweepAt = 1024;

		/// <summary>
		/// Returns the managed object for a handle, creating an <see cref="NSObject"/> wrapper when the native
		/// object has no managed peer yet; null for a nil or released handle.
		/// </summary>
		public static NSObject GetNSObject(IntPtr handle)
		{
			return GetNSObject<NSObject>(handle);
		}

		/// <summary>
		/// Returns the managed object of type <typeparamref name="T"/> for a handle, creating a wrapper of that
		/// type when the native object has no managed peer of it yet; null for a nil or released handle.
		/// </summary>
		public static T GetNSObject<T>(IntPtr handle) where T : NSObject
		{
			if (handle == IntPtr.Zero)
				return null;
			var peer = LookupPeer(handle) as T;
			if (peer != null)
				return peer;
			if (LookupNative(handle) == null)
				return null;
			var ctor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr) }, null);
			if (ctor == null)
				throw new InvalidOperationException(string.Format("Could not create a managed peer of type '{0}' for 0x{1:x}: it has no (IntPtr) constructor.", typeof(T).FullName, handle.ToInt64()));
			return (T)ctor.Invoke(new object[] { handle });
		}

		internal static IntPtr NextHandle()
		{
			return new IntPtr(Interlocked.Add(ref lastHandle, 16));
		}

		/// <summary>
		/// Allocates a native instance of a class (the runtime's +alloc).
		/// </summary>
		internal static NativeObject Alloc(IntPtr classHandle, Type managedType = null)
		{
			var cls = Class.FromHandle(classHandle);
			if (cls == null)
				throw new ArgumentException(string.Format("0x{0:x} is not a class handle.", classHandle.ToInt64()), "classHandle");
			var native = NativeObject.Create(cls, managedType);
			native.Handle = NextHandle();
			lock (sync)
			{
				natives[native.Handle] = new WeakReference(native);
				SweepIfNeeded();
			}
			return native;
		}

		internal static NativeObject LookupNative(IntPtr handle)
		{
			lock (sync)
			{
				WeakReference reference;
				return natives.TryGetValue(handle, out reference) ? reference.Target as NativeObject : null;
			}
		}

		internal static NSObject LookupPeer(IntPtr handle)
		{
			lock (sync)
			{
				WeakReference reference;
				return peers.TryGetValue(handle, out reference) ? reference.Target as NSObject : null;
			}
		}

		/// <summary>
		/// Makes a managed object the peer of its handle unless a live peer is already registered.
		/// </summary>
		internal static void RegisterPeer(NSObject peer)
		{
			lock (sync)
			{
				WeakReference reference;
				if (peers.TryGetValue(peer.Handle, out reference) && reference.Target != null)
					return;
				peers[peer.Handle] = new WeakReference(peer);
			}
		}

		internal static void UnregisterPeer(NSObject peer, IntPtr handle)
		{
			lock (sync)
			{
				WeakReference reference;
				if (peers.TryGetValue(handle, out reference) && (reference.Target == null || reference.Target == peer))
					peers.Remove(handle);
			}
		}

		/// <summary>
		/// Native objects live as long as something references them (their peers, other native objects);
		/// drops the table entries of those that were collected.
		/// </summary>
		static void SweepIfNeeded()
		{
			if (natives.Count < sweepAt)
				return;
			foreach (var table in new[] { natives, peers })
			{
				var dead = new List<IntPtr>();
				foreach (var pair in table)
				{
					if (!pair.Value.IsAlive)
						dead.Add(pair.Key);
				}
				foreach (var handle in dead)
					table.Remove(handle);
			}
			sweepAt = Math.Max(1024, natives.Count * 2);
		}
	}
}
