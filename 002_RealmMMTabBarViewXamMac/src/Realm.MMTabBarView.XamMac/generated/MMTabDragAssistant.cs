/*
 * Wraps an existing native drag assistant class, which the true flag on Register marks as a
 * wrapper rather than a new class. The class pointer and each selector handle are looked up once
 * by name and kept in static readonly fields. Every instance member then sends its message either
 * straight to this object or to the superclass implementation. Which path it takes depends on
 * IsDirectBinding, set in each constructor. Results that are native objects come back as managed
 * wrappers through Runtime.GetNSObject.
 */
using System;
using System.ComponentModel;

using Foundation;
using ObjCRuntime;

namespace Daldevel.MMTabBar
{
	[Register ("MMTabDragAssistant", true)]
	public partial class MMTabDragAssistant : NSObject
	{
		/// <summary>
		/// Returning the looked-up native class lets the base type allocate and dispatch against
		/// this class and not a generic NSObject.
		/// </summary>
		public override IntPtr ClassHandle { get { return class_ptr; } }
		static readonly IntPtr class_ptr = Class.GetHandle ("MMTabDragAssistant");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public MMTabDragAssistant () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MMTabDragAssistant (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MMTabDragAssistant (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// Cached once per process so each property read skips the selector lookup.
		/// </summary>
		static readonly IntPtr selDestinationTabBarHandle = Selector.GetHandle ("destinationTabBar");

		/// <summary>
		/// Read-only from managed code; the value is whatever the native object reports at the
		/// moment of the call.
		/// </summary>
		public virtual MMTabBarView DestinationTabBar {
			[Export ("destinationTabBar")]
			get {
				// GetNSObject turns the returned pointer into a managed wrapper and yields null
				// when the native side returns nil.
				MMTabBarView ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<MMTabBarView> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selDestinationTabBarHandle));
				} else {
					ret = Runtime.GetNSObject<MMTabBarView> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDestinationTabBarHandle));
				}
				return ret;
			}
		}

		static readonly IntPtr selFinishDragOfPasteboardItem_Handle = Selector.GetHandle ("finishDragOfPasteboardItem:");

		[Export ("finishDragOfPasteboardItem:")]
		public virtual void FinishDragOfPasteboardItem (MMTabPasteboardItem pasteboardItem)
		{
			// Checked before any message is sent, because reading Handle on a null argument would
			// fail inside the send instead.
			if (pasteboardItem == null)
				throw new ArgumentNullException ("pasteboardItem");
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selFinishDragOfPasteboardItem_Handle, pasteboardItem.Handle);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selFinishDragOfPasteboardItem_Handle, pasteboardItem.Handle);
			}
		}

		static readonly IntPtr selIsDraggingHandle = Selector.GetHandle ("isDragging");
		static readonly IntPtr selSetIsDragging_Handle = Selector.GetHandle ("setIsDragging:");

		/// <summary>
		/// Both accessors forward to the native getter and setter, so the value lives only on the
		/// native object.
		/// </summary>
		public virtual bool IsDragging {
			[Export ("isDragging")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.bool_objc_msgSend (this.Handle, selIsDraggingHandle);
				} else {
					return API.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsDraggingHandle);
				}
			}
			[Export ("setIsDragging:")]
			set {
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_bool (this.Handle, selSetIsDragging_Handle, value);
				} else {
					API.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsDragging_Handle, value);
				}
			}
		}

		/// <summary>
		/// Selector for the class method that hands back the shared instance.
		/// </summary>
		static readonly IntPtr selSharedDragAssistantHandle = Selector.GetHandle ("sharedDragAssistant");

		public static MMTabDragAssistant SharedDragAssistant {
			[Export ("sharedDragAssistant")]
			get {
				// Sent to the class pointer, not to an instance, so there is no IsDirectBinding
				// branch here.
				return Runtime.GetNSObject<MMTabDragAssistant> (API.Messaging.IntPtr_objc_msgSend (class_ptr, selSharedDragAssistantHandle));
			}
		}

		static readonly IntPtr selSourceTabBarHandle = Selector.GetHandle ("sourceTabBar");

		public virtual MMTabBarView SourceTabBar {
			[Export ("sourceTabBar")]
			get {
				// Same lookup as DestinationTabBar, but against the source selector.
				MMTabBarView ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<MMTabBarView> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selSourceTabBarHandle));
				} else {
					ret = Runtime.GetNSObject<MMTabBarView> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selSourceTabBarHandle));
				}
				return ret;
			}
		}
	}
}
