// Stand-in for macOS AppKit: a tab view is a plain object that keeps its items and the selected one.
using System;
using System.Collections.Generic;
using CoreGraphics;

namespace AppKit
{
	/// <summary>
	/// A view that shows one of several tab view items at a time.
	/// </summary>
	public class NSTabView : NSView
	{
		readonly List<NSTabViewItem> items = new List<NSTabViewItem>();

		public NSTabView()
		{
		}

		public NSTabView(CGRect frameRect) : base(frameRect)
		{
		}

		public NSTabView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The items, in tab order.
		/// </summary>
		public NSTabViewItem[] Items
		{
			get { return items.ToArray(); }
		}

		/// <summary>
		/// The number of items.
		/// </summary>
		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// The selected item; null when the tab view is empty.
		/// </summary>
		public NSTabViewItem Selected { get; private set; }

		/// <summary>
		/// Appends an item; the first item added becomes the selected one.
		/// </summary>
		public void Add(NSTabViewItem tabViewItem)
		{
			Insert(tabViewItem, items.Count);
		}

		/// <summary>
		/// Inserts an item at an index.
		/// </summary>
		public void Insert(NSTabViewItem tabViewItem, int index)
		{
			if (tabViewItem == null)
				throw new ArgumentNullException("tabViewItem");
			if (tabViewItem.TabView != null)
				tabViewItem.TabView.Remove(tabViewItem);
			items.Insert(index, tabViewItem);
			tabViewItem.TabView = this;
			if (Selected == null)
				Selected = tabViewItem;
		}

		/// <summary>
		/// Removes an item; when it was selected, the item that takes its place (or the new last one) is selected.
		/// </summary>
		public void Remove(NSTabViewItem tabViewItem)
		{
			if (tabViewItem == null)
				throw new ArgumentNullException("tabViewItem");
			var index = items.IndexOf(tabViewItem);
			if (index < 0)
				return;
			items.RemoveAt(index);
			tabViewItem.TabView = null;
			if (Selected == tabViewItem)
				Selected = items.Count == 0 ? null : items[Math.Min(index, items.Count - 1)];
		}

		/// <summary>
		/// Selects one of the items.
		/// </summary>
		public void Select(NSTabViewItem tabViewItem)
		{
			if (tabViewItem == null)
				throw new ArgumentNullException("tabViewItem");
			if (!items.Contains(tabViewItem))
				throw new ArgumentException("The item does not belong to this tab view.", "tabViewItem");
			Selected = tabViewItem;
		}

		/// <summary>
		/// The index of an item, or -1.
		/// </summary>
		public int IndexOf(NSTabViewItem tabViewItem)
		{
			return items.IndexOf(tabViewItem);
		}
	}
}
