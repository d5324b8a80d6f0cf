// Stand-in for the native MMTabBarView framework on macOS: a small working MMTabBarView that keeps its
// settings and drives the NSTabView it is bound to.
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace ObjCRuntime
{
	/// <summary>
	/// The native MMTabBarView: a tab bar over an NSTabView.
	/// </summary>
	internal class MMTabBarViewNative : NativeObject
	{
		/// <summary>
		/// The style used when none or an unknown one is named.
		/// </summary>
		const string DefaultStyleName = "Metal";

		readonly Dictionary<NSTabViewItem, NSButton> attachedButtons = new Dictionary<NSTabViewItem, NSButton>();
		NSTabView tabView;
		NativeObject style;
		IntPtr delegateHandle;
		IntPtr partnerViewHandle;

		public MMTabBarViewNative()
		{
			Properties["allowsBackgroundTabClosing"] = true;
			Properties["allowsScrubbing"] = false;
			Properties["automaticallyAnimates"] = false;
			Properties["buttonMinWidth"] = 100;
			Properties["buttonMaxWidth"] = 280;
			Properties["buttonOptimumWidth"] = 130;
			Properties["canCloseOnlyTab"] = false;
			Properties["disableTabClose"] = false;
			Properties["hasBoldSelection"] = false;
			Properties["hideForSingleTab"] = false;
			Properties["onlyShowCloseOnHover"] = false;
			Properties["resizeTabsToFitTotalWidth"] = false;
			Properties["showAddTabButton"] = false;
			Properties["sizeButtonsToFit"] = false;
			Properties["tearOffStyle"] = 0;
			Properties["useOverflowMenu"] = true;
		}

		public override object Send(string selector, object[] args)
		{
			switch (selector)
			{
				case "init":
				case "initWithCoder:":
					style = MMTabStyleNative.Named(DefaultStyleName);
					return Handle;

				case "tabView":
					return tabView != null ? tabView.Handle : IntPtr.Zero;
				case "setTabView:":
					tabView = Arg<NSTabView>(args, 0);
					attachedButtons.Clear();
					return null;

				case "delegate":
					return Weak(delegateHandle);
				case "setDelegate:":
					delegateHandle = (IntPtr)args[0];
					return null;

				case "partnerView":
					return Weak(partnerViewHandle);
				case "setPartnerView:":
					partnerViewHandle = (IntPtr)args[0];
					return null;

				case "style":
					return style != null ? style.Handle : IntPtr.Zero;
				case "setStyle:":
					style = Runtime.LookupNative((IntPtr)args[0]);
					return null;
				case "setStyleNamed:":
					style = MMTabStyleNative.Named(Arg<NSString>(args, 0).ToString());
					return null;
				case "leftMargin":
					var tabStyle = style as MMTabStyleNative;
					return tabStyle != null ? tabStyle.LeftMargin : MMTabStyleNative.DefaultLeftMargin;

				case "numberOfTabViewItems":
					return (uint)(tabView != null ? tabView.Count : 0);
				case "selectTabViewItem:":
					if (tabView != null)
						tabView.Select(Arg<NSTabViewItem>(args, 0));
					return null;
				case "removeTabViewItem:":
					var item = Arg<NSTabViewItem>(args, 0);
					if (tabView != null)
						tabView.Remove(item);
					attachedButtons.Remove(item);
					return null;
				case "selectedTabViewItem":
					return tabView != null && tabView.Selected != null ? tabView.Selected.Handle : IntPtr.Zero;
				case "selectedAttachedButton":
					var selected = tabView != null ? tabView.Selected : null;
					return selected != null ? AttachedButton(selected).Handle : IntPtr.Zero;
			}
			return base.Send(selector, args);
		}

		/// <summary>
		/// The button the bar shows for a tab view item, titled with the item's label.
		/// </summary>
		NSButton AttachedButton(NSTabViewItem item)
		{
			NSButton button;
			if (!attachedButtons.TryGetValue(item, out button))
			{
				button = new NSButton();
				attachedButtons.Add(item, button);
			}
			button.Title = item.Label ?? string.Empty;
			return button;
		}
	}
}
