// Stand-in for macOS AppKit: a tab view item is a plain object that keeps its label, identifier and view.
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// One tab of an NSTabView.
	/// </summary>
	public class NSTabViewItem : NSObject
	{
		public NSTabViewItem()
		{
		}

		public NSTabViewItem(NSObject identifier)
		{
			Identifier = identifier;
		}

		public NSTabViewItem(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The identifier the item was created with.
		/// </summary>
		public NSObject Identifier { get; set; }

		/// <summary>
		/// The tab's label.
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// The tab's tool tip.
		/// </summary>
		public string ToolTip { get; set; }

		/// <summary>
		/// The view shown when the tab is selected.
		/// </summary>
		public NSView View { get; set; }

		/// <summary>
		/// The tab view the item belongs to.
		/// </summary>
		public NSTabView TabView { get; internal set; }
	}
}
