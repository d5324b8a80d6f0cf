// Stand-in for macOS Foundation: the main bundle is the folder of the running executable. Inside an .app
// (Contents/MacOS or Contents/MonoBundle) the usual bundle layout is used; elsewhere every path is the
// executable's folder. The info dictionary is Info.plist when there is one, else it is made from the entry
// assembly's name and version.
using System;
using System.IO;
using System.Reflection;

namespace Foundation
{
	/// <summary>
	/// A bundle: an application's folder and its information.
	/// </summary>
	public class NSBundle : NSObject
	{
		static readonly Lazy<NSBundle> mainBundle = new Lazy<NSBundle>(CreateMainBundle);

		readonly NSDictionary infoDictionary;

		NSBundle(string bundlePath, string resourcePath, string privateFrameworksPath, NSDictionary infoDictionary)
		{
			BundlePath = bundlePath;
			ResourcePath = resourcePath;
			PrivateFrameworksPath = privateFrameworksPath;
			this.infoDictionary = infoDictionary;
		}

		/// <summary>
		/// The bundle of the running application.
		/// </summary>
		public static NSBundle MainBundle
		{
			get { return mainBundle.Value; }
		}

		/// <summary>
		/// The bundle folder.
		/// </summary>
		public string BundlePath { get; private set; }

		/// <summary>
		/// The folder of the bundle's resources.
		/// </summary>
		public string ResourcePath { get; private set; }

		/// <summary>
		/// The folder of the bundle's private frameworks.
		/// </summary>
		public string PrivateFrameworksPath { get; private set; }

		/// <summary>
		/// The CFBundleIdentifier of the info dictionary.
		/// </summary>
		public string BundleIdentifier
		{
			get
			{
				var value = ObjectForInfoDictionary("CFBundleIdentifier");
				return value == null ? null : value.ToString();
			}
		}

		/// <summary>
		/// A value of the info dictionary; null when the key is missing.
		/// </summary>
		public NSObject ObjectForInfoDictionary(string key)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			return infoDictionary.ValueForKey(new NSString(key));
		}

		static NSBundle CreateMainBundle()
		{
			var entry = Assembly.GetEntryAssembly();
			var executable = entry != null && !string.IsNullOrEmpty(entry.Location) ? entry.Location : AppDomain.CurrentDomain.BaseDirectory;
			var folder = Path.GetFullPath(File.Exists(executable) ? Path.GetDirectoryName(executable) : executable).TrimEnd(Path.DirectorySeparatorChar);
			var contents = Path.GetDirectoryName(folder);
			var app = contents == null ? null : Path.GetDirectoryName(contents);
			var leaf = Path.GetFileName(folder);
			if (app != null && Path.GetFileName(contents) == "Contents" && app.EndsWith(".app", StringComparison.OrdinalIgnoreCase) && (leaf == "MacOS" || leaf == "MonoBundle"))
				return new NSBundle(app, Path.Combine(contents, "Resources"), Path.Combine(contents, "Frameworks"), ReadInfo(Path.Combine(contents, "Info.plist"), entry, executable));
			return new NSBundle(folder, folder, folder, ReadInfo(Path.Combine(folder, "Info.plist"), entry, executable));
		}

		static NSDictionary ReadInfo(string path, Assembly entry, string executable)
		{
			var info = PropertyList.ReadFile(path) as NSDictionary;
			if (info != null)
				return info;
			var result = new NSMutableDictionary();
			var name = entry != null ? entry.GetName() : null;
			var title = name != null ? name.Name : Path.GetFileNameWithoutExtension(executable.TrimEnd(Path.DirectorySeparatorChar));
			var version = name != null && name.Version != null ? name.Version : new Version(0, 0, 0, 0);
			result.Add(new NSString("CFBundleIdentifier"), new NSString(title));
			result.Add(new NSString("CFBundleName"), new NSString(title));
			result.Add(new NSString("CFBundleExecutable"), new NSString(Path.GetFileName(executable.TrimEnd(Path.DirectorySeparatorChar))));
			result.Add(new NSString("CFBundleShortVersionString"), new NSString(string.Format("{0}.{1}.{2}", version.Major, version.Minor, Math.Max(0, version.Build))));
			result.Add(new NSString("CFBundleVersion"), new NSString(version.ToString()));
			return result;
		}
	}
}
