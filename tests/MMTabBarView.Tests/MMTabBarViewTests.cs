using System;
using System.Runtime.CompilerServices;
using AppKit;
using Daldevel.MMTabBar;
using Foundation;
using Xunit;

namespace MMTabBarView.Tests
{
	public class MMTabBarViewTests
	{
		[Fact]
		public void TabBarDrivesItsTabView()
		{
			var tabView = new NSTabView();
			var items = new[] { "Servers", "Logs", "Settings" };
			foreach (var label in items)
				tabView.Add(new NSTabViewItem(new NSString(label)) { Label = label });

			var tabBar = new Daldevel.MMTabBar.MMTabBarView { TabView = tabView };
			tabBar.SetStyle(new NSString("Card"));
			tabBar.ButtonMinWidth = 80;
			tabBar.ButtonMaxWidth = 200;

			tabBar.SelectTabViewItem(tabView.Items[2]);
			tabBar.RemoveTabViewItem(tabView.Items[1]);

			Assert.Same(tabView, tabBar.TabView);
			Assert.Equal("MMCardTabStyle", tabBar.Style.Class.Name);
			Assert.Equal(80, tabBar.ButtonMinWidth);
			Assert.Equal(200, tabBar.ButtonMaxWidth);
			Assert.Equal(2u, tabBar.NumberOfTabViewItems());
			Assert.Equal("Settings", tabBar.SelectedTabViewItem().Label);
			Assert.Equal("Settings", tabBar.SelectedAttachedButton().Title);
		}

		[Fact]
		public void DelegateIsKeptUntilItIsCleared()
		{
			var tabBar = new Daldevel.MMTabBar.MMTabBarView();
			SetNewDelegate(tabBar);
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.NotNull(tabBar.Delegate);

			tabBar.Delegate = null;
			Assert.Null(tabBar.WeakDelegate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void SetNewDelegate(Daldevel.MMTabBar.MMTabBarView tabBar)
		{
			tabBar.Delegate = new MMTabBarViewDelegate();
		}

		[Fact]
		public void RemovingNullThrows()
		{
			var tabBar = new Daldevel.MMTabBar.MMTabBarView();
			Assert.Throws<ArgumentNullException>(() => tabBar.RemoveTabViewItem(null));
		}
	}
}
