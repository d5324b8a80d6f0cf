/*
 * Connects the application to a remote server through its web API and keeps the settings needed to
 * reach it: server address, user name, an encrypted password and the authentication options.
 * PerformLogin and RefreshLockState pick a credential source in LoginCore, call the server, pass
 * the answer through the two-factor steps and finish in ProcessLoginResult, which sets IsLogged,
 * records the accepted user name and password, or throws. Once logged on, LoadDataSourceSettings
 * fetches settings and entry metadata, and GetConnections turns that metadata into Connection
 * objects, so the two must run in that order. Server info is discovered lazily and cached until
 * logoff, and cache ids and versions are compared with the server to decide whether data must be
 * reloaded. A keep-alive timer runs only while IsLogged is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Timers;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using App;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.Models;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Persisted through XmlSerializer, with the serializer code taken from a pregenerated
    /// assembly; members marked XmlIgnore are runtime session state and are not written with the
    /// settings.
    /// </summary>
    [Serializable]
    [XmlType("RDMSConnectionDataSource")]
    [XmlSerializerAssembly("Services.XmlSerializers")]
    public class RDMSConnectionDataSource : DataSourceBase, IRdmsDataSource
    {
        /// <summary>
        /// Server description filled by ServerInfo from the login answer or from discovery; Logoff
        /// and ClearCachedServerInfo reset it, and a failed discovery is not stored, so the next
        /// read tries again.
        /// </summary>
        private WebServerInfo cachedServerInfo;
        /// <summary>
        /// Password of the last accepted login, held as a SecureString; set by ProcessLoginResult
        /// or SetCachePassword, read by RefreshLoginUser and the two-factor calls when Password is
        /// empty, and dropped by ClearLoginState.
        /// </summary>
        private SecureString cachePassword;
        /// <summary>
        /// Last entry array the server sent; LoadDataSourceSettings reuses it when the server
        /// reports that the entries did not change since the cache id and version it was given.
        /// </summary>
        private ConnectionInfoEntity[] connectionDataCache;
        /// <summary>
        /// Filled on first read of DataSourceInfo and kept; it stays null while the server cannot
        /// be asked, so later reads try again.
        /// </summary>
        private DataSourceInfoEntity dataSourceInfo;
        /// <summary>
        /// Entry metadata of the latest LoadDataSourceSettings; null when settings were not loaded
        /// or came without connections, in which case GetConnections returns an empty array.
        /// </summary>
        private ConnectionInfoEntity[] dataSourceSettingsConnectionData;
        /// <summary>
        /// Server version from the last accepted login, used by RefreshLockState when a new login
        /// answer has no version.
        /// </summary>
        private string lastServerVersion;
        /// <summary>
        /// Set once a login is accepted; PerformLogin and LoginCore then reuse LoggedUserName and
        /// cachePassword instead of prompting again. ClearLoginState resets it.
        /// </summary>
        private bool overridePromptFor;
        /// <summary>
        /// Web API client every server call goes through; its DataSource points back here from the
        /// constructor until Dispose.
        /// </summary>
        private readonly RdmsServerClient clientWebApi = new RdmsServerClient();
        /// <summary>
        /// Server entry version captured by IsCacheOutdated and consumed once by HasServerChanges;
        /// null means HasServerChanges must ask the server for it.
        /// </summary>
        private byte[] lastCurrentMaxVersion = new byte[8];
        /// <summary>
        /// Keep-alive timer; the IsLogged setter turns it on and off, so it only ticks during a
        /// logged-on session.
        /// </summary>
        private readonly Timer timerKeepAlive = new Timer();

        public RDMSConnectionDataSource()
        {
            // The timer interval and handler are set here, before any login can enable the timer
            // through IsLogged.
            this.InitializeKeepAliveTimer();
            // Gives the client a back-reference so it can read this object's settings and state
            // during its calls.
            this.clientWebApi.DataSource = this;
        }

        #region Properties

        public static string DefaultServerName => "rdms.server.example";

        public override bool AllowDataSourceSettingsHistory
        {
            get { return true; }
        }

        /// <summary>
        /// The lock is offered unless the base DisableLock setting turns it off; LockIfAllowed
        /// reads this.
        /// </summary>
        public override bool AllowLock
        {
            get { return !this.DisableLock; }
        }

        public override bool AuthenticationWithActiveDirectory
        {
            // Reading ServerInfo can trigger a network discovery when nothing is cached yet, so
            // this and the other ServerInfo-based properties may block on the first read.
            get { return this.ServerInfo?.AuthenticationWithDomain ?? false; }
        }

        public override bool AuthenticationWithAzureAD
        {
            get { return this.ServerInfo?.AuthenticationWithAzureAD ?? false; }
        }

        public override bool BackupEnabled
        {
            // When discovery fails, ServerInfo hands back a fresh object with Failed set, so this
            // reads that object's flag rather than throwing.
            get { return this.ServerInfo.BackupEnabled; }
        }

        public override bool CachingEnabled
        {
            // Caching needs both the base setting and the user's cache preference for the Cache
            // offline mode.
            get { return base.CachingEnabled && AppRuntime.UseUserCacheSettings(this, OfflineMode.Cache); }
        }

        public bool CanShowOffline { get; set; } = true;

        public override DateTime CurrentUtcTime
        {
            get
            {
                // In offline mode the server is not asked and the local UTC clock is used.
                if (AppRuntime.IsOfflineMode)
                    return DateTime.UtcNow;
                // Online, the time comes from the server; when it gives no timestamp the local UTC
                // clock is used instead.
                var time = this.Client.ReadEncodedTimestamp();
                if (time.HasValue)
                    return time.Value;
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Fixed at 1; the setter discards any value, so a value read from stored settings cannot
        /// change it.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get { return 1; }
            set { }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.Cloud; }
        }

        public override DataSourceCategoryDetail DataSourceCategoryDetail
        {
            get
            {
                return DataSourceCategoryDetail.Json;
            }
        }

        public DataSourceInfoEntity DataSourceInfo
        {
            get
            {
                // Loaded on first read only; a null result from the client is kept as null and
                // asked for again on the next read.
                if (this.dataSourceInfo == null)
                {

                    if (this.Client != null)
                    {
                        try
                        {
                            this.dataSourceInfo = this.Client.GetDataSourceInfo();
                        }
                        catch (DataSourceException)
                        {
                            // Data source errors are passed on to the caller; any other failure is
                            // shown to the user and the property returns null.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Logger.ShowError(ex);
                        }

                    }
                }

                return this.dataSourceInfo;
            }
        }

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.Daldevel_Server; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.Multiple; }
        }

        public override string Description
        {
            get
            {
                // The name part shows the prompt label when the user is asked for a name,
                // otherwise the configured or Windows name without normalizing it.
                var name = PromptForUserName ? LabelSource.lblPromptForUserName : this.GetLoggedUserName(false);
                // The password part stays empty when the password is neither prompted for nor
                // stored.
                var passwordState = string.Empty;
                if (this.PromptForPassword)
                {
                    passwordState = LabelSource.lblPromptForPassword;
                }
                else if (!string.IsNullOrEmpty(Password))
                {
                    passwordState = Messages.PasswordFilledIn;
                }

                return string.Format(Messages.TeamConnectionDataSourceDescriptionFormat, base.Description, name, passwordState);
            }
        }

        public override bool IsAdvancedDataSource
        {
            get { return true; }
        }

        public override bool IsExpired
        {
            get
            {
                // Without server data source info the license is treated as not expired.
                if (this.DataSourceInfo is null)
                {
                    return false;
                }

                // Compares with the local clock; a missing expiration date never counts as
                // expired.
                return this.DataSourceInfo.LicenseExpiration != null && this.DataSourceInfo.LicenseExpiration < DateTime.Now;
            }
        }

        [XmlIgnore]
        public override bool IsLogged
        {
            get
            {
                return base.IsLogged;
            }
            set
            {
                // The keep-alive timer follows the login state: logging on starts the ten-minute
                // ticks and logging off stops them.
                base.IsLogged = value;
                this.timerKeepAlive.Enabled = value;
            }
        }

        public bool IsProxyEnabled
        {
            // False when no server info is known; the same pattern guards the two-factor flags
            // below.
            get { return this.ServerInfo == null ? false : this.ServerInfo.ProxyEnabled; }
        }

        public override bool IsServerBackupSupported
        {
            get
            {
                return true;
            }
        }

        public bool IsTwilioConfigured
        {
            get
            {
                return this.ServerInfo == null ? false : this.ServerInfo.Is2FATwilioActivated;
            }
        }

        public bool IsTwoFactorServerOptional
        {
            // Optional and mandatory two-factor usage are separate values of the server's usage
            // type, so at most one of these two flags is true.
            get { return this.ServerInfo == null ? false : this.ServerInfo.TwoFactorUsageType == TwoFactorUsageType.Optional; }
        }

        public bool IsTwoFactorServerRequired
        {
            get { return this.ServerInfo == null ? false : this.ServerInfo.TwoFactorUsageType == TwoFactorUsageType.Mandatory; }
        }

        public override bool IsUpgradeRequired => false;

        [XmlIgnore]
        public bool LoggedOn
        {
            // Same value as IsLogged, excluded from serialization.
            get { return this.IsLogged; }
        }

        [XmlIgnore]
        public string LoggedUserName { get; private set; }

        [XmlIgnore]
        public RDMSLoginInfo LoginInfo { get; private set; }

        [XmlIgnore]
        public string Password
        {
            get
            {
                // The clear password is never stored: the getter decrypts SafePassword with the
                // key from GetRDMInternalHash, and an empty SafePassword reads as an empty string.
                if (String.IsNullOrEmpty(SafePassword))
                    return string.Empty;
                else
                    return StringCipher.Decrypt(this.SafePassword, GetRDMInternalHash());
            }
            set
            {
                // Setting null or empty clears SafePassword to an empty string; ProcessLoginResult
                // relies on this when it assigns null to drop the password.
                if (String.IsNullOrEmpty(value))
                    SafePassword = string.Empty;
                else
                    SafePassword = StringCipher.Encrypt(value, GetRDMInternalHash());
            }
        }

        public PopupLicenseExpirationType PopupLicenseExpiration { get; set; }

        public bool PromptForPassword
        {
            get
            {
                // Another name for the base AlwaysAskForPassword flag; both read and write the
                // same setting.
                return base.AlwaysAskForPassword;
            }
            set
            {
                base.AlwaysAskForPassword = value;
            }
        }

        public bool PromptForUserName { get; set; }

        public RdmsAttachmentProvider RDMSAttachment
        {
            get
            {
                // Direct casts of the base providers, so these throw an InvalidCastException if
                // the base property holds a different type.
                return (RdmsAttachmentProvider)this.Attachment;
            }
        }

        public ConnectionLogDataSource RDMSLog
        {
            get
            {
                return (ConnectionLogDataSource)this.Log;
            }
        }

        public RdmsClientDataSource RDMSSecurity
        {
            get
            {
                return (RdmsClientDataSource)this.Security;
            }
        }

        /// <summary>
        /// Serialized cipher text of the password; Password is the only clear-text view of it.
        /// </summary>
        public string SafePassword { get; set; }

        public string Server { get; set; }

        public WebServerInfo ServerInfo
        {
            get
            {
                // Lookup order: cached value, then the server info carried by the login answer,
                // then a discovery call to the configured server.
                if (this.cachedServerInfo == null)
                {
                    if (this.LoginInfo != null && this.LoginInfo.ServerInfo != null)
                    {
                        this.cachedServerInfo = this.LoginInfo.ServerInfo;
                    }
                    else
                    {
                        // Without a server address nothing can be discovered, so a new failed
                        // object is returned on every read and nothing is cached.
                        if (string.IsNullOrEmpty(this.Server))
                        {
                            return new WebServerInfo { Failed = true };
                        }

                        var serverDiscovery = new WebServerInfoClient(this.Server);
                        var info = serverDiscovery.GetWebServerInfo();

                        // A null or failed discovery answer is returned but not stored, so the
                        // next read retries the network call.
                        if (info == null)
                        {
                            return new WebServerInfo { Failed = true };
                        }

                        if (info.Failed)
                        {
                            return info;
                        }

                        // Only a successful discovery answer is kept; Logoff and
                        // ClearCachedServerInfo clear it.
                        this.cachedServerInfo = info;
                    }
                }

                return this.cachedServerInfo;
            }
        }

        public string ServerVersion
        {
            get
            {
                // Null until a login answer is stored, which makes the version checks below fall
                // back to their default.
                return this.LoginInfo?.ServerVersion;
            }
        }

        public override bool SupportDataSourceInfoHtml
        {
            get { return true; }
        }

        public override bool SupportDynamicRootCreation
        {
            get { return false; }
        }

        public override bool SupportEntryExpiringNotification
        {
            get
            {
                // The version gates use IsServerVersionAtLeast; while the version is unknown they
                // count as supported, except SupportValidateToken, which passes false.
                return this.IsServerVersionAtLeast("2018.3");
            }
        }

        public override bool SupportHandbookPageSummaries
        {
            get { return this.IsServerVersionAtLeast("2020.1"); }
        }

        public override bool SupportIntelligentCaching
        {
            get { return true; }
        }

        public override bool SupportLogOff
        {
            get { return true; }
        }

        public override bool SupportOfflineMode
        {
            get { return true; }
        }

        /// <summary>
        /// Pinging is supported whenever a ping method is chosen.
        /// </summary>
        public override bool SupportPingOnline { get { return this.PingOnlineMethod != PingOnlineMethod.None; } }

        [XmlIgnore]
        public override bool SupportRemoteCommandsThroughDataSource
        {
            get
            {
                // Remote commands go through the server only when its proxy is on;
                // RunRemoteCommand and RunRemoteCommandBatch fall back to the base otherwise.
                return this.IsProxyEnabled;
            }
        }

        public override bool SupportRoamingSettings
        {
            get { return this.IsServerVersionAtLeast("2021.2"); }
        }

        public override bool SupportServerCacheReset
        {
            get { return true; }
        }

        public override bool SupportTimeBasedAccess
        {
            get { return this.IsServerVersionAtLeast("2021.2"); }
        }

        public override bool SupportValidateToken
        {
            // Unlike the other gates, an unknown server version reports no token validation
            // support.
            get { return this.IsServerVersionAtLeast("2018.3", false); }
        }

        public override bool SupportVirtualFolders => false;

        public bool TestLoginMode { get; set; }

        public TwoFactorUsageType TwoFactorUsageType
        {
            get
            {
                // Discovery errors are swallowed here and read as no two-factor usage;
                // IsServerAlwaysUseGoogleAuthenticator relies on this property.
                try
                {
                    return this.ServerInfo == null ? TwoFactorUsageType.None : this.ServerInfo.TwoFactorUsageType;
                }
                catch
                {
                    return TwoFactorUsageType.None;
                }
            }
        }

        public override string TypeName
        {
            get { return StringTable.DecodeString(851013); }
        }

        public bool UseAzureADAuthentication { get; set; }


        [XmlIgnore]
        public override bool UserCancelled
        {
            // Maps to the client's offline flag: marking the login as cancelled takes the client
            // offline, and the login steps treat an offline client as a stop signal.
            get { return this.Client.IsOffline; }
            set { this.Client.IsOffline = value; }
        }

        public string UserName { get; set; }
        public bool UseWindowsAuthentication { get; set; }
        private static bool RunMultiThreaded
        {
            // Multi-threaded loading is on unless the option disables it; LoadConnection and the
            // profiler names depend on it.
            get { return !OptionManager.CurrentOption.DisableMultiThreadLoading; }
        }

        public override ImageResource DashboardImageLarge
        {
            get { return DataSourceImages.ServerDashboardLarge; }
        }

        public override ImageResource ImageLarge
        {
            get { return DataSourceImages.ServerLarge; }
        }

        public override ImageResource ImageSmall
        {
            get { return DataSourceImages.ServerSmall; }
        }

        public DataSourceBase2 Client
        {
            // Exposes the web API client through its base type; all server calls of this class go
            // through it.
            get { return this.clientWebApi; }
        }

        /// <summary>
        /// The repository whose entries the offline cache holds, read when no cache id is known yet.
        /// </summary>
        [XmlIgnore]
        public RepositoryCacheInfo CachedRepository { get; set; }

        /// <summary>
        /// The second factor of the user was checked in this session.
        /// </summary>
        [XmlIgnore]
        public bool IsTwoFactorChecked { get; set; }

        /// <summary>
        /// Keeps the session on the server open when the keep alive timer elapses (otherwise it is closed).
        /// </summary>
        public bool RefreshLogout { get; set; }

        /// <summary>
        /// Id of the repository opened on the server.
        /// </summary>
        [XmlIgnore]
        public string RepositoryID { get; set; }

        private string CacheID
        {
            // Private aliases for the base cache id and caching type, used when comparing cache
            // state with the server.
            get { return this.ConnectionCacheID; }
            set { this.ConnectionCacheID = value; }
        }

        private SessionCachingType cachingType
        {
            get { return this.CachingType; }
            set { this.CachingType = value; }
        }

        #endregion

        #region Methods

        public override void CopySettingsTo(DataSourceBase target)
        {
            // Copies the persisted login settings to another source of this type; a target of
            // another type only receives the base settings.
            base.CopySettingsTo(target);

            var ds = target as RDMSConnectionDataSource;

            if (ds == null)
                return;

            // Going through Password decrypts and re-encrypts the stored password with the same
            // key; session state such as LoginInfo and the caches is not copied.
            ds.Password = this.Password;
            ds.AlwaysAskForPassword = base.AlwaysAskForPassword;
            ds.PromptForUserName = this.PromptForUserName;
            ds.PromptForOfflineMode = this.PromptForOfflineMode;
            ds.cachingType = this.cachingType;
            ds.UserName = this.UserName;
            ds.Server = this.Server;
            ds.PopupLicenseExpiration = this.PopupLicenseExpiration;
            ds.UseWindowsAuthentication = this.UseWindowsAuthentication;
            ds.UseAzureADAuthentication = this.UseAzureADAuthentication;
        }

        public override void ClearClientCache()
        {
            this.Client.ClearClientCache();
        }

        public override bool IsLoginAllowed()
        {
            return true;
        }

        public override void ClearCredentials()
        {
            // Clearing Password also empties SafePassword through its setter.
            base.ClearCredentials();
            this.Password = string.Empty;
            this.UserName = string.Empty;
        }

        public override string GetDiagnosticsReport()
        {
            // Servers that cannot report diagnostics get the base report; this check may trigger
            // server discovery.
            if (!this.ServerInfo.SupportsServerDiagnostics)
            {
                return base.GetDiagnosticsReport();
            }

            // All counts below come from this one server call; the repository id and type name
            // lines read the application's current data source instead.
            ServerDiagnostic diagnostic = this.clientWebApi.GetServerDiagnostic();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Repository ID: " + ConnectionService2.CurrentDataSource.ID);
            sb.AppendLine("Current Repository ID: " + diagnostic.CurrentRepositoryId);
            sb.AppendLine("Data source type: " + ConnectionService2.CurrentDataSource.TypeName);
            sb.AppendLine("Size of connection data: " + DateFormats.ToUserReadable(diagnostic.EntriesSize, false));
            sb.AppendLine("Size of settings data: " + DateFormats.ToUserReadable(diagnostic.SettingsSize, false));
            sb.AppendLine("Size of user specific settings data: " + DateFormats.ToUserReadable(diagnostic.UserSpecificSettingsSize, false));
            sb.AppendLine("Connection Protocol: " + diagnostic.ConnectionProtocol);

            // Starts with whether offline caching is in use; the policy name and value are
            // appended when either the offline or the cache mode applies.
            string cacheActivity = AppRuntime.UseUserCacheSettings(OfflineMode.Offline).ToString();

            if (AppRuntime.UseUserCacheSettings(OfflineMode.Offline))
            {
                cacheActivity += StringTable.DecodeString(851451) + AppRuntime.CachePolicyName + StringTable.DecodeString(851456) + AppRuntime.CachePolicyValue + StringTable.DecodeString(851463);
            }
            else if (AppRuntime.UseUserCacheSettings(OfflineMode.Cache))
            {
                cacheActivity += StringTable.DecodeString(851451) + AppRuntime.CachePolicyName + StringTable.DecodeString(851456) + AppRuntime.CachePolicyValue + StringTable.DecodeString(851463);
            }

            sb.AppendLine("Cache activity: " + cacheActivity);
            sb.AppendLine(StringTable.DecodeString(851525) + diagnostic.AllowConnectionStates.ToString());
            sb.AppendLine(string.Empty);
            sb.AppendLine(string.Format(StringTable.DecodeString(851576), diagnostic.RepositoryCount));
            sb.AppendLine(string.Format(StringTable.DecodeString(851619), diagnostic.EntryCount, diagnostic.ItemCount));
            sb.AppendLine(string.Format(StringTable.DecodeString(851674), diagnostic.SessionCount));
            sb.AppendLine(string.Format(StringTable.DecodeString(851721), diagnostic.DataEntryCount));
            sb.AppendLine(string.Format(StringTable.DecodeString(851768), diagnostic.CredentialCount));
            sb.AppendLine(string.Format(StringTable.DecodeString(851815), diagnostic.SubConnectionCount));
            sb.AppendLine(string.Format(StringTable.DecodeString(851862), diagnostic.DocumentCount));
            sb.AppendLine(string.Format(StringTable.DecodeString(851909), diagnostic.ContactCount));

            // Sum of the six entry counts; for example 10 sessions, 2 data entries, 3 credentials,
            // 4 sub-connections, 1 document and 0 contacts give 20.
            int totalCount = diagnostic.SessionCount + diagnostic.DataEntryCount + diagnostic.CredentialCount + diagnostic.SubConnectionCount + diagnostic.DocumentCount + diagnostic.ContactCount;

            sb.AppendLine($"Current server user count version: {totalCount}");
            sb.AppendLine(string.Empty);
            sb.AppendLine($"Current server session tool setting version: {diagnostic.SessionToolCount}");
            sb.AppendLine($"Current server groups cache version: {diagnostic.GroupCount}");

            // Adds tools and groups but leaves out sub-connections; with the numbers above, 5
            // tools and 6 groups, this gives 20 + 5 + 6 - 4 = 27.
            int totalGroupCount = totalCount + diagnostic.SessionToolCount + diagnostic.GroupCount - diagnostic.SubConnectionCount;
            sb.AppendLine($"Current server groups count version: {totalGroupCount}");
            sb.AppendLine(string.Empty);

            sb.AppendLine($"Current server virtual folders count version: {diagnostic.VirtualFolderCount}");
            sb.AppendLine($"Current server attachment custom count version: {diagnostic.CustomImageCount}");
            sb.AppendLine($"Current server attachment RTF count version: {diagnostic.RTFNoteCount}");
            sb.AppendLine(string.Empty);
            // The entries hash is the cache version of the application's current data source,
            // written as hex.
            sb.AppendLine($"Current server entries hash: {ExtensionUtils.ToHex(DataSourceManager.CurrentDataSource.CacheVersion)}");
            sb.AppendLine("Last server version: " + diagnostic.ConnectionServerVersion);
            sb.AppendLine("This RDM connection history version: " + diagnostic.ConnectionHistoryVersion);

            return sb.ToString();
        }

        public override bool IsConnectionAllowed(Connection connection)
        {
            // Entry permission and entry type checks are answered by the client.
            return this.Client.IsConnectionAllowed(connection);
        }

        public override bool IsEntryTypeSupported(int id)
        {
            return this.Client.IsEntryTypeSupported(id);
        }

        public override void ResetPasswordPrompt()
        {
            // Drops the stored password and forces a prompt on the next login.
            base.ResetPasswordPrompt();
            this.SafePassword = string.Empty;
            this.AlwaysAskForPassword = true;
        }

        public override void Dispose()
        {
            // Only detaches the client's back-reference; the session and timer are left as they
            // are.
            this.clientWebApi.DataSource = null;
        }

        public override void RunRemoteCommandBatch(RemoteCommandBatch batch)
        {
            // Without the server proxy, commands run through the base implementation; otherwise
            // the client executes them.
            if (!this.SupportRemoteCommandsThroughDataSource)
            {
                base.RunRemoteCommandBatch(batch);
                return;
            }

            RemoteCommandHelper.RunRemoteCommandBatch(batch, this.Client.ExecuteCommandBatch);
        }

        public override TResult RunRemoteCommand<TResult, TValue>(string subVerb, ConnectionContext connection, TValue value)
        {
            if (!this.SupportRemoteCommandsThroughDataSource)
            {
                return base.RunRemoteCommand<TResult, TValue>(subVerb, connection, value);
            }

            return RemoteCommandHelper.RunRemoteCommand<TResult, TValue>(subVerb, connection, value, this.Client.ExecuteCommand);
        }

        public override BackupJobEntity GetBackupJob()
        {
            return this.Client.GetBackupJob();
        }

        public override Connection[] GetConnections()
        {
            // Needs LoadDataSourceSettings to have run first, since only that fills the entry
            // metadata used here.
            using (NormalizeAndSortAndMergeProfileScope())
            {
                List<ConnectionItem> entriesInfo;
                if (this.dataSourceSettingsConnectionData != null)
                {
                    using (ConnectionEntriesToInfoProfiledScope())
                    {
                        // Each metadata entry is wrapped so that the loaded Connection can be
                        // paired with it during the download.
                        entriesInfo = this.dataSourceSettingsConnectionData.Select(_ => new ConnectionItem
                        {
                            ConnectionInfo = _,
                        }).ToList();
                    }
                }
                else
                {
                    return new Connection[] { };
                }

                List<Connection> list = new List<Connection>();
                // Fills the list; entries whose data cannot be loaded or deserialized are left
                // out.
                this.DownloadConnectionsProfiledScope(entriesInfo, list);
                // Only logs counts of unchanged and deleted entries; the list is not changed.
                HandleIntelligentCacheConnections(list);

                // Drops the references held by the wrappers once the result array is built.
                entriesInfo.ForEach(_ => _.ClearState());
                return list.ToArray();
            }
        }

        public BinaryPayload GetConnectionNode(Guid id)
        {
            return this.Client.GetSerializedObject(id);
        }

        public DataItem GetConnectionTree(Guid id)
        {
            // The server tree has no parent links, so they are filled in before the tree is handed
            // out.
            var result = this.Client.GetDataItem(id);
            SetParents(result);

            return result;
        }

        public override BackupLogEntity[] GetBackupLogs(BackupJobEntity jobEntity)
        {
            // Without a job there are no logs to ask for, and null is returned.
            if (jobEntity == null)
                return null;

            return this.Client.GetBackupLogs(jobEntity.ID.ToString());
        }

        public override DataSourceSettingHistoryEntity[] GetDataSourceSettingHistory()
        {
            return this.Client.GetDataSourceSettingHistory();
        }

        public override string GetDataSourceSettingText(int id)
        {
            return this.Client.GetNameById(id);
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            // The current repository id is passed as the preload string.
            return this.LoadDataSourceSettings(ConnectionIdentity.RepositoryID);
        }

        public DataSourceSettings LoadDataSourceSettings(string preloadSettingString)
        {
            // Fails early when Windows authentication is chosen but the server does not allow it;
            // a failed discovery throws a MaintenanceException inside the check instead.
            if (!this.CheckWindowsAuthentication())
            {
                Diagnostics2.Dialogs.LogError(Messages.WindowsAuthenticationIsDisabled, false);
                throw new DataSourceException();
            }

            // Cleared first so that a failed load leaves GetConnections with no stale entries.
            this.dataSourceSettingsConnectionData = null;

            // The cache id and version let the server reply that the client's entries are still
            // current.
            var dss = this.Client.GetDataSourceSettings(this.CacheID, this.CacheVersion, preloadSettingString);

            if (this.Client.IsOffline || dss == null)
            {
                // An offline client or no answer aborts loading with a DataSourceException.
                throw new DataSourceException();
            }

            if (dss.IncludeConnections)
            {
                // The cache id kept depends on the caching type, because IsCacheOutdated later
                // compares against the same kind of id.
                this.CacheID = this.cachingType == SessionCachingType.IntelligentCaching ? dss.IntelligentCacheID : dss.ConnectionCacheID;
                this.CacheVersion = dss.Version;

                if (dss.Repository == null)
                {
                    // With no repository in the answer, an empty id or the all-zero GUID text
                    // selects the application's default repository; any other id is looked up
                    // through the security provider.
                    if (string.IsNullOrEmpty(dss.RepositoryID) || dss.RepositoryID == "00000000-0000-0000-0000-000000000000")
                    {
                        this.RepositoryID = ApplicationHost.Database.DefaultRepositoryID;
                        this.Repository = this.Security.GetRepositoryByGuid(this.RepositoryID);
                    }
                    else
                    {
                        this.RepositoryID = dss.RepositoryID;
                        this.Repository = this.Security.GetRepositoryByGuid(this.RepositoryID);
                    }
                }
                else
                {
                    this.RepositoryID = dss.Repository.ID.ToString();
                    this.Repository = dss.Repository;
                }

                if (dss.IsConnectionCached)
                {
                    // The server reported the entries unchanged, so the array kept from an earlier
                    // load is used.
                    this.dataSourceSettingsConnectionData = this.connectionDataCache;
                }
                else
                {
                    this.dataSourceSettingsConnectionData = dss.Connections;
                    // Fresh entries are also kept for the next load that gets an unchanged answer.
                    this.connectionDataCache = dss.Connections;
                }
            }

            // Settings are deserialized even when the answer had no connections.
            var result = DataSourceSettingsEntity2DataSourceSettings(dss);

            return result;
        }

        public override string GetServerVersionText()
        {
            return string.Format(StringTable.DecodeString(852509), this.ServerVersion);
        }

        public override Connection[] GetNonSecureConnections()
        {
            // Filters the application's global connection list, not entries loaded by this source.
            return ConnectionService2.AllConnections.Where(_ => !_.IsSecureGroup).ToArray();
        }

        public override byte[][] GetPublicKeys()
        {
            return this.Client.GetAllBinaryBlobs();
        }

        public override string GetUserRoamingSetting(UserRoamingSettingType settingType, string dataSourceId)
        {
            // Roaming settings are not read in offline mode; a missing model also gives null.
            if (AppRuntime.IsOfflineMode)
                return null;

            UserRoamingSettingModel model = this.Client.GetRoamingSetting(settingType, dataSourceId);

            if (model is not null)
            {
                return model.Setting;
            }

            return null;
        }

        public bool IsWindowsAuthenticationActive()
        {
            // Both the user's option and the server's setting must allow it; reading ServerInfo
            // may trigger discovery.
            if (this.UseWindowsAuthentication)
            {
                return this.ServerInfo.WindowsAuthenticationEnabled;
            }

            return false;
        }

        public override bool IsCacheOutdated()
        {
            // Without a cache id, the one saved with the offline cache is tried; no saved
            // repository, an empty id or an offline session counts as outdated.
            if (string.IsNullOrEmpty(this.CacheID))
            {
                if (this.CachedRepository == null)
                    return true;
                if (this.CachedRepository.ID == Guid.Empty)
                    return true;
                if (this.CachedRepository.SessionIsOffline)
                    return true;

                this.CacheID = this.CachedRepository.ID.ToString();
                this.CacheVersion = this.CachedRepository.Version;
            }

            // The data source info id, or an empty GUID when it is unknown, selects what the
            // server reports on.
            Guid id = this.DataSourceInfo == null ? Guid.Empty : this.DataSourceInfo.ID;

            CacheValues result = this.Client.GetCacheValues(id);
            if (result == null)
            {
                // No answer from the server counts as outdated.
                return true;
            }

            // Kept for the next HasServerChanges call, which then needs no extra round trip.
            this.lastCurrentMaxVersion = result.Version;

            if (this.cachingType == SessionCachingType.IntelligentCaching)
            {
                // Ids are compared case-insensitively against the id of the same caching type; for
                // example, a stored id equal to the server's id but in different letter case is
                // still current.
                return !StringUtils.AreCaseInsensitiveEquals(this.CacheID, result.IntelligentCacheID);
            }

            return !StringUtils.AreCaseInsensitiveEquals(this.CacheID, result.ConnectionCacheID);
        }

        public override bool HasServerChanges()
        {
            if (this.CachingEnabled)
            {
                // The stored version is used once and cleared, so the next call asks the server
                // again.
                var tempVersion = this.lastCurrentMaxVersion;
                this.lastCurrentMaxVersion = null;

                if (tempVersion == null)
                {
                    Guid id = this.DataSourceInfo == null ? Guid.Empty : this.DataSourceInfo.ID;
                    // Nothing was captured by IsCacheOutdated, so the current version is fetched
                    // from the server.
                    tempVersion = this.Client.GetIconBytes(id);
                }

                return !this.IsCacheVersionValid(tempVersion);
            }

            return base.HasServerChanges();
        }

        private bool IsCacheVersionValid(byte[] version)
        {
            // A null version is taken as no change; otherwise the base decides whether it equals
            // the version in use.
            return version == null || this.IsCurrentVersion(version);
        }

        public bool IsServerVersionAtLeast(string version, bool defaultValue = true)
        {
            // An unknown server version returns the caller's default, true unless given.
            if (string.IsNullOrEmpty(this.ServerVersion))
            {
                return defaultValue;
            }

            // Compared as System.Version, part by part: "2021.1" is below "2021.2" and "2020.3.1"
            // is at least "2018.3". A version string that System.Version cannot parse throws here.
            return new System.Version(this.ServerVersion) >= new System.Version(version);
        }

        public override void LockIfAllowed()
        {
            base.LockIfAllowed();

            // The lock flag is set only when locking is not disabled.
            if (this.AllowLock)
            {
                this.IsLocked = true;
            }
        }

        public override void Login()
        {
            this.PerformLogin(true);
        }

        public ServerLoginResult PerformLogin(bool updateUserCache)
        {
            // Windows authentication chosen but refused by the server ends the login as Refused
            // and takes the client offline through UserCancelled.
            if (!this.CheckWindowsAuthentication())
            {
                Diagnostics2.Dialogs.LogError(Messages.WindowsAuthenticationIsDisabled, false);
                this.UserCancelled = true;
                return ServerLoginResult.Refused;
            }

            // An existing session is reused without calling the server.
            if (this.IsLogged)
            {
                return ServerLoginResult.Granted;
            }

            // Throws when the dispatcher does not allow another attempt.
            if (!Dispatcher.IsRetryAllowed)
            {
                throw new DataSourceException(StringTable.DecodeString(852596));
            }

            // Prepares the web client before any server call below.
            this.Client.InitializeWebClient();

            // Only Azure AD login resolves a name; otherwise this gives an empty string. Null
            // means the user cancelled.
            string userName = this.ResolveUserName(this.UserName);

            if (userName == null)
            {
                UserCancelled = true;
                return ServerLoginResult.Refused;
            }

            string password = string.Empty;
            // An empty name means the stored settings are used; after an accepted login the name
            // and password of that login take their place.
            if (string.IsNullOrEmpty(userName))
            {
                userName = this.GetLoggedUserName();
                password = PathNormalizer.Normalize(this.Password);

                if (this.overridePromptFor)
                {
                    userName = this.LoggedUserName;
                    password = StringUtils.SecureStringToString(this.cachePassword);
                }
            }

            // LoginCore sets LoginInfo and may replace the user name with the one the server
            // knows.
            this.LoginCore(updateUserCache, ref userName, ref password);

            // Two-factor setup runs before the code prompt, because a refused setup takes the
            // client offline and the next step then returns early.
            this.UpdateTwoFactorState(userName, password, updateUserCache);

            this.Post2FALoginProcess(password, userName);

            // The offline hash lets a later offline unlock check the password, or the Windows SID
            // when Windows authentication is active.
            CurrentUser2.OfflineHash = this.GetOfflineUserHash(password);
            CurrentUser2.OfflineUserName = this.GetLoggedUserName();

            // Final processing; it returns early when a step above already logged on or took the
            // client offline.
            this.ProcessLoginResult(userName, password, !this.PromptForPassword, true);

            // ProcessLoginResult creates LoginInfo when it is still null, so a result is available
            // here.
            return this.LoginInfo.Result;
        }

        public override void Logoff(bool resetCredentials = true)
        {
            // The two log lines mark the start and end of the session teardown.
            Logger.HandleError(StringTable.DecodeString(852685), DebugLevel.Method, false);

            // Teardown order: close the server session, forget server info, turn IsLogged off
            // (which stops the timer), reset the web client and drop the login answer.
            this.Client.CloseSession();
            this.cachedServerInfo = null;
            this.IsLogged = false;
            this.Client.ResetWebClient();
            this.LoginInfo = null;
            Logger.HandleError(StringTable.DecodeString(852722), DebugLevel.Method, false);

            ((RdmsClientDataSource)this.Security).ClearTwoFactorCache();

            // Clearing credentials also removes the stored profile and the remembered name and
            // password; RefreshLoginUser passes false to keep them.
            if (resetCredentials)
            {
                DataSourceManager.RemoveProfile(this.ID.ToString());
                SessionProfiles.LogOff(this);
                this.ClearLoginState();
            }
        }

        public override void UpdateOfflineModeState()
        {
            base.UpdateOfflineModeState();
            // After the base update, a full offline state is turned into a pending one.
            if (this.OfflineMode == OfflineMode.Offline)
            {
                this.OfflineMode = OfflineMode.PendingOffline;
            }
        }

        public override void UpdateOfflineCacheDirtyState(DataSourceBase dataSource)
        {
            base.UpdateOfflineCacheDirtyState(dataSource);

            // Already marked dirty by the base, so nothing more is checked.
            if (this.IsOfflineCacheDirty)
                return;

            RDMSConnectionDataSource ds = dataSource as RDMSConnectionDataSource;
            if (ds == null)
                return;

            // Marked dirty first; each differing login setting below returns and leaves it dirty,
            // and only when all match is it cleared. A source of another type keeps the base
            // result.
            this.IsOfflineCacheDirty = true;

            if (ds.PromptForPassword != this.PromptForPassword)
                return;
            if (ds.PromptForUserName != this.PromptForUserName)
                return;

            if (DataSourceBase.AreDifferent(ds.SafePassword, this.SafePassword))
                return;
            if (DataSourceBase.AreDifferent(ds.Server, this.Server))
                return;
            if (DataSourceBase.AreDifferent(ds.UserName, this.UserName))
                return;
            if (ds.UseWindowsAuthentication != this.UseWindowsAuthentication)
                return;

            this.IsOfflineCacheDirty = false;
        }

        public override bool IsServerReachable()
        {
            try
            {
                // No address means not reachable; with no ping method the server is assumed
                // reachable without a network call.
                if (string.IsNullOrEmpty(this.Server))
                {
                    return false;
                }

                if (this.PingOnlineMethod == PingOnlineMethod.None)
                {
                    return true;
                }

                return ConnectionChecker.IsUrlReachable(this.Server);
            }

            catch (Exception ex)
            {
                // Any error while checking is logged and counts as not reachable.
                Logger.IsRetryable(ex);
                return false;
            }
        }

        public override void ClearCachedServerInfo()
        {
            base.ClearCachedServerInfo();
            // Dropping the cached value forces discovery or the next login answer to supply it
            // again.
            this.cachedServerInfo = null;
        }

        public override void ClearLoginState()
        {
            // Resets what ProcessLoginResult records after an accepted login, so the next login
            // prompts or uses the stored settings again.
            this.LoggedUserName = null;
            this.cachePassword = null;
            this.overridePromptFor = false;
        }

        public override void RefreshSession()
        {
            // The user is refreshed before the base session refresh; a failure there logs off
            // without clearing credentials.
            this.RefreshLoginUser();
            base.RefreshSession();
        }

        public override BaseResultEntity RunBackupJob(BackupJobEntity jobEntity)
        {
            return this.Client.SaveBackupJob(jobEntity);
        }

        public override bool DeleteConnection(Connection connection)
        {
            return this.clientWebApi.DeletePasswordEntry(connection);
        }

        public override bool? SaveConnectionEntry(Connection connection)
        {
            // The converter turns the entry into the server form using the current security
            // provider.
            using (Profiler.Begin(StringTable.DecodeString(852779), true, ProfilerLevel.Verbose))
            {
                BaseResultEntity result = this.Client.SaveConnection(ConnectionInfoConverter.ToConnectionInfoEntity(this, connection, SecurityProviderRegistry.CurrentSecurityProvider));

                // No answer gives null, so callers can tell it apart from a saved entry.
                if (result == null)
                {
                    return null;
                }

                if (result.Result != SaveResult.Success)
                {
                    // A failed save shows the server's message, but the method still returns the
                    // Exists flag of the answer.
                    OnlineAccountService.ShowSaveResultMessage(result.Result, result.ErrorMessage);
                }

                return result.Exists;
            }
        }

        public override void SaveConnectionOverrideData(string data)
        {
            ConnectionOverrideInfoEntity model = new ConnectionOverrideInfoEntity();
            model.Data = data;
            // Override data is stored under the current user's id, or the type's default when none
            // is known.
            model.ID = CurrentUser2.UserInfoID.GetValueOrDefault();

            this.Client.SaveConnectionOverride(model);
        }

        public override bool SaveConnections(Connection[] connections)
        {
            BaseResultEntity result = this.Client.SaveConnections(ConnectionInfoConverter.ToConnectionInfoEntities(this, connections, SecurityProviderRegistry.CurrentSecurityProvider));

            if (result.Result != SaveResult.Success)
            {
                OnlineAccountService.ShowSaveResultMessage(result.Result, result.ErrorMessage);
            }

            // True only when the server reports success; other results show the server's message
            // first.
            return result.Result == SaveResult.Success;
        }

        public override void SaveDataSourceSettings(DataSourceSettings ds)
        {
            this.Client.SaveDataSourceSettings(ConnectionInfoConverter.ToDataSourceSettingsEntity(ds));
        }

        public override void SaveUserRoamingSetting(UserRoamingSettingType settingType, string dataSourceId, string settingValue)
        {
            // Roaming settings are not sent in offline mode.
            if (AppRuntime.IsOfflineMode)
                return;

            UserRoamingSettingModel model = new UserRoamingSettingModel();
            model.CacheID = dataSourceId;
            model.SettingType = settingType;
            model.Setting = settingValue;

            this.Client.SaveUserRoamingSettings(model);
        }

        public void ConfigureTwoFactor()
        {
            // Email two-factor asks the server to synchronize; every other type queries the server
            // info.
            if (this.TwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Email)
            {
                this.Client.Synchronize();
                return;
            }

            this.Client.QueryInfo();
        }

        public void SetCachePassword(string pass)
        {
            // Lets callers set the password later used by RefreshLoginUser and the two-factor
            // calls.
            this.cachePassword = StringUtils.ToSecureString(pass);
        }

        public bool TryTestLogin(out string connectResult)
        {
            try
            {
                // Switches on test login mode, which is not switched off here, then lets the
                // client prepare its web connection; success is read from LoggedOn afterwards.
                this.TestLoginMode = true;
                this.Client.IsWebClientReady();

                if (this.LoggedOn)
                {
                    connectResult = Messages.ConnectionSuccessful;
                    return true;
                }
                else
                {
                    connectResult = Messages.ConnectionFailed;
                    return false;
                }
            }
            catch (LicenseException)
            {
                connectResult = Messages.ConnectionFailed;
                return false;
            }

            catch (Exception ex)
            {
                connectResult = ex.Message;
                return false;
            }
        }

        public override bool RefreshLockState()
        {
            // Unlocks a locked session by checking the credentials again.
            Diagnostics2.Current2.HandleError(StringTable.DecodeString(852818), ProfilerLevel.Verbose);

            // The name and password checked are the stored ones, not the ones of the current
            // session.
            var userName = this.GetLoggedUserName();
            var password = PathNormalizer.Normalize(this.Password);

            if (AppRuntime.IsOfflineMode)
            {
                if (this.LoginInfo == null)
                {
                    this.LoginInfo = new RDMSLoginInfo();
                }
                // Offline, the check runs against the hash saved at the last online login, and the
                // lock follows the result.
                this.LoginInfo = this.TestLoginOffline(userName, password);
                this.IsLocked = this.LoginInfo.Result != ServerLoginResult.Granted;

                return !this.IsLocked;
            }

            try
            {
                // A cancelled Azure AD name resolution keeps the session locked.
                if (this.ResolveUserName(userName) == null)
                {
                    this.IsLocked = true;
                    return false;
                }

                // Logs in without updating the user cache; the offline option is offered only when
                // the name is missing or must be prompted.
                this.LoginCore(false, ref userName, ref password, string.IsNullOrEmpty(userName) || this.PromptForUserName);
            }
            catch (MaintenanceException)
            {
                // A server in maintenance unlocks the session and saves offline state instead of
                // failing.
                AppRuntime.UpdateOfflineSave(this, true);
                this.IsLocked = false;

                return true;
            }
            // A cancelled or refused login took the client offline, so the session stays locked.
            if (this.Client.IsOffline)
            {
                return false;
            }

            if (this.LoginInfo.Result == ServerLoginResult.Granted)
            {
                // An accepted login refreshes the offline hash and unlocks.
                CurrentUser2.OfflineHash = this.GetOfflineUserHash(password);
                CurrentUser2.OfflineUserName = this.GetLoggedUserName();
                this.IsLocked = false;

                return true;
            }
            else if (this.LoginInfo.Result == ServerLoginResult.Failed)
            {
                // Wrong credentials keep the lock and show an error.
                Diagnostics2.Dialogs.LogError(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
                return false;
            }

            if (this.LoginInfo != null)
            {
                // Other results, such as two-factor steps, keep the version of the last accepted
                // login when the answer has none.
                if (string.IsNullOrEmpty(this.LoginInfo.ServerVersion))
                {
                    this.LoginInfo.ServerVersion = this.lastServerVersion;
                }
            }

            this.Post2FALoginProcess(password, userName);

            CurrentUser2.OfflineHash = this.GetOfflineUserHash(password);
            CurrentUser2.OfflineUserName = this.GetLoggedUserName();

            this.ProcessLoginResult(userName, password, !this.PromptForPassword, true);

            if (this.Client.IsOffline)
            {
                return false;
            }

            // The lock state follows the final result after the two-factor steps.
            this.IsLocked = this.LoginInfo.Result != ServerLoginResult.Granted;

            return !this.IsLocked;
        }

        public override bool CheckTwoFactorCompleted()
        {
            // Once the configured second factor is seen, the flag is set and this method does not
            // clear it.
            if (TwoFactorProviders.IsTwoFactorConfigured(this.TwoFactorInfo))
            {
                this.IsTwoFactorChecked = true;
            }

            return this.IsTwoFactorChecked;
        }

        public override bool ShouldPromptCacheReset(bool bypassAlwaysAskForPassword, Logger.PromptOptions promptOptions = null)
        {
            return true;
        }

        public bool IsCachePasswordEqual(SecureString pass)
        {
            // Compares the clear-text forms of both secure strings.
            return StringUtils.FromSecureString(pass).Equals(StringUtils.FromSecureString(this.cachePassword));
        }

        public override bool HasValidLicense()
        {
            // The license is treated as valid while the client connection is alive.
            return this.Client.IsConnectionAlive();
        }

        internal void RefreshLoginUser()
        {
            using (Profiler.Begin(StringTable.DecodeString(852843), true, ProfilerLevel.Verbose))
            {
                try
                {
                    // Only an accepted login is refreshed; otherwise nothing happens.
                    if (this.LoginInfo == null || this.LoginInfo.Result != ServerLoginResult.Granted)
                    {
                        return;
                    }

                    // The user is fetched again with the password kept from the accepted login.
                    string password = StringUtils.SecureStringToString(this.cachePassword);
                    UserEntity user = this.Client.LoginUser(password);
                    this.LoginInfo.User = user;
                }
                catch (DataSourceException)
                {
                    // Any failure ends the session but keeps the stored credentials; data source
                    // errors are also passed on.
                    this.Logoff(false);
                    throw;
                }
                catch
                {
                    this.Logoff(false);
                }
            }
        }

        public RepositoryEntity SelectRepository()
        {
            // A failed test login shows its message, when there is one, and returns no repository.
            if (TryTestLogin(out string connectResult) == false)
            {
                if (string.IsNullOrEmpty(connectResult) == false)
                {
                    Diagnostics2.Dialogs.ShowError(Messages.UnableToConnectToTheDatabaseCrLfCrLf + connectResult);
                }

                return null;
            }

            RepositoryEntity[] repositories = this.Security.GetRepositories(true);

            if (ArrayUtils.IsNullOrEmpty(repositories))
            {
                // An empty or missing list still opens the selection dialog, with no entries.
                repositories = new RepositoryEntity[0];
            }
            else
            {
                // The repository with the empty GUID comes first, because true sorts after false
                // in a descending order, then the rest by name.
                repositories = repositories.OrderByDescending(_ => _.ID == Guid.Empty)
                             .ThenBy(_ => _.Name)
                             .ToArray();
            }

            RepositorySelectionResult selectArgs = Diagnostics2.Dialogs.SelectRepository(repositories);
            // Cancelling the dialog returns null.
            if (selectArgs.Canceled)
                return null;

            return selectArgs.Repository;
        }

        public bool UsesAzureADLogin()
        {
            // Needs the user's option, server support and server use of Azure AD; the first two
            // only gate the third.
            if (this.UseAzureADAuthentication && this.ServerInfo.SupportsAzureADAuthentication)
            {
                return this.ServerInfo.AuthenticationWithAzureAD;
            }

            return false;
        }

        /// <summary>
        /// Factories for the sub-providers; the typed properties above cast the base properties to
        /// these types.
        /// </summary>
        protected override AttachmentDataSourceBase CreateRdmsAttachment()
        {
            return new RdmsAttachmentProvider();
        }

        protected override HandbookProviderBase CreateSecurityModel()
        {
            return new RdmsHandbookSource();
        }

        protected override DataSourceInfoSection CreateStorageModel()
        {
            return new RdmsInfoSection();
        }

        protected override ConnectionInfo CreateRdmsLog()
        {
            return new ConnectionLogDataSource();
        }

        protected override RepositoryBase CreateRdmsSecurity()
        {
            return new RdmsClientDataSource();
        }

        protected override ConnectionStatePolicyBase CreateCacheModel()
        {
            return new RdmsConnectionStateSource();
        }

        protected override NodeBase CreateEntryModel()
        {
            return new RdmsTodoDataSource();
        }

        private static ProfilerScope ConnectionEntriesToInfoProfiledScope()
        {
            return Profiler.Begin(StringTable.DecodeString(31649), true, ProfilerLevel.Verbose);
        }

        private static ProfilerScope BeginFetchProfile(ProfilerScope parent)
        {
            return BeginChildProfile(StringTable.DecodeString(32380), parent);
        }

        private static ProfilerScope BeginDeserializeProfile(ProfilerScope parent)
        {
            return BeginChildProfile(StringTable.DecodeString(32430), parent);
        }

        /// <summary>
        /// The message id is a prefix, the key and the formatted expiration, so each expiration
        /// date of a key gets its own id.
        /// </summary>
        private static IgnoredSystemMessageInfo GetIgnoredMessage(string key, DateTime expiration, bool findOnly)
        {
            string messageId = StringTable.DecodeString(852896) + key + expiration.ToString(StringTable.DecodeString(852941));

            foreach (IgnoredSystemMessageInfo info in OptionManager.CurrentOptionExtension.IgnoredSystemMessageList)
            {
                if (info.DBID == messageId)
                {
                    return info;
                }
            }

            // Lookup only: nothing is created when no entry matches.
            if (findOnly)
            {
                return null;
            }

            // Removes every entry of the same key before adding the new one, so one entry per key
            // remains; the change is made in memory on the options list.
            OptionManager.CurrentOptionExtension.IgnoredSystemMessageList.RemoveAll(_ => _.DBID.StartsWith(StringTable.DecodeString(852896) + key));
            IgnoredSystemMessageInfo created = new IgnoredSystemMessageInfo(messageId);
            OptionManager.CurrentOptionExtension.IgnoredSystemMessageList.Add(created);
            return created;
        }

        private static ProfilerScope BeginDownloadProfile()
        {
            return Profiler.Begin(StringTable.DecodeString(32471), true, ProfilerLevel.Verbose);
        }

        private static ProfilerScope NormalizeAndSortAndMergeProfileScope()
        {
            return Profiler.Begin(StringTable.DecodeString(852958), true, ProfilerLevel.Verbose);
        }

        private static void SetParents(DataItem parent)
        {
            // Recursion depth equals the depth of the tree.
            foreach (DataItem child in parent.Children)
            {
                child.Parent = parent;
                SetParents(child);
            }
        }

        private static string GetRDMInternalHash()
        {
            // Supplies the key Password uses with StringCipher to encrypt and decrypt
            // SafePassword.
            return StringTable.DecodeString(32518);
        }

        private static void LogConnectionDebugInfo(Guid connectionId, ConnectionDebugInfo info, ProfilerScope logScope)
        {
            // The log scope is timed even when nothing is written.
            logScope.Start(false);
            // Logs only entries the bulk load left unloaded, and only with multi-threading and the
            // cache debug level on.
            if (RunMultiThreaded && OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.IntelligentCache) && info.Connection == null)
            {
                string text = info.Data;
                if (string.IsNullOrEmpty(text))
                {
                    text = info.Value;
                    if (string.IsNullOrEmpty(text))
                    {
                        text = StringTable.DecodeString(32595);
                    }
                }

                // Long text is cut to 20 characters plus a suffix; for example a 35-character
                // value logs its first 20 characters, while a 12-character one is logged whole.
                text = text.Length < 20 ? text : text.Substring(0, 20) + StringTable.DecodeString(32612);
                Logger.HandleError(string.Format(StringTable.DecodeString(32619), connectionId, text, string.IsNullOrEmpty(info.Data) ? StringTable.DecodeString(32753) : StringTable.DecodeString(32730)), DebugLevel.IntelligentCache, false);
            }

            logScope.Stop();
        }

        private static void HandleIntelligentCacheConnections(List<Connection> list)
        {
            // Counts entries with no intelligent cache action and entries to delete, for the
            // performance log.
            Logger.HandleError(Profiler.Format(StringTable.DecodeString(31879), list.Count(_ => _.IntelligentCacheAction == IntelligentCacheAction.None)), DebugLevel.Performance, false);
            Logger.HandleError(Profiler.Format(StringTable.DecodeString(31920), list.Count(_ => _.IntelligentCacheAction == IntelligentCacheAction.Delete)), DebugLevel.Performance, false);
        }

        private static ProfilerScope BeginLogProfile(ProfilerScope parent)
        {
            return BeginChildProfile(StringTable.DecodeString(852997), parent);
        }

        private static ProfilerScope BeginChildProfile(string name, ProfilerScope parent)
        {
            // A suffix is added to child scope names in multi-threaded mode, so the two loading
            // modes can be told apart in profiles.
            string suffix = RunMultiThreaded ? StringTable.DecodeString(32395) : string.Empty;
            return Profiler.Begin(name + suffix, parent, false, false, ProfilerLevel.Verbose);
        }

        private static ConnectionDebugInfo CreateDebugInfo(ConnectionItem item)
        {
            // Copies the entry's metadata; Object keeps the wrapper so loaded connections can be
            // written back to it.
            return new ConnectionDebugInfo
            {
                ConnectionID = item.ConnectionInfo.ID,
                Value = item.ConnectionInfo.Data,
                Object = item,
                SecurityGroup = item.ConnectionInfo.SecurityGroup,
                AttachmentCount = item.ConnectionInfo.AttachmentCount,
                AttachmentPrivateCount = item.ConnectionInfo.AttachmentPrivateCount,
                TodoOpenCount = item.ConnectionInfo.TodoOpenCount,
                HandbookCount = item.ConnectionInfo.HandbookCount
            };
        }

        private static DataSourceSettings DataSourceSettingsEntity2DataSourceSettings(DataSourceSettingsEntity entity)
        {
            // A missing answer gives default settings.
            if (entity == null)
            {
                return new DataSourceSettings();
            }

            DataSourceSettings settings = null;
            if (!string.IsNullOrEmpty(entity.Settings))
            {
                // Empty or undeserializable settings text also ends in default settings.
                settings = ObjectSerializer.Deserialize<DataSourceSettings>(entity.Settings, false);
            }

            if (settings == null)
            {
                settings = new DataSourceSettings();
            }

            // Virtual groups are always switched off, matching SupportVirtualFolders.
            settings.AllowVirtualGroups = false;
            return settings;
        }

        private string GetOfflineUserHash(string password)
        {
            // With Windows authentication active, the hash comes from the Windows SID rather than
            // the password.
            if (this.IsWindowsAuthenticationActive())
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                if (identity.User != null)
                {
                    return StringCipher.ComputeHash(identity.User.Value);
                }
            }

            return StringCipher.ComputeHash(password);
        }

        private void DownloadConnectionsProfiledScope(IEnumerable<ConnectionItem> items, List<Connection> list)
        {
            using (ProfilerScope rootScope = BeginDownloadProfile())
            using (ProfilerScope deserializeScope = BeginDeserializeProfile(rootScope))
            using (ProfilerScope fetchScope = BeginFetchProfile(rootScope))
            using (ProfilerScope logScope = BeginLogProfile(rootScope))
            {
                // All entries are first loaded together; entries still without a connection are
                // fetched one by one below.
                List<ConnectionDebugInfo> infos = items.Select(CreateDebugInfo).ToList();
                ConnectionDebugInfo.LoadConnections(this, infos);

                foreach (ConnectionDebugInfo info in infos)
                {
                    ConnectionItem item = (ConnectionItem)info.Object;
                    // The bulk load result is written back before the per-entry checks.
                    item.Connection = info.Connection;
                    ConnectionInfoEntity entity = item.ConnectionInfo;
                    Connection connection;

                    // A deleted entry without data gets a stub built from its metadata, so the
                    // cache can remove it.
                    if (string.IsNullOrEmpty(info.Data) && entity.IntelligentCacheAction == IntelligentCacheAction.Delete)
                    {
                        connection = new Connection();
                        connection.ID = entity.ID;
                        connection.SecurityGroup = entity.SecurityGroup;
                        connection.Name = entity.MetaData.Name;
                        connection.Group = entity.MetaData.Group;
                        connection.ConnectionType = entity.MetaData.ConnectionType;
                        connection.IntelligentCacheAction = entity.IntelligentCacheAction;
                        list.Add(connection);
                        continue;
                    }

                    LogConnectionDebugInfo(entity.ID, info, logScope);

                    // Fetches and deserializes the entry when it is still missing; a false result
                    // drops the entry.
                    if (this.LoadConnection(item, deserializeScope, fetchScope, logScope))
                    {
                        connection = item.Connection;
                        if (connection != null)
                        {
                            // ID and security group always come from the metadata; name and group
                            // only replace the loaded values when they are not empty.
                            connection.ID = entity.ID;
                            connection.SecurityGroup = entity.SecurityGroup;
                            if (!string.IsNullOrEmpty(entity.MetaData.Name))
                            {
                                connection.Name = entity.MetaData.Name;
                            }

                            if (!string.IsNullOrEmpty(entity.MetaData.Group))
                            {
                                connection.Group = entity.MetaData.Group;
                            }

                            connection.IntelligentCacheAction = entity.IntelligentCacheAction;
                            list.Add(connection);
                        }
                    }
                }
            }
        }

        private RDMSLoginInfo LoginWithTwoFactor(string userName, string password, string twoFactorCode = "", TwoFactorInfo twoFactorInfo = null)
        {
            // Same Windows authentication check as the other login entry points.
            if (!this.CheckWindowsAuthentication())
            {
                Diagnostics2.Dialogs.LogError(Messages.WindowsAuthenticationIsDisabled, false);
                this.UserCancelled = true;
                return new RDMSLoginInfo { Result = ServerLoginResult.Refused };
            }

            var parameters = new LoginParameters
            {
                Version = AppEnvironment.Version,
                Client = AppEnvironment.AppInfo.ClientPlatform.ToString(),
                Platform = AppEnvironment.AppInfo.SystemPlatform.ToString(),
                Password = password,
                TwoFactorID = twoFactorCode,
                RepositoryID = this.RepositoryID,
                UseWindowsAuthentication = this.IsWindowsAuthenticationActive(),
                UseAzureADAuthentication = this.UsesAzureADLogin()
            };

            bool connected = false;
            try
            {
                // Errors of this check are ignored; the public IP address is only sent when it
                // returns true.
                connected = this.Client.GetFlag();
            }
            catch
            {
            }

            parameters.PublicIPAddress = connected ? NetworkUtils.GetPublicIPAddress() : string.Empty;

            if (twoFactorInfo != null)
            {
                // The two-factor info is sent serialized alongside the code.
                parameters.Twofactor = SerializationUtils.SaveObjectToString(twoFactorInfo);
            }

            userName = PathNormalizer.Normalize(userName);

            try
            {
                Diagnostics2.Current2.HandleError(StringTable.DecodeString(853004), ProfilerLevel.Verbose);
                // SOAP errors are logged and give null; callers must handle a null answer.
                return this.Client.LoginToServer(userName, parameters);
            }
            catch (SoapException ex)
            {
                Logger.IsRetryable(ex);
                return null;
            }
            catch (WebException)
            {
                // A network error gives null when the application could switch to offline mode,
                // and is rethrown otherwise.
                if (AppRuntime.TrySwitchToOffline())
                {
                    return null;
                }

                throw;
            }
        }

        private RDMSLoginInfo TestLoginOffline(string userName, string password)
        {
            // Reuses or creates the login answer; only its result is set, to Granted or Failed.
            if (this.LoginInfo == null)
            {
                this.LoginInfo = new RDMSLoginInfo();
            }

            if (!this.HasValidOfflineCredentials(userName, password))
            {
                this.LoginInfo.Result = ServerLoginResult.Failed;
            }
            else
            {
                this.LoginInfo.Result = ServerLoginResult.Granted;
            }

            return this.LoginInfo;
        }

        private void WarnUserOfUnsupportedVersion()
        {
            // Warns when the server version is missing or below 4.7; for example "4.6" warns and
            // "2020.1" does not.
            System.Version minimumVersion = new System.Version(4, 7);
            if (!string.IsNullOrEmpty(this.ServerVersion) && new System.Version(this.ServerVersion) >= minimumVersion)
            {
                return;
            }

            Diagnostics2.Dialogs.ShowWarning(string.Format(Messages.YourDaldevelServerXIsNoLongerSupportedTheMinimalSupportedVersionIsY, this.ServerVersion, minimumVersion), false);
        }

        private RDMSLoginInfo TestLoginForDuoCallback(DuoCapability cap, string deviceId, string passCode)
        {
            // Called back by the Duo dialog with the chosen capability, device and passcode.
            var twoFactorInfo = new TwoFactorInfo
            {
                DuoSelectedCapability = cap,
                DuoSelectedDeviceID = deviceId,
                ValidationCode = passCode
            };

            // Prefers the configured user name, normalized, and falls back to the name of the last
            // accepted login; the password falls back to the cached one likewise.
            string loggedUserName = string.IsNullOrEmpty(PathNormalizer.Normalize(this.UserName)) ? this.LoggedUserName : PathNormalizer.Normalize(this.UserName);
            string password = string.IsNullOrEmpty(this.Password) ? StringUtils.FromSecureString(this.cachePassword) : this.Password;

            return this.LoginWithTwoFactor(loggedUserName, password, passCode, twoFactorInfo);

        }

        private string GetLoggedUserName(bool returnNetworkUserIfRequired = true)
        {
            // Order: authenticated Windows identity name, then an Azure AD UPN when one can be
            // read without a prompt, then the configured name.
            if (this.IsWindowsAuthenticationActive())
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                if (identity.IsAuthenticated == true)
                {
                    return identity.Name;
                }
            }

            if (this.UsesAzureADLogin())
            {
                if (CanGetUPNWithoutPrompt(out string upn))
                {
                    return upn;
                }
            }

            if (returnNetworkUserIfRequired)
            {
                // Only this branch normalizes the configured name; Description passes false to
                // show it as typed.
                return PathNormalizer.Normalize(this.UserName);
            }

            return this.UserName;
        }

        private TwoFactorInfo GetTwoFactorInfo(RDMSLoginInfo loginInfo)
        {

            if (loginInfo == null)
            {
                // No login answer gives no two-factor info.
                return null;
            }

            TwoFactorInfo twoFactorInfo = new TwoFactorInfo
            {
                AuthenticationType = loginInfo.TwoFactorEntity.TwoFactorAuthenticationType,
                IsPreConfigured = loginInfo.Result == ServerLoginResult.TwoFactorPreconfigured,
                IsConfigured = loginInfo.Result == ServerLoginResult.TwoFactorShouldConfigure
                    || loginInfo.Result == ServerLoginResult.TwoFactorAlreadyConfigured
                    || loginInfo.Result == ServerLoginResult.Granted
            };


            switch (twoFactorInfo.AuthenticationType)
            {
                // The account name shown depends on the type: Google and other types use the login
                // name, email uses the address, Twilio the phone number.
                case TwoFactorAuthenticationType.Google:
                    twoFactorInfo.AccountName = this.GetTwoFactorRequestedLoginName();
                    twoFactorInfo.Key = this.LoginInfo.TwoFactorEntity.SecretKey;
                    break;

                case TwoFactorAuthenticationType.Email:
                    twoFactorInfo.AccountName = loginInfo.TwoFactorEntity.Email;
                    twoFactorInfo.Key = loginInfo.TwoFactorEntity.SecretKey;
                    break;

                case TwoFactorAuthenticationType.Twilio:
                    twoFactorInfo.AccountName = loginInfo.TwoFactorEntity.Phone;
                    twoFactorInfo.Key = loginInfo.TwoFactorEntity.SecretKey;
                    break;

                default:
                    twoFactorInfo.AccountName = this.GetTwoFactorRequestedLoginName();
                    break;
            }
            return twoFactorInfo;
        }

        private string GetTwoFactorRequestedLoginName()
        {
            if (this.LoginInfo == null)
            {
                return null;
            }

            // With server info, the name comes from the two-factor part of the login answer;
            // otherwise from the user's security record, or null when that is missing.
            if (this.ServerInfo != null)
            {
                return this.LoginInfo.TwoFactorEntity.UserName;
            }
            else
            {
                if (this.LoginInfo.User == null || this.LoginInfo.User.UserSecurity == null)
                {
                    return null;
                }

                return this.LoginInfo.User.UserSecurity.Name;
            }
        }

        private bool HasValidOfflineCredentials(string userName, string password)
        {
            // With the Windows authentication option, the Windows identity name and SID are
            // checked instead of the given name and password.
            if (this.UseWindowsAuthentication)
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                if (identity.User != null)
                {
                    return CurrentUser2.HasValidOfflineCredentials(identity.Name, identity.User.Value);
                }
            }

            return CurrentUser2.HasValidOfflineCredentials(userName, password);
        }

        private bool IsServerAlwaysUseGoogleAuthenticator()
        {
            // False when the server uses no second factor and true when it is mandatory; when
            // optional, it depends on whether the user's factor is preconfigured or configured.
            if (this.TwoFactorUsageType == TwoFactorUsageType.None)
            {
                return false;
            }

            if (this.TwoFactorUsageType == TwoFactorUsageType.Mandatory)
            {
                return true;
            }

            if (this.TwoFactorInfo == null)
            {
                return false;
            }

            if (this.TwoFactorInfo.IsPreConfigured)
            {
                return true;
            }

            return this.TwoFactorInfo.IsConfigured;
        }

        private ServerLoginResult IsTwoFactorRequired()
        {
            // && binds tighter than ||: a configured type other than None, or no server info,
            // grants without any prompt.
            if (this.TwoFactorInfo.IsConfigured && this.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None || this.ServerInfo == null)
            {
                return ServerLoginResult.Granted;
            }

            // A server refusal to let the user set up email or SMS is passed back unchanged.
            if (this.LoginInfo.Result == ServerLoginResult.TwoFactorUserSettingConfigEmail || this.LoginInfo.Result == ServerLoginResult.TwoFactorUserSettingConfigSMS)
            {
                return this.LoginInfo.Result;
            }

            bool oldValue = false;
            TwoFactorAuthenticationType auth;

            // A preconfigured factor uses the user's type; otherwise the server default type is
            // set up.
            if (this.LoginInfo.Result == ServerLoginResult.TwoFactorPreconfigured)
            {
                auth = this.TwoFactorInfo.AuthenticationType;
            }
            else
            {
                auth = this.ServerInfo.TwoFactorDefault;
            }

            // Setup handlers run only for a code request or a preconfigured factor; each shows its
            // dialog, and a cancelled dialog takes the client offline.
            if (this.LoginInfo.Result == ServerLoginResult.TwoFactorCode || this.LoginInfo.Result == ServerLoginResult.TwoFactorPreconfigured)
            {

                if (!this.TwoFactorTestPre())
                {
                    return ServerLoginResult.Refused;
                }

                switch (auth)
                {
                    case TwoFactorAuthenticationType.Google:
                        oldValue = this.HandleGoogleRequest();
                        break;

                    case TwoFactorAuthenticationType.YubiKey:
                        oldValue = this.HandleYubikeyRequest();
                        break;

                    case TwoFactorAuthenticationType.Email:
                        oldValue = this.HandleEmailRequest();
                        break;

                    case TwoFactorAuthenticationType.Duo:
                        oldValue = this.HandleDuoRequest();
                        break;

                    case TwoFactorAuthenticationType.SafeNet:
                        oldValue = this.HandleSafeNetRequest();
                        break;

                    case TwoFactorAuthenticationType.AuthAnvil:
                        oldValue = this.HandleAuthAnvilRequest();
                        break;

                    case TwoFactorAuthenticationType.Twilio:
                        oldValue = this.HandleSmsRequest();
                        break;

                    case TwoFactorAuthenticationType.Ars:
                        oldValue = this.HandleArs();
                        break;

                    case TwoFactorAuthenticationType.Radius:
                        oldValue = this.HandleRadiusRequest();
                        break;

                    case TwoFactorAuthenticationType.AzureMfa:
                        oldValue = this.HandleAzureMfaRequest();
                        break;
                }
            }

            // On a server where the second factor is optional, the outcome of the handler is
            // ignored and the login is granted.
            if (this.IsTwoFactorServerOptional)
            {
                oldValue = true;
            }

            if (oldValue)
            {
                return ServerLoginResult.Granted;
            }

            return ServerLoginResult.Refused;
        }

        private void UpdateTwoFactorState(string userName, string password, bool updateUserCache)
        {
            // Nothing to do for an offline client or a server that does not use a second factor.
            if (this.Client.IsOffline)
            {
                return;
            }

            if (!this.IsTwoFactorServerRequired && !this.IsTwoFactorServerOptional)
            {
                return;
            }

            if (this.LoginInfo.Result == ServerLoginResult.Granted)
            {
                // An accepted login only refreshes the two-factor info when the server reports a
                // different type.
                if (this.TwoFactorInfo != null && this.TwoFactorInfo.AuthenticationType != this.LoginInfo.TwoFactorEntity.TwoFactorAuthenticationType)
                {
                    this.TwoFactorInfo = this.GetTwoFactorInfo(this.LoginInfo);
                }

                return;
            }

            // The info must be built before IsTwoFactorRequired, which reads it.
            this.TwoFactorInfo = this.GetTwoFactorInfo(this.LoginInfo);
            ServerLoginResult result = this.IsTwoFactorRequired();

            switch (result)
            {
                case ServerLoginResult.TwoFactorUserSettingConfigEmail:
                case ServerLoginResult.TwoFactorUserSettingConfigSMS:
                // A refused setup or forbidden email or SMS setup takes the client offline and
                // stores the result, which makes the later login steps stop.
                case ServerLoginResult.Refused:
                    this.Client.IsOffline = true;
                    this.LoginInfo.Result = result;
                    this.ProcessLoginResult(userName, password, updateUserCache, false);
                    break;
            }
        }

        private void Post2FALoginProcess(string password, string userName)
        {
            // Skipped for an offline client, a granted login, or when no second factor is in
            // force.
            if (this.Client.IsOffline)
            {
                return;
            }

            if (!this.IsTwoFactorServerRequired && !this.IsServerAlwaysUseGoogleAuthenticator())
            {
                return;
            }

            if (this.LoginInfo.Result == ServerLoginResult.Granted)
            {
                return;
            }

            if (this.TwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Duo)
            {
                // Duo uses device selection instead of the code prompt; a cancel there takes the
                // client offline and ends the login with an exception.
                if (!this.SelectDuoDevice(userName, password, this.TwoFactorInfo))
                {
                    Diagnostics2.Dialogs.ShowError(Messages.YouMustSelectAValid2FADevice);
                }

                if (this.UserCancelled)
                {
                    throw new DataSourceException();
                }

                return;
            }

            // ARS needs no code prompt here.
            if (this.TwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Ars)
            {
                return;
            }

            if (this.Client.IsOffline)
            {
                return;
            }

            // Up to three attempts: each wrong code lowers the count, and the check at the top
            // throws once it reaches 0. For example three wrong codes go 3, 2, 1, 0, then a
            // DataSourceException.
            int retriesLeft = 3;
            bool success;
            do
            {
                if (retriesLeft == 0)
                {
                    throw new DataSourceException();
                }

                success = this.TryTwoFactorCode(ref retriesLeft, userName, password);
            }
            while (!success);
        }

        private RDMSLoginInfo LoginWithParameters(string userName, LoginParameters parameters)
        {
            if (!this.CheckWindowsAuthentication())
            {
                Diagnostics2.Dialogs.LogError(Messages.WindowsAuthenticationIsDisabled, false);
                this.UserCancelled = true;
                return new RDMSLoginInfo { Result = ServerLoginResult.Refused };
            }

            // The busy indicator is hidden in finally, so it closes on success and on failure.
            BusyIndicator.Show(Messages.AuthenticationInProgress, 0);
            RDMSLoginInfo loginInfo;
            try
            {
                // Every exception becomes an answer with ErrorOccurred and its message, and an
                // HTTP 401 becomes Unauthorized; this method never returns null.
                loginInfo = this.Client.LoginToServer(userName, parameters);
            }
            catch (Exception ex)
            {
                loginInfo = new RDMSLoginInfo();
                loginInfo.Result = ServerLoginResult.ErrorOccurred;
                loginInfo.ErrorMessage = ex.Message;

                WebException webException = ex as WebException;
                if (webException != null)
                {
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        loginInfo.Result = ServerLoginResult.Unauthorized;
                    }
                }
            }
            finally
            {
                BusyIndicator.Hide();
            }

            return loginInfo;
        }

        private void LoginCore(bool updateUserCache, ref string userName, ref string Password, bool canShowOffline = true)
        {
            bool loginSuccess = false;
            // A data source error stops the login; other errors of this check are ignored and the
            // public IP address is left empty.
            try { loginSuccess = this.Client.GetFlag(); }
            catch (DataSourceException) { throw; }
            catch { }
            string hostName = loginSuccess ? NetworkUtils.GetPublicIPAddress() : string.Empty;

            // A credential stored for this data source's id takes precedence over every other
            // login path.
            Credential credential = DataSourceManager.FindEntry(this.ID.ToString());
            if (credential != null)
            {
                var model = new LoginParameters
                {
                    Version = AppEnvironment.Version,
                    Client = AppEnvironment.AppInfo.ClientPlatform.ToString(),
                    Platform = AppEnvironment.AppInfo.SystemPlatform.ToString(),
                    Password = StringUtils.FromSecureString(credential.Password),
                    RepositoryID = this.RepositoryID,
                    PublicIPAddress = hostName
                };
                this.LoginInfo = this.LoginWithParameters(credential.UserName, model);

                // An answer without a session key is still processed, but with the user cache off,
                // so an accepted result records the credentials and leaves IsLogged false.
                if (string.IsNullOrEmpty(this.LoginInfo.SessionKey))
                {
                    this.ProcessLoginResult(credential.UserName, StringUtils.FromSecureString(credential.Password), true, false);
                }
                else
                {
                    this.ProcessLoginResult(credential.UserName, StringUtils.FromSecureString(credential.Password), true, true);
                }
            }
            else if (this.IsWindowsAuthenticationActive())
            {
                using (new WaitProgressScope(Messages.ConnectingToRemoteDesktopManagerServer, 500))
                {
                    // Offline, the Windows path checks the offline user name against the saved
                    // hash.
                    if (AppRuntime.IsOfflineMode)
                    {
                        this.LoginInfo = this.TestLoginOffline(CurrentUser2.OfflineUserName, null);

                        if (string.IsNullOrEmpty(this.LoginInfo.SessionKey))
                        {
                            this.ProcessLoginResult(userName, null, true, false);
                        }
                        else
                        {
                            this.ProcessLoginResult(userName, null, updateUserCache, true);
                        }
                    }
                    else
                    {
                        var model = new LoginParameters
                        {
                            Version = AppEnvironment.Version,
                            Client = AppEnvironment.AppInfo.ClientPlatform.ToString(),
                            Platform = AppEnvironment.AppInfo.SystemPlatform.ToString(),
                            RepositoryID = this.RepositoryID,
                            UseWindowsAuthentication = this.IsWindowsAuthenticationActive(),
                            UseAzureADAuthentication = this.UsesAzureADLogin(),
                            PublicIPAddress = hostName
                        };

                        this.LoginInfo = this.LoginWithParameters(userName, model);

                        // The server's name for the user replaces the one sent; the two-factor
                        // user name is used when no user record came back.
                        if (this.LoginInfo.User != null && this.LoginInfo.User.UserSecurity != null)
                        {
                            userName = this.LoginInfo.User.UserSecurity.Name;
                        }
                        else if (this.LoginInfo.TwoFactorEntity != null && this.ServerInfo != null)
                        {
                            userName = this.LoginInfo.TwoFactorEntity.UserName;
                        }

                        if (string.IsNullOrEmpty(this.LoginInfo.SessionKey))
                        {
                            this.ProcessLoginResult(userName, null, true, false);
                        }
                        else
                        {
                            this.ProcessLoginResult(userName, null, true, true);
                        }
                    }
                }
            }
            else if (this.UsesAzureADLogin())
            {
                var model = new LoginParameters
                {
                    Version = AppEnvironment.Version,
                    Client = AppEnvironment.AppInfo.ClientPlatform.ToString(),
                    Platform = AppEnvironment.AppInfo.SystemPlatform.ToString(),
                    RepositoryID = this.RepositoryID,
                    UseWindowsAuthentication = this.IsWindowsAuthenticationActive(),
                    UseAzureADAuthentication = this.UsesAzureADLogin(),
                    PublicIPAddress = hostName,
                };

                this.LoginInfo = this.LoginWithParameters(userName, model);

                if (this.LoginInfo.User != null && this.LoginInfo.User.UserSecurity != null)
                {
                    userName = this.LoginInfo.User.UserSecurity.Name;
                }
                else if (this.LoginInfo.TwoFactorEntity != null && this.ServerInfo != null)
                {
                    userName = this.LoginInfo.TwoFactorEntity.UserName;
                }

                if (string.IsNullOrEmpty(this.LoginInfo.SessionKey))
                {
                    this.ProcessLoginResult(userName, null, true, false);
                }
                else
                {
                    this.ProcessLoginResult(userName, null, true, true);
                }
            }
            else
            {
                // Stored credentials are used directly when both are present and neither is
                // prompted for, or after an earlier accepted login; for example name and password
                // set with both prompts off log in without a dialog.
                if (updateUserCache
                    && !string.IsNullOrEmpty(userName)
                    && !string.IsNullOrEmpty(Password)
                    && (this.overridePromptFor || !this.PromptForUserName && !this.AlwaysAskForPassword))
                {
                    var login = new LoginParameters
                    {
                        Version = AppEnvironment.Version,
                        Client = AppEnvironment.AppInfo.ClientPlatform.ToString(),
                        Platform = AppEnvironment.AppInfo.SystemPlatform.ToString(),
                        Password = Password,
                        RepositoryID = this.RepositoryID,
                        PublicIPAddress = hostName
                    };

                    this.LoginInfo = this.LoginWithParameters(userName, login);

                    if (this.LoginInfo.User != null && this.LoginInfo.User.UserSecurity != null)
                    {
                        userName = this.LoginInfo.User.UserSecurity.Name;
                    }
                    else if (this.LoginInfo.TwoFactorEntity != null && this.ServerInfo != null)
                    {
                        // Blank two-factor user names do not replace the name sent.
                        if (!string.IsNullOrWhiteSpace(this.LoginInfo.TwoFactorEntity.UserName))
                            userName = this.LoginInfo.TwoFactorEntity.UserName;
                    }

                    if (string.IsNullOrEmpty(this.LoginInfo.SessionKey))
                    {
                        this.ProcessLoginResult(userName, Password, true, false);
                    }
                    else
                    {
                        this.ProcessLoginResult(userName, Password, true, true);
                    }

                    return;
                }

                // Any other case opens the credential dialog.
                this.PromptForLogin(ref userName, ref Password, canShowOffline, updateUserCache, hostName, this.CanShowOffline);
            }
        }

        private void ProcessLoginError(Exception ex)
        {
            // Clears the session and remembered credentials before the error is logged.
            this.IsLogged = false;
            this.ClearLoginState();
            Diagnostics2.Dialogs.LogError(ex.Message, false);
        }

        private void ProcessLoginResult(string User, string Password, bool preparePasswordAsManualEntry, bool updateUserCache = true)
        {
            if(this.LoginInfo is null)
            {
                // Without a login answer a synthetic one is used: granted in offline mode, refused
                // otherwise.
                var granted = this.IsOfflineMode ? ServerLoginResult.Granted : ServerLoginResult.Refused;
                this.LoginInfo = new RDMSLoginInfo(granted);
            }

            // An offline client or an existing session ends processing here.
            if (this.Client.IsOffline)
            {
                return;
            }

            if (this.IsLogged)
            {
                return;
            }

            switch (this.LoginInfo.Result)
            {
                case ServerLoginResult.Granted:
                case ServerLoginResult.WarningDisabled:
                case ServerLoginResult.TwoFactorCode:
                case ServerLoginResult.TwoFactorAlreadyConfigured:
                case ServerLoginResult.TwoFactorPreconfigured:
                case ServerLoginResult.TwoFactorShouldConfigure:
                    {
                        // Only Granted and WarningDisabled log on; the two-factor results still
                        // record the user and password so the code steps can use them.
                        this.IsLogged = this.LoginInfo.Result == ServerLoginResult.Granted || this.LoginInfo.Result == ServerLoginResult.WarningDisabled;
                        this.LoggedUserName = User;
                        this.cachePassword = StringUtils.ToSecureString(Password);
                        this.overridePromptFor = true;

                        if (preparePasswordAsManualEntry)
                        {
                            // Stores the password in the settings unless it is always asked for;
                            // assigning null empties SafePassword. The options are then saved.
                            this.Password = this.AlwaysAskForPassword ? null : Password;
                            OptionManager.SaveOptions(false);
                        }

                        // Without the user cache, the session is not opened even for an accepted
                        // result.
                        if (updateUserCache == false)
                        {
                            this.IsLogged = false;
                            return;
                        }

                        if (this.LoginInfo.Result == ServerLoginResult.WarningDisabled)
                        {
                            Diagnostics2.Dialogs.ShowMessage(Messages.YourRemoteDesktopManagerServerSubscriptionIsExpiredYouAreInGracePeriod);
                        }
                        else
                        {
                            this.PopupServerExpirationNotification(this.LoginInfo.ServerExpiration, this.ID.ToString());
                        }
                        this.lastServerVersion = this.LoginInfo.ServerVersion;

                        // The accepted credentials are kept as a profile under this data source's
                        // id, which LoginCore looks up first.
                        DataSourceManager.AddProfile(new DataSourceProfile(this.ID.ToString(), this.LoggedUserName, string.Empty, this.cachePassword));

                        // A required password change: for readers, a failed change returns; for
                        // other users it leaves the switch. Either way the version warning and the
                        // reset of the change id are skipped.
                        if (this.LoginInfo.NeedToChangePasswordID != Guid.Empty)
                        {
                            if (this.LoginInfo.User.UserSecurity.ServerUserType == ServerUserType.Reader)
                            {
                                if (!this.UpdateReaderPassword())
                                    return;
                            }
                            else
                            {
                                if (!this.UpdateManualPassword())
                                    break;
                            }

                            this.LoginInfo.NeedToChangePasswordID = Guid.Empty;
                        }

                        this.WarnUserOfUnsupportedVersion();


                        return;
                    }
                // Each account or license refusal clears the session, takes the client offline
                // through UserCancelled and throws, using the server's message when it sent one.
                case ServerLoginResult.AccountExpired:
                    {
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.YourRemoteDesktopManagerServerSubscriptionIsExpired);
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        throw exception;
                    }

                case ServerLoginResult.DataSourceSubscriptionInvalid:
                    {
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.TheCurrentDataSourceSubscriptionIsInvalid);
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        throw exception;
                    }

                case ServerLoginResult.UserDisabled:
                    {
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.TheUserIsDisabled);
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        throw exception;
                    }

                case ServerLoginResult.NotApprovedRDM:
                    {
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.RDMSUserIsNotApproved);
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        throw exception;
                    }

                case ServerLoginResult.AccountLocked:
                    {
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.TheUserIsLocked);
                        this.ProcessLoginError(exception);

                        this.UserCancelled = true;
                        throw exception;
                    }

                case ServerLoginResult.TwoFactorUserSettingConfigEmail:
                    {
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.RDMSTwoFactorYouCantConfigureEmail);
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        throw exception;
                    }

                case ServerLoginResult.TwoFactorUserSettingConfigSMS:
                    {
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.RDMSTwoFactorYouCantConfigureSMS);
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        throw exception;
                    }

                case ServerLoginResult.TwoFactorPreconfiguredActivatedNotAllowed:
                    {
                        // A forbidden preconfigured factor takes the client offline and logs the
                        // error without throwing.
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.RDMSTwoFactorActivatedNotAllowedClientSide);
                        this.Client.IsOffline = true;
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        break;
                    }

                case ServerLoginResult.ErrorOccurred:
                    {
                        // A server error throws a MaintenanceException with the server's message
                        // appended; the session and credentials are not cleared.
                        string erMsg = Messages.DVLSNotResponding;

                        if (!string.IsNullOrEmpty(this.LoginInfo.ErrorMessage))
                        {
                            erMsg += Environment.NewLine + Environment.NewLine + this.LoginInfo.ErrorMessage;
                        }

                        throw new MaintenanceException(erMsg);
                    }

                case ServerLoginResult.BadGateway:
                    {
                        // A bad gateway takes the client offline and logs the error without
                        // throwing.
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);
                        this.Client.IsOffline = true;
                        this.ProcessLoginError(exception);
                        this.UserCancelled = true;
                        break;
                    }

                default:
                    {
                        // Every other result, such as Failed or Unauthorized, throws the invalid
                        // credentials message but does not mark the login as cancelled.
                        var exception = new LicenseException(!string.IsNullOrWhiteSpace(this.LoginInfo.ErrorMessage) ? this.LoginInfo.ErrorMessage : Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials);
                        this.ProcessLoginError(exception);
                        throw exception;
                    }
            }
        }

        private void ProcessTwoFactorTestFailError()
        {
            // Types without a case here, such as Duo, ARS and Azure MFA, show no message.
            switch (this.TwoFactorInfo.AuthenticationType)
            {
                case TwoFactorAuthenticationType.Google:
                    Diagnostics2.Dialogs.LogError(Messages.UnableToValidateYourGoogleAuthenticator, false);
                    break;

                case TwoFactorAuthenticationType.YubiKey:
                    Diagnostics2.Dialogs.LogError(Messages.UnableToValidateYourYubikey, false);
                    break;

                case TwoFactorAuthenticationType.Email:
                    Diagnostics2.Dialogs.LogError(Messages.UnableToValidateYourEmailCode, false);
                    break;

                case TwoFactorAuthenticationType.Twilio:
                    Diagnostics2.Dialogs.LogError(Messages.UnableToValidateYourSmsCode, false);
                    break;

                case TwoFactorAuthenticationType.SafeNet:
                    Diagnostics2.Dialogs.LogError(Messages.UnableToValidateYourSafeNetCode, false);
                    break;

                case TwoFactorAuthenticationType.AuthAnvil:
                    Diagnostics2.Dialogs.LogError(Messages.UnableToValidateYourAuthAnvilCode, false);
                    break;

                case TwoFactorAuthenticationType.Radius:
                    Diagnostics2.Dialogs.LogError(Messages.UnableToValidateYourRadiusPassCode, false);
                    break;
            }
        }

        private bool HandleRadiusRequest()
        {
            // Registers Radius for the configured user; a failed save logs off and clears the
            // credentials.
            var twoFactorInfo = new TwoFactorInfo
            {
                AccountName = this.UserName,
                IsConfigured = true,
                AuthenticationType = TwoFactorAuthenticationType.Radius
            };

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                Diagnostics2.Dialogs.ShowMessage(Messages.TwoFactorConfigurationSuccessed);
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;
        }

        private string GetPasswordForTwoFactorCall()
        {
            // Prefers the stored password and falls back to the one of the accepted login.
            if (!string.IsNullOrEmpty(this.Password))
            {
                return this.Password;
            }

            return StringUtils.FromSecureString(this.cachePassword);
        }

        private void PopupServerExpirationNotification(DateTime? expiration, string key)
        {
            // Skipped when the user does not want the popup, or wants it for administrators only
            // and is not one.
            if (this.PopupLicenseExpiration == PopupLicenseExpirationType.Never
                || this.PopupLicenseExpiration == PopupLicenseExpirationType.AdministratorOnly && !CurrentUser2.IsAdministrator)
            {
                return;
            }

            if (!expiration.HasValue)
            {
                return;
            }

            // Compares dates only; for example an expiry 5 days away shows the popup, 8 days away
            // does not, and a past date gives a negative count and still shows.
            TimeSpan remaining = expiration.Value.Date - DateTime.Now.Date;
            if (remaining.Days > 7)
            {
                return;
            }

            IgnoredSystemMessageInfo ignoredMessage = GetIgnoredMessage(key, expiration.Value, true);
            // The hash ties the suppression to this key and expiration, so a new expiration date
            // shows the popup again.
            string hash = EncryptionUtils.CreateSHAHash(key + expiration.Value.ToString(StringTable.DecodeString(853025)));

            if (ignoredMessage != null && ignoredMessage.Message == hash)
            {
                return;
            }

            // The popup is suppressed from then on only when the user ticks not to show it again.
            if (!this.ShowLicenseExpirationMessage(remaining))
            {
                return;
            }

            ignoredMessage = GetIgnoredMessage(key, expiration.Value, false);
            ignoredMessage.Message = hash;
        }

        private bool CheckWindowsAuthentication()
        {
            if (!this.UseWindowsAuthentication)
            {
                // Without the Windows authentication option there is nothing to check.
                return true;
            }

            WebServerInfo info = this.ServerInfo;
            if (info.Failed)
            {
                // A failed discovery throws a MaintenanceException instead of refusing the login.
                throw new MaintenanceException(info.Exception.Message, info.Exception);
            }

            return info.WindowsAuthenticationEnabled;
        }

        private bool HandleAzureMfaRequest()
        {
            // Registers Azure MFA for the name of the accepted login; a failed save logs off and
            // clears the credentials.
            var twoFactorInfo = new TwoFactorInfo
            {
                AccountName = this.LoggedUserName,
                IsConfigured = true,
                AuthenticationType = TwoFactorAuthenticationType.AzureMfa
            };

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                Diagnostics2.Dialogs.ShowMessage(Messages.TwoFactorConfigurationSuccessed);
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;
        }

        private bool LoadConnection(ConnectionItem item, ProfilerScope deserializeScope, ProfilerScope fetchScope, ProfilerScope logScope)
        {
            // In multi-threaded mode an entry already loaded by the bulk load needs no work;
            // otherwise it is fetched and deserialized here.
            if (!RunMultiThreaded || item.Connection == null)
            {
                bool logEnabled = item.Connection == null && OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.IntelligentCache);
                ConnectionDebugInfo info = CreateDebugInfo(item);

                fetchScope.Start(false);
                info.FetchData(this, false);
                fetchScope.Stop();

                if (logEnabled)
                {
                    logScope.Start(false);
                    Logger.HandleError(string.Format(StringTable.DecodeString(32768), string.IsNullOrEmpty(info.Data) ? StringTable.DecodeString(32836) : StringTable.DecodeString(32823)), DebugLevel.IntelligentCache, false);
                    logScope.Stop();
                }

                // An entry without data is dropped.
                if (string.IsNullOrEmpty(info.Data))
                {
                    return false;
                }

                deserializeScope.Start(false);
                info.Deserialize(false);
                ((ConnectionItem)info.Object).Connection = info.Connection;
                deserializeScope.Stop();

                if (logEnabled)
                {
                    logScope.Start(false);
                    Logger.HandleError(string.Format(StringTable.DecodeString(32849), item.Connection == null ? StringTable.DecodeString(32836) : StringTable.DecodeString(32823)), DebugLevel.IntelligentCache, false);
                    logScope.Stop();
                }

                // Data that does not deserialize into a connection also drops the entry.
                if (item.Connection == null)
                {
                    return false;
                }
            }

            return true;
        }

        private bool HandleAuthAnvilRequest()
        {
            return false;
        }

        private bool HandleArs()
        {
            var twoFactorInfo = new TwoFactorInfo
            {
                AccountName = this.GetTwoFactorRequestedLoginName(),
                AuthenticationType = TwoFactorAuthenticationType.Ars,
                IsConfigured = true
            };

            // Cancelling the ARS dialog takes the client offline.
            if (!Diagnostics2.Dialogs.ShowArsInput(twoFactorInfo))
            {
                this.Client.IsOffline = true;
                return false;
            }

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                // After the setup is saved, the user logs in again with it; true is returned even
                // when that login is not granted, with IsLogged following the result.
                this.LoginInfo = this.LoginWithTwoFactor(this.LoggedUserName, this.GetPasswordForTwoFactorCall(), "", twoFactorInfo);
                this.IsLogged = this.LoginInfo.Result == ServerLoginResult.Granted;
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;
        }

        private bool UpdateReaderPassword()
        {
            // Readers change their password through the security provider; other users through the
            // password change dialog.
            return Diagnostics2.Dialogs.ChangeReaderPassword(this.Security, this.LoginInfo.User, false);
        }

        private bool UpdateManualPassword()
        {
            return Diagnostics2.Dialogs.ChangePassword(this.LoginInfo.NeedToChangePasswordID);
        }

        private bool TwoFactorTestPre()
        {
            return true;
        }

        private bool HandleDuoRequest()
        {
            var twoFactorInfo = new TwoFactorInfo
            {
                AccountName = this.GetTwoFactorRequestedLoginName(),
                AuthenticationType = TwoFactorAuthenticationType.Duo,
                IsConfigured = true
            };

            // Cancelling the Duo setup takes the client offline; a failed save logs off and clears
            // the credentials.
            if (!Diagnostics2.Dialogs.ShowDuoConfiguration(twoFactorInfo, this, TwoFactorUsageMode.UserCache, CurrentUser2.Language))
            {
                this.Client.IsOffline = true;
                return false;
            }

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                Diagnostics2.Dialogs.ShowMessage(Messages.TwoFactorConfigurationSuccessed);
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;
        }

        private bool HandleEmailRequest()
        {
            var twoFactorInfo = new TwoFactorInfo
            {
                AccountName = LoginInfo.TwoFactorEntity.Email,
                Key = PasswordGenerator.GeneratePassword(),
                AuthenticationType = TwoFactorAuthenticationType.Email
            };

            // A random key and a one-time code with the server's configured limit are created,
            // then the key is sent to the server through Synchronize.
            twoFactorInfo.ValidationCode = PasswordGenerator.GetOTP(twoFactorInfo.Key, this.Client.GetConfiguredLimit());

            this.Client.Synchronize(string.Empty, twoFactorInfo.Key);

            // The user enters the code sent to the email address; cancelling takes the client
            // offline.
            if (!Diagnostics2.Dialogs.InputTwoFactor(twoFactorInfo, this.LoginInfo.TwoFactorEntity.Email, CurrentUser2.Language, Guid.Empty))
            {
                this.Client.IsOffline = true;
                return false;
            }

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                // Once the setup is saved, the login is repeated with the expected code.
                this.LoginInfo = this.LoginWithTwoFactor(this.LoggedUserName, this.GetPasswordForTwoFactorCall(), twoFactorInfo.ValidationCode, null);

                this.IsLogged = this.LoginInfo.Result == ServerLoginResult.Granted;
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;
        }

        private bool HandleGoogleRequest()
        {
            var twoFactorInfo = new TwoFactorInfo();

            // Cancelling the authenticator dialog takes the client offline.
            if (Diagnostics2.Dialogs.ShowGoogleAuthenticatorInput(twoFactorInfo, this.GetTwoFactorRequestedLoginName()) == false)
            {
                this.Client.IsOffline = true;
                return false;
            }

            // The login with the new factor runs before the setup is saved; IsLogged follows that
            // login even when the save then fails and logs off.
            RDMSLoginInfo loginInfo = this.LoginWithTwoFactor(this.UserName, this.GetPasswordForTwoFactorCall(), "", twoFactorInfo);
            this.IsLogged = loginInfo != null && loginInfo.Result == ServerLoginResult.Granted;

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                Diagnostics2.Dialogs.ShowMessage(Messages.TwoFactorConfigurationSuccessed);
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;

        }

        private bool CanGetUPNWithoutPrompt(out string upn)
        {
            upn = null;
            return false;
        }

        private void InitializeKeepAliveTimer()
        {
            // 600000 ms is ten minutes; the timer fires on a pool thread, so the handler passes
            // the work to the UI thread.
            this.timerKeepAlive.Interval = 600000d;
            this.timerKeepAlive.Elapsed += this.OnKeepAliveElapsed;
        }

        private void OnKeepAliveElapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.RunOnUiThread(this.RefreshLogin, false);
        }

        private bool SelectDuoDevice(string userName, string password, TwoFactorInfo twoFactorInfo)
        {
            // No devices returns false, and the caller then shows an error.
            if (this.LoginInfo.TwoFactorEntity == null || ArrayUtils.IsNullOrEmpty<DuoDevice>(this.LoginInfo.TwoFactorEntity.DuoDevices))
            {
                return false;
            }

            DuoDevice device;
            DuoDevice[] devices = this.LoginInfo.TwoFactorEntity.DuoDevices.ToArray();

            // A single device is used without asking; with several, closing the choice takes the
            // client offline.
            if (devices.Count() == 1)
            {
                device = devices[0];
            }
            else
            {
                DuoDevice selectedDevice = Diagnostics2.Dialogs.SelectDuoDevice(devices);
                if (selectedDevice == null)
                {
                    this.Client.IsOffline = true;
                    return false;
                }

                device = selectedDevice;
            }

            DuoSettingsEntity duoContext = this.Client.GetDuoSettings();
            // The Duo frame is set up with the integration settings the server returns.
            Daldevel.RemoteDesktopManager.Duo.ConfigureFrame(duoContext.IntegrationKey, duoContext.SecretKey, duoContext.ApiHostname);

            DuoAuthenticationResult duoResult = Diagnostics2.Dialogs.ShowDuoAuthentication(
                device,
                TwoFactorUsageMode.UserCache,
                userName,
                this.TestLoginForDuoCallback);

            // A cancel or a missing login answer takes the client offline but returns true; the
            // caller then throws because UserCancelled is set.
            if (duoResult.Canceled)
            {
                this.Client.IsOffline = true;
                return true;
            }

            RDMSLoginInfo loginInfo;
            // A passcode leads to a new login; otherwise the answer from the dialog's callback is
            // used.
            if (!string.IsNullOrEmpty(duoResult.Passcode))
            {
                loginInfo = this.LoginWithTwoFactor(userName, password, duoResult.Passcode, null);
            }
            else
            {
                loginInfo = duoResult.LoginInfo;
            }

            if (loginInfo is null)
            {
                this.Client.IsOffline = true;
                return true;
            }
            this.LoginInfo = loginInfo;

            return true;
        }

        private bool HandleSafeNetRequest()
        {
            return false;
        }

        private bool TryTwoFactorCode(ref int retriesLeft, string userName, string password)
        {
            TwoFactorPromptResult promptResult = null;
            // A copy is taken because a lambda cannot capture a ref parameter; the first prompt is
            // marked while three attempts are left.
            int retries = retriesLeft;

            Dispatcher.RunOnUiThread(() =>
            {
                promptResult = Diagnostics2.Dialogs.PromptTwoFactorCode(this.TwoFactorInfo, true, this.IsServerAlwaysUseGoogleAuthenticator(), retries == 3);
            }, false);

            if (promptResult != null && !promptResult.Canceled)
            {
                this.LoginInfo = this.LoginWithTwoFactor(userName, password, promptResult.ValidationCode, null);
                // A missing or not granted answer shows the type's error and uses up one attempt.
                if (this.LoginInfo == null || this.LoginInfo.Result != ServerLoginResult.Granted)
                {
                    this.ProcessTwoFactorTestFailError();
                    retriesLeft = retriesLeft - 1;
                    return false;
                }

                return true;
            }

            // Cancelling the prompt either switches to offline mode or ends the login with a
            // DataSourceException.
            if (promptResult != null && promptResult.GoOffline)
            {
                throw new GoOfflineException();
            }

            throw new DataSourceException();
        }

        private void PromptForLogin(ref string userName, ref string password, bool showOfflineOption, bool updateUserCache, string publicIPAddress, bool canShowOffline = true)
        {
            if (this.PromptForUserName)
            {
                // When the name is prompted, the dialog starts empty and any earlier name is
                // discarded.
                userName = string.Empty;
            }

            CredentialPromptResult dialogResult = Diagnostics2.Dialogs.PromptCredentials(!this.PromptForUserName ? userName : string.Empty, string.Empty, showOfflineOption, false, canShowOffline);

            if (dialogResult.Canceled)
            {
                // Cancelling throws a DataSourceException; choosing offline throws a
                // GoOfflineException.
                throw new DataSourceException();
            }

            if (dialogResult.GoOffline)
            {
                throw new GoOfflineException();
            }

            // Locals are used because the lambda below cannot capture the ref parameters; they are
            // written back after the dialog work.
            string userNameValue = userName;
            string passwordValue = password;

            Diagnostics2.Dialogs.ShowWaitProgress(Messages.ConnectingToRemoteDesktopManagerServer, () =>
            {
                if (AppRuntime.IsOfflineMode)
                {
                    // Offline, the dialog password is checked against the offline user's hash,
                    // while the original name and password are passed on.
                    this.LoginInfo = this.TestLoginOffline(CurrentUser2.OfflineUserName, dialogResult.Password);
                    if (string.IsNullOrEmpty(this.LoginInfo.SessionKey))
                    {
                        this.ProcessLoginResult(userNameValue, passwordValue, true, false);
                        return;
                    }

                    this.ProcessLoginResult(userNameValue, passwordValue, updateUserCache, true);
                    return;
                }

                // Online, the name and password come from the dialog.
                userNameValue = dialogResult.UserName;
                passwordValue = dialogResult.Password;

                var login = new LoginParameters
                {
                    Version = Diagnostics2.CurrentUserScope.Version,
                    Client = Diagnostics2.CurrentUserScope.AppInfo.ClientPlatform.ToString(),
                    Platform = Diagnostics2.CurrentUserScope.AppInfo.SystemPlatform.ToString(),
                    Password = passwordValue,
                    PublicIPAddress = publicIPAddress,
                    RepositoryID = this.RepositoryID
                };

                this.LoginInfo = this.LoginWithParameters(userNameValue, login);

                // The server's name for the user replaces the typed one; a blank two-factor user
                // name does not.
                if (this.LoginInfo.User != null && this.LoginInfo.User.UserSecurity != null)
                {
                    userNameValue = this.LoginInfo.User.UserSecurity.Name;
                }
                else if (this.LoginInfo.TwoFactorEntity != null && this.ServerInfo != null)
                {
                    if (!string.IsNullOrWhiteSpace(this.LoginInfo.TwoFactorEntity.UserName))
                        userNameValue = this.LoginInfo.TwoFactorEntity.UserName;
                }

                if (string.IsNullOrEmpty(this.LoginInfo.SessionKey))
                {
                    this.ProcessLoginResult(userNameValue, passwordValue, true, false);
                    return;
                }

                this.ProcessLoginResult(userNameValue, passwordValue, updateUserCache, true);
            }, null);

            userName = userNameValue;
            password = passwordValue;
        }

        private bool ShowLicenseExpirationMessage(TimeSpan remaining)
        {
            // True only when the user ticks not to show the message again; the day count comes
            // from the remaining time.
            return Diagnostics2.Dialogs.ShowMessageWithDontShowAgain(string.Format(Messages.YourLicenseWillExpireInDays, remaining.Days)).DontShowMessageAgain;
        }

        private bool HandleSmsRequest()
        {
            // Same flow as email, with the phone number; the info is also handed to the SMS
            // provider before the dialog opens.
            var twoFactorInfo = new TwoFactorInfo
            {
                AccountName = this.LoginInfo.TwoFactorEntity.Phone,
                Key = PasswordGenerator.GeneratePassword(),
                AuthenticationType = TwoFactorAuthenticationType.Twilio
            };

            twoFactorInfo.ValidationCode = PasswordGenerator.GetOTP(twoFactorInfo.Key, this.Client.GetConfiguredLimit());
            SmsProvider.TwoFactorUserinfo = twoFactorInfo;

            if (!Diagnostics2.Dialogs.ShowSmsInput(twoFactorInfo, this.ServerInfo.Is2FATwilioActivated))
            {
                this.Client.IsOffline = true;
                return false;
            }

            // Marked configured only after the user confirms the code.
            twoFactorInfo.IsConfigured = true;

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                this.LoginInfo = this.LoginWithTwoFactor(this.LoggedUserName, this.GetPasswordForTwoFactorCall(), "", twoFactorInfo);
                this.IsLogged = this.LoginInfo != null && this.LoginInfo.Result == ServerLoginResult.Granted;
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;
        }

        private string ResolveUserName(string username)
        {
            if (this.UsesAzureADLogin())
            {
                // Azure AD fires the credential resolution event, then resolves the name on the
                // server; null means the user cancelled.
                Diagnostics2.DataService.FireResolveCredentialEvent(this.ServerInfo, AppDirectories.DataDirectory, this.PromptForPassword);

                return this.clientWebApi.ResolveServerString(username);
            }
            else
            {
                // Any other login gives an empty name, which makes the caller use the stored
                // settings.
                return string.Empty;
            }
        }

        private bool HandleYubikeyRequest()
        {
            var twoFactorInfo = new TwoFactorInfo
            {
                AccountName = this.GetTwoFactorRequestedLoginName(),
                IsConfigured = true,
                AuthenticationType = TwoFactorAuthenticationType.YubiKey
            };

            // Cancelling the YubiKey dialog takes the client offline; the login runs before the
            // setup is saved, as for Google.
            if (Diagnostics2.Dialogs.ShowYubikeyInput(twoFactorInfo) == false)
            {
                this.Client.IsOffline = true;
                return false;
            }

            RDMSLoginInfo loginInfo = this.LoginWithTwoFactor(this.LoggedUserName, this.GetPasswordForTwoFactorCall(), "", twoFactorInfo);
            this.IsLogged = loginInfo != null && loginInfo.Result == ServerLoginResult.Granted;

            if (this.Client.ApplyTwoFactor(twoFactorInfo).Result == SaveResult.Success)
            {
                Diagnostics2.Dialogs.ShowMessage(Messages.TwoFactorConfigurationSuccessed);
                return true;
            }

            Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveTwoFactor);
            this.Logoff(true);
            return false;
        }

        private void RefreshLogin()
        {
            // Skipped in offline mode or without a network.
            if (AppRuntime.IsOfflineMode || !NetworkHelper.IsNetworkAvailable)
                return;

            try
            {
                // When RefreshLogout is false, the tick closes the server session and stops the
                // timer; when it is true, nothing is sent.
                if (!this.RefreshLogout)
                {
                    this.Client.CloseSession();
                    this.timerKeepAlive.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // Errors about an expired or invalid access token are ignored; other errors are
                // logged.
                if (ex.Message.Contains("access token expired"))
                    return;

                if (ex.Message.Contains("The access token provided is invalid."))
                    return;

                Logger.HandleError(ex);
            }
        }
        #endregion

        #region Server calls

        // Calls of the web API of the server, logging on first when needed; the second factor, code and
        // server info calls are made while logging on, so they go through the session as it stands. Offline,
        // there is no answer.

        public SaveInfoEntity SaveConnection(ConnectionInfoEntity connection)
        {
            return this.clientWebApi.WebService?.SaveConnection(connection);
        }

        public SaveInfoEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connection)
        {
            return this.clientWebApi.WebService?.SaveConnectionOverride(connection);
        }

        public SaveInfoEntity SaveConnections(ConnectionInfoEntity[] connections)
        {
            return this.clientWebApi.WebService?.SaveConnections(connections);
        }

        public SaveInfoEntity SaveDataSourceSettings(DataSourceSettingsEntity settings)
        {
            return this.clientWebApi.WebService?.SaveDataSourceSettings(settings);
        }

        public BaseResultEntity SaveFolder(GroupInfoEntity folder)
        {
            return this.clientWebApi.WebService?.SaveFolder(folder);
        }

        public SaveInfoEntity SaveJumpConnection(string jumpId)
        {
            return this.clientWebApi.WebService?.SaveJumpConnection(jumpId);
        }

        public BaseResultEntity SaveRepository(RepositoryEntity repository)
        {
            return this.clientWebApi.WebService?.SaveRepository(repository);
        }

        public InfoDataEntity<SaveResult> SaveRepositoriesAssignments(Guid idRepository, RepositoryAssignmentEntity[] assignments)
        {
            return this.clientWebApi.WebService?.SaveRepositoriesAssignments(idRepository, assignments);
        }

        public InfoDataEntity<SaveResult> ReplaceRepositoryAssignments(Guid idRepository, RepositoryAssignmentEntity[] assignments)
        {
            return this.clientWebApi.WebService?.ReplaceRepositoryAssignments(idRepository, assignments);
        }

        public BaseResultEntity SaveRole(RoleEntity role, SaveRoleElement action)
        {
            return this.clientWebApi.WebService?.SaveRole(role, action);
        }

        public BaseResultEntity SaveRoleAssignment(Guid idRole, RoleAssignment[] assignments)
        {
            return this.clientWebApi.WebService?.SaveRoleAssignment(idRole, assignments);
        }

        public BaseResultEntity SaveSecurityGroupAssignments(Guid idSecurityGroup, SecurityGroupAssignment[] assignments)
        {
            return this.clientWebApi.WebService?.SaveSecurityGroupAssignments(idSecurityGroup, assignments);
        }

        public InfoMultipleDataEntity<SaveInfoItem> SaveSubscriptions(SubscriptionEntity[] subscriptions)
        {
            return this.clientWebApi.WebService?.SaveSubscriptions(subscriptions);
        }

        public SaveInfoEntity SaveTodo(TodoEntity todo)
        {
            return this.clientWebApi.WebService?.SaveTodo(todo);
        }

        public BaseResultEntity SaveTwoFactorInfo(TwoFactorInfo twoFactorInfo)
        {
            return this.clientWebApi.CurrentWebClient?.SaveTwoFactorInfo(twoFactorInfo);
        }

        public BaseResultEntity SaveTwoFactorInfo(string userId, TwoFactorInfo twoFactorInfo)
        {
            return this.clientWebApi.CurrentWebClient?.SaveTwoFactorInfo(userId, twoFactorInfo);
        }

        public BaseResultEntity SaveUser(UserEntity user, SaveUserElement action)
        {
            return this.clientWebApi.WebService?.SaveUser(user, action);
        }

        public BaseResultEntity SaveUserRoaming(UserRoamingSettingModel model)
        {
            return this.clientWebApi.WebService?.SaveUserRoaming(model);
        }

        public BaseResultEntity DeleteByKey(string key)
        {
            return this.clientWebApi.WebService?.DeleteByKey(key);
        }

        public BaseResultEntity Synchronize()
        {
            return this.clientWebApi.CurrentWebClient?.Synchronize();
        }

        public BaseResultEntity Synchronize(string userName, string password)
        {
            return this.clientWebApi.CurrentWebClient?.Synchronize(userName, password);
        }

        public BaseResultEntity Synchronize(Guid id, string userName, string password)
        {
            return this.clientWebApi.CurrentWebClient?.Synchronize(id, userName, password);
        }

        public InfoDataEntity<ServerInfoEntity> QueryInfo()
        {
            return this.clientWebApi.CurrentWebClient?.QueryInfo();
        }

        public InfoDataEntity<ServerInfoEntity> QueryInfo(string userName, string password)
        {
            return this.clientWebApi.CurrentWebClient?.QueryInfo(userName, password);
        }

        #endregion

        /// <summary>
        /// Pairs an entry's metadata with the Connection built from it while GetConnections runs;
        /// ClearState drops both references afterwards.
        /// </summary>
        private sealed class ConnectionItem
        {
            public Connection Connection { get; set; }

            public ConnectionInfoEntity ConnectionInfo { get; set; }

            public void ClearState()
            {
                this.ConnectionInfo = null;
                this.Connection = null;
            }
        }
    }
}
