/*
 * Keeps a list of connections in one file that exists both on a remote drive and as a local cache
 * file, and exposes it to the application as a data source. Login goes through an online account
 * client, and the logged-in client supplies the drive file URL. Reads first download the remote
 * file if it changed since the last recorded modification time, write it to the cache file, then
 * parse connections from that local copy. Saves serialize the whole list, upload it as a blob and
 * then rewrite the cache file, unless a batch is open, in which case changes collect in memory
 * until EndBatch. After the first load, a background task polls the server on an interval and a
 * file watcher refreshes the UI when the cache file changes; a cancellation token stops the
 * polling on offline refresh, suspend and dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using App;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.Utils;
using Microsoft.WindowsAzure.StorageClient;
using Microsoft.Win32;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable, XmlSerializerAssembly("Services.XmlSerializers")]
    public class DaldevelOnlineDriveConnectionDataSource : DataSourceBase3, ICloudDataSource
    {
        public static string StorageFolderName;
        public static string StorageFileSuffix;

        /// <summary>
        /// Holds the working copy of connections while a batch is open; SaveConnection and
        /// SafeSaveConnection edit this list instead of reloading, and EndBatch writes it out once
        /// batching ends.
        /// </summary>
        private readonly List<Connection> batchConnections = new List<Connection>();
        /// <summary>
        /// Created lazily by the Client property, so FullFileName can tell whether any login has
        /// been attempted by checking this for null.
        /// </summary>
        private IRDMOClient client;

        /// <summary>
        /// Cached drive file URL from the client. It is set to null whenever a download returns
        /// nothing, a request is forbidden, an upload fails authentication, or the polling loop
        /// throws, so the next access asks the client again.
        /// </summary>
        private string daldevelDriveFileUrl;
        /// <summary>
        /// Non-null while a polling loop is considered running; LoadConnections and ReadFileContent
        /// only start a new one when this is null, and the loop sets it back to null when it is
        /// cancelled or leaves the current data source.
        /// </summary>
        private Task driveWatchTask;
        private string fileName;
        /// <summary>
        /// Watches the local cache file so that any write to it, including one made by a download,
        /// triggers a UI refresh.
        /// </summary>
        private readonly FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();

        /// <summary>
        /// Serializes writes to the cache file between the background polling task and saves made
        /// from other threads.
        /// </summary>
        private readonly object fileWriteLock = new object();
        private string fullFileName;
        /// <summary>
        /// Credentials from the last successful login, kept as SecureString so a later Login can
        /// refill an empty user name or skip the dialog once.
        /// </summary>
        private SecureString previousPassword;
        private SecureString previousUserName;
        /// <summary>
        /// Null or empty means the Server property falls back to its default value, which is what
        /// HasServerOverride relies on.
        /// </summary>
        private string server;
        /// <summary>
        /// Replaced on each start of the polling task; cancelling it ends the current loop within
        /// about a second, because the loop checks it between one-second sleeps.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private string userName;

        public DaldevelOnlineDriveConnectionDataSource()
        {
            // Starts polling at 30, which StartWatchServerTask raises to 60 in the free edition.
            this.CompressContent = true;
            this.AutoRefreshInterval = 30;
            this.UseDefaultDaldevelOnlineCredentials = this.IsDefaultDaldevelOnlineCredentialsSupported;
            // MinValue means no remote copy has been recorded yet, so the first DownloadIfModified
            // call has no earlier date to compare against.
            this.DevolutionOnlineDriveFileDateTime = DateTime.MinValue;
            this.server = null;
            // Subscribes to a static system event, which keeps this instance reachable until
            // Dispose removes the handler.
            SystemEvents.PowerModeChanged += this.SystemEventsOnPowerModeChanged;
        }

        public override bool AllowCustomImageDefaultValue
        {
            get { return false; }
        }

        public override bool AllowLock
        {
            get { return !this.DisableLock; }
        }

        public override ImageResource DashboardImageLarge
        {
            get { return DataSourceImages.DashboardDaldevelOnlineDrive; }
        }

        public IRDMOClient Client
        {
            get
            {
                if (this.client == null)
                {
                    this.client = new RDMOWebApiClient(this);
                }

                return this.client;
            }
        }

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.DaldevelOnlineDrive; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.All; }
        }

        public bool EnableDaldevelOnlineDrive { get; set; }

        public string FileName
        {
            get { return this.fileName; }
            // Changing the file name invalidates the cached full path so FullFileName rebuilds it
            // on next access.
            set
            {
                this.fileName = value;
                this.fullFileName = null;
            }
        }

        public string FullFileName
        {
            get
            {
                if (String.IsNullOrEmpty(fullFileName))
                {
                    var user = this.UserName;
                    if (String.IsNullOrEmpty(user))
                    {
                        // LoginInfo is only read once a client exists, since it is only assigned
                        // through the client's login.
                        if (this.client != null && this.LoginInfo != null)
                        {
                            user = this.LoginInfo.UserInfo.Email;
                        }
                    }

                    if (String.IsNullOrEmpty(user))
                    {
                        if (this.UseDefaultDaldevelOnlineCredentials)
                        {
                            user = OnlineAccountService.CurrentUserName;
                        }
                    }

                    if (String.IsNullOrEmpty(user))
                    {
                        user = OptionManager.CurrentOption.RDMOUserName;
                    }

                    if (String.IsNullOrEmpty(user))
                    {
                        return null;
                    }

                    // In private vault mode a fixed decoded string is inserted between the user
                    // part and the file name, so private and shared files get different cache
                    // files.
                    this.fullFileName = FileUtils.TrimIllegalFileChars(user + "_" + (PrivateVaultMode ? StringTable.DecodeString(859924) : string.Empty) + this.FileName);
                    this.fullFileName = FileUtils.Combine(AppDirectories.GetEntryCacheFolder(this), this.fullFileName);
                }

                return this.fullFileName;
            }
        }

        public override bool IsAutoRefreshSupported
        {
            get { return false; }
        }

        public override bool IsCustomOffline
        {
            get { return true; }
        }

        public override bool IsCustomOfflineModeAvailable
        {
            get { return true; }
        }

        [XmlIgnore]
        public override bool IsLogged
        {
            get { return base.IsLogged; }
            set { base.IsLogged = value; }
        }

        public override bool IsUpgradeRequired
        {
            get { return false; }
        }

        [XmlIgnore]
        public RDMOLoginEntity LoginInfo { get; private set; }

        [XmlIgnore]
        public string Password
        {
            // The password is only stored encrypted in SafePassword with a fixed pre-key; an empty
            // SafePassword reads back as an empty string instead of being decrypted.
            get
            {
                if (String.IsNullOrEmpty(this.SafePassword))
                {
                    return String.Empty;
                }

                return StringCipher.DecryptString(this.SafePassword, GetHashPreKey());
            }
            set
            {
                // Empty input clears SafePassword rather than encrypting an empty string, matching
                // the getter's empty check.
                if (String.IsNullOrEmpty(value))
                {
                    this.SafePassword = String.Empty;
                    return;
                }

                this.SafePassword = StringCipher.EncryptString(value, GetHashPreKey());
            }
        }

        public bool PrivateVaultMode { get; set; }

        public string SafePassword { get; set; }

        public string Server
        {
            // An unset server returns a fixed decoded default, so callers never see null here even
            // though the field may be null.
            get
            {
                if (String.IsNullOrEmpty(this.server))
                {
                    return StringTable.DecodeString(30631);
                }

                return this.server;
            }

            set { this.server = value; }
        }

        public override ImageResource ImageLarge
        {
            get { return DataSourceImages.DaldevelOnlineDriveLarge; }
        }

        public bool IsDefaultDaldevelOnlineCredentialsSupported
        {
            get { return true; }
        }

        public override ImageResource ImageSmall
        {
            get { return DataSourceImages.DaldevelOnlineDriveSmall; }
        }

        public override bool SupportBackup
        {
            get { return true; }
        }

        public override bool SupportDataSourceInfoHtml
        {
            get { return true; }
        }

        public override bool SupportMasterKey
        {
            get { return true; }
        }

        /// <inheritdoc />
        public override bool SupportOfflineMode
        {
            get { return true; }
        }

        public override string TypeName
        {
            get { return "DaldevelOnlineDrive"; }
        }

        [DefaultValue(true)]
        public bool UseDefaultDaldevelOnlineCredentials { get; set; }

        public string UserName
        {
            get { return this.userName; }
            set
            {
                this.userName = value;
                this.fullFileName = null;
            }
        }

        private List<Connection> BatchConnections
        {
            get { return this.batchConnections; }
        }

        private DateTime DevolutionOnlineDriveFileDateTime { get; set; }

        private string DaldevelDriveFileUrl
        {
            // Returns null without touching the network when online features are off or no login
            // has happened; DownloadSafeFileFromServer treats that null as a reason to go offline.
            get
            {
                if (!Diagnostics2.CurrentUserScope.HasOnlineFeatures)
                {
                    return null;
                }

                if (!this.IsLogged)
                {
                    return null;
                }

                if (!String.IsNullOrEmpty(this.daldevelDriveFileUrl))
                {
                    return this.daldevelDriveFileUrl;
                }

                try
                {
                    // Assigns and returns in one step so later reads reuse the URL until one of
                    // the failure paths clears it.
                    return this.daldevelDriveFileUrl = this.Client.GetDriveConnectionsFileUrl(this.FileName);
                }
                catch (WebException e)
                {
                    // A WebException is only logged here; the property then returns null, which
                    // callers treat as having no URL.
                    Logger.IsRetryable(e);
                }

                return null;
            }
        }

        /// <summary>
        /// Copies this source's settings into another instance of the same type; any other target
        /// type only gets the base copy.
        /// </summary>
        public override void CopyTo(DataSourceBase sourceToCopy)
        {
            base.CopyTo(sourceToCopy);

            var source = sourceToCopy as DaldevelOnlineDriveConnectionDataSource;
            if (source == null)
            {
                return;
            }

            source.UseDefaultDaldevelOnlineCredentials = this.UseDefaultDaldevelOnlineCredentials;
            source.UserName = this.UserName;
            // Going through the Password property decrypts here and encrypts again on the target,
            // so the target's SafePassword is produced by its own setter.
            source.Password = this.Password;
            source.FileName = this.FileName;
            source.EnableDaldevelOnlineDrive = this.EnableDaldevelOnlineDrive;
            source.AlwaysAskForPassword = this.AlwaysAskForPassword;
            // Reads the Server property, so an unset server on this source becomes the explicit
            // default value on the target.
            source.Server = this.Server;
        }

        public override void CancelRefresh()
        {
            if (this.tokenSource != null)
            {
                // Stops the background polling loop before the base refresh cancellation runs.
                this.tokenSource.Cancel();
            }

            base.CancelRefresh();
        }

        public override void Dispose()
        {
            if (this.tokenSource != null)
            {
                this.tokenSource.Cancel();
            }

            // Removes the static event handler so the system event no longer holds this instance.
            SystemEvents.PowerModeChanged -= this.SystemEventsOnPowerModeChanged;

            base.Dispose();
        }

        public override void RefreshBatchConnections()
        {
            // While batching, the batch list is the authoritative copy and must not be overwritten
            // by a reload; otherwise it is refreshed from a fresh load.
            if (!this.IsBatching)
            {
                var connections = this.LoadConnections();
                this.BatchConnections.Clear();
                this.BatchConnections.AddRange(connections);
            }

            base.RefreshBatchConnections();
        }

        /// <summary>
        /// Adds or updates one connection and writes the whole list. In a batch, the change goes
        /// into the batch list and SaveConnectionsToDisk returns true without writing; outside a
        /// batch, the current list is loaded (with a download) first so remote changes are kept.
        /// </summary>
        public override bool? SaveConnection(Connection cx)
        {
            List<Connection> connections;
            if (this.IsBatching)
            {
                connections = this.BatchConnections;
            }
            else
            {
                connections = new List<Connection>();
                var list = this.LoadConnections();
                if (!ArrayUtils.IsNullOrEmpty(list))
                {
                    connections.AddRange(list);
                }
            }

            var added = DataSourceBase.AddOrUpdateConnection(connections, cx);
            return this.SaveConnectionsToDisk(connections);
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            // Setting these properties also clears SafePassword and the cached full file name.
            this.Password = String.Empty;
            this.UserName = String.Empty;
        }

        /// <inheritdoc />
        public override void EndBatch()
        {
            // The base call is expected to close the batch; only when that leaves no batch open is
            // the accumulated list written, so nested batches write once at the outermost end.
            base.EndBatch();

            if (!this.IsBatching)
            {
                var saved = this.SaveConnectionsToDisk(this.BatchConnections);
            }
        }

        /// <summary>
        /// Downloads a newer remote copy if there is one, then parses the local cache file; a
        /// missing cache file yields an empty array.
        /// </summary>
        public override Connection[] LoadConnections()
        {
            Logger.HandleError("DaldevelOnlineDriveConnectionDataSource.GetConnections", DebugLevel.FullDebug, false);
            try
            {
                using (Profiler.Begin("DaldevelOnlineDriveConnectionDataSource.GetConnections", true, ProfilerLevel.Normal))
                {
                    this.DownloadSafeFileFromServer();

                    if (!File.Exists(this.FullFileName))
                    {
                        return new Connection[0];
                    }

                    return this.GetConnectionsFromDisk();
                }
            }
            finally
            {
                this.WatchPath(this.FullFileName);
                if (driveWatchTask == null)
                {
                    this.StartWatchServerTask();
                }
            }
        }

        public override string GetConnectionString()
        {
            return this.FullFileName;
        }

        /// <inheritdoc />
        public override DataSourceSettings GetDataSourceSettings()
        {
            // Without online features the source can only be used offline, so it throws when
            // offline mode is disabled.
            if (!Diagnostics2.CurrentUserScope.HasOnlineFeatures)
            {
                if (this.OfflineMode == OfflineMode.Disabled)
                {
                    throw new OfflineModeException();
                }
            }

            // Tries the login up to three times (i = 2, 1, 0); a LoginRejectedException or
            // LicenseException is swallowed on the first two tries and rethrown on the last, while
            // any other exception propagates at once.
            for (var i = 2; i >= 0; i--)
            {
                try
                {
                    this.Login();

                    // Login sets UserCanceled when the user backs out of a dialog, which is turned
                    // into a DataSourceException here instead of being retried.
                    if (this.Client.UserCanceled)
                    {
                        throw new DataSourceException();
                    }

                    return base.GetDataSourceSettings();
                }
                catch (LoginRejectedException)
                {
                    if (i == 0)
                    {
                        throw;
                    }
                }
                catch (LicenseException)
                {
                    if (i == 0)
                    {
                        throw;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same download-then-read path as LoadConnections but returns the raw file text, or an
        /// empty string when no cache file exists.
        /// </summary>
        public string ReadFileContent()
        {
            Logger.HandleError("DaldevelOnlineDriveConnectionDataSource.GetConnections", DebugLevel.FullDebug, false);
            try
            {
                using (Profiler.Begin("DaldevelOnlineDriveConnectionDataSource.GetConnections", true, ProfilerLevel.Normal))
                {
                    this.DownloadSafeFileFromServer();

                    if (!File.Exists(this.FullFileName))
                    {
                        return string.Empty;
                    }

                    // The watcher is only set up when the cache file exists here, unlike
                    // LoadConnections which always does it.
                    this.WatchPath(this.FullFileName);

                    return this.GetSafeTextFromDisk();
                }
            }
            finally
            {
                if (driveWatchTask == null)
                {
                    this.StartWatchServerTask();
                }
            }
        }

        public override bool HasPrivateVault()
        {
            if (this.PrivateVaultMode)
            {
                return true;
            }

            return base.HasPrivateVault();
        }

        /// <summary>
        /// Reads only the local cache file with no download, so it reflects the last downloaded or
        /// saved state.
        /// </summary>
        public override IEnumerable<Connection> EnumerateConnections()
        {
            using (Profiler.Begin(StringTable.DecodeString(33044), true, ProfilerLevel.Normal))
            {
                if (!File.Exists(this.FullFileName))
                {
                    return new Connection[0];
                }

                return this.GetConnectionsFromDisk();
            }
        }

        public override void LockDataSource()
        {
            base.LockDataSource();
            // IsLocked is only set when locking is allowed, that is when DisableLock is false.
            if (this.AllowLock)
            {
                this.IsLocked = true;
            }
        }

        /// <summary>
        /// Logs in once per session and returns immediately when already logged in. Credentials are
        /// tried in order: the online account when default credentials are used, a silent login
        /// with stored credentials unless the password is always asked, credentials copied from a
        /// logged-in online sharing data source, the online account password, the remembered
        /// previous password, and finally a login dialog. The login result then decides between
        /// marking the source logged in and throwing.
        /// </summary>
        public override void Login()
        {
            if (this.IsLogged)
            {
                return;
            }

            this.Client.PrepareLogin();

            var needDialog = true;
            this.LoginInfo = null;
            string localUserName = PathNormalizer.Normalize(this.UserName);
            string localPassword = PathNormalizer.Normalize(this.Password);

            if (this.UseDefaultDaldevelOnlineCredentials)
            {
                if (!OnlineAccountService.IsLogged)
                {
                    // When the online account is not signed in, TryLogin is interactive unless
                    // automatic sign-in is enabled; failure or cancel marks the client as
                    // user-canceled and returns without a login.
                    if (!OnlineAccountService.TryLogin(!OptionManager.CurrentOption.RDMOAutomaticSignIn, false, RDMOLoginDialogSource.None))
                    {
                        this.Client.UserCanceled = true;
                        return;
                    }
                }

                localUserName = OnlineAccountService.CurrentUserName;
                localPassword = OnlineAccountService.CurrentPassword;
            }

            // With default credentials, or when the password is not always asked, a first silent
            // attempt is made; Ok or grace period means no dialog is needed.
            if (this.UseDefaultDaldevelOnlineCredentials || !this.AlwaysAskForPassword)
            {
                this.Login(localUserName, localPassword);
                if (this.LoginInfo.Result == RDMOLoginResult.Ok || this.LoginInfo.Result == RDMOLoginResult.InGracePeriod)
                {
                    needDialog = false;
                }
            }

            var skipPasswordVerification = false;
            if (!this.IsLogged)
            {
                // If the application's current data source is an online sharing source that is
                // logged in, its credentials are reused and the dialog and password steps are
                // skipped.
                if (DataSourceManager.CurrentDataSource.IsLogged)
                {
                    if (DataSourceManager.CurrentDataSource.DataSourceType == DataSourceType.RemoteDesktopManagerOnline)
                    {
                        var localSharingDs = DataSourceManager.CurrentDataSource as RDMOConnectionDataSource;
                        if (localSharingDs != null)
                        {
                            localSharingDs.CopyCredentialsTo(this);
                            localUserName = this.UserName;
                            localPassword = this.Password;
                        }

                        skipPasswordVerification = true;
                    }
                }
            }

            // Asks for credentials only when the silent attempt did not succeed or the password
            // must always be asked, and no credentials were borrowed.
            if (!skipPasswordVerification && (needDialog || this.AlwaysAskForPassword))
            {
                var dataSourceEnableDaldevelOnlineDrivePassword = !DataSourceManager.CurrentSettings.DisableDataSourcePassword;
                if (string.IsNullOrEmpty(localUserName))
                {
                    // An empty user name is refilled from the last successful login so the dialog
                    // is prefilled.
                    if (!StringUtils.IsNullOrEmpty(this.previousUserName))
                    {
                        localUserName = StringUtils.FromSecureString(this.previousUserName);
                    }
                }

                if (needDialog)
                {
                    var useOnlineAccountPassword = false;
                    // The online account password is only reused when data source passwords are
                    // enabled, the account user equals this source's user, the account is signed
                    // in and default credentials are in use.
                    if (dataSourceEnableDaldevelOnlineDrivePassword)
                    {
                        if (OnlineAccountService.CurrentUserName == this.UserName)
                        {
                            if (OnlineAccountService.IsLogged)
                            {
                                if (this.UseDefaultDaldevelOnlineCredentials)
                                {
                                    localPassword = OnlineAccountService.CurrentPassword;
                                    useOnlineAccountPassword = true;
                                }
                            }
                        }
                    }

                    if (!useOnlineAccountPassword)
                    {
                        if (!StringUtils.IsNullOrEmpty(this.previousPassword))
                        {
                            // The remembered password is used once and then cleared, so a second
                            // failed attempt falls through to the dialog.
                            localPassword = StringUtils.FromSecureString(this.previousPassword);
                            this.previousPassword = null;
                        }
                        else if (this.RequestLoginWithDialog(ref localUserName, ref localPassword))
                        {
                            return;
                        }
                    }
                }
            }

            // The second login runs only when the silent attempt failed or was skipped; otherwise
            // LoginInfo already holds the successful result.
            if (needDialog)
            {
                this.Login(localUserName, localPassword);
            }

            OnlineAccountService.ShowLoginMessages(this.LoginInfo);

            switch (this.LoginInfo.Result)
            {
                case RDMOLoginResult.Ok:
                case RDMOLoginResult.InGracePeriod:
                    // In private vault mode the offline hash and user name are not replaced,
                    // keeping the shared login's offline credentials.
                    if (!this.PrivateVaultMode)
                    {
                        CurrentUser2.OfflineHash = StringCipher.ComputeHash(localPassword);
                        CurrentUser2.OfflineUserName = localUserName;
                    }

                    this.Client.PersistHeader(this.LoginInfo);
                    this.IsLogged = true;

                    // Keeps the working credentials so a later Login can reuse them without a
                    // dialog.
                    this.previousPassword = StringUtils.ToSecureString(localPassword);
                    this.previousUserName = StringUtils.ToSecureString(localUserName);

                    // Assigning UserName also clears the cached full file name, so the cache path
                    // is rebuilt from the name the client reports.
                    this.UserName = this.Client.LastUserName;
                    if (this.LoginInfo.Result == RDMOLoginResult.InGracePeriod)
                    {
                        Diagnostics2.Dialogs.ShowNotification(Messages.YourRemoteDesktopManagerOnlineSubscriptionIsExpiredYouAreInGracePeriod);
                    }

                    break;

                // Data source and subscription problems throw DataSourceException, which
                // GetDataSourceSettings does not retry; user-level rejections below throw
                // LoginRejectedException, which it retries.
                case RDMOLoginResult.DataSourceDisabled:
                    Diagnostics2.Dialogs.ShowError(Messages.YourRemoteDesktopManagerOnlineDataSourceIsDisabled);
                    throw new DataSourceException();
                case RDMOLoginResult.SubscriptionExpired:
                    Diagnostics2.Dialogs.ShowError(Messages.YourRemoteDesktopManagerOnlineDataSourceSubscriptionIsExpiredOnlyTheOwnerCanConnect);
                    throw new DataSourceException();
                case RDMOLoginResult.InvalidSubscription:
                    this.IsLogged = false;
                    var cr1 = Diagnostics2.Dialogs.LogError(Messages.TheCurrentDataSourceSubscriptionIsInvalid, false);
                    throw new DataSourceException();
                case RDMOLoginResult.NoInstance:
                    this.IsLogged = false;
                    var cr2 = Diagnostics2.Dialogs.LogError(Messages.TooManyUsersConfiguredForTheCurrentRemoteDesktopManagerOnlineSubscription, false);
                    throw new DataSourceException();
                case RDMOLoginResult.UserIsBlocked:
                    this.IsLogged = false;
                    var cr3 = Diagnostics2.Dialogs.LogError(Messages.TheUserIsDisabled, false);
                    throw new LoginRejectedException();
                case RDMOLoginResult.UserIsLocked:
                    this.IsLogged = false;
                    var cr4 = Diagnostics2.Dialogs.LogError(Messages.TheUserIsLocked, false);
                    throw new LoginRejectedException();
                case RDMOLoginResult.UserNotFound:
                    var cr5 = Diagnostics2.Dialogs.LogError(Messages.TheUserIsNotFound, false);
                    this.IsLogged = false;
                    throw new LoginRejectedException();
                case RDMOLoginResult.UserIsNotApproved:
                    this.IsLogged = false;
                    var cr6 = Diagnostics2.Dialogs.LogError(Messages.TheUserIsNotApproved, false);
                    throw new LoginRejectedException();
                case RDMOLoginResult.InvalidInformation:
                    this.IsLogged = false;
                    var cr7 = Diagnostics2.Dialogs.LogError(Messages.InvalidOrDeletedDataSource, false);
                    throw new DataSourceException();
                // Any result not listed, including bad credentials, is reported as an invalid user
                // name or password.
                default:
                    this.IsLogged = false;
                    var cr8 = Diagnostics2.Dialogs.LogError(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
                    throw new LoginRejectedException();
            }
        }

        public override void Logoff(bool resetCredentials = true)
        {
            base.Logoff(resetCredentials);
            this.IsLogged = false;
        }

        /// <summary>
        /// Sets the recorded modification time to one tick instead of MinValue, changing the date
        /// the next DownloadIfModified call compares against.
        /// </summary>
        public void ResetFileDateTime()
        {
            DevolutionOnlineDriveFileDateTime = new DateTime(1);
        }

        /// <summary>
        /// Writes the given array as the full list; while batching, SaveConnectionsToDisk returns
        /// true without writing anything.
        /// </summary>
        public override bool? SaveConnections(Connection[] connections)
        {
            List<Connection> batchConnections = new List<Connection>(connections);
            return this.SaveConnectionsToDisk(batchConnections);
        }

        /// <summary>
        /// On an IOException the user is asked whether to retry; Yes waits 1000 via Sleep and tries
        /// exactly once more, and any other answer rethrows the original exception.
        /// </summary>
        public override bool? SaveConnectionWithRetry(Connection c)
        {
            using (Profiler.Begin("DaldevelOnlineDriveConnectionDataSource.SaveToFileBatchSource", true, ProfilerLevel.Normal))
            {
                try
                {
                    return this.SafeSaveConnection(c);
                }
                catch (IOException)
                {
                    if (Diagnostics2.Dialogs.ShowWarning(Messages.UnableToSaveLockedByAnotherProcess) == System.Windows.Forms.DialogResult.Yes)
                    {
                        Diagnostics2.Dialogs.Sleep(1000);
                        return this.SafeSaveConnection(c);
                    }

                    throw;
                }
            }
        }

        public override void InitializeDefaults()
        {
            base.InitializeDefaults();
            if (string.IsNullOrEmpty(this.Name))
            {
                this.Name = LabelSource.lblDaldevelOnlineDrive;
            }

            // A new source without a file name uses "Data.rdd", which also becomes part of the
            // cache file name.
            if (string.IsNullOrEmpty(this.FileName))
            {
                this.FileName = "Data.rdd";
            }
        }

        public bool HasServerOverride()
        {
            // Only an explicitly stored server counts, and only when it differs from the default
            // the Server property would return.
            if (!string.IsNullOrEmpty(this.server))
            {
                return this.Server != StringTable.DecodeString(30631);
            }

            return false;
        }

        protected override void OnRefreshRequested()
        {
            // In offline mode the polling loop is stopped instead of restarted; otherwise
            // StartWatchServerTask cancels any running loop and starts a fresh one.
            if (this.IsOffline)
            {
                if (this.tokenSource != null)
                {
                    this.tokenSource.Cancel();
                }

                return;
            }

            this.StartWatchServerTask();
        }

        /// <summary>
        /// Encrypts stored values with a fixed key and a fixed third argument; DecryptValue uses
        /// the same pair, so only values produced here decrypt there.
        /// </summary>
        protected override string EncryptValue(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            var result = value;

            var k = GetConnectionPasswordKey();
            var p = Guid.Empty;
            result = StringCipher.EncryptString(result, k, p.ToString());

            return result;
        }

        /// <summary>
        /// Empty or null input is returned unchanged, mirroring EncryptValue so empty fields
        /// round-trip without cipher calls.
        /// </summary>
        protected override string DecryptValue(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            var result = value;

            var k = GetConnectionPasswordKey();
            var p = Guid.Empty;
            result = StringCipher.DecryptString(result, k, p.ToString());

            return result;
        }

        private static string GetHashPreKey()
        {
            return StringTable.DecodeString(860118);
        }

        /// <summary>
        /// Assumes the main view is a BusyIndicator; the cast throws otherwise.
        /// </summary>
        private static void DoSyncWithGrid()
        {
            ((BusyIndicator)Diagnostics2.Dialogs.MainView).SyncWithGrid(true);
        }

        private static string GetConnectionPasswordKey()
        {
            return StringTable.DecodeString(860195);
        }

        /// <summary>
        /// Like SaveConnection but also applies ApplyConnectionChange to the list before writing.
        /// Outside a batch the list is reloaded, which downloads from the server first.
        /// </summary>
        private Nullable<bool> SafeSaveConnection(Connection c)
        {
            Logger.HandleError("DaldevelOnlineDriveConnectionDataSource.SafeRemoveConnection", DebugLevel.FullDebug, false);
            List<Connection> connections;
            if (this.IsBatching)
            {
                connections = this.BatchConnections;
            }
            else
            {
                connections = this.LoadConnections().ToList();
            }

            var addedSuccess = DataSourceBase.AddOrUpdateConnection(connections, c);
            DataSourceBase.ApplyConnectionChange(connections, c);

            return this.SaveConnectionsToDisk(connections);
        }

        /// <summary>
        /// Disables the watcher before handling the event so the refresh is not re-entered by
        /// further write events; RefreshAfterFileChange turns it back on.
        /// </summary>
        private void SmartRefreshOnFileChanges(object sender, FileSystemEventArgs e)
        {
            Logger.HandleError("DaldevelOnlineDriveConnectionDataSource.SmartRefreshOnFileChanges", DebugLevel.FullDebug, false);
            this.fileSystemWatcher.EnableRaisingEvents = false;

            // When this is no longer the current data source the watcher stays disabled until a
            // later WatchPath call enables it again.
            if (ConnectionService2.CurrentDataSource != this)
            {
                return;
            }

            Dispatcher.RunOnUiThread(this.RefreshAfterFileChange, false);
        }

        /// <summary>
        /// Treats a response as an error when its text is empty or contains either of two fixed
        /// decoded markers, logging it in those cases. A null response, or a failure while reading
        /// the text, counts as not an error.
        /// </summary>
        private bool IsErrorResponse(DriveResponse downloadedFile)
        {
            using (Profiler.Begin(StringTable.DecodeString(860342), true, ProfilerLevel.Normal))
            {
                if (downloadedFile == null)
                {
                    return false;
                }

                try
                {
                    var text = downloadedFile.Text;
                    if (string.IsNullOrEmpty(text))
                    {
                        this.LogResponse(downloadedFile);
                        return true;
                    }

                    if (text.Contains(StringTable.DecodeString(860377)) || text.Contains(StringTable.DecodeString(860380)))
                    {
                        this.LogResponse(downloadedFile);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Logger.IsRetryable(e);
                }

                return false;
            }
        }

        private Connection[] GetConnectionsFromDisk()
        {
            var xml = this.GetSafeTextFromDisk();

            return this.GetConnectionsFromText(xml);
        }

        /// <summary>
        /// Logs the status code and, when there is a body, its text or a fixed placeholder; nothing
        /// is logged unless full debug is enabled.
        /// </summary>
        private void LogResponse(DriveResponse downloadedFile)
        {
            if (!OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.FullDebug))
            {
                return;
            }

            Logger.HandleError(StringTable.DecodeString(860383) + downloadedFile.StatusCode, DebugLevel.FullDebug, false);
            if (ArrayUtils.IsNullOrEmpty(downloadedFile.ByteArray))
            {
                return;
            }

            Logger.HandleError(StringTable.DecodeString(860438) + (downloadedFile.Text ?? StringTable.DecodeString(860497)), DebugLevel.FullDebug, false);
        }

        private string GetSafeTextFromDisk()
        {
            return FileUtils.ReadAllText(this.FullFileName);
        }

        /// <summary>
        /// Brings the cache file up to date from the server. No URL switches the source to offline
        /// mode; a null result clears the cached URL; NotModified leaves the file alone; Forbidden
        /// clears the URL and tries once more, which makes the URL getter ask the client again; OK
        /// writes the bytes to the cache file; anything else is only logged.
        /// </summary>
        private void DownloadSafeFileFromServer(bool retried = false)
        {
            if (String.IsNullOrEmpty(this.DaldevelDriveFileUrl))
            {
                AppRuntime.SetOfflineMode(this, true);
                return;
            }

            var downloadedFile = WebFormAutoFill.DownloadIfModified(this.DaldevelDriveFileUrl, this.DevolutionOnlineDriveFileDateTime);
            if (downloadedFile == null)
            {
                this.daldevelDriveFileUrl = null;
                return;
            }

            switch (downloadedFile.StatusCode)
            {
                case HttpStatusCode.NotModified:
                    {
                        return;
                    }

                case HttpStatusCode.Forbidden:
                    {
                        this.daldevelDriveFileUrl = null;
                        // The retried flag limits this to one extra attempt, so repeated Forbidden
                        // answers cannot recurse.
                        if (!retried)
                        {
                            this.DownloadSafeFileFromServer(true);
                        }

                        return;
                    }

                case HttpStatusCode.OK:
                    {
                        // An OK response with an empty body or an error body is ignored, so the
                        // existing cache file is not replaced by it.
                        if (ArrayUtils.IsNullOrEmpty(downloadedFile.ByteArray))
                        {
                            return;
                        }

                        if (this.IsErrorResponse(downloadedFile))
                        {
                            return;
                        }

                        // Recording the server's modification time makes the next
                        // DownloadIfModified call skip unchanged files.
                        this.DevolutionOnlineDriveFileDateTime = downloadedFile.LastModified;

                        Logger.HandleError($"DaldevelOnlineDriveConnectionDataSource.DownloadSafeFileFromServer[TaskId:{Task.CurrentId}][LastModified:{downloadedFile.LastModified}]", DebugLevel.FullDebug, false);
                        // The data source manager may hold a different instance with the same ID;
                        // the date is also copied there and options are saved so it persists.
                        var dsCurrent = DataSourceManager.DataSources.FirstOrDefault(x => x.ID == this.ID) as DaldevelOnlineDriveConnectionDataSource;
                        if (dsCurrent != null)
                        {
                            dsCurrent.DevolutionOnlineDriveFileDateTime = downloadedFile.LastModified;
                            OptionManager.SaveOptions(true);
                        }

                        lock (this.fileWriteLock)
                        {
                            // This write raises the watcher's Changed event, which is how a
                            // downloaded change reaches the UI.
                            File.WriteAllBytes(this.FullFileName, downloadedFile.ByteArray);
                        }

                        return;
                    }
                default:
                    {
                        this.LogResponse(downloadedFile);
                        return;
                    }
            }
        }

        /// <summary>
        /// Writes the full list: while batching it only returns true, an empty serialization
        /// returns false, otherwise it uploads to the server and then rewrites the cache file. The
        /// returned value is decided by the local write and the directory check.
        /// </summary>
        private bool SaveConnectionsToDisk(List<Connection> connections)
        {
            if (this.IsBatching)
            {
                return true;
            }

            var xmlData = this.SerializeConnections(connections.ToArray());
            if (String.IsNullOrEmpty(xmlData))
            {
                return false;
            }

            var success = this.UploadSafeDataToServer(xmlData);

            // A missing cache directory is reported and stops the local write, after the upload
            // has already been tried.
            var dir = Path.GetDirectoryName(this.FullFileName);
            if (!String.IsNullOrEmpty(dir))
            {
                if (!Directory.Exists(dir))
                {
                    var shown = Diagnostics2.Dialogs.LogError(Messages.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + dir, false);
                    return false;
                }
            }

            lock (this.fileWriteLock)
            {
                File.WriteAllText(this.FullFileName, xmlData);
            }

            return true;
        }

        /// <summary>
        /// Watch Server Task
        /// </summary>
        private void StartWatchServerTask()
        {
            // While the source is going online, this reschedules itself with a delay of 100
            // instead of starting.
            if (this.IsGoingOnline)
            {
                Dispatcher.RunDelayed(this.StartWatchServerTask, 100);
                return;
            }

            if (this.IsOffline)
            {
                return;
            }

            // Cancelling the old token first ensures only the newest loop keeps running.
            if (this.tokenSource != null)
            {
                Logger.HandleError("StartWatchServerTask.tokenSource.Cancel", DebugLevel.FullDebug, false);
                this.tokenSource.Cancel();
            }

            this.tokenSource = new CancellationTokenSource();
            // The free edition polls no more often than every 60 seconds; for example an interval
            // of 30 becomes 60, while 90 stays 90.
            var localInterval = App.LicenseManager.IsFreeEdition && this.AutoRefreshInterval < 60 ? 60 : this.AutoRefreshInterval;

            var token = this.tokenSource.Token;
            this.driveWatchTask = Task.Factory.StartNew(() => 
            {
                Logger.HandleError($"DaldevelOnlineDriveConnectionDataSource.DriveWatchTask.Start[TaskId:{Task.CurrentId}]", DebugLevel.FullDebug, false);
                try
                {
                    while (true)
                    {
                        this.DownloadSafeFileFromServer();

                        Logger.HandleError($"DaldevelOnlineDriveConnectionDataSource.DriveWatchTask.SafeDownloadAndDataSetDone[TaskId:{Task.CurrentId}]", DebugLevel.FullDebug, false);
                        // Stops polling once another data source becomes current; the continuation
                        // then clears driveWatchTask.
                        if (DataSourceManager.CurrentDataSource != null)
                        {
                            if (DataSourceManager.CurrentDataSource.ID != this.ID)
                            {
                                break;
                            }
                        }

                        for (var i = 0; i < localInterval; i++)
                        {
                            if (token.IsCancellationRequested)
                            {
                                Logger.HandleError($"DaldevelOnlineDriveConnectionDataSource.DriveWatchTask.Cancellation[TaskId:{Task.CurrentId}]", DebugLevel.FullDebug, false);
                                this.driveWatchTask = null;
                                return;
                            }

                            Thread.Sleep(1000);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure ends this loop after clearing the cached URL, and the
                    // continuation starts a new loop that fetches a new URL.
                    Logger.HandleError($"DaldevelOnlineDriveConnectionDataSource.DriveWatchTask.SafeDownloadAndDataSetDone.WithError[TaskId:{Task.CurrentId}]", DebugLevel.FullDebug, false);
                    this.daldevelDriveFileUrl = null;
                    Logger.IsRetryable(e);
                }
            }, token)
            .ContinueWith((cd) =>
            {
                if (token.IsCancellationRequested)
                {
                    this.driveWatchTask = null;
                    return;
                }

                if (DataSourceManager.CurrentDataSource != null)
                {
                    if (DataSourceManager.CurrentDataSource.ID != this.ID)
                    {
                        this.driveWatchTask = null;
                        return;
                    }
                }

                // In offline mode nothing is restarted and driveWatchTask keeps its old value.
                if (this.IsOffline)
                {
                    Logger.HandleError($"DaldevelOnlineDriveConnectionDataSource.DriveWatchTask[TaskId:{Task.CurrentId}][ui]", DebugLevel.FullDebug, false);
                    return;
                }

                Logger.HandleError($"DaldevelOnlineDriveConnectionDataSource.DriveWatchTask[TaskId:{Task.CurrentId}]@start_new", DebugLevel.FullDebug, false);
                Dispatcher.RunOnUiThread(this.StartWatchServerTask, false);
            }, token);
        }

        /// <summary>
        /// Points the watcher at the cache file's directory and name and enables it only if that
        /// directory exists. It does nothing when the watcher is already raising events, so it
        /// cannot retarget a running watcher.
        /// </summary>
        private void WatchPath(string path)
        {
            if (this.fileSystemWatcher.EnableRaisingEvents)
            {
                return;
            }

            Logger.HandleError("DaldevelOnlineDriveConnectionDataSource.WatchFile", DebugLevel.FullDebug, false);
            this.fileSystemWatcher.Filter = Path.GetFileName(path);
            this.fileSystemWatcher.Path = Path.GetDirectoryName(path);
            this.fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            // Removing before adding keeps exactly one handler attached across repeated calls.
            this.fileSystemWatcher.Changed -= this.SmartRefreshOnFileChanges;
            this.fileSystemWatcher.Changed += this.SmartRefreshOnFileChanges;

            if (this.fileSystemWatcher.Path == null)
            {
                return;
            }

            this.fileSystemWatcher.EnableRaisingEvents = Directory.Exists(this.fileSystemWatcher.Path);
        }

        private void SystemEventsOnPowerModeChanged(object sender, PowerModeChangedEventArgs powerModeChangedEventArgs)
        {
            // On suspend the polling loop is cancelled.
            if (powerModeChangedEventArgs.Mode == PowerModes.Suspend)
            {
                if (this.tokenSource != null)
                {
                    Logger.HandleError("SystemEventsOnPowerModeChanged.tokenSource.Cancel", DebugLevel.FullDebug, false);
                    Logger.HandleError(StringTable.DecodeString(860768), DebugLevel.FullDebug, false);
                    this.tokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Tries a login with the given credentials and reports success only for an Ok result, so a
        /// grace period result counts as failure here. Any exception is logged and its message
        /// returned through lastError.
        /// </summary>
        private bool GetCredentialsFromLoginDialog(string userNameLocal, string passworLocal, out string lastError)
        {
            lastError = string.Empty;
            try
            {
                this.Login(userNameLocal, passworLocal);
                if (this.LoginInfo.Result == RDMOLoginResult.Ok)
                {
                    return true;
                }

                return false;

            }
            catch (Exception e)
            {
                lastError = e.Message;
                Logger.HandleError(e);
            }

            return false;
        }

        /// <summary>
        /// Uploads the serialized list; empty text and offline mode count as success without an
        /// upload. An authentication failure clears the cached URL and retries once with a new URL,
        /// and every other failure switches the source to offline mode and returns false.
        /// </summary>
        private bool UploadSafeDataToServer(string txt, bool retried = false)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return true;
            }

            if (AppRuntime.IsOffline)
            {
                return true;
            }

            try
            {
                this.UploadFileToServer(txt);
                return true;
            }
            catch (StorageClientException e)
            {
                var l = Logger.IsRetryable(e);

                if (e.ErrorCode == StorageErrorCode.AuthenticationFailure && !retried)
                {
                    this.daldevelDriveFileUrl = null;
                    return this.UploadSafeDataToServer(txt, true);
                }
                AppRuntime.SetOfflineMode(this, true);
                return false;
            }
            catch (Exception e)
            {
                AppRuntime.SetOfflineMode(this, true);
                var le = Logger.IsRetryable(e);
                return false;
            }
        }

        /// <summary>
        /// Shows the login dialog on the UI thread and returns true when the user cancels, false
        /// when credentials were entered. The ref arguments are copied to locals because a lambda
        /// cannot capture ref parameters, then written back after the dialog closes.
        /// </summary>
        private bool RequestLoginWithDialog(ref string userNameLocal, ref string passworLocal)
        {
            string localUserName = userNameLocal;
            string localPassword = passworLocal;
            bool canceled = false;

            Diagnostics2.Dialogs.RunOnUiThread(() =>
            {
                var dialogs = Diagnostics2.Dialogs;
                // When the password must always be asked, the dialog opens with an empty password
                // instead of the stored one.
                var password = this.AlwaysAskForPassword ? string.Empty : localPassword;

                var login = dialogs.ShowLoginDialog(localUserName, password, RDMOLoginMode.Username, true);
                if (!login.Canceled)
                {
                    localPassword = login.Password;
                    localUserName = login.Email;
                    return;
                }

                this.Client.UserCanceled = true;
                canceled = true;
            });

            userNameLocal = localUserName;
            passworLocal = localPassword;
            return canceled;
        }

        /// <summary>
        /// Runs the client login under a wait dialog and stores the result in LoginInfo; it does
        /// not set IsLogged, which only the public Login does.
        /// </summary>
        private void Login(string email, string password)
        {
            Diagnostics2.Dialogs.ShowWaitProgress(Messages.ConnectingToRemoteDesktopManagerOnline, () =>
            {
                this.LoginInfo = this.Client.Login(email, password, null);
            }, null);
        }

        /// <summary>
        /// Asks for the password only; a successful Ok login unlocks the source, while a failed one
        /// logs an error including the login's error text and leaves it locked.
        /// </summary>
        public override bool PromptUnlock()
        {
            var login = Diagnostics2.Dialogs.ShowLoginDialog(this.UserName, string.Empty, RDMOLoginMode.PasswordOnly, false);
            if (!login.Canceled)
            {
                string lastError;
                if (this.GetCredentialsFromLoginDialog(login.Email, login.Password, out lastError))
                {
                    this.IsLocked = false;
                    return true;
                }

                var r = Diagnostics2.Dialogs.LogError(Messages.InvalidPasswordEntered + StringTable.DecodeString(48177) + lastError, false);
            }
            else
            {
                return false;
            }
            
            return false;
        }

        private void UploadFileToServer(string xmlData)
        {
            // Uses the drive file URL as the blob address; its getter may fetch a new URL from the
            // client when the cached one was cleared.
            new CloudBlob(DaldevelDriveFileUrl).UploadText(xmlData);
        }

        /// <summary>
        /// Refreshes application data, syncs the grid, and only then re-enables the watcher that
        /// SmartRefreshOnFileChanges disabled.
        /// </summary>
        private void RefreshAfterFileChange()
        {
            AppRuntime.RefreshData();
            DoSyncWithGrid();
            this.fileSystemWatcher.EnableRaisingEvents = true;
        }
    }
}
