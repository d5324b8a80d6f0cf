/*
 * Keeps the application's view of the current data source. It reads the source and its settings
 * through ConnectionService2 and holds per-source profiles and credentials in static lists. It
 * copies data-source settings and policies into OptionManager.CurrentOption and tracks which
 * system messages the user chose to ignore. OnDataSourceChanged and TickRefreshCounter share a
 * counter that paces the refresh of user rights. NormalizeDataSources deduplicates IDs before it
 * repairs each loaded data source.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace App
{
    public static class DataSourceManager
    {
        /// <summary>
        /// Counts TickRefreshCounter calls since the last rights refresh. It is reset to 0 after
        /// each refresh and whenever OnDataSourceChanged runs.
        /// </summary>
        private static int updateUserRightsTimeOut = 0;
        public static event EventHandler DataSourceChanged;

        private static bool disableDataSourceChanged;

        /// <summary>
        /// Credentials are looked up by exact DataSourceId match. AddEntry does not check for
        /// duplicates, so FindEntry and RemoveEntry act on the first match only.
        /// </summary>
        private static readonly List<Credential> credentialList = new List<Credential>();
        /// <summary>
        /// AddProfile keeps at most one profile per DataSourceId, as found by
        /// ExistInCachedDataSourceLoginList.
        /// </summary>
        private static readonly List<DataSourceProfile> cachedDataSourceLoginList = new List<DataSourceProfile>();

        /// <summary>
        /// RDMS sources always allow beta upgrades, SQL sources defer to their own flag, and every
        /// other type returns false. A current data source is required, because CurrentDataSource
        /// is dereferenced without a null check.
        /// </summary>
        public static bool IsBetaUpgradeAllowed
        {
            get
            {
                if (CurrentDataSource.DataSourceType == DataSourceType.RDMS)
                {
                    return true;
                }

                if (CurrentDataSource.DataSourceType == DataSourceType.SQL)
                {
                    return ((SQLServerConnectionDataSource)CurrentDataSource).AllowBetaDatabaseUpgrade;
                }

                return false;
            }
        }

        /// <summary>
        /// True if any of three sources enables it: the data source settings, the user's option or
        /// the policy. The null and SupportsDataSourceSettings checks come first, so
        /// CurrentSettings is only read when a source supports settings.
        /// </summary>
        public static bool ShouldLoadCredentialsInSessions => (CurrentDataSource != null && CurrentDataSource.SupportsDataSourceSettings && CurrentSettings.LoadCredentialsInSessions) || OptionManager.CurrentOption.LoadCredentialsInSessions || AppConfiguration.Policy.EnableMergeCredentialListWithSessions;
        public static bool ShouldLoadSessionToolsInSessions => (CurrentDataSource != null && CurrentDataSource.SupportsDataSourceSettings && CurrentSettings.LoadSessionToolInSessions) || OptionManager.CurrentOption.LoadSessionToolInSessions || AppConfiguration.Policy.EnableMergeSessionToolListWithSessions;

        /// <summary>
        /// Returns the cached profile for the current source, or creates, caches and returns a new
        /// one. With no current source the id is null, and the lookup throws on ToUpperInvariant.
        /// </summary>
        public static DataSourceProfile CurrentProfile
        {
            get
            {
                DataSourceProfile info = ExistInCachedDataSourceLoginList(CurrentDataSourceId);
                if (info == null)
                {
                    DataSourceProfile newInfo = new DataSourceProfile(CurrentDataSourceId);
                    AddProfile(newInfo);
                    return newInfo;
                }

                return info;
            }
        }

        public static DataSourceBase CurrentDataSource => ConnectionService2.CurrentDataSource;

        /// <summary>
        /// Null when no source is selected, otherwise the source's Guid in string form.
        /// </summary>
        public static string CurrentDataSourceId => CurrentDataSource == null ? null : CurrentDataSource.ID.ToString();

        public static DataSourceBase[] DataSources => OptionManager.CurrentOption.DataSources;

        public static DataSourceSettings CurrentSettings => ConnectionService2.Settings;

        /// <summary>
        /// 0 when no data is loaded, so callers can compare versions without a separate HasData
        /// check.
        /// </summary>
        public static int CurrentDataVersion => ConnectionService.HasData ? ConnectionService.Data.Root.DataVersion : 0;

        /// <summary>
        /// Prefers DBID and falls back to the Guid ID. For example, a source with an empty DBID
        /// yields its ID string.
        /// </summary>
        public static string CurrentDataSourceKey
        {
            get
            {
                if (CurrentDataSource == null)
                {
                    return null;
                }

                if (string.IsNullOrEmpty(CurrentDataSource.DBID))
                {
                    return CurrentDataSource.ID.ToString();
                }

                return CurrentDataSource.DBID;
            }
        }

        public static bool DisableDataSourceChanged
        {
            get { return disableDataSourceChanged; }
            set { disableDataSourceChanged = value; }
        }

        public static bool IsCurrentAdvancedDataSource => CurrentDataSource != null && CurrentDataSource.IsAdvancedDataSource;
        public static bool IsCurrentUpgradeRequired => CurrentDataSource != null && CurrentDataSource.IsUpgradeRequired;
        public static bool IsCurrentLocked => CurrentDataSource != null && CurrentDataSource.IsLocked;
        public static bool IsCurrentReadOnly => CurrentDataSource != null && CurrentDataSource.IsReadOnly;

        public static bool IsDataSourceReady => ConnectionService2.IsReady;

        /// <summary>
        /// A restricted runtime counts as available even when the data source is not ready.
        /// </summary>
        public static bool IsAvailable => IsDataSourceReady || AppRuntime.IsRestricted;

        /// <summary>
        /// Under custom security, the logged-in user's own settings win when they exist. Otherwise
        /// the data source's shared UserSettings are returned.
        /// </summary>
        public static DataSourceUserSettings CurrentUserSettings
        {
            get
            {
                if (CurrentDataSource.Security.HasCustomSecurity)
                {
                    if (CurrentUser2.CustomSecurity == null)
                    {
                        return CurrentDataSource.UserSettings;
                    }

                    return CurrentUser2.CustomSecurity.UserSettings;
                }

                return CurrentDataSource.UserSettings;
            }
        }

        /// <summary>
        /// Raises the event and then restarts the rights-refresh counter, so the next refresh waits
        /// a full interval after a switch.
        /// </summary>
        internal static void OnDataSourceChanged(DataSourceBase sender, EventArgs args)
        {
            if (DataSourceChanged != null)
            {
                DataSourceChanged(sender, args);
            }

            updateUserRightsTimeOut = 0;
        }
        /// <summary>
        /// Returns the first entry whose DBID equals both dsSettings.DBID and dsId. If none
        /// matches, read-only callers get null and others get a new entry for dsId, appended to the
        /// option list. If dsId differs from dsSettings.DBID, no existing entry can match.
        /// </summary>
        private static IgnoredSystemMessageInfo GetIgnoredSystemMessageInfo(DataSourceSettings dsSettings, string dsId, bool isReadOnly)
        {
            foreach (var info in OptionManager.CurrentOptionExtension.IgnoredSystemMessageList)
            {
                if (info.DBID != dsSettings.DBID) continue;

                if (info.DBID == dsId)
                {
                    return info;
                }
            }

            if (isReadOnly) return null;

            var item = new IgnoredSystemMessageInfo(dsId);
            OptionManager.CurrentOptionExtension.IgnoredSystemMessageList.Add(item);
            return item;
        }

        /// <summary>
        /// Uses a read-only lookup so no entry is created just to be removed, and filters by the
        /// current settings' DBID.
        /// </summary>
        private static void RemoveIgnoredSystemMessage(string dsId)
        {
            var info = GetIgnoredSystemMessageInfo(CurrentSettings, dsId, true);
            if (info == null)
                return;

            bool iReturn = OptionManager.CurrentOptionExtension.IgnoredSystemMessageList.Remove(info);
        }

        /// <summary>
        /// Default value for ds when new ds setting
        /// </summary>
        /// <param name="ds"></param>
        private static void SetSecurityValuesDefault(DataSourceSettings ds)
        {
            // Each call assigns a fresh random GUID in upper case as DBID, so separate default
            // settings get distinct DBIDs. The provider defaults to Windows security.
            if (ds == null) return;
            ds.SecurityProviderName = DatabaseSecurityProvider.Windows;
            ds.DBID = Guid.NewGuid().ToString().ToUpperInvariant();
        }
        public static DataSourceSettings CreateDefaultSettings()
        {
            var info = new DataSourceSettings();
            
            SetSecurityValuesDefault(info);
            return info;
        }

        /// <summary>
        /// Null is ignored, and duplicates are added as separate entries.
        /// </summary>
        public static void AddEntry(Credential info)
        {
            if (info == null) return;
            credentialList.Add(info);
            
        }
        /// <summary>
        /// If a profile with the same id is cached, info is mapped onto the existing instance
        /// instead of being added as a second entry. The cached object stays the one other callers
        /// already hold.
        /// </summary>
        public static void AddProfile(DataSourceProfile info)
        {
            if (info == null) return;
            var exist = ExistInCachedDataSourceLoginList(info.DataSourceId);
            if (exist != null)
            {
                MapObjectUtils.Map(info, exist);
                return;
            }
            cachedDataSourceLoginList.Add(info);
        }

        /// <summary>
        /// Upper-cases the search id, so only profiles whose DataSourceId is stored in upper case
        /// match. A null id throws.
        /// </summary>
        private static DataSourceProfile ExistInCachedDataSourceLoginList(string id)
        {
            string upperId = id.ToUpperInvariant();
            return cachedDataSourceLoginList.Find(p => p.DataSourceId == upperId);
        }
        public static void RemoveProfile(String id)
        {
            DataSourceProfile cachedDataSource = ExistInCachedDataSourceLoginList(id);
            
            if (cachedDataSource == null)
                return;

            var iReturn = cachedDataSourceLoginList.Remove(cachedDataSource);
        }
        
        /// <summary>
        /// Returns true, with no effect, when there are no settings or no current source. The
        /// common settings change DBID, the lock stamp and CurrentOption before the checks that can
        /// return false, so those changes stay even on failure. Options are only switched on here,
        /// never off. AutoLockTimeOut is copied only when positive.
        /// </summary>
        public static bool ApplySettings(DataSourceSettings settings)
        {
            if (settings == null || CurrentDataSource == null)
            {
                return true;
            }

            //Common Settings
            if (!string.IsNullOrEmpty(settings.DBID))
            {
                CurrentDataSource.DBID = settings.DBID;
            }

            if (settings.DisableDataSourcePassword)
            {
                CurrentDataSource.RemoveDataSourcePassword();
            }
            if (settings.ForceApplicationPasswordWindows)
            {
                if (!LockManager.HasVersionStamp)
                {
                    LockManager.SetVersionStamp("Windows password is required for this data source");
                }
            }

            if (settings.HideRegistration)
            {
                OptionManager.CurrentOption.UseDefaultRegistration = false;
            }

            if (settings.AutoLockOnIdle == DefaultBoolean.True)
            {
                OptionManager.CurrentOption.AutoLockOnIdle = true;
            }

            if (settings.AutoLockOnWindowsLock == DefaultBoolean.True)
            {
                OptionManager.CurrentOption.AutoLockOnWindowsLock = true;
            }

            if (settings.AutoLockOnStandby == DefaultBoolean.True)
            {
                OptionManager.CurrentOption.AutoLockOnStandby = true;
            }

            if (settings.AutoLockOnMinimize == DefaultBoolean.True)
            {
                OptionManager.CurrentOption.AutoLockOnMinimize = true;
            }

            if (settings.AutoLockTimeOut > 0)
            {
                OptionManager.CurrentOption.AutoLockTimeOut = settings.AutoLockTimeOut;
            }

            //Data source specific settings
            if (!CurrentDataSource.Security.IsCustomSecurityEnabled)
            {
                if (settings.ForceDataSourceTwoFactor)
                {
                    if (!CurrentDataSource.IsTwoFactorConfigured)
                    {
                        var r = Diagnostics2.Dialogs.LogError(Messages.NeedConfigureTwoFactorForDataSource, false);
                        return false;
                    }
                }
            }
            
            //Vault specific settings
            if (settings.ForceApplicationGoogleAuthentification)
            {
                if (string.IsNullOrEmpty(LockManager.GoogleAuthenticator))
                {
                    if (Diagnostics2.Dialogs.AskQuestion(Messages.YouNeedToHaveAGoogleAuthenticatorAccountToLogonDoYouWantToConfigureIt, LabelSource.butConfigure, LabelSource.butCancel) == DialogResult.Cancel)
                    {
                        return false;
                    }

                    var twoFactorInfo = new TwoFactorInfo();
                    if (Diagnostics2.Dialogs.ShowTwoFactor(twoFactorInfo, false))
                    {
                        Diagnostics2.UserPreferences.GoogleAuthenticator = twoFactorInfo.Key;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A password is required unless dataSource is the current source and its settings disable
        /// the password. Null inputs and other sources always require one.
        /// </summary>
        public static bool IsPasswordRequiredFor(DataSourceBase dataSource)
        {
            if (CurrentDataSource == null || dataSource == null)
            {
                return true;
            }

            if (dataSource.ID != CurrentDataSource.ID)
            {
                return true;
            }

            return !CurrentSettings.DisableDataSourcePassword;
        }

        /// <summary>
        /// Case-sensitive match on Guid.ToString(), which is lower case. Upper-case text finds
        /// nothing here, whereas FindDataSourceByIdText ignores case. This overload searches
        /// ConnectionService2.DataSources, not the option list.
        /// </summary>
        public static DataSourceBase FindDataSourceById(string id)
        {
            if (ArrayUtils.IsNullOrEmpty(ConnectionService2.DataSources))
                return null;

            foreach (DataSourceBase ds in ConnectionService2.DataSources)
            {
                if (ds.ID.ToString() == id)
                {
                    return ds;
                }
            }
            return null;
        }

        public static DataSourceBase FindDataSourceById(Guid id)
        {
            if (ArrayUtils.IsNullOrEmpty(ConnectionService2.DataSources))
                return null;

            foreach (DataSourceBase ds in ConnectionService2.DataSources)
            {
                if (ds.ID == id)
                {
                    return ds;
                }
            }
            return null;
        }

        /// <summary>
        /// Case-insensitive search of the option's DataSourceList. A null or empty id returns null.
        /// </summary>
        public static DataSourceBase FindDataSourceByIdText(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;

            foreach (DataSourceBase ds in OptionManager.CurrentOption.DataSourceList)
            {
                if (string.Equals(ds.ID.ToString(), id, StringComparison.InvariantCultureIgnoreCase))
                {
                    return ds;
                }
            }
            return null;
        }
        /// <summary>
        /// Each source's DBID is checked before its ID, and the first source in list order that
        /// matches either one wins.
        /// </summary>
        public static DataSourceBase FindDataSourceByKey(string dbIdOrId)
        {
            if (String.IsNullOrEmpty(dbIdOrId))
                return null;

            foreach (DataSourceBase ds in OptionManager.CurrentOption.DataSourceList)
            {
                if (String.Equals(ds.DBID, dbIdOrId, StringComparison.InvariantCultureIgnoreCase))
                {
                    return ds;
                }
                if (String.Equals(ds.ID.ToString(), dbIdOrId, StringComparison.InvariantCultureIgnoreCase))
                {
                    return ds;
                }
            }
            return null;
        }
        /// <summary>
        /// Turns a DBID or ID into the source's Guid string. For example, the DBID of a source with
        /// ID g yields g as text. Unknown keys come back unchanged.
        /// </summary>
        public static string ResolveDataSourceId(string dbIdOrId)
        {
            DataSourceBase info = FindDataSourceByKey(dbIdOrId);
            return info != null ? info.ID.ToString() : dbIdOrId;
        }
        /// <summary>
        /// Exact match, so the id's case must equal the stored DataSourceId.
        /// </summary>
        public static Credential FindEntry(string dataSourceId)
        {
            return DataSourceManager.credentialList.Find(c => c.DataSourceId == dataSourceId);
        }
        /// <summary>
        /// Returns the first source flagged IsDefault, or else the first source in the array.
        /// Returns null only when there are no sources.
        /// </summary>
        public static DataSourceBase GetDefaultDataSource()
        {
            if (ArrayUtils.IsNullOrEmpty(ConnectionService2.DataSources))
                return null;

            foreach (DataSourceBase ds in ConnectionService2.DataSources)
            {
                if (ds.IsDefault)
                    return ds;
            }
            return ConnectionService2.DataSources[0];
        }

        /// <summary>
        /// Sources that don't support pinging are treated as online. Only a failed ping returns
        /// false.
        /// </summary>
        public static bool CheckOnlineSupport(DataSourceBase info)
        {
            using (Profiler.Begin("FocusDataSource", true, ProfilerLevel.Normal))
            {
                if (info.SupportPingOnline)
                {
                    if (!info.Ping())
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Duplicate IDs are fixed first, so each later fix runs on sources with unique IDs. Each
        /// source gets at most one type-specific branch, and the continue statements skip the rest.
        /// </summary>
        public static void NormalizeDataSources(ItemList<DataSourceBase> oldDsList)
        {
            if (oldDsList == null || oldDsList.Count == 0)
                return;

            PreventDataSourceDuplicationID(oldDsList);

            foreach (DataSourceBase ds in oldDsList)
            {
                // A named online backup with no connection type gets the type of the online backup
                // descriptor.
                if (!String.IsNullOrEmpty(ds.OnlineBackupDataSourceName))
                {
                    if (ds.BackupConnectionType == BackupConnectionType.None)
                    {
                        ds.BackupConnectionType = BackupService.OnlineBackupDescriptor.BackupConnectionType;
                    }
                }

                var rdmsDs = ds as RDMSConnectionDataSource;
                if (rdmsDs != null)
                {
                    RDMSConnectionDataSource oldInfo = rdmsDs;

                    // Clears stored credentials that the source is set to prompt for.
                    if (oldInfo.PromptForPassword)
                        oldInfo.Password = String.Empty;

                    if (oldInfo.PromptForUserName)
                        oldInfo.UserName = String.Empty;

                    continue;
                }

                var rdmoDs = ds as RDMOConnectionDataSource;
                if (rdmoDs != null)
                {
                    RDMOConnectionDataSource oldInfo = rdmoDs;

                    // Exact, case-sensitive match, so "localhost" in lower case is kept.
                    if (oldInfo.Server == "LOCALHOST")
                        oldInfo.Server = null;

                    if (oldInfo.PrivateVaultConnectionType == PrivateVaultConnectionType.Cloud)
                    {
                        // A cloud private vault with no file name takes FileName, and a null
                        // FileName becomes an empty string.
                        if (String.IsNullOrEmpty(oldInfo.PrivateVaultFileName))
                        {
                            oldInfo.PrivateVaultFileName = StringUtils.NullToEmpty(oldInfo.FileName);
                        }
                    }

                    continue;
                }

                var onlineDriveDs = ds as DaldevelOnlineDriveConnectionDataSource;
                if (onlineDriveDs != null)
                {
                    DaldevelOnlineDriveConnectionDataSource oldInfo = onlineDriveDs;

                    if (oldInfo.Server == "LOCALHOST")
                        oldInfo.Server = null;
                }
            }
        }

        /// <summary>
        /// Only turns policies on, and saves the options only if a value actually changed, so
        /// repeated startups don't rewrite them.
        /// </summary>
        public static void ApplyStartupPolicies()
        {
            bool changed = false;

            if (CurrentSettings.DisableAutoUpdate)
            {
                if (OptionManager.CurrentOption.CheckForUpdateAtStartup)
                {
                    OptionManager.CurrentOption.CheckForUpdateAtStartup = false;
                    OptionManager.CurrentOption.DisableAutoUpdate = true;
                    changed = true;
                }
            }

            if (CurrentSettings.DisableStackTrace)
            {
                if (!OptionManager.CurrentOption.DisableStackTrace)
                {
                    OptionManager.CurrentOption.DisableStackTrace = true;
                    changed = true;
                }
            }

            if (changed)
            {
                OptionManager.SaveOptions(false);
            }
        }

        /// <summary>
        /// Shows the current system message at most once per change. An empty message removes the
        /// ignored record. A message equal to LastSystemMessage is skipped. A PowerShell host
        /// returns before LastSystemMessage is updated.
        /// </summary>
        public static void ApplySystemMessage(DataSourceSettings customSettings, DataSourceBase savedSettings)
        {
            if (string.IsNullOrEmpty(CurrentSettings.SystemMessage))
            {
                RemoveIgnoredSystemMessage(customSettings.DBID);
                return;
            }
            if (CurrentSettings.SystemMessage == savedSettings.LastSystemMessage) return;
            if (PowerShellHost.IsPowerShell)
            {
                return;
            }

            // Only a SHA hash of the message is kept in the ignored list and compared with the
            // stored entry.
            string messageHash = EncryptionUtils.CreateSHAHash(customSettings.SystemMessage);

            var ds = GetIgnoredSystemMessageInfo(customSettings, customSettings.DBID, true);
            if (ds != null)
            {
                if (ds.Message == messageHash)
                {
                    return;
                }
            }

            // The dialog runs through the UI dispatcher. If the user ticks "don't show again", a
            // writable lookup creates the ignored entry if needed and stores the hash.
            System.Action action = () =>
            {
                if (Diagnostics2.Dialogs.ShowSystemMessage(CurrentSettings.SystemMessage).DontShowMessageAgain)
                {
                    ds = GetIgnoredSystemMessageInfo(customSettings, customSettings.DBID, false);
                    ds.Message = messageHash;
                }
            };
            Dispatcher.RunOnUiThread(action, false);

            // Records the message as shown once the dialog has been dispatched, whatever the user
            // chose.
            savedSettings.LastSystemMessage = CurrentSettings.SystemMessage;
            if (String.IsNullOrEmpty(CurrentSettings.SystemMessage))
            {
                savedSettings.LastSystemMessage = String.Empty;
            }
        }

        public static void RemoveEntry(string id)
        {
            Credential info = FindEntry(id);
            if (info == null)
                return;

            bool iReturn = credentialList.Remove(info);
        }

        /// <summary>
        /// Saves the settings into the source and then persists through ConnectionService2.
        /// </summary>
        public static void UpdateDataSourceSettings(DataSourceBase dataSource, DataSourceSettings settings)
        {
            dataSource.SaveSettings(settings);
            ConnectionService2.PersistSource();
        }

        /// <summary>
        /// A custom-security user gets their settings serialized to XML on their security object,
        /// then security is updated and cached authentication is cleared. That path returns without
        /// saving the options. Every other case saves the options.
        /// </summary>
        public static void SaveCustomUserSettings()
        {
            if (CurrentDataSource.Security.HasCustomSecurity)
            {
                if (CurrentUser2.CustomSecurity != null)
                {
                    ((ICustomSecurity)CurrentUser2.CustomSecurity).UserSettingsValue = CurrentUser2.CustomSecurity.UserSettings.ToXml();
                    CurrentDataSource.Security.UpdateSecurityValues();
                    AppRuntime.ClearDataSourceAuthentication(CurrentDataSource);
                    return;
                }
            }

            OptionManager.SaveOptions(true);
        }

        /// <summary>
        /// The current source changes, and listeners are notified, only when the dialog returns a
        /// data source.
        /// </summary>
        public static void LoadCurrentDataSource()
        {
            DataSourceBase info = Diagnostics2.Dialogs.LoadCurrentDataSource();

            if (info != null)
            {
                ConnectionService2.CurrentDataSource = info;
                Diagnostics2.Dialogs.ConnectionNotifier.Notify();
            }
        }

        /// <summary>
        /// Each call adds one. A refresh happens when the counter exceeds 30. Starting from 0, the
        /// 31st call resets it and refreshes rights on the current source, if there is one.
        /// </summary>
        public static void TickRefreshCounter()
        {
            updateUserRightsTimeOut++;

            const int autoUpdateTimerTickSecond = 30;

            if (updateUserRightsTimeOut > autoUpdateTimerTickSecond)
            {
                updateUserRightsTimeOut = 0;
                if (CurrentDataSource != null)
                    CurrentDataSource.UpdateUsersRights();
            }
        }

        /// <summary>
        /// True when no upgrade is needed, which includes having no current source. Otherwise
        /// returns the result of the database upgrade.
        /// </summary>
        public static bool EnsureUpgraded()
        {
            if (!IsCurrentUpgradeRequired)
            {
                return true;
            }

            return CurrentDataSource.UpgradeDatabase(false, null);
        }

        /// <summary>
        /// Stops at the first repeated ID and then gives every source a new Guid, not only the
        /// duplicates. For example, IDs A, B, A all become new values.
        /// </summary>
        private static void PreventDataSourceDuplicationID(ItemList<DataSourceBase> dsList)
        {
            if (dsList == null || dsList.Count == 0)
                return;

            List<String> idList = new List<String>();
            Boolean bIDFound = false;
            foreach (DataSourceBase ds in dsList)
            {
                if (idList.Exists(item => item == ds.ID.ToString()))
                {
                    bIDFound = true;
                    break;
                }

                idList.Add(ds.ID.ToString());
            }

            if (bIDFound)
            {
                Logger.LogWarning("Duplicate data source ID detected.");

                foreach (DataSourceBase ds in dsList)
                {
                    ds.ID = Guid.NewGuid();
                }
            }
                
        }
    }
    
}
