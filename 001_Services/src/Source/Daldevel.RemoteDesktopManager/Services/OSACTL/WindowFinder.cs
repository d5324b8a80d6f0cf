/*
 * Keeps a shared, static linked list of on-screen windows, rebuilt from a native array of window
 * dictionaries, and uses it to check window titles and to bring a window forward through
 * AppleScript. RefreshWindows clears List and then adds one WindowInfo for each dictionary that
 * has a title entry. HasMatchingWindow and SwitchToPreviousWindow both call RefreshWindows first,
 * so they work on a fresh snapshot, and anything put in List earlier is discarded. ActivateWindow
 * fills a decoded script template with the escaped class name and title, and reports script errors
 * through the error logger and a warning dialog.
 */
using AppKit;
using Daldevel.NativeHelper;
using Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace App
{
	public sealed class WindowFinder
	{
		public sealed class WindowInfo
		{
			public enum WinTypeEnum
			{
				Normal,
				Explorer
			}

			private string className;

			private nint handle;

			private bool isVisible;

			private string title;

			private WinTypeEnum winType;

			private int ownerPid;

			public string ClassName
			{
				get
				{
					return className;
				}
				set
				{
					className = value;
				}
			}

			public nint Handle
			{
				get
				{
					return handle;
				}
				set
				{
					handle = value;
				}
			}

			public bool IsVisible
			{
				get
				{
					return isVisible;
				}
				set
				{
					isVisible = value;
				}
			}

			public string Title
			{
				get
				{
					return title;
				}
				set
				{
					title = value;
				}
			}

			public WinTypeEnum WinType
			{
				get
				{
					return winType;
				}
				set
				{
					winType = value;
				}
			}

			public int OwnerPID
			{
				get
				{
					return ownerPid;
				}
				set
				{
					ownerPid = value;
				}
			}

			public WindowInfo(string title, nint handle, string className, bool isVisible, WinTypeEnum winType)
			{
				Title = title;
				Handle = handle;
				ClassName = className;
				IsVisible = isVisible;
				WinType = winType;
			}
		}

		/// <summary>
		/// Shared by every caller and cleared on each refresh; the List setter replaces the whole
		/// list.
		/// </summary>
		private static LinkedList<WindowInfo> windows;

		private static readonly NSString classNameKey;

		private static readonly NSString ownerPidKey;

		private static readonly NSString titleKey;

		public static LinkedList<WindowInfo> List
		{
			get
			{
				return windows;
			}
			set
			{
				windows = value;
			}
		}

		/// <summary>
		/// Captures the frontmost application so that IsFrontmostAppWindow can be passed to
		/// FirstOrDefault as a predicate.
		/// </summary>
		private sealed class FrontWindowFilter
		{
			public NSRunningApplication frontmostApplication;

			internal bool IsFrontmostAppWindow(WindowInfo window)
			{
				return window.OwnerPID == frontmostApplication.ProcessIdentifier;
			}
		}

		/// <summary>
		/// The three dictionary keys are built once here, before any refresh reads them, and List
		/// starts empty.
		/// </summary>
		static WindowFinder()
		{
			classNameKey = new NSString(StringTable.DecodeString(943885));
			ownerPidKey = new NSString(StringTable.DecodeString(943916));
			titleKey = new NSString(StringTable.DecodeString(943933));
			List = new LinkedList<WindowInfo>();
		}

		/// <summary>
		/// Title tests ignore case because both sides are upper-cased, but pattern is matched
		/// against the upper-cased title. titlePart must not be null. Example: title "My Server -
		/// SSH" with titlePart "server" gives "MY SERVER - SSH", which contains "SERVER", so the
		/// result is true.
		/// </summary>
		public static bool HasMatchingWindow(string titlePart, string additionalText = null, string pattern = null)
		{
			RefreshWindows();
			using (LinkedList<WindowInfo>.Enumerator enumerator = List.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					WindowInfo current = enumerator.Current;
					string text = current.Title.ToUpper();
					bool flag = string.IsNullOrEmpty(pattern) || Regex.IsMatch(text, pattern);
					// Entries built by AddWindow always have IsVisible set to true, so for them
					// only the title tests decide the result.
					if (current.IsVisible && text.Contains(titlePart.ToUpper()) && flag && (string.IsNullOrEmpty(additionalText) || text.Contains(additionalText.ToUpper())))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false whenever the script reports an error dictionary. The warning text is read
		/// from one entry of that dictionary.
		/// </summary>
		public static bool ActivateWindow(WindowInfo window)
		{
			NSDictionary error;
			object obj = new NSAppleScript(string.Format(StringTable.DecodeString(943516), EscapeAppleScriptString(window.ClassName), EscapeAppleScriptString(window.Title), Environment.NewLine)).ExecuteAndReturnError(out error);
			if (error != null)
			{
				AppHost.ErrorLogger.Log(error.ToString());
				bool flag = AppHost.Dialogs.ShowWarning(error.ValueForKey(new NSString(StringTable.DecodeString(943824))).ToString(), false);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
		/// are not doubled again. Example: a"b\ becomes a"b\\ and then a\"b\\. A null value stays
		/// null.
		/// </summary>
		private static string EscapeAppleScriptString(string value)
		{
			if (value == null)
			{
				return null;
			}
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		public static void RefreshWindows()
		{
			List.Clear();
			ArrayList.Adapter(GetWindowInfoList()).Cast<NSDictionary>().ToList()
				.ForEach(AddWindow);
		}

		/// <summary>
		/// Dictionaries with no title entry are skipped. The class-name and owner-PID entries are
		/// dereferenced without a check, so they must be present. Handle is always zero and WinType
		/// is always Normal.
		/// </summary>
		private static void AddWindow(NSDictionary windowInfo)
		{
			NSObject valueForKey = windowInfo.ValueForKey(titleKey);
			if (valueForKey != null)
			{
				WindowInfo value = new WindowInfo(valueForKey.ToString(), IntPtr.Zero, windowInfo.ValueForKey(classNameKey).ToString(), true, WindowInfo.WinTypeEnum.Normal)
				{
					OwnerPID = ((NSNumber)windowInfo.ValueForKey(ownerPidKey)).Int32Value
				};
				LinkedListNode<WindowInfo> linkedListNode = List.AddLast(value);
			}
		}

		private static ArrayList GetWindowInfoList()
		{
			return new ArrayList(NSArray.ArrayFromHandle<NSDictionary>(NativeHelper.GetWindowInfo().Handle).Cast<NSDictionary>().ToArray());
		}

		/// <summary>
		/// Activates the window just before the frontmost application's first window, in list
		/// order, and wraps to the last window. With [A, B, C]: if the app owns A, C is activated;
		/// if it owns B, A is activated. The method returns false in every case.
		/// </summary>
		internal static bool SwitchToPreviousWindow()
		{
			FrontWindowFilter filter = new FrontWindowFilter();
			filter.frontmostApplication = NSWorkspace.SharedWorkspace.FrontmostApplication;
			RefreshWindows();
			// If no window belongs to the frontmost app, FirstOrDefault yields null, and Find then
			// returns null because List holds no null entries.
			LinkedListNode<WindowInfo> linkedListNode = List.Find(List.FirstOrDefault(filter.IsFrontmostAppWindow));
			if (linkedListNode != null)
			{
				WindowInfo previousWindow = ((linkedListNode == List.First) ? List.Last.Value : linkedListNode.Previous.Value);
				bool flag = ActivateWindow(previousWindow);
			}
			return false;
		}
	}
}
