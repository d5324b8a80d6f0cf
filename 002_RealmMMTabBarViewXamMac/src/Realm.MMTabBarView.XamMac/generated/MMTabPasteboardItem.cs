/*
 * Wraps a native pasteboard item subclass that stores a tab's source index for a drag. The class
 * pointer and both selectors are resolved once into static fields. The constructors pick direct or
 * superclass dispatch through IsDirectBinding, in the same pattern as the other bindings. Drag
 * handling passes items of this type to FinishDragOfPasteboardItem.
 */
using System;
using System.ComponentModel;

using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.MMTabBar
{
	// @interface MMTabPasteboardItem : NSPasteboardItem
	[Register ("MMTabPasteboardItem", true)]
	public partial class MMTabPasteboardItem : NSPasteboardItem
	{
		public override IntPtr ClassHandle { get { return class_ptr; } }
		static readonly IntPtr class_ptr = Class.GetHandle ("MMTabPasteboardItem");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public MMTabPasteboardItem () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MMTabPasteboardItem (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MMTabPasteboardItem (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// Setter and getter selectors are kept apart because the native property exposes them as
		/// two messages.
		/// </summary>
		static readonly IntPtr selSetSourceIndex_Handle = Selector.GetHandle ("setSourceIndex:");
		static readonly IntPtr selSourceIndexHandle = Selector.GetHandle ("sourceIndex");

		/// <summary>
		/// Passed as a 32-bit int both ways, so an index beyond that range cannot be carried.
		/// </summary>
		public virtual int SourceIndex {
			[Export ("sourceIndex")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.int_objc_msgSend (this.Handle, selSourceIndexHandle);
				} else {
					return API.Messaging.int_objc_msgSendSuper (this.SuperHandle, selSourceIndexHandle);
				}
			}
			[Export ("setSourceIndex:")]
			set {
				// A subclass from another assembly sends to the superclass implementation so its
				// own overrides are not re-entered.
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_int (this.Handle, selSetSourceIndex_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetSourceIndex_Handle, value);
				}
			}
		}
	}
}
