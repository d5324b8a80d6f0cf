/*
 * Binds a native tab bar delegate protocol as a managed base class that callers subclass and hand
 * to the tab bar. Each exported method carries the selector string that native code sends, and its
 * base body throws You_Should_Not_Call_base_In_This_Method. An override therefore supplies the
 * whole behaviour and must not call base. The constructors only create or adopt the native object
 * and record whether the instance is this exact binding type or a subclass defined elsewhere.
 */
using System.ComponentModel;

using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.MMTabBar
{
	[Register ("MMTabBarViewDelegate", false)]
	[Model]
	public partial class MMTabBarViewDelegate : NSObject
	{
		/// <summary>
		/// The base constructor with NSObjectFlag.Empty leaves initialization to this body, which
		/// sends init and adopts the returned pointer through InitializeHandle. IsDirectBinding is
		/// true only when the runtime type lives in the binding assembly itself. A subclass from
		/// another assembly takes the msgSendSuper branch, so init runs as the superclass
		/// implementation on this object.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public MMTabBarViewDelegate () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Lets a subclass chain to this type without this body sending init, leaving native setup
		/// to the subclass; only IsDirectBinding is recorded.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MMTabBarViewDelegate (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps an already existing native instance by its handle; no init message is sent, so the
		/// native object keeps its current state.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MMTabBarViewDelegate (System.IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		/// <summary>
		/// The base body throws, so a subclass answering this selector must return the string
		/// itself; objectCount arrives as a plain int.
		/// </summary>
		[Export ("accessibilityStringForTabView:objectCount:")]
		public virtual string AccessibilityStringForTabViewObjectCount (AppKit.NSTabView aTabView, int objectCount)
		{
			// Every base method in this class throws this same exception.
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("addNewTabToTabView:")]
		public virtual void AddNewTabToTabView (AppKit.NSTabView aTabView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("allowedDraggedTypesForTabView:")]
		public virtual Foundation.NSArray AllowedDraggedTypesForTabView (AppKit.NSTabView aTabView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:closeWindowForLastTabViewItem:")]
		public virtual void CloseWindowForLastTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:didCloseTabViewItem:")]
		public virtual void DidCloseTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:didDetachTabViewItem:")]
		public virtual void DidDetachTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:didDropTabViewItem:inTabBarView:")]
		public virtual void DidDropTabViewIteminTabBarView (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem, MMTabBarView tabBarView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:disableTabCloseForTabViewItem:")]
		public virtual bool DisableTabCloseForTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// offset is passed by value as a CGSize and styleMask as a uint, so their widths must
		/// match what the native caller sends.
		/// </summary>
		[Export ("tabView:imageForTabViewItem:offset:styleMask:")]
		public virtual AppKit.NSImage ImageForTabViewItemOffsetStyleMask (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem, CGSize offset, uint styleMask)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The managed name drops the leading tabViewItem part of the selector; inOverflowMenu
		/// tells the override which way the item's membership changed.
		/// </summary>
		[Export ("tabView:tabViewItem:isInOverflowMenu:")]
		public virtual void ItemIsInOverflowMenu (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem, bool inOverflowMenu)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:menuForTabViewItem:")]
		public virtual AppKit.NSMenu MenuForTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:newTabBarViewForDraggedTabViewItem:atPoint:")]
		public virtual MMTabBarView NewTabBarViewForDraggedTabViewItemAtPoint (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem, CGPoint point)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:shouldAllowTabViewItem:toLeaveTabBarView:")]
		public virtual bool ShouldAllowTabViewItemtoLeaveTabBarView (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem, MMTabBarView tabBarView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:shouldCloseTabViewItem:")]
		public virtual bool ShouldCloseTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:shouldDragTabViewItem:inTabBarView:")]
		public virtual bool ShouldDragTabViewIteminTabBarView (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem, MMTabBarView tabBarView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// Renaming either of these two handlers does not change which native message reaches them,
		/// because dispatch uses the Export string.
		/// </summary>
		[Export ("tabView:tabBarViewDidHide:")]
		public virtual void TabBarDidHide (AppKit.NSTabView aTabView, MMTabBarView tabBarView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// Exported as tabBarViewDidUnhide although the managed name says Show; native code reaches
		/// this override only through the Export string.
		/// </summary>
		[Export ("tabView:tabBarViewDidUnhide:")]
		public virtual void TabBarViewDidShow (AppKit.NSTabView aTabView, MMTabBarView tabBarView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:toolTipForTabViewItem:")]
		public virtual string ToolTipForTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:validateOverflowMenuItem:forTabViewItem:")]
		public virtual bool ValidateOverflowMenuItem (AppKit.NSTabView aTabView, AppKit.NSMenuItem menuItem, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// proposedIndex is an unsigned position, and the returned NSDragOperation value goes back
		/// to the native caller as its result.
		/// </summary>
		[Export ("tabView:validateSlideOfProposedItem:proposedIndex:inTabBarView:")]
		public virtual AppKit.NSDragOperation ValidateSlideOfProposedItemProposedIndexInTabBarView (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem, uint proposedIndex, MMTabBarView tabBarView)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("tabView:willCloseTabViewItem:")]
		public virtual void WillCloseTabViewItem (AppKit.NSTabView aTabView, AppKit.NSTabViewItem tabViewItem)
		{
			throw new You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
