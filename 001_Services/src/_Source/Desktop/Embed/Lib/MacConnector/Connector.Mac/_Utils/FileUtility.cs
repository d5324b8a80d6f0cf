/*
 * Reports facts about the running Mac and the application. Company, bundle version, runtime folder
 * and process details come straight from AppInfo, while the OS version test, the Metal check and
 * the OS description query the system itself. No member stores anything, so each read asks its
 * source again. OperatingSystemDescription prefers a property-list file on disk and falls back to
 * the NSProcessInfo version string when that file is absent.
 */
using System;
using System.IO;
using System.Diagnostics;

using Foundation;

using App;

namespace App
{
    /// <summary>
    ///     Provides information about the running platform.
    /// </summary>
    public sealed class MacPlatformInfo : IPlatformInfo, IConnectionType
    {
        public MacPlatformInfo()
        {
        }

        public string Name
        {
            get
            {
                return AppInfo.Company;
            }
        }

        public string Title
        {
            get
            {
                return AppInfo.BundleVersion;
            }
        }

        public string Path
        {
            get
            {
                return AppInfo.RuntimeFolderName;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return AppInfo.IsDevelopmentComputer;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the running operating system is macOS 10.9 or later.
        /// </summary>
        public bool IsMacOs109OrLater
        {
            get
            {
                var version = NSProcessInfo.ProcessInfo.OperatingSystemVersion;
                // For example, 11.0 passes on the major number alone, 10.9 and 10.15 pass the
                // minor check, and 10.8 fails.
                return version.Major > 10 ||
                (
                    version.Major == 10 ?
                    version.Minor >= 9 : false
                );
            }
        }

        /// <summary>
        ///     Gets a value indicating whether Metal is supported.
        /// </summary>
        public bool HasMetalDevice
        {
            get
            {
                // Only a null default device counts as lacking Metal support.
                return Metal.MTLDevice.SystemDefault != null;
            }
        }

        /// <summary>
        ///     Gets a value indicating the operating system version.
        /// </summary>
        public string OperatingSystemDescription
        {
            get
            {
                // The file is read only after its existence is checked, so a missing file leads to
                // the fallback branch instead of a failed read.
                if (File.Exists(StringTable.DecodeString(950649)))
                {
                    // Each of the three keys must be present as a string, since every lookup is
                    // cast with as and then dereferenced.
                    var systemVersion = NSDictionary.FromFile(StringTable.DecodeString(950649));

                    var productName = (systemVersion.ValueForKey(new NSString(StringTable.DecodeString(950746))) as NSString).ToString();

                    var versionText = string.Format(StringTable.DecodeString(950769), (systemVersion.ValueForKey(new NSString(StringTable.DecodeString(950818)))  as NSString).ToString(), (systemVersion.ValueForKey(new NSString(StringTable.DecodeString(950869))) as NSString).ToString());

                    // No separator is added between the product name and the formatted version, so
                    // any spacing comes from the format string.
                    return productName + versionText;
                }

                var versionString = NSProcessInfo.ProcessInfo.OperatingSystemVersionString;

                return StringTable.DecodeString(950908) + versionString;
            }
        }

        public Process CurrentProcess { get { return AppInfo.CurrentProcess; } }

        public string Version
        {
            get
            {
                return AppInfo.ProcessArchitectureSuffix;
            }
        }

        public string Platform
        {
            get
            {
                return StringTable.DecodeString(950927);
            }
        }
    }
}
