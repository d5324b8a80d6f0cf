/*
 * Wraps a native Objective-C view class registered as "MMTabBarView" so managed code can create
 * it, call its tab methods, and read or write its configuration properties. Every member works the
 * same way. It checks IsDirectBinding, then sends a cached selector with objc_msgSend to this
 * object's Handle, or with objc_msgSendSuper to SuperHandle when the instance is a managed
 * subclass from another assembly. Returned object pointers become managed wrappers through
 * Runtime.GetNSObject. Selector and class handles are resolved once into static readonly fields
 * that all instances share.
 */
using System;
using System.ComponentModel;
using ObjCRuntime;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.MMTabBar {
	using API;

	/// <summary>
	/// The second argument marks this type as a wrapper around an existing native class, so the
	/// runtime binds to "MMTabBarView" rather than registering a new Objective-C class for it.
	/// </summary>
	[Register("MMTabBarView", true)]
	public class MMTabBarView : NSView
	{
		/// <summary>
		/// Managed subclasses and the runtime use this to find the native class. It comes from
		/// class_ptr, which is resolved by name once when the type is initialised.
		/// </summary>
		public override IntPtr ClassHandle { get { return class_ptr; } }

		/// <summary>
		/// Passing NSObjectFlag.Empty to the base stops NSView from running its own init, so this
		/// constructor can send init itself and record the resulting native object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("init")]
		public MMTabBarView() : base(NSObjectFlag.Empty)
		{
			// True only when the runtime type is defined in the same assembly as Messaging, for
			// example a plain MMTabBarView. A subclass from an application assembly gets false,
			// and every later call on it goes through the super path.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// Direct path: init is sent straight to the allocated object. InitializeHandle
				// stores the returned pointer, and "init" names the selector if that step reports
				// a failure.
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				// Subclass path: init is sent to the superclass implementation through
				// SuperHandle. If a subclass exported its own init, a plain send here would
				// dispatch back into that managed override instead of the native initialiser.
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Used when the view is decoded from an archive such as a nib. The coder's native handle
		/// is passed through unchanged as the single argument of initWithCoder:.
		/// </summary>
		[DesignatedInitializer]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("initWithCoder:")]
		public MMTabBarView(NSCoder coder) : base(NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// Same split as the default constructor, but the message carries one pointer
				// argument, coder.Handle, after the selector.
				InitializeHandle (Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, Selector.GetHandle ("initWithCoder:"), coder.Handle), "initWithCoder:");
			}
		}

		/// <summary>
		/// Allocates no native object and sends no init. It only records the binding mode, leaving
		/// initialisation to the subclass that calls it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MMTabBarView (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native instance that already exists, such as one returned through
		/// Runtime.GetNSObject. No message is sent; only the binding mode is recorded.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MMTabBarView (System.IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// The count comes back through the 32-bit unsigned send variant and is returned as is,
		/// without caching, so each call queries the native view again.
		/// </summary>
		[Export("numberOfTabViewItems")]
		public virtual uint NumberOfTabViewItems ()
		{
			if (IsDirectBinding) {
				return Messaging.UInt32_objc_msgSend (this.Handle, selNumberOfTabViewItemsHandle);
			} else {
				return Messaging.UInt32_objc_msgSendSuper (this.SuperHandle, selNumberOfTabViewItemsHandle);
			}
		}

		/// <summary>
		/// The null check runs before anItem.Handle is read. A null argument therefore raises
		/// ArgumentNullException and no message reaches the native view.
		/// </summary>
		[Export("removeTabViewItem:")]
		public virtual void RemoveTabViewItem (NSTabViewItem anItem)
		{
			if (anItem == null)
				throw new ArgumentNullException ("anItem");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selRemoveTabViewItem_Handle, anItem.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selRemoveTabViewItem_Handle, anItem.Handle);
			}
		}

		/// <summary>
		/// Same guard as RemoveTabViewItem. The item's handle is the only argument of
		/// selectTabViewItem:.
		/// </summary>
		[Export("selectTabViewItem:")]
		public virtual void SelectTabViewItem (NSTabViewItem anItem)
		{
			if (anItem == null)
				throw new ArgumentNullException ("anItem");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selSelectTabViewItem_Handle, anItem.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSelectTabViewItem_Handle, anItem.Handle);
			}
		}

		/// <summary>
		/// Runtime.GetNSObject returns the existing managed wrapper for the returned pointer or
		/// creates a new one. A zero pointer yields null, so callers must handle a null button.
		/// </summary>
		[Export("selectedAttachedButton")]
		public virtual NSButton SelectedAttachedButton ()
		{
			if (IsDirectBinding) {
				return Runtime.GetNSObject<NSButton> (Messaging.IntPtr_objc_msgSend (this.Handle, selSelectedAttachedButtonHandle));
			} else {
				return Runtime.GetNSObject<NSButton> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selSelectedAttachedButtonHandle));
			}
		}

		/// <summary>
		/// Like SelectedAttachedButton, this can return null when the native side reports no
		/// selected item, for example with zero tabs.
		/// </summary>
		[Export("selectedTabViewItem")]
		public virtual NSTabViewItem SelectedTabViewItem ()
		{
			if (IsDirectBinding) {
				return Runtime.GetNSObject<NSTabViewItem> (Messaging.IntPtr_objc_msgSend (this.Handle, selSelectedTabViewItemHandle));
			} else {
				return Runtime.GetNSObject<NSTabViewItem> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selSelectedTabViewItemHandle));
			}
		}

		/// <summary>
		/// Sends setStyleNamed:, not setStyle:. It selects a style by its name string, while the
		/// Style property setter below takes a style object. A null name throws before sending.
		/// </summary>
		[Export("setStyleNamed:")]
		public virtual void SetStyle (NSString name)
		{
			if (name == null)
				throw new ArgumentNullException ("name");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetStyleNamed_Handle, name.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetStyleNamed_Handle, name.Handle);
			}
		}

		/// <summary>
		/// Each boolean property below follows this shape. The getter uses the bool send variant,
		/// the setter passes value as the single bool argument, and nothing is cached on the
		/// managed side.
		/// </summary>
		[Export("allowsBackgroundTabClosing")]
		public virtual bool AllowsBackgroundTabClosing {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selAllowsBackgroundTabClosingHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selAllowsBackgroundTabClosingHandle);
				}
			}

			// The setter carries its own Export attribute because the native setter selector
			// differs from the getter name by the set prefix and trailing colon.
			[Export("setAllowsBackgroundTabClosing:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetAllowsBackgroundTabClosing_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetAllowsBackgroundTabClosing_Handle, value);
				}
			}
		}

		[Export("allowsScrubbing")]
		public virtual bool AllowsScrubbing {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selAllowsScrubbingHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selAllowsScrubbingHandle);
				}
			}

			[Export("setAllowsScrubbing:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetAllowsScrubbing_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetAllowsScrubbing_Handle, value);
				}
			}
		}

		[Export("automaticallyAnimates")]
		public virtual bool AutomaticallyAnimates {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selAutomaticallyAnimatesHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selAutomaticallyAnimatesHandle);
				}
			}

			[Export("setAutomaticallyAnimates:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetAutomaticallyAnimates_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetAutomaticallyAnimates_Handle, value);
				}
			}
		}

		/// <summary>
		/// The three width properties move plain 32-bit ints in both directions. No check is made
		/// here that min does not exceed optimum or max, so any int, including negatives, is
		/// forwarded as is.
		/// </summary>
		[Export("buttonMaxWidth")]
		public virtual int ButtonMaxWidth {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selButtonMaxWidthHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selButtonMaxWidthHandle);
				}
			}

			[Export("setButtonMaxWidth:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetButtonMaxWidth_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetButtonMaxWidth_Handle, value);
				}
			}
		}

		[Export("buttonMinWidth")]
		public virtual int ButtonMinWidth {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selButtonMinWidthHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selButtonMinWidthHandle);
				}
			}

			[Export("setButtonMinWidth:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetButtonMinWidth_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetButtonMinWidth_Handle, value);
				}
			}
		}

		[Export("buttonOptimumWidth")]
		public virtual int ButtonOptimumWidth {
			get {
				if (IsDirectBinding) {
					return Messaging.int_objc_msgSend (this.Handle, selButtonOptimumWidthHandle);
				} else {
					return Messaging.int_objc_msgSendSuper (this.SuperHandle, selButtonOptimumWidthHandle);
				}
			}

			[Export("setButtonOptimumWidth:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetButtonOptimumWidth_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetButtonOptimumWidth_Handle, value);
				}
			}
		}

		[Export("canCloseOnlyTab")]
		public virtual bool CanCloseOnlyTab {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selCanCloseOnlyTabHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selCanCloseOnlyTabHandle);
				}
			}

			[Export("setCanCloseOnlyTab:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetCanCloseOnlyTab_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetCanCloseOnlyTab_Handle, value);
				}
			}
		}

		/// <summary>
		/// Typed view over WeakDelegate. The as cast yields null when the native delegate is some
		/// object that is not an MMTabBarViewDelegate, even though WeakDelegate itself is non-null.
		/// Setting goes through WeakDelegate, so the same reference tracking applies.
		/// </summary>
		public MMTabBarViewDelegate Delegate {
			get { return WeakDelegate as MMTabBarViewDelegate; }
			set { WeakDelegate = value; }
		}

		[Export("disableTabClose")]
		public virtual bool DisableTabClose {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selDisableTabCloseHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selDisableTabCloseHandle);
				}
			}

			[Export("setDisableTabClose:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDisableTabClose_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDisableTabClose_Handle, value);
				}
			}
		}

		[Export("hasBoldSelection")]
		public virtual bool HasBoldSelection {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selHasBoldSelectionHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selHasBoldSelectionHandle);
				}
			}

			[Export("setHasBoldSelection:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetHasBoldSelection_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetHasBoldSelection_Handle, value);
				}
			}
		}

		[Export("hideForSingleTab")]
		public virtual bool HideForSingleTab {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selHideForSingleTabHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selHideForSingleTabHandle);
				}
			}

			[Export("setHideForSingleTab:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetHideForSingleTab_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetHideForSingleTab_Handle, value);
				}
			}
		}

		/// <summary>
		/// Read-only: there is no setter and no set selector field. The value is read through the
		/// float send variant.
		/// </summary>
		[Export ("leftMargin")]
		public virtual float LeftMargin {
			get {
				if (IsDirectBinding) {
					return Messaging.float_objc_msgSend (this.Handle, selLeftMarginHandle);
				} else {
					return Messaging.float_objc_msgSendSuper (this.SuperHandle, selLeftMarginHandle);
				}
			}
		}

		[Export("onlyShowCloseOnHover")]
		public virtual bool OnlyShowCloseOnHover {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selOnlyShowCloseOnHoverHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selOnlyShowCloseOnHoverHandle);
				}
			}

			[Export("setOnlyShowCloseOnHover:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetOnlyShowCloseOnHover_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetOnlyShowCloseOnHover_Handle, value);
				}
			}
		}

		/// <summary>
		/// The getter wraps the returned pointer with the generic GetNSObject, giving null for a
		/// zero pointer.
		/// </summary>
		[Export("partnerView")]
		public virtual NSView PartnerView {
			get {
				NSView ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSView> (Messaging.IntPtr_objc_msgSend (this.Handle, selPartnerViewHandle));
				} else {
					ret = Runtime.GetNSObject<NSView> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPartnerViewHandle));
				}
				return ret;
			}
			[Export("setPartnerView:")]
			set {
				// Unlike WeakDelegate, null is rejected here with ArgumentNullException, so this
				// setter cannot send a zero pointer.
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetPartnerView_Handle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetPartnerView_Handle, value.Handle);
				}
			}
		}

		[Export("resizeTabsToFitTotalWidth")]
		public virtual bool ResizeTabsToFitTotalWidth {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selResizeTabsToFitTotalWidthHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selResizeTabsToFitTotalWidthHandle);
				}
			}

			[Export("setResizeTabsToFitTotalWidth:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetResizeTabsToFitTotalWidth_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetResizeTabsToFitTotalWidth_Handle, value);
				}
			}
		}

		[Export("showAddTabButton")]
		public virtual bool ShowAddTabButton {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selShowAddTabButtonHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selShowAddTabButtonHandle);
				}
			}

			[Export("setShowAddTabButton:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetShowAddTabButton_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetShowAddTabButton_Handle, value);
				}
			}
		}

		[Export("sizeButtonsToFit")]
		public virtual bool SizeButtonsToFit {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selSizeButtonsToFitHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selSizeButtonsToFitHandle);
				}
			}

			[Export("setSizeButtonsToFit:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetSizeButtonsToFit_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetSizeButtonsToFit_Handle, value);
				}
			}
		}

		/// <summary>
		/// Typed as NSObject, so the getter uses the non-generic GetNSObject and returns whatever
		/// managed wrapper matches the native object's class.
		/// </summary>
		[Export("style")]
		public virtual NSObject Style {
			get {
				NSObject ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSend (this.Handle, selStyleHandle));
				} else {
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selStyleHandle));
				}
				return ret;
			}
			[Export("setStyle:")]
			set {
				// A null style object throws before any message is sent. To choose a style by
				// name, use SetStyle instead.
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetStyle_Handle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetStyle_Handle, value.Handle);
				}
			}
		}

		/// <summary>
		/// Same pattern as PartnerView: the getter may return null, and the setter refuses null and
		/// sends only the tab view's native handle.
		/// </summary>
		[Export("tabView")]
		public virtual NSTabView TabView {
			get {
				NSTabView ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSTabView> (Messaging.IntPtr_objc_msgSend (this.Handle, selTabViewHandle));
				} else {
					ret = Runtime.GetNSObject<NSTabView> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTabViewHandle));
				}
				return ret;
			}
			[Export("setTabView:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetTabView_Handle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetTabView_Handle, value.Handle);
				}
			}
		}

		/// <summary>
		/// The enum crosses the boundary as a 32-bit int cast in each direction. Neither direction
		/// checks the value, so an int outside the enum's named members comes back as an unnamed
		/// enum value.
		/// </summary>
		[Export("tearOffStyle")]
		public virtual MMTabBarTearOffStyle TearOffStyle {
			get {
				if (IsDirectBinding) {
					return (MMTabBarTearOffStyle)Messaging.int_objc_msgSend (this.Handle, selTearOffStyleHandle);
				} else {
					return (MMTabBarTearOffStyle)Messaging.int_objc_msgSendSuper (this.SuperHandle, selTearOffStyleHandle);
				}
			}

			[Export("setTearOffStyle:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_int (this.Handle, selSetTearOffStyle_Handle, (int)value);
				} else {
					Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selSetTearOffStyle_Handle, (int)value);
				}
			}
		}

		[Export("useOverflowMenu")]
		public virtual bool UseOverflowMenu {
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selUseOverflowMenuHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selUseOverflowMenuHandle);
				}
			}

			[Export("setUseOverflowMenu:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetUseOverflowMenu_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetUseOverflowMenu_Handle, value);
				}
			}
		}

		/// <summary>
		/// The getter asks the native view every time and does not read the stored managed field.
		/// </summary>
		[Export("delegate")]
		public virtual NSObject WeakDelegate {
			get {
				NSObject ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSend (this.Handle, selDelegateHandle));
				} else {
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDelegateHandle));
				}
				return ret;
			}
			[Export("setDelegate:")]
			set {
				// Null is allowed here and becomes IntPtr.Zero, so assigning null clears the
				// native delegate instead of throwing like the other object setters.
				IntPtr valueHandle = value == null ? IntPtr.Zero : value.Handle;
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, valueHandle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, valueHandle);
				}
				// This runs only after the send returns, so the field mirrors the last assigned
				// object. Holding it keeps that managed object reachable for as long as this
				// wrapper lives. Assigning null drops the reference.
				__mt_WeakDelegate_var = value;
			}
		}

		/// <summary>
		/// Each handle is looked up once during type initialisation. Every string must match the
		/// native selector exactly, including trailing colons on setters and one-argument methods;
		/// otherwise the send fails at call time, not at compile time.
		/// </summary>
		static readonly IntPtr selAllowsBackgroundTabClosingHandle = Selector.GetHandle ("allowsBackgroundTabClosing");
		static readonly IntPtr selAllowsScrubbingHandle = Selector.GetHandle ("allowsScrubbing");
		static readonly IntPtr selAutomaticallyAnimatesHandle = Selector.GetHandle ("automaticallyAnimates");
		static readonly IntPtr selButtonMaxWidthHandle = Selector.GetHandle ("buttonMaxWidth");
		static readonly IntPtr selButtonMinWidthHandle = Selector.GetHandle ("buttonMinWidth");
		static readonly IntPtr selButtonOptimumWidthHandle = Selector.GetHandle ("buttonOptimumWidth");
		static readonly IntPtr selCanCloseOnlyTabHandle = Selector.GetHandle ("canCloseOnlyTab");
		/// <summary>
		/// Shared by the WeakDelegate getter. Its setter counterpart is selSetDelegate_Handle
		/// further down.
		/// </summary>
		static readonly IntPtr selDelegateHandle = Selector.GetHandle ("delegate");
		static readonly IntPtr selDisableTabCloseHandle = Selector.GetHandle ("disableTabClose");
		static readonly IntPtr selHasBoldSelectionHandle = Selector.GetHandle ("hasBoldSelection");
		static readonly IntPtr selHideForSingleTabHandle = Selector.GetHandle ("hideForSingleTab");
		static readonly IntPtr selLeftMarginHandle = Selector.GetHandle ("leftMargin");
		static readonly IntPtr selNumberOfTabViewItemsHandle = Selector.GetHandle ("numberOfTabViewItems");
		static readonly IntPtr selOnlyShowCloseOnHoverHandle = Selector.GetHandle ("onlyShowCloseOnHover");
		static readonly IntPtr selPartnerViewHandle = Selector.GetHandle ("partnerView");
		static readonly IntPtr selRemoveTabViewItem_Handle = Selector.GetHandle ("removeTabViewItem:");
		static readonly IntPtr selResizeTabsToFitTotalWidthHandle = Selector.GetHandle ("resizeTabsToFitTotalWidth");
		static readonly IntPtr selSelectTabViewItem_Handle = Selector.GetHandle ("selectTabViewItem:");
		static readonly IntPtr selSelectedAttachedButtonHandle = Selector.GetHandle ("selectedAttachedButton");
		static readonly IntPtr selSelectedTabViewItemHandle = Selector.GetHandle ("selectedTabViewItem");
		static readonly IntPtr selSetAllowsBackgroundTabClosing_Handle = Selector.GetHandle ("setAllowsBackgroundTabClosing:");
		static readonly IntPtr selSetAllowsScrubbing_Handle = Selector.GetHandle ("setAllowsScrubbing:");
		static readonly IntPtr selSetAutomaticallyAnimates_Handle = Selector.GetHandle ("setAutomaticallyAnimates:");
		static readonly IntPtr selSetButtonMaxWidth_Handle = Selector.GetHandle ("setButtonMaxWidth:");
		static readonly IntPtr selSetButtonMinWidth_Handle = Selector.GetHandle ("setButtonMinWidth:");
		static readonly IntPtr selSetButtonOptimumWidth_Handle = Selector.GetHandle ("setButtonOptimumWidth:");
		static readonly IntPtr selSetCanCloseOnlyTab_Handle = Selector.GetHandle ("setCanCloseOnlyTab:");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selSetDisableTabClose_Handle = Selector.GetHandle ("setDisableTabClose:");
		static readonly IntPtr selSetHasBoldSelection_Handle = Selector.GetHandle ("setHasBoldSelection:");
		static readonly IntPtr selSetHideForSingleTab_Handle = Selector.GetHandle ("setHideForSingleTab:");
		static readonly IntPtr selSetOnlyShowCloseOnHover_Handle = Selector.GetHandle ("setOnlyShowCloseOnHover:");
		static readonly IntPtr selSetPartnerView_Handle = Selector.GetHandle ("setPartnerView:");
		static readonly IntPtr selSetResizeTabsToFitTotalWidth_Handle = Selector.GetHandle ("setResizeTabsToFitTotalWidth:");
		static readonly IntPtr selSetShowAddTabButton_Handle = Selector.GetHandle ("setShowAddTabButton:");
		static readonly IntPtr selSetSizeButtonsToFit_Handle = Selector.GetHandle ("setSizeButtonsToFit:");
		static readonly IntPtr selSetStyle_Handle = Selector.GetHandle ("setStyle:");
		/// <summary>
		/// Kept distinct from selSetStyle_Handle just above. The two selectors take different
		/// argument kinds, a name string versus a style object.
		/// </summary>
		static readonly IntPtr selSetStyleNamed_Handle = Selector.GetHandle ("setStyleNamed:");
		static readonly IntPtr selSetTabView_Handle = Selector.GetHandle ("setTabView:");
		static readonly IntPtr selSetTearOffStyle_Handle = Selector.GetHandle ("setTearOffStyle:");
		static readonly IntPtr selSetUseOverflowMenu_Handle = Selector.GetHandle ("setUseOverflowMenu:");
		static readonly IntPtr selShowAddTabButtonHandle = Selector.GetHandle ("showAddTabButton");
		static readonly IntPtr selSizeButtonsToFitHandle = Selector.GetHandle ("sizeButtonsToFit");
		static readonly IntPtr selStyleHandle = Selector.GetHandle ("style");
		static readonly IntPtr selTabViewHandle = Selector.GetHandle ("tabView");
		static readonly IntPtr selTearOffStyleHandle = Selector.GetHandle ("tearOffStyle");
		static readonly IntPtr selUseOverflowMenuHandle = Selector.GetHandle ("useOverflowMenu");
		/// <summary>
		/// Resolved by the same name given in the Register attribute. ClassHandle returns it for
		/// every instance and subclass.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("MMTabBarView");
		/// <summary>
		/// Written only by the WeakDelegate setter. It exists to hold a managed reference to the
		/// current delegate, not to answer reads.
		/// </summary>
		object __mt_WeakDelegate_var;
	}
}
