/*
 * Loads, migrates and saves the application's settings, kept in two static objects: a main Option
 * and an OptionExtension that holds per-machine data. At startup, ApplyRuntimeSettings runs
 * LoadOption, then LoadOptionExtension, and then copies the loaded values into Localization,
 * LockManager, the WebRequest proxy, Connection and ObjectSerializer. LoadOption first prepares
 * the main file, then reads it, migrates it, updates it and saves it if needed. If a file can't be
 * read, the code falls back to its backup copy and then to a new empty object. Every save goes
 * through SaveOptionFile, which copies a valid existing file to a backup path before writing the
 * XML, and tries the write once more if the result is not valid. The getters create a fresh object
 * whenever the backing field is null, so reading CurrentOption or CurrentOptionExtension never
 * returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.Utils;
using Microsoft.Win32;

namespace App
{
    public static class OptionManager
    {
        #region Properties

        #region IsDevelopmentComputer
        /// <summary>
        /// Reads the whole file at AppDirectories.CacheDirectory on every access, with no caching.
        /// Returns true only when "&lt;Administrator&gt;" appears at an index above zero, and false
        /// when the file does not exist.
        /// </summary>
        public static Boolean IsDevelopmentComputerInOptionsFile
        {
            get 
            {
                if (File.Exists(AppDirectories.CacheDirectory))
                {
                    return FileUtils.ReadAllText(AppDirectories.CacheDirectory).IndexOf("<Administrator>") > 0;
                }

                return false;
            }
        }
        /// <summary>
        /// Null until DevelopmentComputerOverride is first read, so the registry is queried at most
        /// once per process.
        /// </summary>
        private static IsDevelopmentComputerOverrideValue? mIsDevelopmentComputerOverrideValue;
        /// <summary>
        /// Holds the three states of the nullable registry flag: None when the value is absent,
        /// otherwise True or False.
        /// </summary>
        public enum IsDevelopmentComputerOverrideValue
        {
            None = 0,   //No override
            True = 1,   //Force is true
            False = 2   //Force is false
        }
        public static IsDevelopmentComputerOverrideValue DevelopmentComputerOverride
        {
            get
            {
                if (!mIsDevelopmentComputerOverrideValue.HasValue)
                {
                    mIsDevelopmentComputerOverrideValue = GetDevelopmentComputerOverrideValue();
                }

                // The field was filled just above, so GetValueOrDefault returns the cached value
                // and never falls back to a default.
                return mIsDevelopmentComputerOverrideValue.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Makes the same "&lt;Administrator&gt;" check as IsDevelopmentComputerInOptionsFile, but
        /// reads the text through File.ReadAllText instead of FileUtils.
        /// </summary>
        public static bool IsDevelopmentComputerInOptionsText 
        {
            get
            {
                if (File.Exists(AppDirectories.CacheDirectory))
                {
                    return File.ReadAllText(AppDirectories.CacheDirectory).IndexOf("<Administrator>") > 0;
                }
                return false;
            }
        }
        #endregion
        #region OptionExtension
        private static OptionExtension mDefaultOptionExtension;
        /// <summary>
        /// Creates an empty OptionExtension on first read. Only this class can replace it, through
        /// LoadOptionExtension or its fallback.
        /// </summary>
        public static OptionExtension CurrentOptionExtension
        {
            get
            {
                if (mDefaultOptionExtension == null)
                {
                    mDefaultOptionExtension = new OptionExtension();
                }
                return mDefaultOptionExtension;
            }
            private set
            {
                mDefaultOptionExtension = value;
            }
        }
        #endregion
        #region Option
        private static Option mDefaultOption;
        /// <summary>
        /// Creates an empty Option on first read. The load methods replace it through the private
        /// setter.
        /// </summary>
        public static Option CurrentOption 
        {
            get
            {
                if (mDefaultOption == null)
                {
                    mDefaultOption = new Option();
                }
                return mDefaultOption;
            }
            private set
            {
                mDefaultOption = value;
            }
        }
        #endregion
        #region OriginalOptionsFileNameDateTime
        /// <summary>
        /// LoadOption sets this to the main file's UTC last-write time, just before it deserializes
        /// that file. This class only writes the value.
        /// </summary>
        private static DateTime mOriginalOptionsFileNameDateTime;
        public static DateTime OriginalOptionsFileNameDateTime
        {
            get { return mOriginalOptionsFileNameDateTime; }
            set { mOriginalOptionsFileNameDateTime = value; }
        }
        #endregion
        #region LocalOptionsFileName
        /// <summary>
        /// Recomputed on every access. The path joins the application folder name and the
        /// application name, applies two StringTable replacements, and places the result under the
        /// user's local application data folder.
        /// </summary>
        private static string LocalOptionsFileName
        {
            get
            {
                var folderName = FileUtils.Combine(AppDirectories.ApplicationFolderName, AppEnvironment.AppInfo.ApplicationName)
                    .Replace(StringTable.DecodeString(18174), string.Empty)
                    .Replace(StringTable.DecodeString(18743), StringTable.DecodeString(16803));
                return FileUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), folderName);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// UpdateOption raises this event, with the Option as sender, when the option has no data
        /// sources, so a subscriber can add one. Without a subscriber, a default local data source
        /// is added instead.
        /// </summary>
        public static event EventHandler DefaultDataSourceRequested;

        /// <summary>
        /// A null option is ignored. Otherwise the option replaces the current one and is saved
        /// before the restart. The save is not forced, so it writes nothing while
        /// Diagnostics2.Dialogs is not initialized.
        /// </summary>
        public static void SetCurrentOption(Option option)
        {
            if (option == null)
            {
                return;
            }
            mDefaultOption = option;
            SaveOptions(false);
            AppEnvironment.RestartApplication();
        }

        /// <summary>
        /// Overwrites any existing ".backup" file next to the main file. File.Copy throws if the
        /// main file does not exist.
        /// </summary>
        public static void BackupOptionsFile()
        {
            File.Copy(AppDirectories.CacheDirectory,
                AppDirectories.CacheDirectory + ".backup",
                true);
        }

        public static void ConnectDataSources(Option option, string fileName)
        {
            try
            {
                // A copy operation can be null for some data sources, and those are skipped. An
                // exception stops the loop, so the data sources after the failing one are not
                // reset.
                foreach (var dataSource in option.DataSourceList)
                {
                    var copyOperation = dataSource.CreateCopyOperation();
                    if (copyOperation != null)
                    {
                        copyOperation.ResetOfflineMode();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
            }
        }

        /// <summary>
        /// Loads from ExecutableSupportFolder only when that file exists. Only
        /// InvalidOperationException is caught here, so any other exception reaches the caller.
        /// </summary>
        public static void LoadDefaultOptions()
        {
            if (!File.Exists(AppDirectories.ExecutableSupportFolder))
            {
                return;
            }

            try
            {
                CurrentOption = LoadOption(AppDirectories.ExecutableSupportFolder);
            }
            catch (InvalidOperationException ex2)
            {
                Logger.IsRetryable(ex2);
            }
        }

        public static Option LoadOptionFile(string filePath = "")
        {
            // With no path, a file dialog opens, and its callback takes the first selected file.
            // An empty selection leaves filePath empty, which makes the method return null below.
            if (string.IsNullOrEmpty(filePath))
            {
                Diagnostics2.Dialogs.OpenDialog(EmptyArrays.ExtensionPattern, false, s =>
                {
                    if (!ArrayUtils.IsNullOrEmpty(s))
                    {
                        filePath = s[0];
                    }
                }, true);
            }

            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            Option option = null;
            try
            {
                // A load failure is logged and an error dialog is shown. The method then returns
                // null, just as it does for a cancelled dialog.
                option = LoadOption(filePath);
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                var mustAlert = Diagnostics2.Dialogs.LogError(Messages.UnableToLoadOptionFile, false);
            }
            return option;
        }

        public static void ApplyRuntimeSettings()
        {
            // LoadOption must run first: every line below reads CurrentOption, which is only
            // filled from disk by that call.
            LoadOption();
            LoadOptionExtension();
            Localization.Language = CurrentOption.CurrentLanguage;

            // Only the first data source's lock settings are copied into LockManager. With no data
            // sources, LockManager keeps its current values.
            if (CurrentOption.DataSources.Length != 0)
            {
                var dataSource = CurrentOption.DataSources[0];
                //Read Yubikey
                LockManager.Yubikey = dataSource.Yubikey;
                LockManager.GoogleAuthenticator = dataSource.GoogleAuthenticator;
                LockManager.Duo = dataSource.Duo;
                LockManager.ProtectWithFingerprint = dataSource.ProtectWithFingerprint;
            }

            try
            {
                // Only the IE and Custom types replace WebRequest.DefaultWebProxy. Any other type
                // leaves the proxy as it is. Proxy errors are logged so the rest of startup still
                // runs.
                switch (CurrentOption.DefaultProxy.ProxySettingType)
                {
                    case ProxySettingType.IE:
                        WebRequest.DefaultWebProxy = ProxyHelper.GetSystemProxy();
                        break;
                    case ProxySettingType.Custom:
                        WebRequest.DefaultWebProxy = ProxyHelper.CreateManualProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }

            // This only ever turns the pane on. When the flag is false, the saved pane setting is
            // left alone.
            if (CurrentOption.ForceShowSessionListAtStartup)
                CurrentOption.ShowSessionSectionPane = true;

            Connection.ConnectionConstructorType = CurrentOption.ConnectionConstructorType;

            ObjectSerializer.UseConnectionLoaderManager = CurrentOption.UseConnectionLoaderManager;
        }

        public static void LoadLocalOptions()
        {
            if (!File.Exists(LocalOptionsFileName))
            {
                return;
            }

            try
            {
                // The local file replaces the whole current option. Its DefaultMD5Hash is then set
                // to the hash of the main options file, not of the local file.
                CurrentOption = LoadOption(LocalOptionsFileName);
                CurrentOption.DefaultMD5Hash = AppDirectories.ComputeFileMd5(AppDirectories.CacheDirectory);
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
            }
        }

        public static void RefreshLanguage()
        {
            // Reloads all settings from disk, so unsaved changes to CurrentOption can be lost when
            // the main file exists.
            LoadOption();
            Localization.Language = CurrentOption.CurrentLanguage;
        }

        public static void SaveAllOptions()
        {
            SaveOptions(false);
            SaveOptionExtension();
        }

        public static void SaveOptionExtension()
        {
            // When CollapseOnClose is set, the list of opened nodes is emptied before saving, so
            // no expanded tree state carries over to the next run.
            if (CurrentOption.CollapseOnClose)
            {
                CurrentOptionExtension.OpenedNodeListByDataSource.Clear();
            }

            // The extension is saved with isOptionExtension set to true, so a failed save is only
            // logged and never shows a message box.
            SaveOptionFile(AppDirectories.SettingsFilePath, AppDirectories.ConfigurationFilePath, CurrentOptionExtension, true);
        }

        public static void SaveOptions(bool forceSave = false)
        {
            // An unforced save is skipped until Diagnostics2.Dialogs is initialized. For example,
            // the SaveOptions(false) calls made during early startup write nothing before then.
            if (!Diagnostics2.Dialogs.IsInitialized && !forceSave)
            {
                return;
            }

            SaveOptionFile(AppDirectories.CacheDirectory, AppDirectories.CacheIndexPath, CurrentOption, false);
        }

        public static void SetDefaultDataSource(Guid id)
        {
            // Sets IsDefault on every data source. If no ID matches, none is default. If IDs
            // repeat, every match becomes default.
            foreach (var dataSource in CurrentOption.DataSourceList)
            {
                if (dataSource.ID == id)
                {
                    dataSource.IsDefault = true;
                }
                else
                {
                    dataSource.IsDefault = false;
                }
            }
        }

        private static void LoadOption()
        {
            var mustSave = false;

            // PrepareOptionsFile may create the main file or set CurrentOption, so it has to run
            // before the existence check.
            PrepareOptionsFile();

            if (File.Exists(AppDirectories.CacheDirectory))
            {
                OriginalOptionsFileNameDateTime = File.GetLastWriteTimeUtc(AppDirectories.CacheDirectory);

                try
                {
                    CurrentOption = LoadOption(AppDirectories.CacheDirectory);
                    MigrateLegacyOption(CurrentOption);
                }
                catch (Exception ex)
                {
                    Logger.IsRetryable(ex);
                    LoadOptionInLastResort();
                }
            }

            // The file is saved only when UpdateOption made changes. Changes made by migration
            // alone are not saved here.
            if (UpdateOption(CurrentOption))
            {
                mustSave = true;
            }

            if (mustSave)
            {
                SaveOptions(false);
            }
        }

        /// <summary>
        /// This function is used to load data external to the application settings. ExtensionOption are used to store all application settings.
        /// </summary>
        private static void LoadOptionExtension()
        {
            // If the settings file is missing, the lazily created empty extension is used. If it
            // fails to load, the backup at ConfigurationFilePath is tried.
            if (File.Exists(AppDirectories.SettingsFilePath))
            {
                try
                {
                    CurrentOptionExtension = (OptionExtension)ObjectSerializer.LoadXmlFile(AppDirectories.SettingsFilePath, typeof(OptionExtension));
                }
                catch (Exception ex)
                {
                    Logger.IsRetryable(ex);
                    LoadOptionExtensionInLastResort();
                }
            }

            // Runs in every case, so ConnectionOverrideManager always gets the overrides from
            // whichever extension ended up loaded.
            ConnectionOverrideManager.LocalOverrides = CurrentOptionExtension.ConnectionLocalOverrides;
        }

        private static void SaveOptionFile(string fileName, string backupFileName, object option, bool isOptionExtension)
        {

            // A null option returns before any file is touched, so neither the file nor its backup
            // changes.
            if (option == null)
            {
                return;
            }

            try
            {
                // The backup is refreshed only from a file that is currently valid, so a corrupt
                // file never overwrites a good backup. A failed copy is logged, and the save goes
                // ahead anyway.
                if (FileUtils.FileIsValid(fileName))
                {
                    //If the options file is valid, we make a backup copy
                    try
                    {
                        File.Copy(fileName, backupFileName, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleError(ex);
                    }
                }

                //Save
                ObjectSerializer.SaveXmlFile(fileName, option);
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.HandleError(ex);
            }
            catch (IOException ex)
            {
                Logger.IsRetryable(ex);
            }

            // If the first write left a valid file, the method is done. Otherwise it writes once
            // more, and returns as soon as that write succeeds.
            if (FileUtils.FileIsValid(fileName))
            {
                return;
            }

            try
            {
                ObjectSerializer.SaveXmlFile(fileName, option);
                return;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.HandleError(ex);
            }
            catch (IOException ex)
            {
                Logger.HandleError(ex);
            }

            // Reached only when the second write also throws. The error message box is shown for
            // the main options only.
            if (!isOptionExtension)
            {
                Diagnostics2.Dialogs.DisplayMessageBoxOk(Messages.ErrorInSave);
            }
        }

        private static void PrepareOptionsFile()
        {
            // Runs only when the main file is missing, which keeps an existing file from ever
            // being overwritten here.
            if (File.Exists(AppDirectories.CacheDirectory))
            {
                return;
            }

            // Seeds the main file from another location: the roaming copy when the source is local
            // settings, the local copy when it is roaming settings, and in either case the copy
            // beside the executable as a second choice. Any other OptionSource copies nothing.
            switch (AppDirectories.OptionSource)
            {
                case AppDirectories.OptionSourceEnum.LocalApplicationSettings:
                    if (File.Exists(AppDirectories.RoamingCacheFolder))
                    {
                        File.Copy(AppDirectories.RoamingCacheFolder, AppDirectories.CacheDirectory);
                    }
                    else if (File.Exists(AppDirectories.ExecutableCacheFolder))
                    {
                        File.Copy(AppDirectories.ExecutableCacheFolder, AppDirectories.CacheDirectory);
                    }
                    break;

                case AppDirectories.OptionSourceEnum.RoamingApplicationSettings:
                    if (File.Exists(AppDirectories.LocalCacheFolder))
                    {
                        File.Copy(AppDirectories.LocalCacheFolder, AppDirectories.CacheDirectory);
                    }
                    else if (File.Exists(AppDirectories.ExecutableCacheFolder))
                    {
                        File.Copy(AppDirectories.ExecutableCacheFolder, AppDirectories.CacheDirectory);
                    }
                    break;
            }

            // If the local options were loaded and saved, the defaults below are skipped.
            if (TryLoadLocalOptions())
            {
                return;
            }

            if (!File.Exists(AppDirectories.CacheDirectory))
            {
                // Used only when no earlier step produced a main file. The defaults file is
                // loaded, its MD5 hash is recorded on the option, and the option is saved to the
                // main path.
                if (File.Exists(AppDirectories.ExecutableSupportFolder))
                {
                    LoadDefaultOptions();
                    CurrentOption.DefaultMD5Hash = AppDirectories.ComputeFileMd5(AppDirectories.ExecutableSupportFolder);
                    SaveOptions(false);
                }
            }
        }

        private static IsDevelopmentComputerOverrideValue GetDevelopmentComputerOverrideValue()
        {
            // Reads a nullable boolean from the application's key under HKEY_LOCAL_MACHINE. A
            // missing value maps to None.
            bool? value = RegistryUtils.GetNullableBoolValue(Registry.LocalMachine, AppEnvironment.AppInfo.RegistryKeyPath, StringTable.DecodeString(880656));
            if (!value.HasValue)
            {
                return IsDevelopmentComputerOverrideValue.None;
            }

            if (value == true)
            {
                return IsDevelopmentComputerOverrideValue.True;
            }

            return IsDevelopmentComputerOverrideValue.False;
        }

        private static bool UpdateOption(Option option)
        {
            // Runs on every call, before the data-source check and before the
            // DefaultDataSourceRequested handler can be raised.
            AddOnRegistry.Initialize();

            bool mustSave = false;

            // With no data sources, either a subscriber adds one or a SQLiteConnectionDataSource
            // pointing at a file in DataDirectory is added. The option is marked for saving in
            // both cases, even if the subscriber adds nothing.
            if (option.DataSourceList.Count == 0)
            {
                if (DefaultDataSourceRequested != null)
                {
                    DefaultDataSourceRequested(option, EventArgs.Empty);
                }
                else
                {
                    option.DataSourceList.Add(new SQLiteConnectionDataSource()
                                                     {
                                                         Database = Path.Combine(AppDirectories.DataDirectory, @"Daldevel.RemoteDesktopManager.Local.rdd"),
                                                         Name = LabelSource.gbLocalDataSource
                                                     });
                }

                mustSave = true;
            }

            if (option.DeleteOnStartUp.Count > 0)
            {
                // Duplicates are removed before the list is cleared. Files that fail to delete are
                // added back for the next startup. For example, [a, a, b] with a locked leaves
                // [a]. File.Delete does not throw for a missing file, so missing entries drop out.
                string[] filesToDelete = option.DeleteOnStartUp.Distinct().ToArray();
                option.DeleteOnStartUp.Clear();

                foreach (string fileName in filesToDelete)
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception)
                    {
                        option.DeleteOnStartUp.Add(fileName);
                    }
                }

                mustSave = true;
            }

            return mustSave;
        }

        /// <summary>
        /// Used is the application can not load the main settings at startup
        /// </summary>
        private static void LoadOptionInLastResort()
        {
            try
            {
                if (FileUtils.FileIsValid(AppDirectories.CacheIndexPath))
                {
                    CurrentOption = LoadOption(AppDirectories.CacheIndexPath);
                    MigrateLegacyOption(CurrentOption);
                }
                else
                {
                    CurrentOption = new Option();
                    Logger.IsRetryable("Unable to load the Local backup connection file (3)");
                }
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                CurrentOption = new Option();
            }
        }

        /// <summary>
        /// Used is the application can not load the main settings at startup
        /// </summary>
        private static void LoadOptionExtensionInLastResort()
        {
            try
            {
                if (FileUtils.FileIsValid(AppDirectories.ConfigurationFilePath))
                {
                    CurrentOptionExtension = (OptionExtension)ObjectSerializer.LoadXmlFile(AppDirectories.ConfigurationFilePath, typeof(OptionExtension));
                }
                else
                {
                    CurrentOptionExtension = new OptionExtension();
                }
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                CurrentOptionExtension = new OptionExtension();
            }
        }

        private static Option LoadOption(string fileName)
        {
            // A deserialization failure propagates to the caller. Each caller decides whether to
            // log the error, fall back or show a dialog.
            var resultOption = (Option)ObjectSerializer.LoadXmlFile(fileName, typeof(Option));
            return resultOption;
        }

        private static void MigrateLegacyOption(Option option)
        {
            if (option == null)
            {
                return;
            }
            // Migration is skipped when the stored version is at least the application version.
            // For example, "5.0" stored with "5.1" running migrates and stores "5.1". A malformed
            // version string makes the Version constructor throw, which sends LoadOption to its
            // fallback.
            if (!string.IsNullOrEmpty(option.OptionMigrationVersion))
            {
                if (new Version(option.OptionMigrationVersion) >= new Version(AppEnvironment.Version))
                {
                    return;
                }
            }

            if (AppEnvironment.IsSecondaryApplicationType)
            {
                option.LoadCredentialsInSessions = true;
                option.LoadSessionToolInSessions = true;
                option.LoadSubConnectionInTreeView = false;
            }

            foreach (var connection in option.Templates)
            {
                connection.SharedTemplate = false;
                connection.LocalTemplate = true;
            }

            DataSourceManager.NormalizeDataSources(option.DataSourceList);

            // Both callers assign the option to CurrentOption just before calling this method, so
            // the registration checks act on that same object.
            if (CurrentOption.RegistrationName == "Local Offline Free User")
            {
                if (LicenseManager.IsPaidEdition)
                {
                    CurrentOption.RegistrationName = string.Empty;
                }
            }

            if (!string.IsNullOrEmpty(CurrentOption.RegistrationSerial))
            {
                if (LegacyLicense.IsOldLocalOfflineFreeSerial(CurrentOption.RegistrationSerial))
                {
                    CurrentOption.RegistrationSerial = string.Empty;
                }
            }

            option.IncludeOnlyFavoriteOnlyInFilter = false;

            // Values above 120 are reset to 1. For example, 300 becomes 1, while 120 is kept.
            if (option.BatchOpenWaitInterval > 120)
            {
                option.BatchOpenWaitInterval = 1;
            }


            option.DataSourceList.ForEach(c =>
            {
                c.ResetOfflineMode();
            });


            // Stamped last, so a migration that fails partway leaves the old version stored and
            // runs again on the next load.
            option.OptionMigrationVersion = AppEnvironment.Version;
        }

        private static void CleanDataSourceInSpecialCases()
        {

            // The loop runs backwards, so removing an item does not shift the indexes of items not
            // yet visited. Each data source that is kept is asked to move its database.
            for (var i = CurrentOption.DataSourceList.Count - 1; i >= 0; i--)
            {
                var dataSource = CurrentOption.DataSourceList[i];
                if (dataSource.MustBeRemoved)
                {
                    var removed = CurrentOption.DataSourceList.Remove(dataSource);
                }
                else
                {
                    var moved = dataSource.MoveDatabase();
                }
            }
        }

        private static bool TryLoadLocalOptions()
        {
            // Local options are used only by the free edition, only when the main file lies under
            // DataDirectory, and only when the local file exists. Any unmet condition returns
            // false, and PrepareOptionsFile goes on to the defaults.
            if (!LicenseManager.IsFreeEdition)
            {
                return false;
            }

            if (!AppDirectories.CacheDirectory.Contains(AppDirectories.DataDirectory))
            {
                return false;
            }

            if (!File.Exists(LocalOptionsFileName))
            {
                return false;
            }

            // The local options are loaded, cleaned of data sources marked for removal and saved.
            // The save only happens once Diagnostics2.Dialogs is initialized, but the method
            // returns true either way.
            LoadLocalOptions();
            CleanDataSourceInSpecialCases();
            SaveOptions(false);
            return true;
        }
        
    }
}
