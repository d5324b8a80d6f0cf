// Stand-in for macOS Foundation: facts about the running process and the system, from the runtime.
using System;

namespace Foundation
{
	/// <summary>
	/// A version of the operating system.
	/// </summary>
	public struct NSOperatingSystemVersion
	{
		public long Major;
		public long Minor;
		public long PatchVersion;
	}

	/// <summary>
	/// The running process.
	/// </summary>
	public class NSProcessInfo : NSObject
	{
		static readonly NSProcessInfo processInfo = new NSProcessInfo();

		/// <summary>
		/// The running process.
		/// </summary>
		public static NSProcessInfo ProcessInfo
		{
			get { return processInfo; }
		}

		/// <summary>
		/// The version of the system's kernel.
		/// </summary>
		public NSOperatingSystemVersion OperatingSystemVersion
		{
			get
			{
				var version = Environment.OSVersion.Version;
				return new NSOperatingSystemVersion { Major = version.Major, Minor = version.Minor, PatchVersion = Math.Max(0, version.Build) };
			}
		}

		/// <summary>
		/// The system's version as text.
		/// </summary>
		public string OperatingSystemVersionString
		{
			get { return "Version " + Environment.OSVersion.Version; }
		}
	}
}
