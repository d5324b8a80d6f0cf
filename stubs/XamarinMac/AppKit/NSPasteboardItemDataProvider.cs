// Stand-in for macOS AppKit: provides the data of a pasteboard item only when it is asked for.
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// Supplies pasteboard data lazily.
	/// </summary>
	public abstract class NSPasteboardItemDataProvider : NSObject
	{
		protected NSPasteboardItemDataProvider()
		{
		}

		/// <summary>
		/// The pasteboard no longer needs the provider's data (its contents were replaced).
		/// </summary>
		public abstract void FinishedWithDataProvider(NSPasteboard pasteboard);

		/// <summary>
		/// Sets the data of a type on the item, which a reader asked for.
		/// </summary>
		public abstract void ProvideDataForType(NSPasteboard pasteboard, NSPasteboardItem item, string type);
	}
}
