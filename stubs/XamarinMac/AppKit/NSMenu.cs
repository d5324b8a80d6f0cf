// Stand-in for macOS AppKit: a menu is a plain object that keeps its title and items.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A menu of commands.
	/// </summary>
	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem>();

		public NSMenu()
		{
		}

		public NSMenu(string title)
		{
			Title = title;
		}

		public NSMenu(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The menu's title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// The menu's items.
		/// </summary>
		public NSMenuItem[] Items
		{
			get { return items.ToArray(); }
		}

		/// <summary>
		/// Appends an item.
		/// </summary>
		public void AddItem(NSMenuItem newItem)
		{
			if (newItem == null)
				throw new ArgumentNullException("newItem");
			items.Add(newItem);
		}
	}
}
