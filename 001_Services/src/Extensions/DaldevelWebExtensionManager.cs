/*
 * Reports whether browser extensions are installed and whether they are out of date. The installed
 * version is read from disk in one of three ways. For Chrome and Edge it is the name of the first
 * subfolder under a native-messaging folder. For Safari it comes from a plist produced from the
 * extensions folder. The manifest-based check reads a manifest.json under a user-data folder. The
 * latest published version comes from "key-version:value" entries downloaded once and cached. Each
 * status method maps these as follows: no local version gives NotInstalled, no published version
 * gives Installed, an older local version gives OutOfDate, and anything else gives Installed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Foundation;
using Newtonsoft.Json.Linq;

namespace App
{
    public static class ExtensionDetector
    {
        #region Members

        public static string ExtensionRootPath;

        public static string ExtensionCachePath;

        public static string ExtensionVersionKey;

        public static string ExtensionPackageName;

        /// <summary>
        /// Filled on the first read of ExtensionEntries. A non-null result from LoadEntries is kept
        /// and never reloaded, even an empty one after a failed download.
        /// </summary>
        private static string[] extensionEntries;

        #endregion Members

        #region Properties

        public static string ProgramName { get { return StringTable.DecodeString(947893); } }

        /// <summary>
        /// A tilde-expanded folder with "NativeMessagingHosts" appended. Whether this folder exists
        /// is the whole Chrome "installed" test.
        /// </summary>
        public static string ChromeExtensionsFolder => FileUtils.Combine(StringTable.DecodeString(947986).ToNSString().ExpandTildeInPath().ToString(), "NativeMessagingHosts");

        public static string ChromeExtensionId { get { return StringTable.DecodeString(948176); } }

        public static string ChromeStoreUrl { get { return StringTable.DecodeString(948205); } }

        public static string[] ExtensionEntries
        {
            get
            {
                if (extensionEntries == null)
                    extensionEntries = LoadEntries();

                return extensionEntries;
            }
        }

        public static string UserDataFolder => StringTable.DecodeString(948379).ToNSString().ExpandTildeInPath().ToString();

        public static string ProductSubfolder { get { return StringTable.DecodeString(948472); } }

        public static string BrowserName { get { return StringTable.DecodeString(948503); } }

        public static string EdgeExtensionsFolder => FileUtils.Combine(StringTable.DecodeString(948679).ToNSString().ExpandTildeInPath().ToString(), StringTable.DecodeString(948809));

        public static string EdgeExtensionId { get { return StringTable.DecodeString(948874); } }

        /// <summary>
        /// Uses the same table entry as ChromeStoreUrl and AppStoreIdentifier.
        /// </summary>
        public static string DefaultIdentifier { get { return StringTable.DecodeString(948205); } }

        public static string SafariExtensionsFolder => FileUtils.Combine(StringTable.DecodeString(948901).ToNSString().ExpandTildeInPath().ToString(), StringTable.DecodeString(948956));

        public static string SafariExtensionId { get { return StringTable.DecodeString(949021); } }

        public static string AppStoreIdentifier { get { return StringTable.DecodeString(948205); } }

        #endregion Properties

        #region Internal

        /// <summary>
        /// Checks that the folder exists before reading a version, so a missing folder and an empty
        /// folder both give NotInstalled.
        /// </summary>
        public static ExtensionStatus GetChromeExtensionStatus()
        {
            if (!IsChromeExtensionInstalled())
                return ExtensionStatus.NotInstalled;

            Version curVer = GetChromeExtensionVersion();

            if (curVer == null)
                return ExtensionStatus.NotInstalled;

            Version latestVersion = GetVersionForKey(ChromeExtensionId);

            if (latestVersion == null)
                return ExtensionStatus.Installed;

            if (curVer < latestVersion)
                return ExtensionStatus.OutOfDate;

            return ExtensionStatus.Installed;
        }

        /// <summary>
        /// Looks only at top-level subfolders of UserDataFolder whose names match "0.*". For each
        /// one it tests &lt;folder&gt;/manifest/manifest.json and returns the first that exists.
        /// Enumeration order comes from the file system, so with several matches the winner isn't
        /// fixed. Returns null when the folder is missing, nothing matches, or an error is logged.
        /// </summary>
        public static string FindChromeManifestPath()
        {
            try
            {
                if (!Directory.Exists(UserDataFolder)) return null;

                foreach (string folder in Directory.EnumerateDirectories(UserDataFolder, "0.*"))
                {
                    string filePath = FileUtils.Combine(folder, "manifest");

                    filePath = FileUtils.Combine(filePath, "manifest.json");

                    if (File.Exists(filePath))
                        return filePath;
                }

                return null;
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
                return null;
            }
        }

        /// <summary>
        /// The local version comes from the manifest found by FindChromeManifestPath. The published
        /// version is looked up with ProductSubfolder as the key.
        /// </summary>
        public static ExtensionStatus GetFirefoxExtensionStatus()
        {
            Version curVer = ReadManifestVersion();

            if (curVer == null)
                return ExtensionStatus.NotInstalled;

            Version latestVersion = GetVersionForKey(ProductSubfolder);

            if (latestVersion == null)
                return ExtensionStatus.Installed;

            if (curVer < latestVersion)
                return ExtensionStatus.OutOfDate;

            return ExtensionStatus.Installed;
        }

        /// <summary>
        /// The installed version is the name of the first subdirectory of ChromeExtensionsFolder,
        /// parsed by GetVersion. Later subdirectories are ignored, and a folder with no
        /// subdirectory gives null.
        /// </summary>
        public static Version GetChromeExtensionVersion()
        {
            try
            {
                if (!IsChromeExtensionInstalled())
                    return null;

                using (IEnumerator<string> enumerator = Directory.EnumerateDirectories(ChromeExtensionsFolder).GetEnumerator())
                    if (enumerator.MoveNext())
                        return GetVersion(Path.GetFileName(enumerator.Current));

                return null;
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
                return null;
            }
        }

        /// <summary>
        /// Matching ignores case because both sides are upper-cased, but the value keeps the
        /// entry's original casing. Example: application "app" makes the match string "APP-ID:" (7
        /// characters). The entry "App-Id:x1" then yields "x1". The first matching entry wins. No
        /// entries or no match gives an empty string.
        /// </summary>
        public static string GetEntryValue(string application)
        {
            if (ArrayUtils.IsNullOrEmpty(ExtensionEntries))
                return string.Empty;

            string matchString = (application + "-id:").ToUpper();

            foreach (string version in ExtensionEntries)
            {
                if (version.ToUpper().StartsWith(matchString))
                    return version.Substring(matchString.Length);
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the manifest text through ArchiveExtractor and parses it as JSON. If the "version"
        /// key is missing, the indexer yields null and ToString throws. That exception is caught
        /// and logged, so the method returns null.
        /// </summary>
        public static Version ReadManifestVersion()
        {
            try
            {
                string sPath = FindChromeManifestPath();

                if (string.IsNullOrEmpty(sPath))
                    return null;

                string manifestFile = ArchiveExtractor.ReadFileText(sPath, StringTable.DecodeString(949151));

                if (string.IsNullOrEmpty(manifestFile)) return null;

                JObject manifestJObject = JObject.Parse(manifestFile);

                return GetVersion(manifestJObject["version"].ToString());
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return null;
            }
        }

        public static Version GetVersionForKey(string application)
        {
            if (ArrayUtils.IsNullOrEmpty(ExtensionEntries))
                return null;

            string matchString = (application + "-version:").ToUpper();

            foreach (string version in ExtensionEntries)
            {
                if (version.ToUpper().StartsWith(matchString))
                    return GetVersion(version.Substring(matchString.Length));
            }

            return null;
        }

        public static Version GetEdgeExtensionVersion()
        {
            try
            {
                if (!IsEdgeExtensionInstalled())
                    return null;

                using (IEnumerator<string> enumerator = Directory.EnumerateDirectories(EdgeExtensionsFolder).GetEnumerator())
                    if (enumerator.MoveNext())
                        return GetVersion(Path.GetFileName(enumerator.Current));

                return null;
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
                return null;
            }
        }

        /// <summary>
        /// ExternalFileConverter turns the extensions folder into a plist path and may create a
        /// temporary directory, reported through the out parameter. The version is the string
        /// stored under one key of that plist. A missing key, or a value that isn't an NSString,
        /// gives null.
        /// </summary>
        public static Version GetSafariExtensionVersion()
        {
            string tempDirectory = null;

            try
            {
                string extensionsFolder = SafariExtensionsFolder;

                if (string.IsNullOrEmpty(extensionsFolder))
                    return null;

                string plistPath = ExternalFileConverter.ConvertFile(extensionsFolder, StringTable.DecodeString(949193), out tempDirectory);

                if (string.IsNullOrEmpty(plistPath))
                    return null;

                NSDictionary dictionary = NSDictionary.FromFile(plistPath);
                NSString key = new NSString(StringTable.DecodeString(926297));

                if (!dictionary.ContainsKey(key))
                    return null;

                NSString value = dictionary.ValueForKey(key) as NSString;

                if (value == null)
                    return null;

                string versionText = value.ToString();

                if (string.IsNullOrEmpty(versionText))
                    return null;

                return GetVersion(versionText);
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
                return null;
            }
            finally
            {
                // Runs on every return path, including the early null returns. A failed delete is
                // only logged as a warning, so it never replaces the method's result.
                if (!string.IsNullOrEmpty(tempDirectory) && Directory.Exists(tempDirectory))
                {
                    try
                    {
                        Directory.Delete(tempDirectory, true);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogWarning(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Only checks that the folder exists, not what it holds. GetChromeExtensionVersion
        /// additionally needs a subdirectory to report a version.
        /// </summary>
        public static bool IsChromeExtensionInstalled()
        {
            try
            {
                return Directory.Exists(ChromeExtensionsFolder);
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
                return false;
            }
        }

        public static bool IsEdgeExtensionInstalled()
        {
            try
            {
                return Directory.Exists(EdgeExtensionsFolder);
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
                return false;
            }
        }

        public static bool IsSafariExtensionInstalled()
        {
            try
            {
                return Directory.Exists(SafariExtensionsFolder);
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
                return false;
            }
        }

        /// <summary>
        /// True only for Opera, Edge and Chrome. Every other browser value gives false.
        /// </summary>
        public static bool IsChromiumBrowser(WebBrowserApplication application)
        {
            return application == WebBrowserApplication.Opera
                || application == WebBrowserApplication.Edge
                || application == WebBrowserApplication.Chrome;
        }

        /// <summary>
        /// Has no separate installed check because GetEdgeExtensionVersion already returns null
        /// when the Edge folder is missing.
        /// </summary>
        public static ExtensionStatus GetEdgeExtensionStatus()
        {
            Version curVer = GetEdgeExtensionVersion();

            if (curVer == null)
                return ExtensionStatus.NotInstalled;

            Version latestVersion = GetVersionForKey(EdgeExtensionId);

            if (latestVersion == null)
                return ExtensionStatus.Installed;

            if (curVer < latestVersion)
                return ExtensionStatus.OutOfDate;

            return ExtensionStatus.Installed;
        }

        public static ExtensionStatus GetSafariExtensionStatus()
        {
            Version curVer = GetSafariExtensionVersion();

            if (curVer == null)
                return ExtensionStatus.NotInstalled;

            Version latestVersion = GetVersionForKey(SafariExtensionId);

            if (latestVersion == null)
                return ExtensionStatus.Installed;

            if (curVer < latestVersion)
                return ExtensionStatus.OutOfDate;

            return ExtensionStatus.Installed;
        }

        #endregion Internal

        #region Private

        /// <summary>
        /// Downloads the text, replaces one substring with another, then splits on '|' so that each
        /// piece is one "key-suffix:value" entry. A failed download or exception gives an empty
        /// array, so callers treat the published data as absent.
        /// </summary>
        private static string[] LoadEntries()
        {
            try
            {
                string content = StreamUtils.ReadFileContentFromWeb(StringTable.DecodeString(949214));

                if (string.IsNullOrEmpty(content))
                    return ArrayUtils.Empty;

                string[] entries = content.Replace(StringTable.DecodeString(28754), StringTable.DecodeString(30557)).Split('|');

                if (ArrayUtils.IsNullOrEmpty(entries))
                    return ArrayUtils.Empty;

                return entries;
            }
            catch (Exception exception)
            {
                Logger.IsRetryable(exception);
                return ArrayUtils.Empty;
            }
        }

        /// <summary>
        /// If the text contains a marker, everything from its first occurrence onward is cut and
        /// the rest trimmed. Text of exactly 5 characters, such as "1.2.3", gets a fixed suffix
        /// appended before parsing, while "10.2.3" (6 characters) is parsed as is. Text that
        /// System.Version rejects throws, and that exception is logged together with the text
        /// before the method returns null.
        /// </summary>
        private static Version GetVersion(string version)
        {
            try
            {
                if (string.IsNullOrEmpty(version))
                    return null;

                if (version.Contains(StringTable.DecodeString(1184)))
                    version = version.Remove(version.IndexOf(StringTable.DecodeString(1184), StringComparison.OrdinalIgnoreCase)).Trim();

                if (version.Length == 5)
                    version += StringTable.DecodeString(949311);

                return new Version(version);
            }
            catch (Exception exception)
            {
                Logger.IsRetryable(exception);
                Logger.IsRetryable(StringTable.DecodeString(949316) + version + StringTable.DecodeString(10171));
                return null;
            }
        }

        /// <summary>
        /// Converts a path string to NSString so the folder properties can call ExpandTildeInPath
        /// on it.
        /// </summary>
        private static NSString ToNSString(this string value)
        {
            return (NSString)value;
        }

        #endregion Private
    }
}
