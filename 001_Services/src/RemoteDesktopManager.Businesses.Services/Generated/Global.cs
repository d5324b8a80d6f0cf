/*
 * Adapters in this namespace implement the application's facade interfaces and pass each call on
 * to a static service on App, AppHost or a global service class. They keep no state of their own,
 * except two plain property holders (EditTrackingState and ConnectionEditorState) that callers
 * fill in and read back. Each adapter's Title is resolved from App.StringTable by its own numeric
 * key whenever the property is read. Most members forward arguments unchanged.
 * NetworkFacade.ResolveHostAddress adds a null check, and
 * RemoteCommandFacade.SupportsRemoteCommand resolves its mode through a chain of fallbacks.
 */
namespace App {
    /// <summary>
    /// Exposes the two-factor provider list, looks up a provider by enum type or by name, and
    /// verifies an attempt. Every call goes to App.TwoFactorProviders.
    /// </summary>
    public sealed class TwoFactorFacade : global::ITwoFactorFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public TwoFactorFacade() {
        }
        /// <summary>
        /// The array is returned as TwoFactorProviders.Providers holds it; this getter makes no
        /// copy.
        /// </summary>
        public global::TwoFactorOption[] TwoFactorOptions {
            get {
                return global::App.TwoFactorProviders.Providers;
            }
        }
        public string Title {
            get {
                // The title text is decoded from the string table on every read rather than cached
                // in a field, so each read calls DecodeString again.
                return global::App.StringTable.DecodeString(952948);
            }
        }
        /// <summary>
        /// Looks the provider up by its authentication type enum. Whatever FindProvider returns
        /// when nothing matches is passed straight back.
        /// </summary>
        public global::TwoFactorOption GetOptions(global::Daldevel.RemoteDesktopManager.TwoFactorAuthenticationType type) {
            return global::App.TwoFactorProviders.FindProvider(type);
        }
        /// <summary>
        /// Lookup by provider name rather than by type. The result on an unknown name is whatever
        /// FindProviderByName returns.
        /// </summary>
        public global::TwoFactorOption GetOptionsFor(string name) {
            return global::App.TwoFactorProviders.FindProviderByName(name);
        }
        /// <summary>
        /// Both the two-factor info and the data source it is checked against are passed to
        /// Validate unchanged.
        /// </summary>
        public bool Verify(global::Daldevel.RemoteDesktopManager.Business.TwoFactorInfo info, global::DataSource2 dataSource) {
            return global::App.TwoFactorProviders.Validate(info, dataSource);
        }
    }
    /// <summary>
    /// Sends keyboard input on behalf of a connection. A shortcut string goes to
    /// App.ShortcutSender, typed text goes to App.MacroRunner, and Close sends an Enter key through
    /// MacroRunner.
    /// </summary>
    public sealed class ConnectionLauncherFacade : IConnectionLauncherFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public ConnectionLauncherFacade() {
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(952981);
            }
        }
        public void Launch(string shortcut) {
            global::App.ShortcutSender.SendShortcut(shortcut);
        }
        /// <summary>
        /// The delay, interval and force values are passed to MacroRunner.TypeText as given; their
        /// units and effect are defined there.
        /// </summary>
        public void Launch(string text, int delay, int interval, global::Daldevel.RemoteDesktopManager.Business.Connection connection, bool force) {
            global::App.MacroRunner.TypeText(text, delay, interval, connection, force);
        }
        public void Close() {
            global::App.MacroRunner.SendEnter();
        }
    }
    /// <summary>
    /// Online backup and account operations, all delegated to App.OnlineAccountService, including
    /// its live login state.
    /// </summary>
    public sealed class BackupFacade : global::IBackupFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public BackupFacade() {
        }
        public bool IsLogged {
            get {
                return global::App.OnlineAccountService.IsLogged;
            }
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953010);
            }
        }
        public global::Daldevel.RemoteDesktopManager.RDMOSaveBackupResult SaveBackup(global::DataSource2 dataSource, string email, int accountId, int backupNumber, bool force) {
            return global::App.OnlineAccountService.SaveBackup(dataSource, email, accountId, backupNumber, force);
        }
        public global::Daldevel.RemoteDesktopManager.RDMOCreateAccountResult CreateAccount(global::Daldevel.RemoteDesktopManager.Business.Entities.RDMOCreateAccountInfo accountInfo) {
            return global::App.OnlineAccountService.CreateAccount(accountInfo);
        }
        public global::Daldevel.RemoteDesktopManager.Business.Entities.RDMOBackupHistory[] GetBackupHistory(string email) {
            return global::App.OnlineAccountService.GetBackupHistory(email);
        }
        /// <summary>
        /// This method returns nothing, so a caller that needs the login outcome reads IsLogged
        /// after it returns.
        /// </summary>
        public void ShowLoginDialog(bool attemptTwoFactor, bool secondFactorMandatory, global::Daldevel.RemoteDesktopManager.RDMOLoginDialogSource source) {
            bool loggedIn = global::App.OnlineAccountService.TryLogin(attemptTwoFactor, secondFactorMandatory, source);
        }
        /// <summary>
        /// Restores the backed-up connections for one email and account id pair and returns them as
        /// an array.
        /// </summary>
        public global::Daldevel.RemoteDesktopManager.Business.Connection[] GetConnections(string email, int accountId) {
            return global::App.OnlineAccountService.RestoreBackupConnections(email, accountId);
        }
    }
    /// <summary>
    /// Each method forwards to App.NetworkHelper. Transform passes its input through, and the other
    /// two methods take no input.
    /// </summary>
    public sealed class TextFacade : global::ITextFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public TextFacade() {
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953033);
            }
        }
        public string Transform(string value) {
            return global::App.NetworkHelper.GetHandlerBundleId(value);
        }
        public string GetHostName() {
            return global::App.NetworkHelper.GetDefaultBrowserBundleId();
        }
        public string GetVersion() {
            return global::App.NetworkHelper.GetDefaultBrowserInfo();
        }
    }
    /// <summary>
    /// Email-based checks, all delegated to App.EmailNotifier.
    /// </summary>
    public sealed class SecurityFacade : global::ISecurityFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public SecurityFacade() {
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953062);
            }
        }
        public bool ValidateCredentials(string host, int port, bool useSsl, string userName, string password, string sender, string recipient, string message) {
            // The last three arguments are reordered on the way: the facade takes sender,
            // recipient, message, but EmailNotifier receives message, recipient, sender.
            return global::App.EmailNotifier.SendValidationCode(host, port, useSsl, userName, password, message, recipient, sender);
        }
        public global::TwoFactorResult CreateTwoFactorRequest(string sessionId, string deviceId, string machineName, global::Daldevel.RemoteDesktopManager.Business.TwoFactorInfo info) {
            return global::App.EmailNotifier.BuildTwoFactorResult(sessionId, deviceId, machineName, info);
        }
        public bool ValidateCredentialsWithPolicy(string host, int port, bool useSsl, string userName, string password, string sender, string recipient, string message, bool useDefaultCredentials) {
            // Uses the same reordering as ValidateCredentials, with useDefaultCredentials appended
            // as the final argument.
            return global::App.EmailNotifier.SendLocalizedEmail(host, port, useSsl, userName, password, message, recipient, sender, useDefaultCredentials);
        }
    }
    /// <summary>
    /// Host address lookups and a per-connection call, backed by App.ConnectionChecker.
    /// </summary>
    public sealed class NetworkFacade : global::INetworkFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public NetworkFacade() {
        }
        public string LocalHostName {
            get {
                // The value comes from ConnectionChecker.LocalIPAddress and is read on every
                // access.
                return global::App.ConnectionChecker.LocalIPAddress;
            }
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953085);
            }
        }
        public string ResolveHostAddress(string hostName) {
            // ResolveIPAddress is called with true as its second argument for every lookup.
            global::System.Net.IPAddress address = global::App.ConnectionChecker.ResolveIPAddress(hostName, true);
            if (address == null) {
                return string.Empty;
            }
            return address.ToString();
        }
        public bool IsReachable(global::Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return global::App.ConnectionChecker.SendWakeOnLan(connection);
        }
    }
    /// <summary>
    /// Holds a single edited flag that starts false and is changed only by callers.
    /// </summary>
    public sealed class EditTrackingState : global::IEditTracking {
        /// <summary>Constructor</summary>
        public EditTrackingState() {
        }
        public bool Edited { get; set; }
    }
    /// <summary>
    /// Carries the settings a connection editor is opened with; callers set these properties before
    /// the editor reads them.
    /// </summary>
    public sealed class ConnectionEditorState : global::IConnectionEditorState {
        /// <summary>Constructor</summary>
        public ConnectionEditorState() {
            // Defaults: the type cannot be changed, edits apply to the current user only, and both
            // the general tab and the sidebar are shown.
            CanChangeType = false;
            ConnectionEditMode = global::Daldevel.RemoteDesktopManager.ConnectionEditMode.CurrentUserOnly;
            IsMyDefaultPrivateKeyMode = false;
            IsNew = false;
            ShowGeneralTab = true;
            ShowSidebar = true;
        }
        public bool CanChangeType { get; set; }
        /// <summary>
        /// Starts null and stays null until a caller assigns the connection to edit.
        /// </summary>
        public global::Daldevel.RemoteDesktopManager.Business.Connection Connection { get; set; }
        public global::Daldevel.RemoteDesktopManager.ConnectionEditMode ConnectionEditMode { get; set; }
        public bool IsMyDefaultPrivateKeyMode { get; set; }
        public bool IsNew { get; set; }
        public bool ShowGeneralTab { get; set; }
        public bool ShowSidebar { get; set; }
    }
    public sealed class RemoteCommandFacade : global::IRemoteCommandFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public RemoteCommandFacade() {
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953108);
            }
        }
        /// <summary>
        /// Returns false for a null connection before any lookup is done.
        /// </summary>
        public bool SupportsRemoteCommand(global::Daldevel.RemoteDesktopManager.Business.Connection connection) {
            if (connection == null) {
                return false;
            }
            // Finds the connection's own data source by id. If that id matches none, the session's
            // current data source is used instead.
            global::DataSource2 ds = global::AppHost.DataSources.FindById(connection.DataSourceID);
            if (ds == null) {
                ds = global::AppHost.Session.CurrentDataSource;
            }
            global::DataSource2 source = ds;
            // The mode is resolved in three steps: connection, then data source, then update
            // preferences. Each later level is used only while the mode is still Default. Example:
            // connection Default and data source ProxyConnection gives ProxyConnection, and
            // preferences are never read.
            global::Daldevel.RemoteDesktopManager.RemoteCommandMode mode = connection.RemoteCommand.Mode;
            if (mode == global::Daldevel.RemoteDesktopManager.RemoteCommandMode.Default) {
                mode = source.RemoteCommandMode;
            }
            if (mode == global::Daldevel.RemoteDesktopManager.RemoteCommandMode.Default) {
                mode = global::AppHost.UpdatePreferences.RemoteCommandMode;
            }
            // DataSource mode defers to the data source's own capability flag. ProxyConnection
            // mode is true only when the session can find the connection whose id is
            // ExistingProxyServerConnectionId. RemoteDesktopManager mode is always true.
            switch (mode) {
                case global::Daldevel.RemoteDesktopManager.RemoteCommandMode.DataSource:
                    return source.SupportRemoteCommandsThroughDataSource;
                case global::Daldevel.RemoteDesktopManager.RemoteCommandMode.ProxyConnection:
                    return global::AppHost.Session.FindConnection(connection.RemoteCommand.ExistingProxyServerConnectionId) != null;
                case global::Daldevel.RemoteDesktopManager.RemoteCommandMode.RemoteDesktopManager:
                    return true;
            }
            // Any other value, including Default left unresolved after all three levels, yields
            // false.
            return false;
        }
    }
    /// <summary>
    /// Data source access checks and rights application, delegated to DataSourceSecurityService.
    /// </summary>
    public sealed class DataSourceSecurityFacade : global::IDataSourceSecurityFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public DataSourceSecurityFacade() {
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953149);
            }
        }
        public bool CanAccessDataSource(global::DataSource2 dataSource) {
            return global::DataSourceSecurityService.CanAccessDataSource(dataSource);
        }
        public void ApplyDataSourceRights(global::DataSource2 dataSource) {
            global::DataSourceSecurityService.ApplyDataSourceRights(dataSource);
        }
    }
    /// <summary>
    /// Exposes the current security provider as RootRole and the registry's full provider array as
    /// Roles, both read live from App.SecurityProviderRegistry.
    /// </summary>
    public sealed class RoleSetFacade : global::IRoleSetFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public RoleSetFacade() {
        }
        public global::ISecurityProviderHost RootRole {
            get {
                return global::App.SecurityProviderRegistry.CurrentSecurityProvider;
            }
        }
        public global::ISecurityProviderHost[] Roles {
            get {
                return global::App.SecurityProviderRegistry.SecurityProviders;
            }
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953212);
            }
        }
    }
    /// <summary>
    /// Every rights query forwards to RightsService with the same arguments, including the
    /// exactMatch flag where one is taken.
    /// </summary>
    public sealed class ConnectionRightsFacade : global::IConnectionRightsFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public ConnectionRightsFacade() {
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953259);
            }
        }
        public bool CanOpen(global::Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return global::RightsService.CanOpen(connection);
        }
        public bool CanEdit(global::Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return global::RightsService.CanEdit(connection);
        }
        public bool CanDelete(global::Daldevel.RemoteDesktopManager.Business.Connection connection, bool exactMatch) {
            return global::RightsService.CanDelete(connection, exactMatch);
        }
        public bool CanRun(global::Daldevel.RemoteDesktopManager.Business.Connection connection, bool exactMatch) {
            return global::RightsService.CanRun(connection, exactMatch);
        }
        public bool CanCopy(global::Daldevel.RemoteDesktopManager.Business.Connection connection, bool exactMatch) {
            return global::RightsService.CanCopy(connection, exactMatch);
        }
        public bool CanView(global::Daldevel.RemoteDesktopManager.Business.Connection connection, bool exactMatch) {
            return global::RightsService.CanView(connection, exactMatch);
        }
        public bool CanManage(global::Daldevel.RemoteDesktopManager.Business.Connection connection, bool exactMatch) {
            return global::RightsService.CanManage(connection, exactMatch);
        }
        public string JoinRights(string[] securityRoles) {
            return global::RightsService.JoinRights(securityRoles);
        }
        public global::RightsMask GetRightsMask(global::Daldevel.RemoteDesktopManager.Business.Connection connection, global::Daldevel.RemoteDesktopManager.SecurityRoleRight right) {
            return global::RightsService.GetRightsMask(connection, right);
        }
        /// <summary>
        /// The false default applies only to calls made through this class type. Calls through the
        /// interface use the interface's own default, if it declares one.
        /// </summary>
        public bool HasDataSourceRight(global::Daldevel.RemoteDesktopManager.SecurityRoleDataSourceRight right, bool exactMatch = false) {
            return global::RightsService.HasDataSourceRight(right, exactMatch);
        }
        public bool HasConnectionRight(global::Daldevel.RemoteDesktopManager.Business.Connection connection, global::Daldevel.RemoteDesktopManager.SecurityRoleRight right, bool exactMatch) {
            return global::RightsService.HasConnectionRight(connection, right, exactMatch);
        }
        public bool IsAllowedByRoles(string[] securityRoles, string requestedRole, string requestedRight) {
            return global::RightsService.IsAllowedByRoles(securityRoles, requestedRole, requestedRight);
        }
    }
    /// <summary>
    /// Both flags are read from App.BackupService on each access: IsLicensed from IsReadOnly and
    /// IsTrial from HasDataSource.
    /// </summary>
    public sealed class LicenseStateFacade : global::ILicenseStateFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public LicenseStateFacade() {
        }
        public bool IsLicensed {
            get {
                return global::App.BackupService.IsReadOnly;
            }
        }
        public bool IsTrial {
            get {
                return global::App.BackupService.HasDataSource;
            }
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953298);
            }
        }
    }
    /// <summary>
    /// Notification calls are delegated to App.TrialNotifier.
    /// </summary>
    public sealed class NotificationFacade : global::INotificationFacade, global::IAdapter {
        /// <summary>Constructor</summary>
        public NotificationFacade() {
        }
        public string Title {
            get {
                return global::App.StringTable.DecodeString(953325);
            }
        }
        public void ShowNotification(global::Daldevel.RemoteDesktopManager.NotificationAction action) {
            // The action is passed to HandleNotificationAction unchanged.
            global::App.TrialNotifier.HandleNotificationAction(action);
        }
        public void ClearNotifications() {
            // This method calls TrialNotifier.ShowTrialExpiredNotice and takes no arguments.
            global::App.TrialNotifier.ShowTrialExpiredNotice();
        }
    }
}
