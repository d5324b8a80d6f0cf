// Stand-in for macOS AppKit: a pasteboard item is a plain object that keeps its data per type, and the
// providers promised for types not set yet.
using System;
using System.Collections.Generic;
using System.Text;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// One item on a pasteboard.
	/// </summary>
	public class NSPasteboardItem : NSObject
	{
		readonly Dictionary<string, NSData> data = new Dictionary<string, NSData>(StringComparer.Ordinal);
		readonly Dictionary<string, NSPasteboardItemDataProvider> providers = new Dictionary<string, NSPasteboardItemDataProvider>(StringComparer.Ordinal);
		readonly HashSet<NSPasteboardItemDataProvider> attachedProviders = new HashSet<NSPasteboardItemDataProvider>();

		public NSPasteboardItem()
		{
		}

		protected NSPasteboardItem(NSObjectFlag t) : base(t)
		{
		}

		public NSPasteboardItem(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Sets the text of a type (stored as UTF-8).
		/// </summary>
		public bool SetStringForType(string str, string type)
		{
			if (str == null || type == null)
				return false;
			return SetDataForType(NSData.FromString(str), type);
		}

		/// <summary>
		/// Promises data of the given types, which the provider supplies when it is read.
		/// </summary>
		public bool SetDataProviderForTypes(NSPasteboardItemDataProvider dataProvider, string[] types)
		{
			if (dataProvider == null || types == null)
				return false;
			lock (data)
			{
				foreach (var type in types)
					providers[type] = dataProvider;
				attachedProviders.Add(dataProvider);
			}
			return true;
		}

		internal bool SetDataForType(NSData value, string type)
		{
			if (value == null || type == null)
				return false;
			lock (data)
			{
				data[type] = value;
				providers.Remove(type);
			}
			return true;
		}

		/// <summary>
		/// The types the item has data or a promise for.
		/// </summary>
		internal bool HasType(string type)
		{
			lock (data)
				return data.ContainsKey(type) || providers.ContainsKey(type);
		}

		/// <summary>
		/// The data of a type, asking the provider for it first when it was only promised.
		/// </summary>
		internal NSData GetDataForType(NSPasteboard pasteboard, string type)
		{
			NSPasteboardItemDataProvider provider;
			lock (data)
			{
				NSData value;
				if (data.TryGetValue(type, out value))
					return value;
				if (!providers.TryGetValue(type, out provider))
					return null;
			}
			provider.ProvideDataForType(pasteboard, this, type);
			lock (data)
			{
				NSData value;
				providers.Remove(type);
				return data.TryGetValue(type, out value) ? value : null;
			}
		}

		/// <summary>
		/// The providers attached to the item.
		/// </summary>
		internal IEnumerable<NSPasteboardItemDataProvider> Providers
		{
			get
			{
				lock (data)
					return new HashSet<NSPasteboardItemDataProvider>(attachedProviders);
			}
		}
	}
}
