using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Daldevel.Utils;

namespace App
{
    static class AppInfo
    {
		private static string _assemblyCompany;
		private static string _assemblyCopyright;
		private static string _assemblyProduct;
		private static string _assemblyVersion;
		private static Process _process;

		public static string Company
		{
			get
			{
				// Null means not yet read; an empty string records that the attribute is absent.
				if (AppInfo._assemblyCompany == null)
				{
					object[] customAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
					if (customAttributes.Length == 0)
					{
						AppInfo._assemblyCompany = string.Empty;
					}
					else
					{
						AppInfo._assemblyCompany = ((AssemblyCompanyAttribute)customAttributes[0]).Company;
					}
				}
				return AppInfo._assemblyCompany;
			}
		}

		public static string Copyright
		{
			get
			{
				if (AppInfo._assemblyCopyright == null)
				{
					object[] customAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
					if (customAttributes.Length == 0)
					{
						AppInfo._assemblyCopyright = string.Empty;
					}
					else
					{
						AppInfo._assemblyCopyright = ((AssemblyCopyrightAttribute)customAttributes[0]).Copyright;
					}
				}
				return AppInfo._assemblyCopyright;
			}
		}

		public static string ExecutableDirectory
		{
			get
			{
				string assemblyPath = AppInfo.ExecutablePath;
				// An empty path returns empty instead of being passed to GetDirectoryName.
				if (string.IsNullOrEmpty(assemblyPath))
				{
					return string.Empty;
				}
				return Path.GetDirectoryName(assemblyPath);
			}
		}

		public static string ExecutablePath
		{
			get
			{
				// Tries three sources in turn: the executing assembly's location, then
				// ExecutableDefaultsFolder, then the entry assembly's location. The result can
				// still be empty.
				string location = Assembly.GetExecutingAssembly().Location;
				if (string.IsNullOrEmpty(location))
				{
					location = AppDirectories.ExecutableDefaultsFolder;
				}
				if (string.IsNullOrEmpty(location))
				{
					location = Assembly.GetEntryAssembly().Location;
				}
				return location;
			}
		}

		public static string Product
		{
			get
			{
				if (AppInfo._assemblyProduct == null)
				{
					object[] customAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
					if (customAttributes.Length == 0)
					{
						AppInfo._assemblyProduct = string.Empty;
					}
					else
					{
						AppInfo._assemblyProduct = ((AssemblyProductAttribute)customAttributes[0]).Product;
					}
				}
				return AppInfo._assemblyProduct;
			}
		}

		public static string BundleVersion
		{
			get
			{
				if (AppInfo._assemblyVersion == null)
				{
					AppInfo._assemblyVersion = AppInfo.GetNameVersion();
				}
				return AppInfo._assemblyVersion;
			}
		}

		public static string RuntimeFolderName
		{
			get
			{
				// Name of the folder holding the core library assembly, e.g.
				// ".../shared/X/8.0.0/System.Private.CoreLib.dll" gives "8.0.0".
				return System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location));
			}
		}

		public static string RuntimeLabel
		{
			get
			{
				return string.Format(LabelSource.lblDotNetRunTimeLabel, AppInfo.RuntimeFolderName);
			}
		}

		public static bool IsDevelopmentComputer
		{
			get
			{
				// An explicit True or False option overrides; any other value falls through to the
				// machine-name test.
				switch (OptionManager.DevelopmentComputerOverride)
				{
					case OptionManager.IsDevelopmentComputerOverrideValue.False:
					{
						return false;
					}
					case OptionManager.IsDevelopmentComputerOverrideValue.True:
					{
						return true;
					}
				}
				// Case-insensitive substring test, so any machine name containing "developp" in
				// any case counts.
				return Environment.MachineName.ToUpper().Contains("DEVELOPP");
			}
		}

		public static Process CurrentProcess
		{
			get
			{
				// Fetched once and reused for every later access.
				if (AppInfo._process == null)
				{
					AppInfo._process = Process.GetCurrentProcess();
				}
				return AppInfo._process;
			}
		}

		public static string ProcessArchitectureSuffix
		{
			get
			{
				// Running as x86 gives an empty suffix; any other architecture gives the
				// supported-runtime label.
				if (SystemUtils.RunningInX86)
				{
					return string.Empty;
				}
				return ".NET 4.0 " + LabelSource.lblSupported;
			}
		}

		private static string GetNameVersion()
		{
            // Reads CFBundleShortVersionString from the main bundle's Info dictionary.
            // BundleVersion caches the result, so this runs once.
            return Foundation.NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleShortVersionString").ToString();
		}
	}
}
