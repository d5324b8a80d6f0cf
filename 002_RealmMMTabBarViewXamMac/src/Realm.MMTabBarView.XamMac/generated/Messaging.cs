using System;
using System.Reflection;

using ObjCRuntime;

namespace Daldevel.MMTabBar.API
{
	/// <summary>
	/// The binding's message send entry points, one per signature the bound members use. Each sends the
	/// message through the Objective-C runtime (objc_msgSend / objc_msgSendSuper) and converts the result.
	/// </summary>
	static class Messaging
	{
		/// <summary>
		/// The binding assembly; instances of its own types are direct bindings.
		/// </summary>
		internal static readonly Assembly this_assembly = typeof (Messaging).Assembly;

		#region objc_msgSend

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return ToIntPtr (LibObjC.objc_msgSend (receiver, selector));
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return ToIntPtr (LibObjC.objc_msgSend (receiver, selector, arg1));
		}

		public static uint UInt32_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToUInt32 (LibObjC.objc_msgSend (receiver, selector) ?? 0u);
		}

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToBoolean (LibObjC.objc_msgSend (receiver, selector) ?? false);
		}

		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToInt32 (LibObjC.objc_msgSend (receiver, selector) ?? 0);
		}

		public static float float_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToSingle (LibObjC.objc_msgSend (receiver, selector) ?? 0f);
		}

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			LibObjC.objc_msgSend (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			LibObjC.objc_msgSend (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			LibObjC.objc_msgSend (receiver, selector, arg1);
		}

		#endregion

		#region objc_msgSendSuper

		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return ToIntPtr (LibObjC.objc_msgSendSuper (receiver, selector));
		}

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return ToIntPtr (LibObjC.objc_msgSendSuper (receiver, selector, arg1));
		}

		public static uint UInt32_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToUInt32 (LibObjC.objc_msgSendSuper (receiver, selector) ?? 0u);
		}

		public static bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToBoolean (LibObjC.objc_msgSendSuper (receiver, selector) ?? false);
		}

		public static int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToInt32 (LibObjC.objc_msgSendSuper (receiver, selector) ?? 0);
		}

		public static float float_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Convert.ToSingle (LibObjC.objc_msgSendSuper (receiver, selector) ?? 0f);
		}

		public static void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			LibObjC.objc_msgSendSuper (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			LibObjC.objc_msgSendSuper (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			LibObjC.objc_msgSendSuper (receiver, selector, arg1);
		}

		#endregion

		static IntPtr ToIntPtr (object result)
		{
			return result == null ? IntPtr.Zero : (IntPtr)result;
		}
	}
}
