// Stand-in for macOS Foundation: the standard directories of the macOS layout, in the user's home folder.
using System;
using System.Collections.Generic;

namespace Foundation
{
	/// <summary>
	/// Looks up standard directories.
	/// </summary>
	public static class NSSearchPath
	{
		/// <summary>
		/// The paths of a standard directory in the given domains, "~" expanded when asked.
		/// </summary>
		public static string[] GetDirectories(NSSearchPathDirectory directory, NSSearchPathDomain domainMask, bool expandTilde = true)
		{
			var result = new List<string>();
			if ((domainMask & NSSearchPathDomain.User) != 0)
			{
				string relative;
				switch (directory)
				{
					case NSSearchPathDirectory.ApplicationSupportDirectory:
						relative = "Library/Application Support";
						break;
					case NSSearchPathDirectory.CachesDirectory:
						relative = "Library/Caches";
						break;
					default:
						relative = null;
						break;
				}
				if (relative != null)
				{
					var path = "~/" + relative;
					result.Add(expandTilde ? new NSString(path).ExpandTildeInPath().ToString() : path);
				}
			}
			return result.ToArray();
		}
	}
}
