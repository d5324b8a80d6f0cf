/*
 * Answers application lookups on macOS. Installation checks, path resolution and path lists go to
 * ExecutableLocator, while a single application's full path comes from AppKit's shared
 * NSWorkspace.
 */
using AppKit;

namespace App
{
	public sealed class MacOsApplicationProvider : IAppLookupSource, IConnectionType
	{
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(951239);
			}
		}

		public string Description
		{
			get
			{
				return StringTable.DecodeString(891891);
			}
		}

		public bool IsInstalled(string application, bool useDefault = true)
		{
			return ExecutableLocator.IsApplicationAvailable(application, useDefault);
		}

		/// <summary>
		/// NSWorkspace returns null when no application with this name can be found.
		/// </summary>
		public string GetApplicationPath(string applicationName)
		{
            return NSWorkspace.SharedWorkspace.FullPathForApplication(applicationName);
		}

		/// <summary>
		/// All three flags are passed unchanged to ExecutableLocator, which resolves the path.
		/// </summary>
		public string FindApplication(string application, bool searchSystem, bool searchUser, bool checkExists)
		{
			return ExecutableLocator.ResolveExecutablePath(application, searchSystem, searchUser, checkExists);
		}

		public string[] GetApplicationPaths(ApplicationDefinition application, bool searchSystem, bool searchUser)
		{
			return ExecutableLocator.GetExecutablePaths(application, searchSystem, searchUser);
		}
	}
}
