/*
 * Rebuilds a URL by splitting it at a decoded separator, then formatting the base, a target, the
 * application version and the split-off part into one string, which OpenUrl launches through
 * Process.Start.
 */
namespace App
{
	public static class UrlHelper
	{
		public static readonly string Text01 = StringTable.DecodeString(902679);

		public static readonly string Text02 = StringTable.DecodeString(902690);

		public static readonly string DefaultTarget = StringTable.DecodeString(902713);

		public static readonly string Text04 = StringTable.DecodeString(902728);

		public static readonly string Text05 = StringTable.DecodeString(902757);

		public static readonly string Text06 = StringTable.DecodeString(902766);

		public static readonly string Text07 = StringTable.DecodeString(902775);

		public static readonly string Text08 = StringTable.DecodeString(902784);

		public static readonly string Text09 = StringTable.DecodeString(902793);

		public static readonly string Text10 = StringTable.DecodeString(902818);

		public static readonly string Text11 = StringTable.DecodeString(902843);

		public static readonly string Text12 = StringTable.DecodeString(902892);

		public static string BuildUrl(string url)
		{
			return UrlHelper.BuildUrl(url, UrlHelper.DefaultTarget);
		}

		public static string BuildUrl(string url, string target)
		{
			// A null target, as OpenUrl(url) passes, becomes DefaultTarget; an empty string is
			// kept as given.
			if (target == null)
			{
				target = UrlHelper.DefaultTarget;
			}
			string baseUrl = url;
			string query = string.Empty;
			// Without the separator, the whole url is the base and query stays empty. With it, the
			// separator is put back before the second segment, so that part follows the other
			// format arguments.
			if (url.Contains(StringTable.DecodeString(9752)))
			{
				string[] parts = url.Split(new string[]
				{
					StringTable.DecodeString(9752)
				}, System.StringSplitOptions.None);
				baseUrl = parts[0];
				query = StringTable.DecodeString(9752) + parts[1];
			}
			return string.Format(StringTable.DecodeString(902566), new object[]
			{
				baseUrl,
				target,
				AppEnvironment.AppInfo.ApplicationVersion,
				query
			});
		}

		public static void OpenUrl(string url)
		{
			UrlHelper.OpenUrl(url, null);
		}

		public static void OpenUrl(string url, string target)
		{
			// Returning early on null or empty keeps BuildUrl from calling Contains on null.
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			url = UrlHelper.BuildUrl(url, target);
			try
			{
				System.Diagnostics.Process process = System.Diagnostics.Process.Start(url);
			}
			catch (System.Exception exception)
			{
				// Launch failures are logged and shown as a warning with the built URL, never
				// rethrown.
				Logger.LogException(exception);
				bool shown = Diagnostics2.Dialogs.ShowWarning(Messages.UnableToOpenTheUrl + url, false);
			}
		}
	}
}
