// Stand-in for macOS AppKit: a menu item is a plain object that keeps its title and state.
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// One command of a menu.
	/// </summary>
	public class NSMenuItem : NSObject
	{
		public NSMenuItem()
		{
		}

		public NSMenuItem(string title)
		{
			Title = title;
		}

		public NSMenuItem(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The item's title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Whether the item can be chosen.
		/// </summary>
		public bool Enabled { get; set; } = true;
	}
}
