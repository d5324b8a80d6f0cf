/*
 * Connects to a remote online data source and logs in to it, keeping the connection settings and a
 * password held as a SecureString. Connect resolves the credentials, either its own or those of
 * the globally signed-in online account. It may try a login, prompt for credentials on the UI
 * thread, and try again, then report the result through dialogs and return a client or null.
 * LoginWithProgress and AskForCredentials hand their work to small nested state objects whose
 * methods run under a wait dialog or on the UI thread. IsLogged is set only by a successful
 * Connect and is cleared by Logoff.
 */
namespace App {
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.RDMOProxy;
    using Daldevel.Utils;
    using System;
    using System.Security;

    public sealed class OnlineDataSource : IDisposable, ICloudDataSource {
        /// <summary>
        /// Holds the password between calls; the Password property converts it to and from a plain
        /// string on each access.
        /// </summary>
        private SecureString securePassword;
        private IRDMOClient client;
        private bool alwaysAskForPassword;
        private bool isLogged;
        private string server;
        private bool useDefaultOnlineCredentials;
        private string userName;

        public OnlineDataSource(string server, string userName, bool alwaysAskForPassword, string password, bool useDefaultDaldevelOnlineCredentials) {
            this.Server = server;
            this.UserName = userName;
            this.AlwaysAskForPassword = alwaysAskForPassword;
            this.Password = password;
            this.UseDefaultDaldevelOnlineCredentials = useDefaultDaldevelOnlineCredentials;
        }

        public bool AlwaysAskForPassword {
            get {
                return this.alwaysAskForPassword;
            }
            private set {
                this.alwaysAskForPassword = value;
            }
        }

        public bool IsLogged {
            get {
                return this.isLogged;
            }
            private set {
                this.isLogged = value;
            }
        }

        public string Password {
            get {
                return StringUtils.FromSecureString(this.securePassword);
            }
            private set {
                this.securePassword = StringUtils.ToSecureString(value);
            }
        }

        public string Server {
            get {
                return this.server;
            }
            private set {
                this.server = value;
            }
        }

        public bool UseDefaultDaldevelOnlineCredentials {
            get {
                return this.useDefaultOnlineCredentials;
            }
            private set {
                this.useDefaultOnlineCredentials = value;
            }
        }

        public string UserName {
            get {
                return this.userName;
            }
            private set {
                this.userName = value;
            }
        }

        /// <summary>
        /// Creates the client on first use and reuses it afterwards, so every login attempt within
        /// Connect goes through one client instance.
        /// </summary>
        private IRDMOClient ApiClient {
            get {
                if (this.client == null) {
                    this.client = new RDMOWebApiClient(this);
                }
                return this.client;
            }
        }

        /// <summary>
        /// Drops the client reference and disposes the secure password; a later Password read no
        /// longer has the stored value.
        /// </summary>
        public void Dispose() {
            if (this.client != null) {
                this.client = null;
            }
            if (this.securePassword != null) {
                this.securePassword.Dispose();
                this.securePassword = null;
            }
        }

        /// <summary>
        /// Overwrites the cached client with Connect's result. After a failed connect, ApiClient
        /// therefore builds a new client on its next use, and this method returns an empty array
        /// instead of null.
        /// </summary>
        public RDMODriveDataSourceInfo[] GetDriveDataSourceInfos() {
            this.client = this.Connect();
            if (this.client == null) {
                return new RDMODriveDataSourceInfo[0];
            }
            return this.client.GetDriveDataSources();
        }

