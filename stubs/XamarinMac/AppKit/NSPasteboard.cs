// Stand-in for macOS AppKit: the general pasteboard keeps its contents in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A pasteboard (clipboard).
	/// </summary>
	public class NSPasteboard : NSObject
	{
		static readonly NSPasteboard generalPasteboard = new NSPasteboard();

		readonly object sync = new object();
		List<NSPasteboardItem> items = new List<NSPasteboardItem>();
		HashSet<string> declaredTypes = new HashSet<string>(StringComparer.Ordinal);
		long changeCount;

		NSPasteboard()
		{
		}

		/// <summary>
		/// The UTI of plain text.
		/// </summary>
		public static string NSPasteboardTypeString
		{
			get { return "public.utf8-plain-text"; }
		}

		/// <summary>
		/// The general (copy and paste) pasteboard.
		/// </summary>
		public static NSPasteboard GeneralPasteboard
		{
			get { return generalPasteboard; }
		}

		/// <summary>
		/// Removes the contents; returns the new change count.
		/// </summary>
		public nint ClearContents()
		{
			return Replace(new List<NSPasteboardItem>(), new string[0]);
		}

		/// <summary>
		/// Clears the pasteboard and declares the types the next SetDataForType/SetStringForType calls provide;
		/// returns the new change count.
		/// </summary>
		public nint DeclareTypes(string[] newTypes, NSObject newOwner)
		{
			if (newTypes == null)
				throw new ArgumentNullException("newTypes");
			return Replace(new List<NSPasteboardItem> { new NSPasteboardItem() }, newTypes);
		}

		/// <summary>
		/// Sets data of a declared type; false when the type was not declared.
		/// </summary>
		public bool SetDataForType(NSData data, string dataType)
		{
			if (data == null || dataType == null)
				return false;
			lock (sync)
			{
				if (!declaredTypes.Contains(dataType) || items.Count == 0)
					return false;
				return items[0].SetDataForType(data, dataType);
			}
		}

		/// <summary>
		/// Sets text of a declared type; false when the type was not declared.
		/// </summary>
		public bool SetStringForType(string str, string dataType)
		{
			if (str == null)
				return false;
			return SetDataForType(NSData.FromString(str), dataType);
		}

		/// <summary>
		/// Clears nothing, adds items after the current ones.
		/// </summary>
		public bool WriteObjects(NSPasteboardItem[] objects)
		{
			if (objects == null)
				throw new ArgumentNullException("objects");
			lock (sync)
				items.AddRange(objects.Where(item => item != null));
			return true;
		}

		/// <summary>
		/// The data of a type from the first item that has it; null when none does.
		/// </summary>
		public NSData GetDataForType(string dataType)
		{
			if (dataType == null)
				return null;
			NSPasteboardItem item;
			lock (sync)
				item = items.FirstOrDefault(candidate => candidate.HasType(dataType));
			return item == null ? null : item.GetDataForType(this, dataType);
		}

		/// <summary>
		/// The text of a type; null when there is none.
		/// </summary>
		public string GetStringForType(string dataType)
		{
			var data = GetDataForType(dataType);
			if (data == null)
				return null;
			var text = NSString.FromData(data, NSStringEncoding.UTF8);
			return text == null ? null : text.ToString();
		}

		nint Replace(List<NSPasteboardItem> newItems, string[] newTypes)
		{
			List<NSPasteboardItem> old;
			nint count;
			lock (sync)
			{
				old = items;
				items = newItems;
				declaredTypes = new HashSet<string>(newTypes, StringComparer.Ordinal);
				count = (nint)(++changeCount);
			}
			foreach (var provider in old.SelectMany(item => item.Providers).Distinct())
				provider.FinishedWithDataProvider(this);
			return count;
		}
	}
}
