/*
 * Resolves the folders and files the application reads and writes, most of them built on a root
 * chosen by OptionsDirectory. That root comes from an override file beside the executable, then a
 * registry value, then the user's application support directory, and each choice is recorded in
 * OptionSource. Many getters create their directory when it is missing, and some move content from
 * an older copy of the same path into the new one. A few results are cached in static fields after
 * their first computation, while most getters recompute on every read, so changed options or
 * override settings show up on the next access. The static constructor fills an
 * extension-to-description lookup for GetFileTypeDescription, and the remaining methods are small
 * helpers for path splitting, file kinds, hashing, deletion scheduled for startup and text saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Text;
using Foundation;
using Daldevel.RemoteDesktopManager;

// Mono
using MonoUtils = Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Static holder with no instance state; every member works on the static fields at the end of
    /// the class, so cached values are shared by all callers in the process and no lock guards
    /// them.
    /// </summary>
    public static class AppDirectories
    {
        #region constructors

        /// <summary>
        /// Runs once, before the first use of any member, and only fills
        /// _extensionToApplicationMap. The collection initializer calls Add for each pair, so
        /// adding a pair whose key is already present would throw here and make every member of the
        /// class unusable through a TypeInitializationException.
        /// </summary>
        static AppDirectories()
        {
            // Several keys share one description value, which is allowed. The dictionary uses the
            // default case-sensitive comparer and GetFileTypeDescription lowercases the extension
            // before the lookup, so a key containing uppercase letters would never be matched.
            _extensionToApplicationMap = new Dictionary<string, string>()
            {
                {StringTable.DecodeString(905140), StringTable.DecodeString(905165)},
                {StringTable.DecodeString(905222), StringTable.DecodeString(905241)},
                {StringTable.DecodeString(905292), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(905356), StringTable.DecodeString(905363)},
                {StringTable.DecodeString(905408), StringTable.DecodeString(905417)},
                {StringTable.DecodeString(905442), StringTable.DecodeString(905417)},
                {StringTable.DecodeString(905453), StringTable.DecodeString(905417)},
                {StringTable.DecodeString(905464), StringTable.DecodeString(905473)},
                {StringTable.DecodeString(905494), StringTable.DecodeString(905505)},
                {StringTable.DecodeString(905546), StringTable.DecodeString(905553)},
                {StringTable.DecodeString(905576), StringTable.DecodeString(905585)},
                {StringTable.DecodeString(905616), StringTable.DecodeString(905629)},
                {StringTable.DecodeString(905668), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(902299), StringTable.DecodeString(905677)},
                {StringTable.DecodeString(905696), StringTable.DecodeString(905705)},
                {StringTable.DecodeString(905746), StringTable.DecodeString(905755)},
                {StringTable.DecodeString(905774), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(905787), StringTable.DecodeString(905798)},
                {StringTable.DecodeString(905835), StringTable.DecodeString(905844)},
                {StringTable.DecodeString(905897), StringTable.DecodeString(905906)},
                {StringTable.DecodeString(905941), StringTable.DecodeString(905950)},
                {StringTable.DecodeString(905967), StringTable.DecodeString(905976)},
                {StringTable.DecodeString(906021), StringTable.DecodeString(906030)},
                {StringTable.DecodeString(906051), StringTable.DecodeString(905976)},
                {StringTable.DecodeString(906060), StringTable.DecodeString(906069)},
                {StringTable.DecodeString(906098), StringTable.DecodeString(906069)},
                {StringTable.DecodeString(906109), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(906118), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(906127), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(28610), StringTable.DecodeString(906136)},
                {StringTable.DecodeString(28619), StringTable.DecodeString(906173)},
                {StringTable.DecodeString(906317), StringTable.DecodeString(906328)},
                {StringTable.DecodeString(906472), StringTable.DecodeString(906483)},
                {StringTable.DecodeString(906580), StringTable.DecodeString(906591)},
                {StringTable.DecodeString(906688), StringTable.DecodeString(906697)},
                {StringTable.DecodeString(906736), StringTable.DecodeString(906030)},
                {StringTable.DecodeString(906743), StringTable.DecodeString(906752)},
                {StringTable.DecodeString(906787), StringTable.DecodeString(905976)},
                {StringTable.DecodeString(906796), StringTable.DecodeString(905363)},
                {StringTable.DecodeString(906805), StringTable.DecodeString(906814)},
                {StringTable.DecodeString(18743), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(906841), StringTable.DecodeString(906848)},
                {StringTable.DecodeString(906897), StringTable.DecodeString(906906)},
                {StringTable.DecodeString(906925), StringTable.DecodeString(906936)},
                {StringTable.DecodeString(906969), StringTable.DecodeString(906982)},
                {StringTable.DecodeString(907023), StringTable.DecodeString(907034)},
                {StringTable.DecodeString(907071), StringTable.DecodeString(907080)},
                {StringTable.DecodeString(907115), StringTable.DecodeString(907124)},
                {StringTable.DecodeString(907173), StringTable.DecodeString(880324)},
                {StringTable.DecodeString(907182), StringTable.DecodeString(880324)},
                {StringTable.DecodeString(907193), StringTable.DecodeString(907202)},
                {StringTable.DecodeString(902272), StringTable.DecodeString(907249)},
                {StringTable.DecodeString(907274), StringTable.DecodeString(907283)},
                {StringTable.DecodeString(907310), StringTable.DecodeString(907319)},
                {StringTable.DecodeString(907338), StringTable.DecodeString(907283)},
                {StringTable.DecodeString(907347), StringTable.DecodeString(907358)},
                {StringTable.DecodeString(907379), StringTable.DecodeString(907358)},
                {StringTable.DecodeString(907388), StringTable.DecodeString(907399)},
                {StringTable.DecodeString(907456), StringTable.DecodeString(907465)},
                {StringTable.DecodeString(907484), StringTable.DecodeString(907493)},
                {StringTable.DecodeString(907514), StringTable.DecodeString(907493)},
                {StringTable.DecodeString(902281), StringTable.DecodeString(907493)},
                {StringTable.DecodeString(907525), StringTable.DecodeString(907532)},
                {StringTable.DecodeString(907581), StringTable.DecodeString(907590)},
                {StringTable.DecodeString(907611), StringTable.DecodeString(907624)},
                {StringTable.DecodeString(907663), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(907672), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(907681), StringTable.DecodeString(907690)},
                {StringTable.DecodeString(907721), StringTable.DecodeString(907730)},
                {StringTable.DecodeString(907761), StringTable.DecodeString(907730)},
                {StringTable.DecodeString(907770), StringTable.DecodeString(907730)},
                {StringTable.DecodeString(907779), StringTable.DecodeString(907788)},
                {StringTable.DecodeString(907823), StringTable.DecodeString(907832)},
                {StringTable.DecodeString(907855), StringTable.DecodeString(907864)},
                {StringTable.DecodeString(907897), StringTable.DecodeString(907906)},
                {StringTable.DecodeString(907953), StringTable.DecodeString(907968)},
                {StringTable.DecodeString(908013), StringTable.DecodeString(908020)},
                {StringTable.DecodeString(908065), StringTable.DecodeString(908076)},
                {StringTable.DecodeString(908097), StringTable.DecodeString(907590)},
                {StringTable.DecodeString(908106), StringTable.DecodeString(907590)},
                {StringTable.DecodeString(908117), StringTable.DecodeString(908126)},
                {StringTable.DecodeString(908165), StringTable.DecodeString(908174)},
                {StringTable.DecodeString(908205), StringTable.DecodeString(908218)},
                {StringTable.DecodeString(908253), StringTable.DecodeString(908262)},
                {StringTable.DecodeString(908283), StringTable.DecodeString(908262)},
                {StringTable.DecodeString(908292), StringTable.DecodeString(908301)},
                {StringTable.DecodeString(908320), StringTable.DecodeString(908329)},
                {StringTable.DecodeString(908350), StringTable.DecodeString(908329)},
                {StringTable.DecodeString(908361), StringTable.DecodeString(908329)},
                {StringTable.DecodeString(908370), StringTable.DecodeString(908262)},
                {StringTable.DecodeString(908381), StringTable.DecodeString(908388)},
                {StringTable.DecodeString(908433), StringTable.DecodeString(908076)},
                {StringTable.DecodeString(908442), StringTable.DecodeString(907788)},
                {StringTable.DecodeString(908451), StringTable.DecodeString(905705)},
                {StringTable.DecodeString(908458), StringTable.DecodeString(908467)},
                {StringTable.DecodeString(908498), StringTable.DecodeString(908507)},
                {StringTable.DecodeString(908538), StringTable.DecodeString(908547)},
                {StringTable.DecodeString(908594), StringTable.DecodeString(908603)},
                {StringTable.DecodeString(908624), StringTable.DecodeString(908633)},
                {StringTable.DecodeString(908662), StringTable.DecodeString(908671)},
                {StringTable.DecodeString(908702), StringTable.DecodeString(908711)},
                {StringTable.DecodeString(908760), StringTable.DecodeString(908769)},
                {StringTable.DecodeString(908816), StringTable.DecodeString(908603)},
                {StringTable.DecodeString(908825), StringTable.DecodeString(908603)},
                {StringTable.DecodeString(902290), StringTable.DecodeString(908836)},
                {StringTable.DecodeString(908855), StringTable.DecodeString(908864)},
                {StringTable.DecodeString(908911), StringTable.DecodeString(907864)},
                {StringTable.DecodeString(908920), StringTable.DecodeString(907864)},
                {StringTable.DecodeString(908931), StringTable.DecodeString(908940)},
                {StringTable.DecodeString(908987), StringTable.DecodeString(908996)},
                {StringTable.DecodeString(909055), StringTable.DecodeString(909066)},
                {StringTable.DecodeString(909214), StringTable.DecodeString(909225)},
                {StringTable.DecodeString(909365), StringTable.DecodeString(909376)},
                {StringTable.DecodeString(909518), StringTable.DecodeString(909529)},
                {StringTable.DecodeString(909632), StringTable.DecodeString(909643)},
                {StringTable.DecodeString(909760), StringTable.DecodeString(909771)},
                {StringTable.DecodeString(909880), StringTable.DecodeString(909891)},
                {StringTable.DecodeString(910002), StringTable.DecodeString(905363)},
                {StringTable.DecodeString(910009), StringTable.DecodeString(905473)},
                {StringTable.DecodeString(910018), StringTable.DecodeString(908174)},
                {StringTable.DecodeString(910025), StringTable.DecodeString(910034)},
                {StringTable.DecodeString(910069), StringTable.DecodeString(910034)},
                {StringTable.DecodeString(910080), StringTable.DecodeString(910087)},
                {StringTable.DecodeString(910128), StringTable.DecodeString(910087)},
                {StringTable.DecodeString(910137), StringTable.DecodeString(910146)},
                {StringTable.DecodeString(910183), StringTable.DecodeString(910192)},
                {StringTable.DecodeString(910231), StringTable.DecodeString(910240)},
                {StringTable.DecodeString(910263), StringTable.DecodeString(910270)},
                {StringTable.DecodeString(910327), StringTable.DecodeString(910338)},
                {StringTable.DecodeString(910377), StringTable.DecodeString(910386)},
                {StringTable.DecodeString(910403), StringTable.DecodeString(910412)},
                {StringTable.DecodeString(910439), StringTable.DecodeString(910448)},
                {StringTable.DecodeString(910467), StringTable.DecodeString(910448)},
                {StringTable.DecodeString(910478), StringTable.DecodeString(910485)},
                {StringTable.DecodeString(910518), StringTable.DecodeString(910529)},
                {StringTable.DecodeString(910566), StringTable.DecodeString(908076)},
                {StringTable.DecodeString(910577), StringTable.DecodeString(910586)},
                {StringTable.DecodeString(910629), StringTable.DecodeString(910638)},
                {StringTable.DecodeString(910675), StringTable.DecodeString(910638)},
                {StringTable.DecodeString(910684), StringTable.DecodeString(910638)},
                {StringTable.DecodeString(910693), StringTable.DecodeString(910638)},
                {StringTable.DecodeString(910702), StringTable.DecodeString(910711)},
                {StringTable.DecodeString(910744), StringTable.DecodeString(910711)},
                {StringTable.DecodeString(910755), StringTable.DecodeString(905553)},
                {StringTable.DecodeString(910764), StringTable.DecodeString(905307)},
                {StringTable.DecodeString(910771), StringTable.DecodeString(910780)},
                {StringTable.DecodeString(910833), StringTable.DecodeString(910842)},
                {StringTable.DecodeString(910893), StringTable.DecodeString(910910)},
                {StringTable.DecodeString(910953), StringTable.DecodeString(910968)},
                {StringTable.DecodeString(911009), StringTable.DecodeString(911018)},
                {StringTable.DecodeString(911045), StringTable.DecodeString(911054)},
                {StringTable.DecodeString(911113), StringTable.DecodeString(910338)},
                {StringTable.DecodeString(911118), StringTable.DecodeString(911127)},
                {StringTable.DecodeString(911162), StringTable.DecodeString(911171)},
                {StringTable.DecodeString(911206), StringTable.DecodeString(911215)},
                {StringTable.DecodeString(911250), StringTable.DecodeString(911261)},
                {StringTable.DecodeString(911304), StringTable.DecodeString(911261)},
                {StringTable.DecodeString(911321), StringTable.DecodeString(911330)},
                {StringTable.DecodeString(911351), StringTable.DecodeString(911330)},
                {StringTable.DecodeString(911362), StringTable.DecodeString(910338)},
                {StringTable.DecodeString(911369), StringTable.DecodeString(911378)},
                {StringTable.DecodeString(911429), StringTable.DecodeString(905473)},
                {StringTable.DecodeString(911438), StringTable.DecodeString(911451)},
                {StringTable.DecodeString(911490), StringTable.DecodeString(911499)},
                {StringTable.DecodeString(911540), StringTable.DecodeString(911551)},
                {StringTable.DecodeString(911572), StringTable.DecodeString(911583)},
                {StringTable.DecodeString(911632), StringTable.DecodeString(911641)},
                {StringTable.DecodeString(911664), StringTable.DecodeString(911675)},
                {StringTable.DecodeString(911712), StringTable.DecodeString(911725)},
                {StringTable.DecodeString(911776), StringTable.DecodeString(911785)},
                {StringTable.DecodeString(911818), StringTable.DecodeString(911829)},
                {StringTable.DecodeString(911878), StringTable.DecodeString(911889)},
                {StringTable.DecodeString(911934), StringTable.DecodeString(911947)},
                {StringTable.DecodeString(912008), StringTable.DecodeString(911551)},
                {StringTable.DecodeString(912017), StringTable.DecodeString(912026)},
                {StringTable.DecodeString(912057), StringTable.DecodeString(912066)},
                {StringTable.DecodeString(912109), StringTable.DecodeString(912066)},
                {StringTable.DecodeString(28630), StringTable.DecodeString(912122)},
                {StringTable.DecodeString(33225), StringTable.DecodeString(912171)},
                {StringTable.DecodeString(912202), StringTable.DecodeString(912211)},
                {StringTable.DecodeString(912242), StringTable.DecodeString(912171)},
                {StringTable.DecodeString(28639), StringTable.DecodeString(912251)},
                {StringTable.DecodeString(912383), StringTable.DecodeString(912394)},
                {StringTable.DecodeString(912532), StringTable.DecodeString(912543)},
                {StringTable.DecodeString(912636), StringTable.DecodeString(912647)},
                {StringTable.DecodeString(912746), StringTable.DecodeString(912757)},
                {StringTable.DecodeString(912850), StringTable.DecodeString(912861)},
                {StringTable.DecodeString(912968), StringTable.DecodeString(912979)},
                {StringTable.DecodeString(913020), StringTable.DecodeString(913029)},
                {StringTable.DecodeString(913092), StringTable.DecodeString(913101)},
                {StringTable.DecodeString(913140), StringTable.DecodeString(913149)},
                {StringTable.DecodeString(1187), StringTable.DecodeString(913178)}
            };
        }

        #endregion
        #region properties

        public static string ConfigurationFilePath
        {
            // Keeps the directory and base name of SettingsFilePath and swaps only the extension,
            // so this path follows any change to OptionsDirectory or SettingsFileName.
            get { return Path.ChangeExtension(SettingsFilePath, StringTable.DecodeString(904379)); }
        }

        public static string CacheIndexPath
        {
            // Path.ChangeExtension is applied to a directory path, so the result is a sibling of
            // the cache folder rather than a file inside it: folder A/B becomes A/B plus a dot and
            // the decoded extension. If the cache folder name held a dot, the text after that dot
            // would be replaced instead.
            get { return Path.ChangeExtension(CacheDirectory, StringTable.DecodeString(880647)); }
        }

        public static string SettingsFileName
        {
            get
            {
                // A null or empty override falls back to the AppInfo value, so assigning null or
                // an empty string restores the default; CacheFolderName, ProfilesFolderName,
                // TemplatesFolderName and ApplicationFolderName follow the same rule.
                if (string.IsNullOrEmpty(_settingsFileName))
                    return AppEnvironment.AppInfo.SettingsFileName;

                return _settingsFileName;
            }
            set { _settingsFileName = value; }
        }

        public static string CacheFolderName
        {
            get
            {
                // Because CacheDirectory caches its value on first read, a new CacheFolderName set
                // after that read does not move CacheDirectory; it does still affect
                // LocalCacheFolder, RoamingCacheFolder and ExecutableCacheFolder, which are
                // recomputed each time.
                if (string.IsNullOrEmpty(_cacheFolderName))
                    return AppEnvironment.AppInfo.DataFolderName;

                return _cacheFolderName;
            }
            set { _cacheFolderName = value; }
        }

        public static string ProfilesFolderName
        {
            get
            {
                if (string.IsNullOrEmpty(_profilesFolderName))
                    return AppEnvironment.AppInfo.ProfilesFolderName;

                return _profilesFolderName;
            }
            set { _profilesFolderName = value; }
        }

        public static string TemplatesFolderName
        {
            get
            {
                if (string.IsNullOrEmpty(_templatesFolderName))
                    return AppEnvironment.AppInfo.TemplatesFolderName;

                return _templatesFolderName;
            }
            set { _templatesFolderName = value; }
        }

        /// <summary>
        /// Only names the log folder and does not create it; the configured log path is used only
        /// when it names an existing directory.
        /// </summary>
        public static string LogFolder
        {
            get
            {
                string applicationLogPath;
                // A configured log path that does not exist yet is ignored rather than created,
                // and the OptionsDirectory fallback also runs its override and registry lookups as
                // a side effect.
                if (!string.IsNullOrEmpty(OptionManager.CurrentOption.ApplicationLogPath) && Directory.Exists(OptionManager.CurrentOption.ApplicationLogPath))
                    applicationLogPath = OptionManager.CurrentOption.ApplicationLogPath;
                else
                    applicationLogPath = OptionsDirectory;

                // LogFilePath, ErrorLogFilePath and SessionLogFilePath use the same base folder
                // without this extra subfolder, so the log files and this folder sit at different
                // depths.
                return MonoUtils.FileUtils.Combine(applicationLogPath, StringTable.DecodeString(904388));
            }
        }

        public static string CurrentEntryFolder
        {
            // GetEntryCacheFolder creates the folder when missing and returns null when
            // ConnectionService2 has no current data source, so callers must handle null.
            get { return GetEntryCacheFolder(ConnectionService2.CurrentDataSource); }
        }

        public static string OptionsDirectory
        {
            get
            {
                // The override file beside the executable wins over every other source. Its mere
                // existence sets OptionSource to Override, even when the file is empty or its
                // first line is blank and the default folder is returned.
                if (File.Exists(OverrideFilePath))
                {
                    // The file is read again on every access of OptionsDirectory, and therefore on
                    // every property built on it, so editing or deleting the file takes effect
                    // without a restart.
                    string[] lines = File.ReadAllLines(OverrideFilePath);
                    OptionSource = OptionSourceEnum.Override;

                    if (lines.Length != 0)
                    {
                        // Only the first line counts and surrounding whitespace is trimmed; any
                        // further lines are ignored.
                        string overridePath = lines[0].Trim();
                        // A blank first line, or one equal to the decoded marker string, selects
                        // the application support directory rather than a custom path.
                        if (string.IsNullOrEmpty(overridePath) || overridePath == StringTable.DecodeString(16655))
                            return ApplicationSupportDirectory;

                        // Whatever NormalizePath returns is handed back even when it is empty;
                        // creation is attempted only for a non-empty path that does not exist yet.
                        string normalizedPath = Diagnostics2.PathUtilities.NormalizePath(overridePath);
                        if (!string.IsNullOrEmpty(normalizedPath) && !Directory.Exists(normalizedPath))
                        {
                            MonoUtils.FileUtils.CreateDirectory(normalizedPath, false);
                        }

                        return normalizedPath;
                    }

                    return ApplicationSupportDirectory;
                }

                // The registry value is read once and cached by RegistryOptionsDirectory, so
                // unlike the override file, a registry change made while running is not seen.
                if (!string.IsNullOrEmpty(RegistryOptionsDirectory))
                {
                    OptionSource = OptionSourceEnum.Registry;
                    return RegistryOptionsDirectory;
                }

                // Both branches return DataDirectory, which aliases ApplicationSupportDirectory,
                // so the path equals the default below and only the recorded OptionSource differs.
                // A terminal server is recorded as roaming even when UseLocalApplicationFolder is
                // also true.
                if (UseLocalApplicationFolder || IsTerminalServer)
                {
                    if (IsTerminalServer)
                        OptionSource = OptionSourceEnum.RoamingApplicationSettings;
                    else
                        OptionSource = OptionSourceEnum.LocalApplicationSettings;

                    return DataDirectory;
                }

                // Final fallback: the recorded source is InstallDir even though the folder
                // returned is the user's application support directory.
                OptionSource = OptionSourceEnum.InstallDir;
                return ApplicationSupportDirectory;
            }
        }

        public static string SettingsFilePath
        {
            // Recomputed on every read, so it follows any change to the override file or to
            // SettingsFileName.
            get { return MonoUtils.FileUtils.Combine(OptionsDirectory, SettingsFileName); }
        }

        public static string CacheDirectory
        {
            get
            {
                // Computed once and kept: a later change to the override file,
                // ForceLocalApplicationFolder or CacheFolderName does not move the cache directory
                // for the rest of the process, unlike ProfilesDirectory and TemplatesDirectory
                // below.
                if (string.IsNullOrEmpty(_cacheDirectory))
                    _cacheDirectory = MonoUtils.FileUtils.Combine(OptionsDirectory, CacheFolderName);

                return _cacheDirectory;
            }
        }

        public static string ProfilesDirectory
        {
            get { return MonoUtils.FileUtils.Combine(OptionsDirectory, ProfilesFolderName); }
        }

        public static string TemplatesDirectory
        {
            get { return MonoUtils.FileUtils.Combine(OptionsDirectory, TemplatesFolderName); }
        }

        public static string FavoriteFolderListPath
        {
            get
            {
                // Without a current data source the path is empty and nothing is created.
                if (DataSourceManager.CurrentDataSource == null)
                    return string.Empty;

                // GetDataSourceFolder runs, and may create or migrate the data source folder, even
                // when the option below replaces its result with the current entry folder.
                string folder = GetDataSourceFolder(DataSourceManager.CurrentDataSource);
                // CurrentEntryFolder is keyed on ConnectionService2.CurrentDataSource, whereas the
                // check above uses DataSourceManager.CurrentDataSource, so the two sources decide
                // different parts of this path.
                if (OptionManager.CurrentOption.UseCurrentDirectoryForFavoriteFolderList)
                    folder = CurrentEntryFolder;

                // Catches both an empty folder from GetDataSourceFolder and a null from
                // CurrentEntryFolder when no connection source is set.
                if (string.IsNullOrEmpty(folder))
                    return string.Empty;

                return MonoUtils.FileUtils.Combine(folder, StringTable.DecodeString(904419));
            }
        }

        public static string MruListPath
        {
            get
            {
                // Same resolution as FavoriteFolderListPath with its own option flag and file
                // name; an empty string means no current data source or no folder.
                if (DataSourceManager.CurrentDataSource == null)
                    return string.Empty;

                string folder = GetDataSourceFolder(DataSourceManager.CurrentDataSource);
                if (OptionManager.CurrentOption.UseCurrentDirectoryForMruList)
                    folder = CurrentEntryFolder;

                if (string.IsNullOrEmpty(folder))
                    return string.Empty;

                return MonoUtils.FileUtils.Combine(folder, StringTable.DecodeString(904446));
            }
        }

        public static string PlayListDirectory
        {
            get
            {
                // Unlike the two list paths, this getter also creates the playlist folder, so
                // reading it has file system side effects.
                if (DataSourceManager.CurrentDataSource == null)
                    return string.Empty;

                string folder = GetDataSourceFolder(DataSourceManager.CurrentDataSource);
                if (OptionManager.CurrentOption.UseCurrentDirectoryForPlayList)
                    folder = CurrentEntryFolder;

                if (string.IsNullOrEmpty(folder))
                    return string.Empty;

                // IncludeTraillingSlash gives the canonical form used for creation and for the
                // return value.
                string playListDirectory = MonoUtils.FileUtils.IncludeTraillingSlash(MonoUtils.FileUtils.Combine(folder, StringTable.DecodeString(904461)));
                if (!Directory.Exists(playListDirectory))
                {
                    MonoUtils.FileUtils.CreateDirectory(playListDirectory, false);
                }

                // Builds the same combined path with EnsureTraillingSlash; migration runs only
                // when the two helpers produce different strings and the second form exists on
                // disk.
                string oldPlayListDirectory = MonoUtils.StringUtils.EnsureTraillingSlash(MonoUtils.FileUtils.Combine(folder, StringTable.DecodeString(904461)));
                if (oldPlayListDirectory != playListDirectory && Directory.Exists(oldPlayListDirectory))
                {
                    // The new folder is created first so the copy has a target, and the old folder
                    // is deleted only after the copy returns; if the copy throws, the delete is
                    // skipped and the exception leaves the getter.
                    MonoUtils.FileUtils.CopyDirectoryContent(oldPlayListDirectory, playListDirectory, false);
                    Directory.Delete(oldPlayListDirectory, true);
                }

                return playListDirectory;
            }
        }

        public static string EntryStorageDirectory
        {
            get
            {
                // Same data source rules as PlayListDirectory, but without the option to use the
                // current entry folder and without migration.
                if (DataSourceManager.CurrentDataSource == null)
                    return string.Empty;

                string folder = GetDataSourceFolder(DataSourceManager.CurrentDataSource);
                if (string.IsNullOrEmpty(folder))
                    return string.Empty;

                string storageDirectory = MonoUtils.FileUtils.IncludeTraillingSlash(MonoUtils.FileUtils.Combine(folder, StringTable.DecodeString(904478)));
                if (!Directory.Exists(storageDirectory))
                {
                    MonoUtils.FileUtils.CreateDirectory(storageDirectory, false);
                }

                return storageDirectory;
            }
        }

        public static string BundleDataFolder
        {
            get
            {
                // Joins two decoded names with the platform separator, giving a nested path inside
                // the bundle resources; nothing is checked or created.
                return MonoUtils.FileUtils.Combine(BundleResourcePath, StringTable.DecodeString(904499) + Path.DirectorySeparatorChar + StringTable.DecodeString(904512));
            }
        }

        public static string LogFilePath
        {
            get
            {
                string applicationLogPath;
                // Same log base-folder choice as LogFolder.
                if (!string.IsNullOrEmpty(OptionManager.CurrentOption.ApplicationLogPath) && Directory.Exists(OptionManager.CurrentOption.ApplicationLogPath))
                    applicationLogPath = OptionManager.CurrentOption.ApplicationLogPath;
                else
                    applicationLogPath = OptionsDirectory;

                // The log name comes from the last segment of ExecutableDefaultsFolder. Its
                // extension is replaced by the first decoded string, then a second decoded string
                // is appended. For a segment D, extension E and suffix S, this gives D.E followed
                // by S, which is the SessionLogFilePath name with S added.
                string logName = Path.ChangeExtension(Path.GetFileName(ExecutableDefaultsFolder), StringTable.DecodeString(904523)) + StringTable.DecodeString(904532);

                return MonoUtils.FileUtils.Combine(applicationLogPath, logName);
            }
        }

        public static string ExecutableSupportFolder
        {
            get { return MonoUtils.FileUtils.Combine(ExecutableDirectory, StringTable.DecodeString(904539)); }
        }

        public static string ProductDataFolderPrefix
        {
            // Concatenates the decoded prefix with AppInfo.DataFolderSuffix and adds no separator.
            get { return StringTable.DecodeString(35100) + AppEnvironment.AppInfo.DataFolderSuffix; }
        }

        public static string ImageFolder
        {
            get
            {
                // The configured image path takes precedence over the install-relative folder.
                string defImgPath = OptionManager.CurrentOption.DefaultImagePath;

                if (string.IsNullOrEmpty(defImgPath))
                {
                    defImgPath = InstallDirectoryImages;
                }

                // Environment variables are expanded and a trailing slash is ensured before the
                // existence check, so a configured path written with variables is tested in its
                // expanded form.
                defImgPath = MonoUtils.FileUtils.IncludeTraillingSlash(Environment.ExpandEnvironmentVariables(defImgPath));

                bool isDeploymentServiceFolder = true;

                if (!Directory.Exists(defImgPath))
                {
                    // The Boolean result of CreateDirectory decides whether the configured path is
                    // used; a folder that already exists counts as usable without being created.
                    isDeploymentServiceFolder = MonoUtils.FileUtils.CreateDirectory(defImgPath, true);
                }

                if (isDeploymentServiceFolder)
                    return defImgPath;

                // Fallback taken only when creating the configured folder reported false; the
                // install images folder is then created if missing and returned.
                if (!Directory.Exists(InstallDirectoryImages))
                {
                    MonoUtils.FileUtils.CreateDirectory(InstallDirectoryImages, true);
                }

                return InstallDirectoryImages;
            }
        }

        public static string ProductFolder
        {
            // Although named as a folder, ReadFileToMemory opens this path as a file.
            get { return MonoUtils.FileUtils.Combine(OptionsDirectory, AppEnvironment.AppInfo.ProductFolder); }
        }

        public static string DefaultTemplatesFolder
        {
            get
            {
                // Three-level precedence: the option path first, then the current data source
                // settings, then the install templates folder.
                string defTemplatePath = OptionManager.CurrentOption.DefaultTemplatePath;

                if (string.IsNullOrEmpty(defTemplatePath))
                {
                    defTemplatePath = DataSourceManager.CurrentSettings.DefaultTemplatePath;
                }

                if (string.IsNullOrEmpty(defTemplatePath))
                {
                    // Reading InstallDirectoryTemplates can move an older templates folder; the
                    // fallback below reads it again, so that migration check can run more than
                    // once per call.
                    defTemplatePath = InstallDirectoryTemplates;
                }

                defTemplatePath = MonoUtils.FileUtils.IncludeTraillingSlash(Environment.ExpandEnvironmentVariables(defTemplatePath));

                bool isDeploymentServiceFolder = true;

                // Same create-or-fallback rule as ImageFolder: a false result from CreateDirectory
                // switches to the install templates folder.
                if (!Directory.Exists(defTemplatePath))
                {
                    isDeploymentServiceFolder = MonoUtils.FileUtils.CreateDirectory(defTemplatePath, true);
                }

                if (isDeploymentServiceFolder)
                    return defTemplatePath;

                if (!Directory.Exists(InstallDirectoryTemplates))
                {
                    MonoUtils.FileUtils.CreateDirectory(InstallDirectoryTemplates, true);
                }

                return InstallDirectoryTemplates;
            }
        }

        public static string ExecutableDefaultsFolder
        {
            get { return MonoUtils.FileUtils.Combine(ExecutableDirectory, AppEnvironment.AppInfo.DefaultsFolderName); }
        }

        public static string TemporaryFolder
        {
            get
            {
                // Sits under CachesDirectory, which is created on read, and this subfolder is
                // created on each access when missing; GetFileTypeName writes its placeholder
                // files here.
                string temporaryFolder = MonoUtils.FileUtils.Combine(CachesDirectory, StringTable.DecodeString(904562));
                if (!Directory.Exists(temporaryFolder))
                {
                    Directory.CreateDirectory(temporaryFolder);
                }
                return temporaryFolder;
            }
        }

        public static string OptionsDataFolder
        {
            get { return MonoUtils.FileUtils.Combine(OptionsDirectory, StringTable.DecodeString(904583)); }
        }

        /// <summary>
        /// Makes UseLocalApplicationFolder true regardless of the executable location. It takes
        /// effect on the next OptionsDirectory read, but must be set before the first
        /// CacheDirectory read to affect the cached cache directory.
        /// </summary>
        public static bool ForceLocalApplicationFolder
        {
            get { return _forceLocalApplicationFolder; }
            set { _forceLocalApplicationFolder = value; }
        }

        public static string LocalAppSettingsFolder
        {
            get
            {
                // In the free edition the result is the bare data folder name, a relative path not
                // rooted in any special folder.
                if (LicenseManager.IsFreeEdition)
                    return AppEnvironment.AppInfo.DataFolderName;

                // Both folder names get the product name replaced by the product name plus a
                // decoded suffix, and String.Replace changes every occurrence. For product P and
                // an application folder name starting with P, the result starts with P followed by
                // the suffix. An empty product name would make Replace throw ArgumentException.
                string productName = AppEnvironment.AppInfo.ProductName;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    AppEnvironment.AppInfo.ApplicationFolderName.Replace(productName, productName + StringTable.DecodeString(18174)),
                    AppEnvironment.AppInfo.DataFolderName.Replace(productName, productName + StringTable.DecodeString(18174)));
            }
        }

        public static string CacheMarkerPath
        {
            // Like CacheIndexPath, this swaps the extension on the cache directory path itself,
            // giving a sibling path with the decoded extension.
            get { return Path.ChangeExtension(CacheDirectory, StringTable.DecodeString(904628)); }
        }

        public static bool UseLocalApplicationFolder
        {
            get
            {
                if (ForceLocalApplicationFolder)
                    return true;

                // A plain case-insensitive prefix test with no separator check, so an executable
                // folder whose name merely begins with the text of UserProfileDirectory also
                // counts as inside it.
                return ExecutableDirectory.StartsWith(UserProfileDirectory, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public static string ApplicationFolderName
        {
            get
            {
                if (string.IsNullOrEmpty(_applicationFolderName))
                    return AppEnvironment.AppInfo.ApplicationFolderName;

                return _applicationFolderName;
            }
            set { _applicationFolderName = value; }
        }

        public static string LocalCacheFolder
        {
            // Cache folder under the user's local application data, using the overridable
            // ApplicationFolderName and CacheFolderName; it is not created here.
            get { return MonoUtils.FileUtils.Combine(LocalApplicationDataFolder, CacheFolderName); }
        }

        public static string RoamingCacheFolder
        {
            get { return MonoUtils.FileUtils.Combine(RoamingApplicationDataFolder, CacheFolderName); }
        }

        public static string ErrorLogFilePath
        {
            get
            {
                string applicationLogPath;
                // Same log base-folder choice as LogFolder and LogFilePath.
                if (!string.IsNullOrEmpty(OptionManager.CurrentOption.ApplicationLogPath) && Directory.Exists(OptionManager.CurrentOption.ApplicationLogPath))
                    applicationLogPath = OptionManager.CurrentOption.ApplicationLogPath;
                else
                    applicationLogPath = OptionsDirectory;

                // Only the extension of the defaults folder segment is swapped, with no suffix
                // appended, unlike LogFilePath.
                string logName = Path.ChangeExtension(Path.GetFileName(ExecutableDefaultsFolder), StringTable.DecodeString(904637));

                return MonoUtils.FileUtils.Combine(applicationLogPath, logName);
            }
        }

        public static string SessionLogFilePath
        {
            get
            {
                string applicationLogPath;
                if (!string.IsNullOrEmpty(OptionManager.CurrentOption.ApplicationLogPath) && Directory.Exists(OptionManager.CurrentOption.ApplicationLogPath))
                    applicationLogPath = OptionManager.CurrentOption.ApplicationLogPath;
                else
                    applicationLogPath = OptionsDirectory;

                // Uses the same decoded extension as LogFilePath, so LogFilePath equals this path
                // with the extra suffix appended.
                string logName = Path.ChangeExtension(Path.GetFileName(ExecutableDefaultsFolder), StringTable.DecodeString(904523));

                return MonoUtils.FileUtils.Combine(applicationLogPath, logName);
            }
        }

        public static string EntryOfflineFolder
        {
            get
            {
                // Both branches key on ConnectionService2.CurrentDataSource. The entry cache
                // folder gives null when that source is null, while GetDataSourceFolder then falls
                // back to DataSourceManager.CurrentDataSource or gives an empty string.
                if (OptionManager.CurrentOption.UseCurrentDirectoryForOffline)
                    return GetEntryCacheFolder(ConnectionService2.CurrentDataSource);

                return GetDataSourceFolder(ConnectionService2.CurrentDataSource);
            }
        }

        /// <summary>
        /// Set only as a side effect of reading OptionsDirectory; before the first read it holds
        /// the enum default, Unknown.
        /// </summary>
        public static OptionSourceEnum OptionSource { get; private set; }

        public static string UserProfileDirectory
        {
            // Returns the platform's program files folder; UseLocalApplicationFolder tests the
            // executable directory against this value.
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); }
        }

        public static string OfflineIndexPath
        {
            // Inherits the null or empty cases of EntryOfflineFolder when there is no current
            // source.
            get { return MonoUtils.FileUtils.Combine(EntryOfflineFolder, StringTable.DecodeString(904650)); }
        }

        public static string ExecutableCacheFolder
        {
            get { return MonoUtils.FileUtils.Combine(ExecutableDirectory, CacheFolderName); }
        }

        public static string ExecutableDirectory
        {
            get
            {
                // Cached after the first read; InstallDirectoryImages reads the backing field
                // directly and depends on this property having been read at least once.
                if (!String.IsNullOrEmpty(_executingDirectory))
                    return _executingDirectory;

                // GetExecutingAssembly returns the assembly holding this class, so the directory
                // is that assembly's location rather than that of whichever assembly started the
                // process.
                _executingDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return _executingDirectory;
            }
        }

        public static string OptionsCacheFolder
        {
            get { return MonoUtils.FileUtils.Combine(OptionsDirectory, StringTable.DecodeString(904999)); }
        }

        #region MacOS
        public static string ApplicationSupportDirectory
        {
            get
            {
                // The user-domain Application Support folder with the bundle identifier appended,
                // created on first read and cached for the process.
                if (!String.IsNullOrEmpty(_applicationSupportDirectory))
                    return _applicationSupportDirectory;

                _applicationSupportDirectory = GetSearchPathDirectory(NSSearchPathDirectory.ApplicationSupportDirectory, true);
                return _applicationSupportDirectory;
            }
        }

        public static string LibraryDirectory
        {
            get
            {
                if (!String.IsNullOrEmpty(_libraryDirectory))
                    return _libraryDirectory;

                // Same search directory as ApplicationSupportDirectory but without the bundle
                // identifier, cached separately.
                _libraryDirectory = GetSearchPathDirectory(NSSearchPathDirectory.ApplicationSupportDirectory, false);
                return _libraryDirectory;
            }
        }

        public static string CurrentEntryDataFolder
        {
            // Uses the same decoded file name as GetEntryDataFile, so for the current connection
            // source both yield the same path.
            get { return MonoUtils.FileUtils.Combine(CurrentEntryFolder, StringTable.DecodeString(905042)); }
        }

        public static string CurrentEntryBackupFolder
        {
            // Uses the same decoded name as GetEntryBackupFile and shares its folder with
            // CurrentEntryDataFolder.
            get { return MonoUtils.FileUtils.Combine(CurrentEntryFolder, StringTable.DecodeString(905065)); }
        }

        public static string DefaultSupportDirectory
        {
            get { return ApplicationSupportDirectory; }
        }

        public static string DataDirectory
        {
            // Aliases ApplicationSupportDirectory, so when OptionsDirectory falls back to its
            // default, GetDataSourceFolder and GetEntryCacheFolder resolve to the same upper-cased
            // folder.
            get { return ApplicationSupportDirectory; }
        }

        public static string BundleResourceFolder
        {
            get { return MonoUtils.FileUtils.Combine(BundleResourcePath, StringTable.DecodeString(905100)); }
        }

        public static string BundleResourcePath
        {
            get
            {
                return NSBundle.MainBundle.ResourcePath;
            }
        }

        public static string CachesDirectory
        {
            // Not cached: each read calls GetSearchPathDirectory, which checks for the folder and
            // creates it when missing.
            get { return GetSearchPathDirectory(NSSearchPathDirectory.CachesDirectory, true); }
        }
        #endregion

        private static bool IsTerminalServer
        {
            get
            {
                // True only when running in terminal services on a server system; a workstation
                // session in terminal services gives false.
                if (MonoUtils.SystemUtils.IsRunningInTerminalServices)
                    return MonoUtils.SystemUtils.IsServer;

                return false;
            }
        }

        private static string LocalApplicationDataFolder
        {
            // Local counterpart of RoamingApplicationDataFolder; both use the overridable
            // ApplicationFolderName and neither is created here.
            get { return MonoUtils.FileUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationFolderName); }
        }

        internal static string RoamingApplicationDataFolder
        {
            get { return MonoUtils.FileUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationFolderName); }
        }

        private static string InstallDirectoryTemplates
        {
            get
            {
                // Current templates folder under OptionsDirectory; it is not created here, so
                // whether the copy below creates it is left to CopyDirectoryContent.
                string templatesDirectory = MonoUtils.FileUtils.IncludeTraillingSlash(MonoUtils.FileUtils.Combine(OptionsDirectory, StringTable.DecodeString(904683)));
                string oldTemplatesDirectory = MonoUtils.StringUtils.EnsureTraillingSlash(MonoUtils.FileUtils.Combine(OptionsDirectory, StringTable.DecodeString(904728)));
                // Migration from a differently named older templates folder runs on every read;
                // its content is copied without the final flag set, and the old folder is deleted
                // recursively only after the copy returns.
                if (Directory.Exists(oldTemplatesDirectory))
                {
                    MonoUtils.FileUtils.CopyDirectoryContent(oldTemplatesDirectory, templatesDirectory, false);
                    Directory.Delete(oldTemplatesDirectory, true);
                }
                return templatesDirectory;
            }
        }

        private static string InstallDirectoryImages
        {
            // Built from the _executingDirectory field rather than the ExecutableDirectory
            // property, so it holds the install path only after ExecutableDirectory has been read
            // once.
            get { return MonoUtils.FileUtils.IncludeTraillingSlash(MonoUtils.FileUtils.Combine(_executingDirectory, StringTable.DecodeString(905121))); }
        }

        private static string OverrideFilePath
        {
            // The file whose presence makes OptionsDirectory use its first line as the options
            // root.
            get { return MonoUtils.FileUtils.Combine(ExecutableDirectory, StringTable.DecodeString(904773)); }
        }

        private static string RegistryOptionsDirectory
        {
            get
            {
                // A null field means the registry has not been read yet. After the first read the
                // field is never null again, so the lookup and any directory creation happen only
                // once.
                if (_registryOptionsDirectory == null)
                {
                    // Reads a string value under the current user hive at AppInfo.RegistryPath; a
                    // missing key or value is expected to come back as null.
                    _registryOptionsDirectory = MonoUtils.RegistryUtils.GetStringValue(Microsoft.Win32.Registry.CurrentUser, AppEnvironment.AppInfo.RegistryPath, StringTable.DecodeString(904798));

                    if (!string.IsNullOrEmpty(_registryOptionsDirectory))
                        _registryOptionsDirectory = PathNormalizer.NormalizePath(_registryOptionsDirectory);

                    // Turns a missing value into an empty string, which both marks the lookup as
                    // done and tells OptionsDirectory that no registry folder is configured.
                    if (_registryOptionsDirectory == null)
                        _registryOptionsDirectory = string.Empty;

                    // A configured folder that does not exist yet is created on this first read
                    // and is still returned even if creation does not succeed.
                    if (!string.IsNullOrEmpty(_registryOptionsDirectory) && !Directory.Exists(_registryOptionsDirectory))
                    {
                        MonoUtils.FileUtils.CreateDirectory(_registryOptionsDirectory, false);
                    }
                }

                return _registryOptionsDirectory;
            }
        }

        #endregion
        #region methods

        public static void OpenPathInShell(string path)
        {
            try
            {
                // Only existing directories are opened; files and missing paths are ignored
                // without any message.
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    Process.Start(path);
            }
            catch (Exception ex)
            {
                // Any failure is handed to Logger.IsRetryable, its result is ignored, and the
                // method returns normally.
                Logger.IsRetryable(ex);
            }
        }

        public static string ResolveFilePath(string applicationName, string fileName)
        {
            // Convenience overload that checks availability and searches every location.
            return ResolveFilePath(applicationName, fileName, true, true);
        }

        public static string ResolveFilePath(string applicationName, string fileName, bool checkAvailability, bool searchAll)
        {
            // With availability checking on, an application that is not available yields an empty
            // string instead of a path.
            if (checkAvailability && !ExecutableLocator.IsApplicationAvailable(applicationName))
                return string.Empty;

            // When the executable folder resolves, the file name is joined to it; otherwise the
            // bare file name is returned unchanged. So the three outcomes are an empty string, a
            // combined path or the unchanged name.
            string applicationPath = ExecutableLocator.ResolveExecutablePath(applicationName, true, true, searchAll);
            if (!string.IsNullOrEmpty(applicationPath))
                return MonoUtils.FileUtils.Combine(applicationPath, fileName);

            return fileName;
        }

        public static string GetEntryCacheFolder(DataSourceBase dataSource)
        {
            // Null is returned, not an empty string, so callers such as GetEntryCacheFile must
            // test for both.
            if (dataSource == null)
                return null;

            // The folder is named after the upper-cased ID string under OptionsDirectory, so it
            // moves whenever OptionsDirectory does, and it is created if missing.
            string folder = MonoUtils.FileUtils.IncludeTraillingSlash(MonoUtils.FileUtils.Combine(OptionsDirectory, dataSource.ID.ToString().ToUpper()));
            if (!Directory.Exists(folder))
            {
                MonoUtils.FileUtils.CreateDirectory(folder, false);
            }

            // Same migration as PlayListDirectory: it runs only when EnsureTraillingSlash yields a
            // different string than IncludeTraillingSlash and that other form exists. The copy
            // happens before the recursive delete.
            string oldFolder = MonoUtils.StringUtils.EnsureTraillingSlash(MonoUtils.FileUtils.Combine(OptionsDirectory, dataSource.ID.ToString().ToUpper()));
            if (oldFolder != folder && Directory.Exists(oldFolder))
            {
                MonoUtils.FileUtils.CopyDirectoryContent(oldFolder, folder, false);
                Directory.Delete(oldFolder, true);
            }

            return folder;
        }

        public static Stream ReadFileToMemory()
        {
            // A missing file gives null rather than an empty stream.
            if (!File.Exists(ProductFolder))
                return null;

            // FileStream with only a FileMode opens the file for reading and writing; the using
            // block closes it once its content has been copied.
            using (FileStream fileStream = new FileStream(ProductFolder, FileMode.Open))
            {
                MemoryStream memoryStream = new MemoryStream();
                MonoUtils.StreamUtils.Copy(fileStream, memoryStream);
                // Rewound to the start so the caller can read from the beginning; the caller owns
                // the returned stream and must dispose it.
                memoryStream.Position = 0L;
                return memoryStream;
            }
        }

        public static string GetParentDirectory(string path)
        {
            path = MonoUtils.StringUtils.RemoveQuotes(path);
            // After quotes are removed, an empty path or one already ending in the decoded
            // separator is returned unchanged.
            if (string.IsNullOrEmpty(path) || path.EndsWith(StringTable.DecodeString(13455)))
                return path;

            // Ordinal search for the last separator: with that separator written as S, aSbSc gives
            // aSb, and a path without S gives an empty string.
            int index = path.LastIndexOf(StringTable.DecodeString(13455), StringComparison.Ordinal);
            if (index < 0)
                return string.Empty;

            return path.Substring(0, index);
        }

        public static string ComputeFileMd5(string fileName)
        {
            // Both an empty name and a missing file give null, so a null result cannot tell these
            // cases apart.
            if (string.IsNullOrEmpty(fileName))
                return null;

            if (!File.Exists(fileName))
                return null;

            // The hash is computed over the text as read by ReadAllText rather than over the raw
            // bytes, so the decoding used there affects the result.
            return MonoUtils.EncryptionUtils.CreateMD5Hash(MonoUtils.FileUtils.ReadAllText(fileName));
        }

        public static string GetLastPathSegment(string path)
        {
            path = MonoUtils.StringUtils.RemoveQuotes(path);
            // A path ending with the separator has no last segment and gives an empty string, the
            // opposite of GetParentDirectory, which returns such a path unchanged.
            if (string.IsNullOrEmpty(path) || path.EndsWith(StringTable.DecodeString(13455)))
                return string.Empty;

            // With the separator written as S, aSbSc gives c, and a path without any S is returned
            // whole.
            int index = path.LastIndexOf(StringTable.DecodeString(13455), StringComparison.Ordinal);
            if (index < 0)
                return path;

            return path.Substring(index + 1, path.Length - index - 1);
        }

        public static string GetFileTypeName(string extension)
        {
            try
            {
                string t;
                if (!String.IsNullOrEmpty(extension))
                {
                    // The extension is appended directly to a decoded base name, and an empty
                    // placeholder file is written once into TemporaryFolder and reused on later
                    // calls.
                    t = MonoUtils.FileUtils.Combine(TemporaryFolder, StringTable.DecodeString(901997) + extension);
                    if (!File.Exists(t))
                    {
                        File.WriteAllText(t, string.Empty);
                    }
                }
                else
                    t = TemporaryFolder;

                // The result has three states: a type name, an empty string when the utility found
                // none, or null when any step threw.
                var result = MonoUtils.FileUtils.GetFileTypeName(t);
                if (!String.IsNullOrEmpty(result))
                    return result;

                return String.Empty;
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                return null;
            }
        }

        public static string GetFullPathSafe(string path)
        {
            try
            {
                // Any exception, including one caused by a null or malformed path, returns the
                // input unchanged instead of a full path.
                return MonoUtils.FileUtils.GetFullPath(path);
            }
            catch
            {
                return path;
            }
        }

        public static string GetLoggedPath(string fileName)
        {
            // Reading ImageFolder can create folders, so even a plain path lookup has file system
            // side effects.
            var result = MonoUtils.FileUtils.Combine(ImageFolder, fileName);
            // The path is logged at Info level only when that debug level is enabled in the
            // current options.
            if (OptionManager.CurrentOption.EnableDebug(DebugLevel.GenerateCredentialsProfileDefaultFile))
            {
                Logger.HandleError(StringTable.DecodeString(904819) + result, DebugLevel.Info, false);
            }

            return result;
        }

        public static string GetFileTypeDescription(string fileName)
        {
            // A missing file name or extension gives the same decoded default description as an
            // unknown extension.
            if (string.IsNullOrEmpty(fileName))
                return StringTable.DecodeString(904848);

            string ext = MonoUtils.FileUtils.GetExtension(fileName);

            if (string.IsNullOrEmpty(ext))
                return StringTable.DecodeString(904848);

            // Lowercased so that mixed-case extensions match the lowercase keys of the static map.
            ext = ext.ToLower();

            // The built-in map wins over the registry, so its descriptions cannot be overridden by
            // file associations.
            if (_extensionToApplicationMap.ContainsKey(ext))
                return _extensionToApplicationMap[ext];

            // Falls back to the class registration for the extension, reading one value from it by
            // a decoded name; a missing key or value leads to the default description.
            var appKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
            if (appKey != null)
            {
                object app = appKey.GetValue(StringTable.DecodeString(904887));
                if (app != null)
                    return app.ToString();
            }

            return StringTable.DecodeString(904848);
        }

        public static string[] GetOfflineFileList()
        {
            string offlineFolder = EntryOfflineFolder;
            // A missing folder gives an empty array, never null.
            if (!Directory.Exists(offlineFolder))
                return MonoUtils.ArrayUtils.Empty;

            // Lists only files directly inside the folder, without recursion, and compares each
            // extension case-sensitively with one decoded value.
            return Directory.GetFiles(offlineFolder)
                .Where(file => MonoUtils.FileUtils.GetExtension(file) == StringTable.DecodeString(971819))
                .ToArray();
        }

        public static string GetEntryFilePath(DataSourceBase dataSource, string extension = null)
        {
            // A null argument falls back to the current connection source; one of the two must be
            // set, because source.ID and source.Name are dereferenced without a check.
            DataSourceBase source = dataSource ?? ConnectionService2.CurrentDataSource;

            // The default folder uses the ID as written, without upper-casing, so it is not the
            // folder GetDataSourceFolder returns for the same source.
            string folder = Path.Combine(DataDirectory, source.ID.ToString());
            if (OptionManager.CurrentOption.UseCurrentDirectoryForOffline)
                folder = GetEntryCacheFolder(source);

            if (!Directory.Exists(folder))
            {
                MonoUtils.FileUtils.CreateDirectory(folder, false);
            }

            // A blank source name gives a fixed decoded file name; otherwise the lowercased source
            // name plus the decoded suffix is used, so sources with the same name apart from case
            // share one file.
            string filePath = MonoUtils.FileUtils.Combine(folder, StringTable.DecodeString(904912));
            if (!ConnectionIdentity.IsBlank(source.Name))
                filePath = MonoUtils.FileUtils.Combine(folder, source.Name.ToLowerInvariant() + StringTable.DecodeString(904532));

            if (string.IsNullOrEmpty(extension))
                return filePath;

            // Path.ChangeExtension replaces whatever follows the last dot of the file name, or
            // appends the extension when there is no dot.
            return Path.ChangeExtension(filePath, extension);
        }

        public static string GetEntryOfflineFolder(DataSourceBase dataSource)
        {
            // The parent comes from EntryOfflineFolder and therefore from the current connection
            // source, while the subfolder name comes from the argument's ID plus a decoded suffix.
            return MonoUtils.FileUtils.Combine(EntryOfflineFolder, string.Concat(dataSource.ID, StringTable.DecodeString(904933)));
        }

        public static bool IsFirstFileKind(string fileName)
        {
            // The file name is lowercased before the extension is taken and compared with the
            // lowercased decoded value, so the test is case-insensitive.
            return MonoUtils.FileUtils.GetExtension(fileName.ToLower()) == StringTable.DecodeString(18693).ToLower();
        }

        public static bool IsDocumentFile(string fileName)
        {
            string ext = MonoUtils.FileUtils.GetExtension(fileName.ToLower());
            // Only for this extension is the file read whole. Content that is not a valid URI
            // counts as a document, and URI content counts only when it contains the decoded
            // marker.
            if (ext == StringTable.DecodeString(33225).ToLower())
            {
                // Reads the file under its original name; only the extension test used the
                // lowercased copy.
                string fileContain = MonoUtils.FileUtils.ReadAllText(fileName);
                if (!ObjectSerializer.IsValidUri(fileContain))
                    return true;

                return fileContain.Contains(StringTable.DecodeString(904942));
            }
            // Every other extension is a document only when it matches the second decoded
            // extension.
            return ext == StringTable.DecodeString(16633).ToLower();
        }

        public static bool IsDataFileExtension(string fileName)
        {
            // Same case-insensitive extension comparison as IsFirstFileKind, against a different
            // decoded value.
            return MonoUtils.FileUtils.GetExtension(fileName.ToLower()) == StringTable.DecodeString(904981).ToLower();
        }

        public static bool IsTemplateFileExtension(string fileName)
        {
            // Same case-insensitive extension comparison, against the decoded template extension.
            return MonoUtils.FileUtils.GetExtension(fileName.ToLower()) == StringTable.DecodeString(904990).ToLower();
        }

        public static void DeleteScheduledFiles()
        {
            // Returns early without saving options when nothing is scheduled.
            if (MonoUtils.ArrayUtils.IsNullOrEmpty(OptionManager.CurrentOptionExtension.FilesToDeleteAtNextStartUpArray))
                return;

            try
            {
                // Missing files are skipped silently, but the first exception ends the loop, so
                // later files in the list are not attempted.
                foreach (var s in OptionManager.CurrentOptionExtension.FilesToDeleteAtNextStartUp)
                {
                    if (File.Exists(s))
                        File.Delete(s);
                }
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
            }
            finally
            {
                // Runs whether or not deletion failed, so the schedule is cleared and saved even
                // for files that were skipped or failed; they are not retried at the next startup.
                OptionManager.CurrentOptionExtension.FilesToDeleteAtNextStartUp.Clear();
                OptionManager.SaveOptions(false);
            }
        }

        public static string SanitizeFileName(string text)
        {
            // Null and empty input are returned as they are.
            if (string.IsNullOrEmpty(text))
                return text;

            // Colons and backslashes become hyphens before TrimIllegalChars runs with a decoded
            // replacement, so a:b\c becomes a-b-c before any further trimming.
            return MonoUtils.FileUtils.TrimIllegalChars(text.Replace(':', '-').Replace('\\', '-'), StringTable.DecodeString(1184), null);
        }

        public static bool EnsureApplicationInstalled(string appName, string appPath)
        {
            // Only File.Exists is checked, so an application given as a directory path counts as
            // not installed and the user sees the message naming appName.
            if (!File.Exists(appPath))
            {
                Diagnostics2.Dialogs.ShowMessage(String.Format(Messages.UnableToFindTheXApplicationMakeSureItSInstalled, appName));
                return false;
            }

            return true;
        }

        public static string GetEntryDataFile(DataSourceBase dataSource)
        {
            // Empty string when the data source is null, because GetEntryCacheFolder returns null
            // for it.
            return GetEntryCacheFile(dataSource, StringTable.DecodeString(905042));
        }

        public static string GetEntryBackupFile(DataSourceBase dataSource)
        {
            // Same folder as GetEntryDataFile with the decoded backup name; it matches
            // CurrentEntryBackupFolder for the current connection source.
            return GetEntryCacheFile(dataSource, StringTable.DecodeString(905065));
        }

        public static void SaveTextFile(string path, string text)
        {
            try
            {
                // Only access-denied errors are caught and logged; other IO exceptions such as a
                // missing directory reach the caller.
                File.WriteAllText(path, text);
            }
            catch (UnauthorizedAccessException)
            {
                Diagnostics2.Dialogs.LogError(Messages.AccessDenied, false);
            }
        }

        public static void SaveTextFile(string path, string text, Encoding encoding)
        {
            try
            {
                // Same error handling as the overload without an encoding.
                File.WriteAllText(path, text, encoding);
            }
            catch (UnauthorizedAccessException)
            {
                Diagnostics2.Dialogs.LogError(Messages.AccessDenied, false);
            }
        }

        private static string GetDataSourceFolder(DataSourceBase dataSource)
        {
            // A null argument falls back to DataSourceManager.CurrentDataSource, and only when
            // both are null is the result empty.
            if (dataSource == null)
                dataSource = DataSourceManager.CurrentDataSource;

            if (dataSource == null)
                return string.Empty;

            // The upper-cased ID under DataDirectory, created if missing; this is the folder the
            // list and playlist paths build on.
            string folder = MonoUtils.FileUtils.IncludeTraillingSlash(Path.Combine(DataDirectory, dataSource.ID.ToString().ToUpper()));
            if (!Directory.Exists(folder))
            {
                MonoUtils.FileUtils.CreateDirectory(folder, false);
            }

            // Same copy-then-delete migration as GetEntryCacheFolder, applied under DataDirectory.
            string oldFolder = MonoUtils.StringUtils.EnsureTraillingSlash(Path.Combine(DataDirectory, dataSource.ID.ToString().ToUpper()));
            if (oldFolder != folder && Directory.Exists(oldFolder))
            {
                MonoUtils.FileUtils.CopyDirectoryContent(oldFolder, folder, false);
                Directory.Delete(oldFolder, true);
            }

            return folder;
        }

        private static string GetEntryCacheFile(DataSourceBase dataSource, string fileName)
        {
            string folder = GetEntryCacheFolder(dataSource);
            // Converts the null returned for a missing data source into an empty string.
            if (string.IsNullOrEmpty(folder))
                return string.Empty;

            return MonoUtils.FileUtils.Combine(folder, fileName);
        }

        private static string GetSearchPathDirectory(NSSearchPathDirectory directory, bool appendBundleIdentifier = true)
        {
            // Takes the first user-domain directory with tilde expansion turned on, optionally
            // appends the bundle identifier, and creates the folder when it is missing.
            string path = NSSearchPath.GetDirectories(directory, NSSearchPathDomain.User, true)[0];
            if (appendBundleIdentifier)
                path = MonoUtils.FileUtils.Combine(path, NSBundle.MainBundle.BundleIdentifier);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        #endregion
        #region fields

        public static string LegacyDataPath;
        public static string BackupPath;
        public static string TempRootPath;
        public static string ExportPath;

        /// <summary>
        /// Filled once by the static constructor and only read afterwards, by
        /// GetFileTypeDescription.
        /// </summary>
        static readonly Dictionary<string, string> _extensionToApplicationMap;
        /// <summary>
        /// Filled by the first read of ExecutableDirectory; until then InstallDirectoryImages sees
        /// null here.
        /// </summary>
        static string _executingDirectory;
        static string _settingsFileName;
        static string _cacheFolderName;
        static string _profilesFolderName;
        static string _templatesFolderName;
        /// <summary>
        /// Written once by CacheDirectory and never reset, which fixes the cache location for the
        /// rest of the process.
        /// </summary>
        static string _cacheDirectory;
        static string _applicationFolderName;
        /// <summary>
        /// Null means the registry has not been read yet, while an empty string means it was read
        /// and held no folder.
        /// </summary>
        static string _registryOptionsDirectory;
        static bool _forceLocalApplicationFolder;
        /// <summary>
        /// Caches for ApplicationSupportDirectory and LibraryDirectory; once set, these folders are
        /// not checked or recreated again.
        /// </summary>
        static string _applicationSupportDirectory;
        static string _libraryDirectory;

        #endregion

        /// <summary>
        /// Values are assigned only by the OptionsDirectory getter; no branch there assigns
        /// Unknown, so Unknown means OptionsDirectory has not been read yet.
        /// </summary>
        public enum OptionSourceEnum
        {
            Unknown,
            InstallDir,
            LocalApplicationSettings,
            RoamingApplicationSettings,
            Registry,
            Override
        }
    }
}