        public IRDMOClient Connect() {
            // Without a server, no client is created and no dialog is shown.
            if (string.IsNullOrEmpty(this.Server)) {
                return null;
            }
            IRDMOClient apiClient = this.ApiClient;
            // Clears any cancel flag left by an earlier prompt; PromptCredentials sets it again if
            // the user cancels.
            apiClient.UserCanceled = false;
            // True while a login attempt is still needed. Example: with AlwaysAskForPassword true
            // and default credentials off, the first login is skipped, so the flag stays true, the
            // user is prompted, and exactly one login runs at the later step.
            bool flag = true;
            RDMOLoginEntity entity = null;
            this.UserName = PathNormalizer.Normalize(this.UserName);
            this.Password = PathNormalizer.Normalize(this.Password);
            // With default credentials, the global online account must be signed in first. Its
            // login dialog is shown unless the automatic sign-in option is on, and a failed
            // sign-in ends the connect with null.
            if (this.UseDefaultDaldevelOnlineCredentials) {
                if (!OnlineAccountService.IsLogged) {
                    if (!OnlineAccountService.TryLogin(!OptionManager.CurrentOption.RDMOAutomaticSignIn, false, RDMOLoginDialogSource.Login)) {
                        return null;
                    }
                }
                this.UserName = OnlineAccountService.CurrentUserName;
                this.Password = OnlineAccountService.CurrentPassword;
            }
            // The first attempt uses the stored credentials. It runs without a prompt unless the
            // source demands one each time; default credentials always get this attempt.
            if (this.UseDefaultDaldevelOnlineCredentials || !this.AlwaysAskForPassword) {
                entity = this.LoginWithProgress(apiClient);
                if ((entity.Result == RDMOLoginResult.Success) || (entity.Result == RDMOLoginResult.SuccessInGracePeriod)) {
                    flag = false;
                }
            }
            if (flag || this.AlwaysAskForPassword) {
                // The global password is reused only when data source passwords are not disabled,
                // the global account is signed in under the same user name, and default
                // credentials are in use. Otherwise the user is prompted, and cancelling returns
                // null.
                bool flag2 = !DataSourceManager.CurrentSettings.DisableDataSourcePassword;
                if (flag) {
                    if (flag2 && (OnlineAccountService.CurrentUserName == this.UserName) && OnlineAccountService.IsLogged && this.UseDefaultDaldevelOnlineCredentials) {
                        this.Password = OnlineAccountService.CurrentPassword;
                    }
                    else if (this.AskForCredentials(apiClient)) {
                        return null;
                    }
                }
            }
            // Runs the second attempt after a failed or skipped first one, with whatever
            // credentials the previous step left on the object.
            if (flag) {
                entity = this.LoginWithProgress(apiClient);
            }
            OnlineAccountService.ShowLoginMessages(entity);
            switch (entity.Result) {
                case RDMOLoginResult.Success:
                case RDMOLoginResult.SuccessInGracePeriod:
                    // Only a successful result stores the login header on the client and marks the
                    // source as logged in. A grace-period success also shows an expiry notice but
                    // still returns the client.
                    this.ApiClient.PersistHeader(entity);
                    this.IsLogged = true;
                    if (entity.Result == RDMOLoginResult.SuccessInGracePeriod) {
                        Diagnostics2.Dialogs.ShowInformation(Messages.YourRemoteDesktopManagerOnlineSubscriptionIsExpiredYouAreInGracePeriod);
                    }
                    return apiClient;

                case RDMOLoginResult.ConnectionFailed:
                    Diagnostics2.Dialogs.ShowMessage(Messages.YourRemoteDesktopManagerOnlineDataSourceIsDisabled);
                    return null;

                case RDMOLoginResult.SubscriptionExpired:
                    Diagnostics2.Dialogs.ShowMessage(Messages.YourRemoteDesktopManagerOnlineDataSourceSubscriptionIsExpiredOnlyTheOwnerCanConnect);
                    return null;

                case RDMOLoginResult.InvalidSubscription:
                    Diagnostics2.Dialogs.LogError(Messages.TheCurrentDataSourceSubscriptionIsInvalid, false);
                    return null;

                case RDMOLoginResult.TooManyUsers:
                    Diagnostics2.Dialogs.LogError(Messages.TooManyUsersConfiguredForTheCurrentRemoteDesktopManagerOnlineSubscription, false);
                    return null;

                case RDMOLoginResult.UserIsInactive:
                    Diagnostics2.Dialogs.LogError(Messages.TheUserIsDisabled, false);
                    return null;

                case RDMOLoginResult.UserIsLocked:
                    Diagnostics2.Dialogs.LogError(Messages.TheUserIsLocked, false);
                    return null;

                case RDMOLoginResult.UserNotFound:
                    Diagnostics2.Dialogs.LogError(Messages.TheUserIsNotFound, false);
                    return null;

                case RDMOLoginResult.UserNotApproved:
                    Diagnostics2.Dialogs.LogError(Messages.TheUserIsNotApproved, false);
                    return null;

                case RDMOLoginResult.DeletedDataSource:
                    Diagnostics2.Dialogs.LogError(Messages.InvalidOrDeletedDataSource, false);
                    return null;
            }
            // Any result not listed above, including a rejected password, is reported as invalid
            // credentials.
            Diagnostics2.Dialogs.LogError(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
            return null;
        }

        /// <summary>
        /// Marks the source as logged out and resets the client's web connection. With the default
        /// argument, the stored password reference is also cleared.
        /// </summary>
        public void Logoff(bool resetCredentials = true) {
            this.IsLogged = false;
            this.ApiClient.ResetWebClient();
            if (resetCredentials) {
                this.securePassword = null;
            }
        }

        /// <summary>
        /// Calls Connect only when not already logged in. Connect's return value is not kept;
        /// success shows up only through IsLogged.
        /// </summary>
        void ICloudDataSource.Login() {
            if (this.IsLogged) {
                return;
            }
            IRDMOClient apiClient = this.Connect();
        }

        /// <summary>
        /// Runs the blocking login inside a wait-progress dialog. The state object carries the
        /// result back, so the return value is whatever LoginWithCredentials stored.
        /// </summary>
        private RDMOLoginEntity LoginWithProgress(IRDMOClient client) {
            LoginState state = new LoginState();
            state.Client = client;
            state.Owner = this;
            state.LoginResult = null;
            Diagnostics2.Dialogs.ShowWaitProgress(Messages.ConnectingToRemoteDesktopManagerOnline, new Action(state.LoginWithCredentials), null);
            return state.LoginResult;
        }

        /// <summary>
        /// Runs the login dialog through the UI thread invoker and returns true when the user
        /// cancelled.
        /// </summary>
        private bool AskForCredentials(IRDMOClient client) {
            CredentialsState state = new CredentialsState();
            state.Owner = this;
            state.Client = client;
            state.Cancelled = false;
            Diagnostics2.Dialogs.InvokeOnUiThread(new Action(state.PromptCredentials));
            return state.Cancelled;
        }

        private sealed class LoginState {
            public RDMOLoginEntity LoginResult;
            public IRDMOClient Client;
            public OnlineDataSource Owner;

            /// <summary>
            /// Reads the owner's user name and password at the moment it runs, so credentials
            /// changed just before the call are the ones used.
            /// </summary>
            internal void LoginWithCredentials() {
                this.LoginResult = this.Client.Login(this.Owner.UserName, this.Owner.Password, null);
            }
        }

        private sealed class CredentialsState {
            public OnlineDataSource Owner;
            public IRDMOClient Client;
            public bool Cancelled;

            /// <summary>
            /// The dialog starts with the current credentials. On acceptance, the entered email
            /// replaces UserName; on cancel, both the client and this state are flagged, and
            /// Connect sees the flag and returns null.
            /// </summary>
            internal void PromptCredentials() {
                CredentialsDialogResult result = Diagnostics2.Dialogs.ShowLoginDialog(this.Owner.UserName, this.Owner.Password, RDMOLoginMode.OwnerOnly, true);
                if (!result.Canceled) {
                    this.Owner.Password = result.Password;
                    this.Owner.UserName = result.Email;
                }
                else {
                    this.Client.UserCanceled = true;
                    this.Cancelled = true;
                }
            }
        }
    }
}
