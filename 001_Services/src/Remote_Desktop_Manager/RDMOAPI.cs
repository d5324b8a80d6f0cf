/*
 * Wraps the application's calls to the online account service in one static class: sign-in state,
 * the shared API client, backups, user licenses, custom installers, data source sync, and support
 * and error messages. Many public operations first go through EnsureLoggedIn, which calls TryLogin
 * when there is no session. TryLogin takes credentials from the options or from the in-memory
 * SecureString, prompts if it has to, logs in, and on success keeps the password and persists the
 * session header on the client. The static fields isLogged, securePassword, currentLogin and
 * apiClient hold the shared state, and the client calls back into this class through
 * CloudDataSourceAdapter to log in or off. Backups are sent as UTF-8 text that is GZip-compressed
 * and then encrypted, and they are restored by the reverse steps.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Security;
using Daldevel.Utils;
using System.Linq;
using RestSharp;

namespace App
{
    /// <summary>
    /// Holds no instance state: every member is static, so the session, password and client are
    /// shared by every caller in the process.
    /// </summary>
    public static class OnlineAccountService
    {
        /// <summary>
        /// Carries one data source record so that MatchesSubscription can be passed to Array.Exists
        /// as a predicate that is bound to that record.
        /// </summary>
        private class DataSourceFilter
        {
            public Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo DataSourceInfo;

            /// <summary>
            /// Is true when the candidate subscription type equals the held record's type.
            /// GetNewDataSources uses it to test the record against each entry of
            /// FreeEditionSubscriptionTypes.
            /// </summary>
            internal bool MatchesSubscription(Daldevel.RemoteDesktopManager.SubscriptionProductType subscriptionType) { return
                        subscriptionType == DataSourceInfo.SubscriptionType;
            }
        }
        /// <summary>
        /// Holds the inputs and outputs of the credentials dialog so that the dialog can run as a
        /// parameterless Action on the UI thread. PromptCredentials reads the fields back
        /// afterwards.
        /// </summary>
        private class CredentialsPrompt
        {
            public string PromptEmail;

            public string PromptPassword;

            public bool Canceled;

            internal void ShowCredentialsPrompt()
            {
                // The dialog is pre-filled with the stored online user name and an empty password,
                // so a password that was already known is never shown to the user.
                CredentialsDialogResult result = Diagnostics2.Dialogs.ShowCredentialsDialog(OptionManager.CurrentOption.RDMOUserName, string.Empty, Daldevel.RemoteDesktopManager.RDMOLoginMode.Normal, false);
                // Only on confirmation are the email, the password and the options updated. On
                // cancel the prompt fields keep whatever values PromptCredentials set before the
                // call.
                if (!(result.Canceled))
                {
                    PromptEmail = result.Email;
                    PromptPassword = result.Password;
                    // Writes the user name and the automatic sign-in choice straight into the
                    // current options, so TryLogin sees the new choice when it decides whether to
                    // store the password.
                    OptionManager.CurrentOption.RDMOUserName = result.Email;
                    OptionManager.CurrentOption.RDMOAutomaticSignIn = result.AutomaticSignIn;
                }
                else
                
                {
                    // PromptCredentials returns this flag, so a true value makes TryLogin give up
                    // without attempting a login.
                    Canceled = true;
                }
            }
        }
        /// <summary>
        /// Wraps the login arguments and the result so that the login can run as an Action inside
        /// the wait-progress dialog, with the entity read back once ShowWaitProgress returns.
        /// </summary>
        private class LoginRequest
        {
            public Daldevel.RemoteDesktopManager.Business.Entities.RDMOLoginEntity LoginResult;

            public string UserName;

            public string Password;

            internal void ExecuteLogin()
            {
                // Goes through the shared ApiClient property, so the first login may also be the
                // call that creates the client.
                LoginResult = OnlineAccountService.ApiClient.Login(UserName, Password, null);
            }
        }

        /// <summary>
        /// The entity from the latest login attempt. TryLogin resets it to null before each attempt
        /// and passes it to PersistHeader on success.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.Entities.RDMOLoginEntity currentLogin = null;
        /// <summary>
        /// The password of the current session, kept as a SecureString. TryLogin fills it only
        /// after a successful login, and failed logins and LogOffOnline with clearPassword reset it
        /// to null.
        /// </summary>
        private static SecureString securePassword = null;
        /// <summary>
        /// Created lazily by ApiClient and kept for the process lifetime. LogOffOnline resets its
        /// web client but keeps the instance.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.RDMOProxy.IRDMOClient apiClient = null;

        private static bool isLogged = false;
        /// <summary>
        /// The public setter lets other code mark the session as ended or started without going
        /// through TryLogin, which then takes the IsLogged value as given.
        /// </summary>
        public static bool IsLogged
        {
            get => isLogged;
            set => isLogged = value;
        }
        /// <summary>
        /// The only subscription types whose data sources a free edition imports. GetNewDataSources
        /// skips every other type when LicenseManager.IsFreeEdition is set.
        /// </summary>
        private static readonly Daldevel.RemoteDesktopManager.SubscriptionProductType[] FreeEditionSubscriptionTypes =
            new Daldevel.RemoteDesktopManager.SubscriptionProductType[] { Daldevel.RemoteDesktopManager.SubscriptionProductType.EducationPopular,
       Daldevel.RemoteDesktopManager.SubscriptionProductType.Corporate
        };
        /// <summary>
        /// Returns null whenever no session is active, even if securePassword still holds a value
        /// because a logoff was done without clearing the password.
        /// </summary>
        public static string CurrentPassword
        {
            get
            {
                if (!IsLogged)
                {
                    return null;
                }
                // Converts the SecureString back to a plain string on every read. Callers such as
                // GetNewDataSources pass the result straight to the API client.
                return Daldevel.Utils.StringUtils.FromSecureString(securePassword);
            }
        }

        /// <summary>
        /// Like CurrentPassword, this returns null when not logged in. It reads the user name from
        /// the options rather than from the login entity.
        /// </summary>
        public static string CurrentUserName
        {
            get
            {
                if (!IsLogged)
                {
                    return null;
                }
                return OptionManager.CurrentOption.RDMOUserName;
            }
        }

        public static string ServerUrl { get => OptionManager.CurrentOption.RDMOUrl; }

        /// <summary>
        /// On first access, builds the web client with a CloudDataSourceAdapter, which lets the
        /// client call back into TryLogin and LogOffOnline. The same instance is returned
        /// afterwards.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.RDMOProxy.IRDMOClient ApiClient
        {
            get
            {
                if (apiClient == null)
                {
                    apiClient = new Daldevel.RemoteDesktopManager.RDMOProxy.RDMOWebApiClient(new CloudDataSourceAdapter());
                }

                return apiClient;
            }
        }
        /// <summary>
        /// Is an empty string for the free edition. Otherwise it is the edition label followed by a
        /// decoded separator entry. Callers Trim it before adding it to the product details.
        /// </summary>
        private static string EditionLine
        {
            get
            {
                string editionLine = string.Empty;
                if (!(LicenseManager.IsFreeEdition)) {
                    editionLine = LicenseManager.EditionLabel + 
                    StringTable.DecodeString(1181);
                }

                return editionLine;
            }
        }

        /// <summary>
        /// Returns Error when login fails or is canceled, and otherwise maps the client's raw save
        /// status through ResultMapper.
        /// </summary>
        public static RDMOSaveResult AddCustomInstaller(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCustomInstaller installer, byte[] data)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.CustomInstaller))
            {
                return Daldevel.RemoteDesktopManager.RDMOSaveResult.Error;
            }

            return ResultMapper.ToSaveResult(ApiClient.AddCustomInstaller(installer, data).Result);
        }

        /// <summary>
        /// For a free edition this only refreshes the licenses after a login. Otherwise it picks
        /// one online license of the application's license type and applies its serial to the
        /// registration options.
        /// </summary>
        public static bool ApplyOnlineSerial()
        {
            if (LicenseManager.IsFreeEdition)
            {
                return RefreshFreeEditionLicenses();
            }
            try
            {
                if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.General))
                {
                    return false;
                }
                // GetUserLicenses checks the login again and would return an empty array on
                // failure, so the loop then finds nothing and the error path below is taken.
                Daldevel.RemoteDesktopManager.Business.Entities.RDMOUserLicense[] licenses = GetUserLicenses();
                Daldevel.RemoteDesktopManager.Business.Entities.RDMOUserLicense bestLicense = null;
                foreach (Daldevel.RemoteDesktopManager.Business.Entities.RDMOUserLicense license in licenses)
                {
                    // Licenses of other license types are ignored. The first match becomes the
                    // candidate, and later matches replace it only when they expire later.
                    if (license.LicenseType == AppEnvironment.AppInfo.OnlineLicenseType)
                    {
                        if (bestLicense == null)
                        {
                            bestLicense = license;
                        }
                        else
                        
                        {
                            System.DateTime? expiration = license.LicenseExpiration;
                            System.DateTime? bestExpiration = bestLicense.LicenseExpiration;
                            // A license replaces the candidate only if both expiration dates have
                            // values and the new one is later. For example, if A expires before B,
                            // B wins. If the first match has no expiration date, it is never
                            // replaced.
                            if (expiration.HasValue & bestExpiration.HasValue ? expiration.GetValueOrDefault() > bestExpiration.GetValueOrDefault() : false)
                            {
                                bestLicense = license;
                            }
                        }
                    }
                }

                if (bestLicense != null)
                {
                    // The serial is written to the options only if LicenseManager accepts it. An
                    // invalid serial falls through to the same error as having no matching
                    // license.
                    if (LicenseManager.IsSerialValid(bestLicense.LicenseSerial))
                    {
                        OptionManager.CurrentOption.RegistrationName = bestLicense.LicenseName;
                        OptionManager.CurrentOption.RegistrationSerial = bestLicense.LicenseSerial;
                        Diagnostics2.Dialogs.ShowInformation(string.Format(Messages.YourXSerialNumberIsNowApplied, AppEnvironment.InstanceName));
                        return true;
                    }
                }
                // Is reached both when no license of the right type exists and when the chosen
                // serial is invalid. The method then returns false.
                Diagnostics2.Dialogs.LogError(Messages.UnableToFindAValidSerialInTheOnlineSerialVault, false);
            }
            catch (Exception ex)
            {
                // Any exception during login, license retrieval or applying the license is logged,
                // and the method returns false.
                Logger.HandleError(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns Unauthorized when login fails and DataNotValid when the data source has no
        /// online backup name. Otherwise it uploads the backup and returns the service's result.
        /// </summary>
        public static RDMOSaveBackupResult SaveBackup(DataSourceBase dataSource, string content, int entryCount, int itemCount, bool manualBackup)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return Daldevel.RemoteDesktopManager.RDMOSaveBackupResult.Unauthorized;
            }

            // The online backup name is the key under which the backup history is stored, so an
            // empty name stops the upload before any work is done.
            if (string.IsNullOrEmpty(dataSource.OnlineBackupDataSourceName))
            {
                return Daldevel.RemoteDesktopManager.RDMOSaveBackupResult.DataNotValid;
            }

            // The content is encoded as UTF-8, which must match the decoding that
            // RestoreBackupConnections relies on when it deserializes the decrypted bytes.
            using (MemoryStream contentStream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                // Compression happens before encryption. RestoreBackupConnections undoes the steps
                // in the opposite order: decrypt first, then decompress.
                using (Stream encryptedStream = CompressAndEncrypt(contentStream))
                {
                    Daldevel.RemoteDesktopManager.Business.Entities.RDMOSaveBackupInfo backupInfo = new Daldevel.RemoteDesktopManager.Business.Entities.RDMOSaveBackupInfo();
                    backupInfo.DataSourceName = dataSource.OnlineBackupDataSourceName;
                    backupInfo.MachineName = Daldevel.Utils.EnvironmentUtils.MachineName;
                    backupInfo.UserName = Daldevel.Utils.EnvironmentUtils.UserName;
                    backupInfo.EntryCount = entryCount;
                    backupInfo.ItemCount = itemCount;
                    backupInfo.ManualBackup = manualBackup;
                    // New backups always start unstarred. StarBackup changes the flag later.
                    backupInfo.Star = false;
                    // The encrypted stream is copied to a byte array before the using blocks
                    // dispose it.
                    return ApiClient.SaveBackupHistory(backupInfo, Daldevel.Utils.StreamUtils.ToArray(encryptedStream));
                }
            }
        }

        /// <summary>
        /// Builds an HTML-ready body: the message is escaped and wrapped by a format entry, the
        /// environment lines are built, and the wrapped message is appended to them with a second
        /// format entry.
        /// </summary>
        public static string BuildSupportMessageBody(string message)
        {
            // The message is HTML-escaped before it is inserted, so markup typed by the user is
            // not passed through as HTML.
            message = string.Format(StringTable.DecodeString(881603), Environment.NewLine, Daldevel.Utils.StringUtils.StringToHtml(message));
            string body = string.Empty;
            // The data source type line is added only when a data source is currently open. With
            // none open, the body starts with the architecture or platform line.
            if (ConnectionService2.CurrentDataSource != null)
            {
                body = StringTable.DecodeString(881644) + ConnectionService2.CurrentDataSource.DataSourceType + Environment.NewLine;
            }

            // The architecture line is added only when there is a process architecture suffix. The
            // platform name and runtime version lines are always added.
            body = body + (string.IsNullOrEmpty(AppInfo.ProcessArchitectureSuffix) ? string.Empty : StringTable.DecodeString(881681) + AppInfo.ProcessArchitectureSuffix + Environment.NewLine) + StringTable.DecodeString(881726) + ProductInfo.Platform.Name + Environment.NewLine + StringTable.DecodeString(881745) + Diagnostics2.RuntimeInfo.Version;
            // The wrapped message is never empty after the format call on the first line, so in
            // practice this branch always runs.
            if (!string.IsNullOrEmpty(message))
            {
                body = string.Format(StringTable.DecodeString(881754), body, Environment.NewLine, message);
            }

            return body;
        }

        /// <summary>
        /// Needs no prior login, since it creates the account. A null account record returns
        /// DataNotValid without a call to the service.
        /// </summary>
        public static RDMOCreateAccountResult CreateAccount(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCreateAccountInfo accountInfo)
        {
            if (accountInfo == null)
            {
                return Daldevel.RemoteDesktopManager.RDMOCreateAccountResult.DataNotValid;
            }

            return ApiClient.CreateAccount(accountInfo);
        }

        /// <summary>
        /// Each of the four delete methods below follows the same pattern: log in with the dialog
        /// source that fits the feature, return Unauthorized on failure, and otherwise map the
        /// client's raw result through ResultMapper.ToDeleteResult.
        /// </summary>
        public static RDMODeleteResult DeleteBackup(string dataSourceName)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return Daldevel.RemoteDesktopManager.RDMODeleteResult.Unauthorized;
            }

            return ResultMapper.ToDeleteResult(ApiClient.DeleteBackup(dataSourceName).Result);
        }

        public static RDMODeleteResult DeleteBackupHistory(string dataSourceName, int backupId)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return Daldevel.RemoteDesktopManager.RDMODeleteResult.Unauthorized;
            }

            return ResultMapper.ToDeleteResult(ApiClient.DeleteBackupHistory(dataSourceName, backupId).Result);
        }

        public static RDMODeleteResult DeleteCustomInstaller(string installerId)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.CustomInstaller))
            {
                return Daldevel.RemoteDesktopManager.RDMODeleteResult.Unauthorized;
            }

            return ResultMapper.ToDeleteResult(ApiClient.DeleteCustomInstaller(installerId).Result);
        }

        public static RDMODeleteResult DeleteUserLicense(string licenseId)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.General))
            {
                return Daldevel.RemoteDesktopManager.RDMODeleteResult.Unauthorized;
            }

            return ResultMapper.ToDeleteResult(ApiClient.DeleteUserLicense(licenseId).Result);
        }

        /// <summary>
        /// Returns a list of zero, one or two attachments. An empty detail or diagnostic text is
        /// skipped rather than sent as an empty file.
        /// </summary>
        public static List<Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment> BuildEmailAttachments(bool includeDataSource, bool includeDiagnostic)
        {
            List<Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment> attachments = new List<Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment>();
            // An exception in either step is logged, and whatever attachments were already added
            // are still returned, so the caller never gets null.
            try
            {
                if (includeDataSource)
                {
                    // Reads the details of the data source that is currently open in
                    // ConnectionService2.
                    string dataSourceDetails = ConfigExporter.GetDataSourceDetails(ConnectionService2.CurrentDataSource);
                    if (!string.IsNullOrEmpty(dataSourceDetails))
                    {
                        byte[] dataSourceBytes = Daldevel.Utils.StringUtils.ToBytes(dataSourceDetails);
                        attachments.Add(new Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment() { Name = StringTable.DecodeString(881886), Bytes = dataSourceBytes });
                    }
                }

                if (includeDiagnostic)
                {
                    string diagnostic = Diagnostics2.DiagnosticReport.Generate();
                    if (!string.IsNullOrEmpty(diagnostic))
                    {
                        byte[] diagnosticBytes = Daldevel.Utils.StringUtils.ToBytes(diagnostic);
                        attachments.Add(new Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment() { Name = StringTable.DecodeString(881919), Bytes = diagnosticBytes });
                    }
                }
            }
            catch (Exception ex)
            {
                // Swallowing the error here means a support request still goes out, just without
                // the attachment that failed.
                Logger.HandleError(ex);
            }

            return attachments;
        }

        /// <summary>
        /// Calls the client directly with no login check. It relies on the client's own callback
        /// through CloudDataSourceAdapter if a session is needed.
        /// </summary>
        public static AccountInfoEntity GetAccountInfo()
        {
            return ApiClient.GetAccountInfo();
        }

        /// <summary>
        /// Returns null rather than an empty array when login fails, so callers must check for
        /// null.
        /// </summary>
        public static string[] GetBackupDataSources()
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return null;
            }

            return ApiClient.GetBackupDataSources();
        }

        /// <summary>
        /// Returns an empty array on login failure, unlike GetBackupDataSources, so callers can
        /// iterate without a null check.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Entities.RDMOBackupHistory[] GetBackupHistory(string dataSourceName)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return new Daldevel.RemoteDesktopManager.Business.Entities.RDMOBackupHistory[0];
            }

            return ApiClient.GetBackupHistory(dataSourceName);
        }

        /// <summary>
        /// Returns null on login failure. The pvm flag chooses between the two installer lists the
        /// client offers.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Entities.RDMOCustomInstaller[] GetCustomInstallers(bool pvm)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.CustomInstaller))
            {
                return null;
            }
            if (pvm)
            {
                return ApiClient.GetCustomInstallersPvm();
            }
            return ApiClient.GetCustomInstallers();
        }

        /// <summary>
        /// Returns an empty array on login failure. As in GetCustomInstallers, the pvm flag picks
        /// which template list is fetched.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Entities.RDMOCustomInstallerTemplate[] GetCustomInstallerTemplates(bool pvm)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.CustomInstaller))
            {
                return new Daldevel.RemoteDesktopManager.Business.Entities.RDMOCustomInstallerTemplate[0];
            }
            if (pvm)
            {
                return ApiClient.GetCustomInstallerTemplatesPvm();
            }
            return ApiClient.GetCustomInstallerTemplates();
        }

        /// <summary>
        /// Used by ApplyOnlineSerial and RefreshFreeEditionLicenses. A failed login yields an empty
        /// array rather than null.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Entities.RDMOUserLicense[] GetUserLicenses()
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.General))
            {
                return new Daldevel.RemoteDesktopManager.Business.Entities.RDMOUserLicense[0];
            }

            return ApiClient.GetUserLicenses();
        }

        /// <summary>
        /// Adds online data sources that are not yet configured to the options and saves them. The
        /// silent flag suppresses every dialog, and askConfirmation adds a yes/no question before
        /// the import.
        /// </summary>
        public static void ImportDataSources(bool askConfirmation, bool silent)
        {
            // In silent mode nothing is attempted without an existing session. Otherwise TryLogin
            // may prompt the user.
            if (!IsLogged)
            {
                if (silent)
                {
                    return;
                }

                if (!TryLogin(false, false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.General))
                {
                    return;
                }
            }

            // GetNewDataSources has already dropped entries that are configured, disabled or
            // outside the free edition's subscription types.
            System.Collections.Generic.List<DataSourceBase> dataSources = GetNewDataSources();
            if (dataSources.Count > 0)
            {
                // The confirmation is asked only when the call is interactive and a confirmation
                // was requested.
                if (!silent & askConfirmation)
                {
                    if (!Diagnostics2.Dialogs.AskYesNo(Messages.DoYouWantToImportTheNewRemoteDesktopManagerOnlineDataSourceConfiguration, true, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        return;
                    }
                }

                // The new sources are added and the options are saved before the data source views
                // are refreshed, so the refresh sees the saved list.
                OptionManager.CurrentOption.DataSourceList.AddRange(dataSources.ToArray());
                OptionManager.SaveOptions(false);
                if (!silent)
                {
                    Diagnostics2.Dialogs.ShowInformation(string.Format(Messages.ImportedXNewDataSources, dataSources.Count));
                }

                // The refresh also runs in silent mode, so the visible data source list updates
                // even without a message.
                Diagnostics2.Dialogs.ConnectionNotifier.RefreshDataSources();
            }
            else if (!askConfirmation && !silent)
            {
                // The "none found" message appears only for a direct interactive import. A
                // confirmation-style call that finds nothing stays quiet.
                Diagnostics2.Dialogs.ShowInformation(Messages.NoDataSourceConfigurationFoundToImport);
            }
        }

        /// <summary>
        /// Returns true at once when a session already exists. Otherwise it resolves the
        /// credentials, logs in, and updates the shared state and options according to the result.
        /// </summary>
        public static bool TryLogin(bool forcePrompt, bool silent, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource source)
        {
            if (IsLogged)
            {
                return true;
            }

            // Clearing the previous login entity keeps a stale success from being used if this
            // attempt throws before the entity is replaced.
            currentLogin = null;
            string password = OptionManager.CurrentOption.RDMOPassword;
            string userName = OptionManager.CurrentOption.RDMOUserName;
            // A password kept from an earlier successful login takes priority over the one stored
            // in the options.
            if (!Daldevel.Utils.StringUtils.IsNullOrEmpty(securePassword))
            {
                password = Daldevel.Utils.StringUtils.FromSecureString(securePassword);
            }

            // Prompts when forced or when no password is known. A true result from
            // PromptCredentials means the dialog was canceled, and the method then returns false.
            if (forcePrompt || string.IsNullOrEmpty(password))
            {
                if (!forcePrompt && !Daldevel.Utils.StringUtils.IsNullOrEmpty(securePassword))
                {
                    password = Daldevel.Utils.StringUtils.FromSecureString(securePassword);
                }
                else if (PromptCredentials(ref userName, ref password, source))
                {
                    // On cancel, nothing in the shared state changes. IsLogged stays false and
                    // securePassword keeps its previous value.
                    return false;
                }
            }

            // A silent login calls the client directly. Otherwise LoginWithProgress shows a wait
            // dialog while the same call runs.
            if (silent)
            {
                currentLogin = ApiClient.Login(userName, password, null);
            }
            else
            {
                currentLogin = LoginWithProgress(userName, password);
            }

            // Server messages are shown even when the login failed, because ShowLoginMessages only
            // needs a non-null entity with messages.
            ShowLoginMessages(currentLogin);
            // A null login entity is treated as LoginError, so the failure branch clears the
            // stored password.
            RDMOLoginResult loginResult = RDMOLoginResult.LoginError;
            if (currentLogin != null)
            {
                loginResult = currentLogin.Result;
            }

            if (loginResult == RDMOLoginResult.Success)
            {
                IsLogged = true;
                // The password that worked is kept in memory for the session, whichever source it
                // came from.
                securePassword = Daldevel.Utils.StringUtils.ToSecureString(password);
                // The plain password is stored in the options only when automatic sign-in is on.
                // Otherwise the stored copy is cleared to an empty string.
                if (OptionManager.CurrentOption.RDMOAutomaticSignIn)
                {
                    OptionManager.CurrentOption.RDMOPassword = password;
                }
                else
                
                {
                    OptionManager.CurrentOption.RDMOPassword = string.Empty;
                }

                // Hands the successful login entity to the client so that its session header goes
                // with later requests.
                ApiClient.PersistHeader(currentLogin);
                return true;
            }
            else
            
            {
                // A failed login clears the in-memory password and the stored one, so the next
                // attempt has to prompt.
                IsLogged = false;
                securePassword = null;
                OptionManager.CurrentOption.RDMOPassword = null;
                // The dialog appears only when a UI is available and the call was not silent. The
                // log entry below is written in every failure case.
                if (Diagnostics2.Dialogs.IsUiAvailable && !silent)
                {
                    Diagnostics2.Dialogs.LogError(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
                }

                // The log line combines the user-facing message with the raw login result, for
                // example a null entity shows as LoginError.
                Logger.HandleError(string.Format(StringTable.DecodeString(881950), Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, loginResult), Daldevel.RemoteDesktopManager.DebugLevel.Error, false);
                return false;
            }
        }

        /// <summary>
        /// Delegates to the Dispatcher, which owns how and where the login form is shown.
        /// </summary>
        public static void ShowLoginForm(bool forcePrompt, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource source)
        {
            Dispatcher.ShowLoginForm(forcePrompt, source);
        }

        /// <summary>
        /// Ends the session locally. When clearPassword is false, securePassword survives, so the
        /// next TryLogin can sign in again without a prompt.
        /// </summary>
        public static void LogOffOnline(bool clearPassword)
        {
            IsLogged = false;
            // Only a client that already exists is reset. Logging off never creates one.
            if (apiClient != null)
            {
                apiClient.ResetWebClient();
            }
            if (clearPassword)
            {
                securePassword = null;
            }
        }

        /// <summary>
        /// Sends a support request with a subject made from the product name, the caller's subject
        /// and the dialog's subject. Holding Control skips the dialog and builds both attachments.
        /// </summary>
        public static bool SendSupportRequest(string subject)
        {
            // Control is read from the current AppKit modifier flags at the moment of the call.
            bool showDialog = !IsControlKeyPressed();
            SupportInfo supportInfo = null;
            System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment> attachments;
            if (showDialog)
            {
                supportInfo = CreateSupportInfo();
                if (!PromptSupportRequest(ref supportInfo, out attachments))
                {
                    return false;
                }
            }
            else

            {
                // Without the dialog supportInfo stays null, so the check inside the busy scope
                // returns false and no message is sent.
                attachments = BuildEmailAttachments(true, true);
            }
            // BusyScope wraps the send in a using block, so its Dispose runs on every exit,
            // including the early return.
            using (new BusyScope())
            {
                if (supportInfo == null)
                {
                    return false;
                }
                string productName = AppEnvironment.InstanceName;

                // When the application info is an EditionNames instance, a fixed decoded product
                // name replaces the instance name.
                if (AppEnvironment.AppInfo is EditionNames) {
                    productName = StringTable.DecodeString(20745);
                }
                // The subject joins the product name, a decoded separator, the caller's subject,
                // another decoded separator and the dialog subject, in that order.
                subject = productName + StringTable.DecodeString(1181) + subject + StringTable.DecodeString(851456) + supportInfo.Subject;
                ApiClient.SendSupportMessage(supportInfo.CompanyName, supportInfo.Email, subject, supportInfo.Message, string.Empty, string.Empty, attachments);
            }

            return true;
        }

        /// <summary>
        /// Shows each server message that came with a login. Three message codes become
        /// notifications, and the rest are shown by priority.
        /// </summary>
        public static void ShowLoginMessages(Daldevel.RemoteDesktopManager.Business.Entities.RDMOLoginEntity loginEntity)
        {
            if (loginEntity == null || loginEntity.Messages == null)
            {
                return;
            }

            foreach (Daldevel.RemoteDesktopManager.Business.Entities.RDMOMessage message in loginEntity.Messages)
            {
                // Changes of location, account data or license are informational and appear as
                // non-blocking notifications whatever their priority.
                if (message.Code == Daldevel.RemoteDesktopManager.RDMOMessageCode.LocationChanged || message.Code == Daldevel.RemoteDesktopManager.RDMOMessageCode.AccountDataUpdated || message.Code == Daldevel.RemoteDesktopManager.RDMOMessageCode.LicenseUpdated)
                {
                    Diagnostics2.Dialogs.ShowNotification(message.Message);
                }
                else
                {
                    // Error priority goes to LogError. Every other priority, including unknown
                    // values, gets a plain message.
                    switch (message.Priority)
                    {
                        case Daldevel.RemoteDesktopManager.RDMOMessagePriority.Error:
                            {
                                Diagnostics2.Dialogs.LogError(message.Message, false);
                                break;
                            }
                        default:
                            Diagnostics2.Dialogs.ShowMessage(message.Message);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null on login failure. Otherwise it downloads the stored bytes, decrypts and
        /// decompresses them, and deserializes the result as a connection array.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Connection[] RestoreBackupConnections(string dataSourceName, int backupId)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return null;
            }

            // If decryption fails, DecryptAndDecompress returns an empty array, and the `as` cast
            // gives null when the deserialized object is not a connection array.
            return ObjectSerializer.Deserialize(DecryptAndDecompress(ApiClient.RestoreBackupHistory(dataSourceName, backupId)), typeof(Daldevel.RemoteDesktopManager.Business.Connection[]), false) as Daldevel.RemoteDesktopManager.Business.Connection[];
        }

        /// <summary>
        /// Maps the client's result to two outcomes: Success only for a successful save, and
        /// DataNotValid for a null input or any other result.
        /// </summary>
        public static RDMOSaveAccountResult SaveAccount(SaveAccountInfoEntity accountInfo)
        {
            if (accountInfo == null)
            {
                return RDMOSaveAccountResult.DataNotValid;
            }

            if (ApiClient.SaveAccount(accountInfo).Result == Daldevel.RemoteDesktopManager.SaveResult.Success)
            {
                return RDMOSaveAccountResult.Success;
            }

            return RDMOSaveAccountResult.DataNotValid;
        }

        /// <summary>
        /// Returns DataNotValid when login fails, the same value used for invalid data, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public static RDMOSaveBackupResult SaveBackupNote(string dataSourceName, int backupId, string note)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return Daldevel.RemoteDesktopManager.RDMOSaveBackupResult.DataNotValid;
            }

            return ApiClient.SaveBackupHistoryNote(dataSourceName, backupId, note);
        }

        /// <summary>
        /// Returns Error when login fails. Otherwise it maps the raw save result of the license
        /// upload.
        /// </summary>
        public static RDMOSaveResult SaveUserLicense(Daldevel.RemoteDesktopManager.Business.Entities.RDMOUserLicense license)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.General))
            {
                return Daldevel.RemoteDesktopManager.RDMOSaveResult.Error;
            }

            return ResultMapper.ToSaveResult(ApiClient.SaveUserLicense(license).Result);
        }

        /// <summary>
        /// Builds an error report after the user confirms the report dialog. The subject carries
        /// the instance name, the edition, the version, the architecture and a trial marker.
        /// </summary>
        public static bool SendErrorReport(string errorMessage, string details)
        {
            SupportInfo supportInfo = CreateSupportInfo();
            if (!PromptErrorReport(ref supportInfo))
            {
                return false;
            }
            // The diagnostic section is included only if the ErrorIncludeDiagnostic option is on.
            string report = ExceptionHelper.BuildErrorReport(errorMessage, OptionManager.CurrentOption.ErrorIncludeDiagnostic, details);
            string architecture = AppInfo.ProcessArchitectureSuffix;
            // With no architecture suffix, a decoded default entry is used. Otherwise the suffix
            // gets the usual separator in front.
            if (string.IsNullOrEmpty(architecture))
            {
                architecture = StringTable.DecodeString(881981);
            }
            else

            {
                architecture = StringTable.DecodeString(1181) + architecture;
            }
            string trialSuffix = string.Empty;
            // The trial marker is added to the subject only while the license is a trial.
            // Otherwise the suffix stays empty.
            if (LicenseManager.IsTrial)
            {
                trialSuffix = StringTable.DecodeString(881996);
            }

            string subject = BuildErrorReportSubject(architecture, trialSuffix);
            ApiClient.SendErrorMessage(supportInfo.CompanyName, supportInfo.Email, supportInfo.Message, report, subject);
            return true;
        }

        /// <summary>
        /// Sends one GET request to register the serial with the account details, and maps the
        /// response text to a ValidateLicenseOnlineResult.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.ValidateLicenseOnlineResult ValidateLicenseOnline(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCreateAccountInfo accountInfo, string serial)
        {
            try
            {
                // The same format entry is used for the request timestamp and, when the user opts
                // in, for the newsletter value.
                string systemDateTimeFormat = DateTime.Now.ToString(StringTable.DecodeString(882015));
                string registerUrl = StringTable.DecodeString(882036);
                if (AppEnvironment.IsSecondaryApplicationType)
                {
                    registerUrl = StringTable.DecodeString(882049);
                }

                string operationType = StringTable.DecodeString(882062);
                if (AppEnvironment.IsSecondaryApplicationType) {
                    operationType = StringTable.DecodeString(882087);
                }
                // Opting in sends the timestamp as the newsletter value with optOut false. Opting
                // out sends a null newsletter with optOut true.
                string newsletter = null;
                bool? optOut = null;
                if (accountInfo.Newsletter)
                {
                    newsletter = systemDateTimeFormat;
                    optOut = false;
                }
                else
                {
                    optOut = true;
                }

                // Each free-text field goes through EscapeValue, so null fields become empty
                // parameters and special characters are percent-encoded.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format(StringTable.DecodeString(882112), registerUrl, systemDateTimeFormat, EscapeValue(accountInfo.Email), EscapeValue(accountInfo.CompanyName), EscapeValue(accountInfo.FirstName), EscapeValue(accountInfo.LastName), EscapeValue(accountInfo.Address), EscapeValue(accountInfo.CountryCode), EscapeValue(accountInfo.CountryName), newsletter, optOut, operationType, EscapeValue(serial), OptionManager.CurrentOptionExtension.UUID));
                
                // KeepAlive is turned off, so the connection is not kept open after this single
                // request.
                httpWebRequest.KeepAlive = false;
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        if (responseStream != null)
                        {
                            using (StreamReader reader = new StreamReader(responseStream))
                            {
                                string responseText = reader.ReadToEnd();
                                // Only the first of the three known responses marks the UUID as
                                // registered. The other two map to their results without changing
                                // the options.
                                if (responseText == StringTable.DecodeString(882512))
                                {
                                    OptionManager.CurrentOptionExtension.UUIDRegistered = true;
                                    return Daldevel.RemoteDesktopManager.ValidateLicenseOnlineResult.Success;
                                }
                                else
                                {
                                    if (responseText == StringTable.DecodeString(882519))
                                    {
                                        return Daldevel.RemoteDesktopManager.ValidateLicenseOnlineResult.SuccessAlready;
                                    }
                                    else
                                    {
                                        if (responseText == StringTable.DecodeString(882544))
                                        {
                                            return Daldevel.RemoteDesktopManager.ValidateLicenseOnlineResult.ExistsAlready;
                                        }
                                    }

                                }
                            }
                        }

                        // Is returned for a null response stream and for any response text that is
                        // not one of the three known values.
                        return Daldevel.RemoteDesktopManager.ValidateLicenseOnlineResult.InternalError;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return Daldevel.RemoteDesktopManager.ValidateLicenseOnlineResult.Success;
            }
        }

        /// <summary>
        /// Registers the standard edition with one GET request. It also sends company size and
        /// market, which ValidateLicenseOnline does not send.
        /// </summary>
        public static void RegisterStandardEdition(Daldevel.RemoteDesktopManager.Business.Entities.RDMOCreateAccountInfo accountInfo)
        {
            try
            {
                string systemDateTimeFormat = DateTime.Now.ToString(StringTable.DecodeString(882015));
                string registerUrl = StringTable.DecodeString(882571);
                if (AppEnvironment.IsSecondaryApplicationType)
                {
                    registerUrl = StringTable.DecodeString(882586);
                }

                // The newsletter and optOut values follow the same rule as in
                // ValidateLicenseOnline.
                string newsletter = null;
                bool? optOut = null;
                if (accountInfo.Newsletter)
                {
                    newsletter = systemDateTimeFormat;
                    optOut = false;
                }
                else
                {
                    optOut = true;
                }

                // SendRegistrationRequest logs its own exceptions and returns false, so a failed
                // request reaches this branch instead of the catch below.
                if (!SendRegistrationRequest(string.Format(StringTable.DecodeString(882601), registerUrl, systemDateTimeFormat, EscapeValue(accountInfo.Email), EscapeValue(accountInfo.CompanyName), EscapeValue(accountInfo.FirstName), EscapeValue(accountInfo.LastName), EscapeValue(accountInfo.Address), EscapeValue(accountInfo.CompanySize), EscapeValue(accountInfo.Market), EscapeValue(accountInfo.CountryCode), EscapeValue(accountInfo.CountryName), newsletter, optOut, OptionManager.CurrentOptionExtension.UUID)))
                {
                    Logger.IsRetryable(Messages.UnableToRegisterStandardEdition);
                }

                OptionManager.CurrentOptionExtension.UUIDRegistered = true;
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
        }

        /// <summary>
        /// Sends the UUID with a timestamp to a registration URL. The response body is read but its
        /// content is not checked.
        /// </summary>
        public static void RegisterUuidOnline()
        {
            try
            {
                string systemDateTimeFormat = DateTime.Now.ToString(StringTable.DecodeString(882015));
                string registerUrl = StringTable.DecodeString(883043);
                if (AppEnvironment.IsSecondaryApplicationType)
                {
                    registerUrl = StringTable.DecodeString(883060);
                }

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format(StringTable.DecodeString(883077), registerUrl, systemDateTimeFormat, OptionManager.CurrentOptionExtension.UUID));
                httpWebRequest.KeepAlive = false;
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        if (responseStream != null)
                        {
                            using (StreamReader reader = new StreamReader(responseStream))
                            {
                                // The body is read in full and discarded, and only reaching this
                                // point counts.
                                reader.ReadToEnd();
                            }
                        }
                    }

                    // The flag is set only after a response was received, whatever its body said.
                    OptionManager.CurrentOptionExtension.UUIDRegistered = true;
                }
            }
            catch (Exception ex)
            {
                OptionManager.CurrentOptionExtension.UUIDRegistered = true;
                Logger.HandleError(ex);
            }
        }

        /// <summary>
        /// Sends a formatted support message. Holding Control copies the content to the clipboard
        /// instead, and Shift removes one decoded substring from the content first.
        /// </summary>
        public static bool SendFormattedSupportMessage(string content, string defaultMessage = null)
        {
            bool showDialog = !IsControlKeyPressed();
            // Shift is checked before the dialog is shown, so the substring is removed even in the
            // clipboard case.
            if (IsShiftKeyPressed())
            {
                content = content.Replace(StringTable.DecodeString(883204), string.Empty);
            }

            SupportInfo supportInfo = null;
            // The dialog is skipped when Control is held, and supportInfo then stays null. This is
            // fine because that path returns before supportInfo is used.
            if (showDialog)
            {
                supportInfo = CreateSupportInfo();
                if (!PromptSupportMessage(ref supportInfo, defaultMessage))
                {
                    return false;
                }
            }

            using (new BusyScope())
            {
                string formattedContent = content;
                // If the content is not well-formed XML, the parse throws, the error is ignored,
                // and the content is kept as it was. Valid XML is reindented by XDocument.
                try
                {
                    formattedContent = System.Xml.Linq.XDocument.Parse(content).ToString();
                }
                catch
                {
                }
                // In the Control path the formatted content goes to the clipboard and the method
                // returns false, because no message was sent.
                if (!showDialog)
                {
                    ClipboardService.SetClipboardText(formattedContent);
                    return false;
                }
                // The same wrapping and HTML escaping as in BuildSupportMessageBody, applied to
                // the formatted content.
                formattedContent = string.Format(StringTable.DecodeString(881603), Environment.NewLine, Daldevel.Utils.StringUtils.StringToHtml(formattedContent));
                string architecture = AppInfo.ProcessArchitectureSuffix;
                if (!string.IsNullOrEmpty(architecture))
                {
                    architecture = StringTable.DecodeString(1181) + architecture;
                }

                // The product details line is built the same way as in SendSupportMessage:
                // instance, trimmed edition, version, and the architecture with its separator.
                string productDetails = AppEnvironment.InstanceName + StringTable.DecodeString(1181) + EditionLine.Trim() + Environment.NewLine + StringTable.DecodeString(883291) + AppInfo.BundleVersion + architecture;
                string body = string.Empty;
                if (ConnectionService2.CurrentDataSource != null) {
                    body = StringTable.DecodeString(881644) + ConnectionService2.CurrentDataSource.DataSourceType + Environment.NewLine;
                }
                    // Repeats the environment lines of BuildSupportMessageBody, so a change to one
                    // body layout has to be copied to the other.
                    body = body + (string.IsNullOrEmpty(AppInfo.ProcessArchitectureSuffix) ? string.Empty : StringTable.DecodeString(881681) + AppInfo.ProcessArchitectureSuffix + Environment.NewLine) + StringTable.DecodeString(881726) + ProductInfo.Platform.Name + Environment.NewLine + StringTable.DecodeString(881745) + Diagnostics2.RuntimeInfo.Version;
                if (!string.IsNullOrEmpty(formattedContent))
                {
                    body = string.Format(StringTable.DecodeString(881754), body, Environment.NewLine, formattedContent);
                }

                // The subject is fixed: the instance name plus a decoded suffix. It does not use
                // the dialog's subject.
                string subject = AppEnvironment.InstanceName + StringTable.DecodeString(883310);
                ApiClient.SendSupportMessage(supportInfo.CompanyName, supportInfo.Email, subject, supportInfo.Message, body, productDetails, null);
            }
            return true;
        }

        /// <summary>
        /// Control copies the raw message to the clipboard and returns false without a dialog.
        /// Otherwise the message is sent with the body and product details built below.
        /// </summary>
        public static bool SendSupportMessage(string subject, string message, bool allowAttachments = true, System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment> attachments = null)
        {
            // Returning false here tells the caller that nothing was sent, even though the
            // clipboard was filled.
            if (IsControlKeyPressed())
            {
                ClipboardService.SetClipboardText(message);
                return false;
            }
            SupportInfo supportInfo = CreateSupportInfo();
            if (!PromptSupportEmail(ref supportInfo, allowAttachments, message))
            {
                return false;
            }
            using (new BusyScope())
            {
                string body = BuildSupportMessageBody(message);
                string architecture = AppInfo.ProcessArchitectureSuffix;
                if (!string.IsNullOrEmpty(architecture))
                {
                    architecture = StringTable.DecodeString(1181) + architecture;
                }

                string productDetails = AppEnvironment.InstanceName + StringTable.DecodeString(1181) + EditionLine.Trim() + Environment.NewLine + StringTable.DecodeString(883291) + AppInfo.BundleVersion + architecture;
                // An empty subject is replaced by a decoded default before the instance name is
                // added in front.
                if (string.IsNullOrEmpty(subject))
                {
                    subject = StringTable.DecodeString(883347);
                }

                // Here the subject is the instance name, a decoded separator and the subject, with
                // no edition or dialog subject.
                subject = AppEnvironment.InstanceName + StringTable.DecodeString(851456) + subject;
                ApiClient.SendSupportMessage(supportInfo.CompanyName, supportInfo.Email, subject, supportInfo.Message, body, productDetails, attachments);
            }

            return true;
        }

        /// <summary>
        /// Casts by numeric value, so SaveResult and RDMOSaveResult must keep matching values for
        /// the right message to show.
        /// </summary>
        public static void ShowSaveResultMessage(Daldevel.RemoteDesktopManager.SaveResult result, string details)
        {
            ShowSaveResultMessage((Daldevel.RemoteDesktopManager.RDMOSaveResult)result, details);
        }

        /// <summary>
        /// Shows one error message per failure result. Results without a case, such as a success,
        /// show nothing.
        /// </summary>
        public static void ShowSaveResultMessage(RDMOSaveResult result, string details)
        {
            // Error goes to LogError. The other listed results are shown with ShowError, each with
            // the optional details appended.
            switch (result)
            {
                case Daldevel.RemoteDesktopManager.RDMOSaveResult.Error:
                    Diagnostics2.Dialogs.LogError(AppendDetails(Messages.UnableToSaveEntry, details), false);
                    break;
                case Daldevel.RemoteDesktopManager.RDMOSaveResult.PermissionDenied:
                    Diagnostics2.Dialogs.ShowError(AppendDetails(Messages.UnableToSaveAccessDenied, details), false);
                    break;
                case Daldevel.RemoteDesktopManager.RDMOSaveResult.InvalidData:
                    Diagnostics2.Dialogs.ShowError(AppendDetails(Messages.UnableToSaveInvalidData, details), false);
                    break;
                case Daldevel.RemoteDesktopManager.RDMOSaveResult.AlreadyExists:
                    Diagnostics2.Dialogs.ShowError(AppendDetails(Messages.UnableToSaveAlreadyExists, details), false);
                    break;
                case Daldevel.RemoteDesktopManager.RDMOSaveResult.ReachLimitSession:
                    Diagnostics2.Dialogs.ShowError(AppendDetails(Messages.UnableToAddTheSessionYouHaveReachedTheMaximumAllowedForYourSubscription, details), false);
                    break;
                case Daldevel.RemoteDesktopManager.RDMOSaveResult.NotFound:
                    Diagnostics2.Dialogs.ShowError(AppendDetails(Messages.UnableToSaveNotFound, details), false);
                    break;
                case Daldevel.RemoteDesktopManager.RDMOSaveResult.LicenseExpired:
                    Diagnostics2.Dialogs.ShowError(AppendDetails(Messages.UnableToSaveLicenseExpired, details), false);
                    break;
            }
            return;
        }

        /// <summary>
        /// Returns DataNotValid on login failure, as SaveBackupNote does. Otherwise it sets or
        /// clears the backup's star flag.
        /// </summary>
        public static RDMOSaveBackupResult StarBackup(string dataSourceName, int backupId, bool star)
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.BackupContainer))
            {
                return Daldevel.RemoteDesktopManager.RDMOSaveBackupResult.DataNotValid;
            }

            return ApiClient.StarBackupHistory(dataSourceName, backupId, star);
        }

        /// <summary>
        /// Removes local online sources that no longer exist on the server and adds new ones. It
        /// saves and refreshes only if either step changed the list.
        /// </summary>
        public static void SyncDataSources()
        {
            // The non-short-circuit | makes AddNewDataSources run even when
            // RemoveDeletedDataSources already returned true. With ||, new sources would be
            // skipped whenever something was removed.
            if (!(RemoveDeletedDataSources() | AddNewDataSources()))
            {
                return;
            }

            OptionManager.SaveOptions(false);
            // The refresh delegate is created once and cached in RefreshAction, then run on the UI
            // thread through the Dispatcher.
            Dispatcher.RunOnUiThread(RefreshCallbacks.RefreshAction ?? (RefreshCallbacks.RefreshAction = new System.Action(RefreshCallbacks.Instance.RunRefresh)), false);
        }

        /// <summary>
        /// Does nothing unless RDMOSyncDataSources is enabled in the options.
        /// </summary>
        public static void SyncDataSourcesIfEnabled()
        {
            if (!OptionManager.CurrentOption.RDMOSyncDataSources)
            {
                return;
            }
            SyncDataSources();
        }

        /// <summary>
        /// Maps four product types to their matching subscription types. Every other value,
        /// including ones added later, becomes Premium.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.RDMOSubscriptionType ToSubscriptionType(Daldevel.RemoteDesktopManager.SubscriptionProductType productType)
        {
            switch (productType)
            {
                case Daldevel.RemoteDesktopManager.SubscriptionProductType.Corporate:
                    return Daldevel.RemoteDesktopManager.RDMOSubscriptionType.Corporate;
                case Daldevel.RemoteDesktopManager.SubscriptionProductType.EducationPopular:
                    return Daldevel.RemoteDesktopManager.RDMOSubscriptionType.EducationPopular;
                case Daldevel.RemoteDesktopManager.SubscriptionProductType.EducationUniversity:
                    return Daldevel.RemoteDesktopManager.RDMOSubscriptionType.EducationUniversity;
                case Daldevel.RemoteDesktopManager.SubscriptionProductType.EducationDistrict:
                    return Daldevel.RemoteDesktopManager.RDMOSubscriptionType.EducationDistrict;
                default:
                    return Daldevel.RemoteDesktopManager.RDMOSubscriptionType.Premium;
            }
        }

        /// <summary>
        /// Returns false if the login fails. Otherwise it fetches the licenses, discards them, and
        /// returns true.
        /// </summary>
        private static bool RefreshFreeEditionLicenses()
        {
            if (!EnsureLoggedIn(false, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.General))
            {
                return false;
            }
            GetUserLicenses();
            return true;
        }

        /// <summary>
        /// Adds the details after a decoded separator only when they are non-empty. Otherwise the
        /// message is returned unchanged.
        /// </summary>
        private static string AppendDetails(string message, string details)
        {
            string text = message;
            if (!string.IsNullOrEmpty(details))
            {
                text = text + StringTable.DecodeString(48177) + details;
            }

            return text;
        }

        /// <summary>
        /// New sources point at the current server URL, are keyed by the online ID as a string,
        /// prompt for the password, and keep the user name fixed.
        /// </summary>
        private static DataSourceBase CreateDataSource(Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo dataSourceInfo, string userName)
        {
            return new Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource() { Server = ServerUrl, UserName = userName, DataSourceID = dataSourceInfo.ID.ToString(), DataSourceName = dataSourceInfo.Name, Name = dataSourceInfo.Name, PromptForPassword = true, PromptForUserName = false };
        }

        /// <summary>
        /// Matches by ID with a case-insensitive invariant comparison. A null list counts as no
        /// match, so RemoveDeletedDataSources then marks every online source of the current user as
        /// removed.
        /// </summary>
        private static bool ExistsOnline(Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource dataSource, System.Collections.Generic.IEnumerable<Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo> dataSourceInfos)
        {
            if (dataSourceInfos == null)
            {
                return false;
            }

            foreach (Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo dataSourceInfo in dataSourceInfos)
            {
                if (string.Equals(dataSourceInfo.ID.ToString(), dataSource.DataSourceID, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Logs in only when there is no session. It then notifies the connection notifier on every
        /// successful return, including when already logged in.
        /// </summary>
        private static bool EnsureLoggedIn(bool silent, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource source)
        {
            if (!IsLogged)
            {
                if (!TryLogin(false, silent, source))
                {
                    return false;
                }
            }

            Diagnostics2.Dialogs.ConnectionNotifier.NotifyConnected();
            return true;
        }

        /// <summary>
        /// Returns object because the result is passed straight into string.Format arguments. Null
        /// or empty gives an empty string, and anything else is percent-encoded with
        /// Uri.EscapeDataString.
        /// </summary>
        private static object EscapeValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return System.Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Returns true only when the whole response body equals the decoded success text. A null
        /// stream, any other text or an exception gives false.
        /// </summary>
        private static bool SendRegistrationRequest(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        if (responseStream != null)
                        {
                            using (StreamReader reader = new StreamReader(responseStream))
                            {
                                // The comparison is exact and case-sensitive, so even trailing
                                // whitespace in the response makes it fail.
                                if (reader.ReadToEnd() == StringTable.DecodeString(882512))
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return false;
            }
        }

        /// <summary>
        /// A source counts as configured only if it is an online source with the same user name,
        /// the same server URL and the same ID, where the ID is compared in upper case.
        /// </summary>
        private static bool IsAlreadyConfigured(Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo dataSourceInfo)
        {
            foreach (DataSourceBase dataSource in DataSourceManager.DataSources)
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource onlineDataSource = dataSource as Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource;
                if (onlineDataSource != null)
                {
                    if (onlineDataSource.UserName == CurrentUserName)
                    {
                        if (onlineDataSource.Server == ServerUrl)
                        
                        {
                            // Upper-casing both IDs makes the match independent of case, for
                            // example an ID stored in lower case still matches.
                            if (onlineDataSource.DataSourceID.ToUpper() == dataSourceInfo.ID.ToString().ToUpper())
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The same decoded entry is used by CompressAndEncrypt and DecryptAndDecompress, so
        /// changing it makes older backups unreadable.
        /// </summary>
        private static string GetBackupKey()
        {
            return StringTable.DecodeString(883362);
        }

        /// <summary>
        /// Builds the support contact details from the options. A logged-in user's email replaces
        /// the stored one and is locked in the dialog.
        /// </summary>
        private static SupportInfo CreateSupportInfo()
        {
            SupportInfo supportInfo = new SupportInfo();
            supportInfo.Email = OptionManager.CurrentOption.ErrorEmail;
            supportInfo.CompanyName = OptionManager.CurrentOption.ErrorCompany;
            supportInfo.Name = OptionManager.CurrentOption.ErrorName;
            // Email precedence when logged in: the session user name, locked. Otherwise:
            // ErrorEmail if set, then RegistrationEmail, then StandardRegistrationEmail, then the
            // online user name.
            if (IsLogged)
            {
                supportInfo.Email = CurrentUserName;
                supportInfo.LockedEmail = true;
            }
            else if (string.IsNullOrEmpty(OptionManager.CurrentOption.ErrorEmail))
            {
                if (string.IsNullOrEmpty(OptionManager.CurrentOption.RegistrationEmail))
                {
                    if (string.IsNullOrEmpty(OptionManager.CurrentOption.StandardRegistrationEmail))
                    {
                        supportInfo.Email = OptionManager.CurrentOption.RDMOUserName;
                    }
                    else

                    {
                        supportInfo.Email = OptionManager.CurrentOption.StandardRegistrationEmail;
                    }
                }
                else
                
                {
                    supportInfo.Email = OptionManager.CurrentOption.RegistrationEmail;
                }
            }

            // If no error reporting name was saved, the registration name is used, even when that
            // is empty too.
            if (string.IsNullOrEmpty(OptionManager.CurrentOption.ErrorName))
            {
                supportInfo.Name = OptionManager.CurrentOption.RegistrationName;
            }

            return supportInfo;
        }

        /// <summary>
        /// Fetches the online data source list with the current credentials and turns each usable
        /// entry into a new local data source. The caller must be logged in, or both credentials
        /// are null.
        /// </summary>
        private static System.Collections.Generic.List<DataSourceBase> GetNewDataSources()
        {
            Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo[] onlineDataSources = ApiClient.GetDataSources(CurrentUserName, CurrentPassword);
            System.Collections.Generic.List<DataSourceBase> dataSources = new System.Collections.Generic.List<DataSourceBase>();
            foreach (Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo dataSourceInfo in onlineDataSources)
            {
                OnlineAccountService.DataSourceFilter filter = new OnlineAccountService.DataSourceFilter();
                filter.DataSourceInfo = dataSourceInfo;
                // Skips sources that are already configured locally and sources that are disabled
                // on the server.
                if (IsAlreadyConfigured(filter.DataSourceInfo) || !filter.DataSourceInfo.IsEnabled)
                {
                    continue;
                }

                // A free edition imports only sources whose subscription type is in
                // FreeEditionSubscriptionTypes. For example, a Corporate source passes, while an
                // EducationUniversity source is skipped.
                if (LicenseManager.IsFreeEdition && !System.Array.Exists(FreeEditionSubscriptionTypes, filter.MatchesSubscription))
                {
                    continue;
                }

                DataSourceBase dataSource = CreateDataSource(filter.DataSourceInfo, CurrentUserName);
                Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource onlineDataSource = dataSource as Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource;
                if (onlineDataSource != null)
                {
                    // CreateDataSource always builds an online connection source, so this cast
                    // succeeds, and the mapped subscription type is set before the source is
                    // added.
                    onlineDataSource.SubscriptionType = ToSubscriptionType(filter.DataSourceInfo.SubscriptionType);
                }

                dataSources.Add(dataSource);
                Logger.LogInfo(StringTable.DecodeString(883439) + filter.DataSourceInfo.Name);
            }

            return dataSources;
        }

        /// <summary>
        /// The caller owns the returned encrypted stream, which SaveBackup disposes with its using
        /// block.
        /// </summary>
        private static System.IO.Stream CompressAndEncrypt(System.IO.Stream stream)
        {
            using (System.IO.Stream compressedStream = Daldevel.Utils.StreamUtils.GetCompressedGZipStream(stream))
            {
                // The compressed stream is disposed as soon as EncryptStream returns, so the
                // returned stream must not read from it afterwards.
                return StringCipher.EncryptStream(compressedStream, GetBackupKey());
            }
        }

        /// <summary>
        /// Returns true only when at least one new source was added to the options. It does not
        /// save, because SyncDataSources does that.
        /// </summary>
        private static bool AddNewDataSources()
        {
            if (!IsLogged)
            {
                return false;
            }

            System.Collections.Generic.List<DataSourceBase> dataSources = GetNewDataSources();
            // An empty result leaves the list untouched and reports no change.
            if (dataSources.Count <= 0)
            {
                return false;
            }

            OptionManager.CurrentOption.DataSourceList.AddRange(dataSources.ToArray());
            return true;
        }

        /// <summary>
        /// Removes local online sources of the current user whose IDs are no longer in the server
        /// list, and returns true if any were removed.
        /// </summary>
        private static bool RemoveDeletedDataSources()
        {
            if (!IsLogged)
            {
                return false;
            }

            Daldevel.RemoteDesktopManager.Business.Entities.RDMODataSourceInfo[] onlineDataSources = ApiClient.GetDataSources(CurrentUserName, CurrentPassword);
            System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource> removedDataSources = new System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource>();
            foreach (DataSourceBase dataSource in OptionManager.CurrentOption.DataSourceList)
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource onlineDataSource = dataSource as Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource;
                // Only online sources belonging to the current user name are candidates. Sources
                // of other accounts are never removed here.
                if (onlineDataSource != null && onlineDataSource.UserName == CurrentUserName && !ExistsOnline(onlineDataSource, onlineDataSources))
                {
                    removedDataSources.Add(onlineDataSource);
                }
            }

            if (removedDataSources.Count <= 0)
            {
                return false;
            }

            // Removal runs in a second loop so that the data source list is not changed while the
            // first loop enumerates it.
            foreach (Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource removedDataSource in removedDataSources)
            {
                OptionManager.CurrentOption.DataSourceList.Remove(removedDataSource);
                Logger.LogInfo(StringTable.DecodeString(883536) + removedDataSource.Name);
            }

            return true;
        }

        /// <summary>
        /// Reverses CompressAndEncrypt. Null or empty input is returned unchanged, a decryption
        /// failure shows an error and returns an empty array, and otherwise the bytes are
        /// decompressed.
        /// </summary>
        private static byte[] DecryptAndDecompress(byte[] data)
        {
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(data))
            {
                return data;
            }

            data = StringCipher.DecryptBytes(data, GetBackupKey());
            // A null from the decryption is treated as a failure, so the decompression step never
            // sees null.
            if (data == null)
            {
                Diagnostics2.Dialogs.LogError(Messages.UnableToDecryptTheData, false);
                return new byte[0];
            }
            using (MemoryStream stream = new MemoryStream(data))
            {
                stream.Position = 0;
                // The decompressed stream is read to the end into a new array before both streams
                // are disposed.
                using (Stream uncompressedStream = Daldevel.Utils.StreamUtils.GetUncompressedGZipStream(stream))
                {
                    return Daldevel.Utils.StreamUtils.ToArray(uncompressedStream);
                }
            }
        }

        /// <summary>
        /// Runs the login inside a wait-progress dialog and returns the entity that LoginRequest
        /// captured. If the action never sets it, the result stays null.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.Entities.RDMOLoginEntity LoginWithProgress(string userName, string password)
        {
            OnlineAccountService.LoginRequest request = new OnlineAccountService.LoginRequest();
            request.UserName = userName;
            request.Password = password;
            request.LoginResult = null;
            Diagnostics2.Dialogs.ShowWaitProgress
                (
                   Messages.ConnectingToRemoteDesktopManagerOnline,
                   new System.Action(request.ExecuteLogin),
                   null
                );
            return request.LoginResult;
        }

        /// <summary>
        /// The subject is built from the instance name, a Unix marker on Unix platforms, a
        /// separator, the edition line, the formatted bundle version, and the architecture and
        /// trial suffixes.
        /// </summary>
        private static string BuildErrorReportSubject(string architecture, string trialSuffix)
        {
            return Diagnostics2.CurrentUserScope.InstanceName +
                (AppEnvironment.IsUnixPlatform ? StringTable.DecodeString(883591) : string.Empty) + StringTable.DecodeString(1181) + EditionLine + string.Format(StringTable.DecodeString(883600), AppInfo.BundleVersion) + architecture + trialSuffix;
        }

        /// <summary>
        /// Both key checks mask the current AppKit modifier flags and compare the result with the
        /// mask, so other modifiers held at the same time do not matter.
        /// </summary>
        private static bool IsControlKeyPressed()
        {
            return (((long)AppKit.NSEvent.CurrentModifierFlags & (long)AppKit.NSEventModifierMask.ControlKeyMask) == (long)AppKit.NSEventModifierMask.ControlKeyMask);
        }

        private static bool IsShiftKeyPressed()
        {
            return (((long)AppKit.NSEvent.CurrentModifierFlags & (long)AppKit.NSEventModifierMask.ShiftKeyMask) == (long)AppKit.NSEventModifierMask.ShiftKeyMask);
        }

        /// <summary>
        /// On cancel, the out list is set to null and false is returned. Otherwise the attachments
        /// are built from the dialog's choices, and the company and email are saved to the options.
        /// </summary>
        private static bool PromptSupportRequest(ref SupportInfo supportInfo, out System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Entities.RDMOEmailAttachment> attachments)
        {
            SupportEmailDialogResult dialogResult = Diagnostics2.Dialogs.ShowSupportEmailDialog(supportInfo, true, null);
            if (dialogResult.Canceled)
            {
                attachments = null;
                return false;
            }
            // The edited contact details replace the caller's instance through the ref parameter.
            supportInfo = dialogResult.EmailInfo;
            attachments = BuildEmailAttachments(dialogResult.SendDataSourceInfo, dialogResult.SendDiagnostic);
            OptionManager.CurrentOption.ErrorCompany = supportInfo.CompanyName;
            OptionManager.CurrentOption.ErrorEmail = supportInfo.Email;
            OptionManager.SaveOptions(false);
            return true;
        }

        /// <summary>
        /// Returns true when the dialog was canceled, the opposite of the other Prompt methods, and
        /// TryLogin relies on this. The ref values are overwritten with whatever the prompt holds
        /// afterwards.
        /// </summary>
        private static bool PromptCredentials(ref string userName, ref string password, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource source)
        {
            OnlineAccountService.CredentialsPrompt prompt = new OnlineAccountService.CredentialsPrompt();
            prompt.PromptEmail = userName;
            prompt.PromptPassword = password;
            prompt.Canceled = false;
            // The dialog runs through RunOnUiThread, and the prompt fields are read back after
            // that call returns.
            Diagnostics2.Dialogs.RunOnUiThread(new System.Action(prompt.ShowCredentialsPrompt));
            userName = prompt.PromptEmail;
            password = prompt.PromptPassword;
            return prompt.Canceled;
        }

        /// <summary>
        /// A null result from the dialog means canceled. Otherwise the company, email and name are
        /// saved, and this is the only prompt that also saves the name.
        /// </summary>
        private static bool PromptErrorReport(ref SupportInfo supportInfo)
        {
            supportInfo = Diagnostics2.Dialogs.ShowErrorReportDialog(supportInfo, null);
            if (supportInfo == null)
            {
                return false;
            }

            OptionManager.CurrentOption.ErrorCompany = supportInfo.CompanyName;
            OptionManager.CurrentOption.ErrorEmail = supportInfo.Email;
            OptionManager.CurrentOption.ErrorName = supportInfo.Name;
            OptionManager.SaveOptions(false);
            return true;
        }

        /// <summary>
        /// Treats a null dialog result as a cancel. On confirmation only the company and email are
        /// saved.
        /// </summary>
        private static bool PromptSupportMessage(ref SupportInfo supportInfo, string defaultMessage)
        {
            supportInfo = Diagnostics2.Dialogs.ShowSupportMessageDialog(supportInfo, defaultMessage, null);
            if (supportInfo == null)
            {
                return false;
            }

            OptionManager.CurrentOption.ErrorCompany = supportInfo.CompanyName;
            OptionManager.CurrentOption.ErrorEmail = supportInfo.Email;
            OptionManager.SaveOptions(false);
            return true;
        }

        /// <summary>
        /// The message parameter is not passed to the dialog. The allowAttachments flag is passed
        /// on, but the dialog's attachment choices are not read here.
        /// </summary>
        private static bool PromptSupportEmail(ref SupportInfo supportInfo, bool allowAttachments, string message)
        {
            SupportEmailDialogResult dialogResult = Diagnostics2.Dialogs.ShowSupportEmailDialog(supportInfo, allowAttachments, null);
            if (dialogResult.Canceled)
            {
                return false;
            }

            supportInfo = dialogResult.EmailInfo;
            OptionManager.CurrentOption.ErrorCompany = supportInfo.CompanyName;
            OptionManager.CurrentOption.ErrorEmail = supportInfo.Email;
            OptionManager.SaveOptions(false);
            return true;
        }

        /// <summary>
        /// Lets the web client reach back into this class: its Server is the configured URL, Login
        /// triggers a silent TryLogin, and Logoff forwards to LogOffOnline.
        /// </summary>
        public sealed class CloudDataSourceAdapter : Daldevel.RemoteDesktopManager.RDMOProxy.ICloudDataSource
        {
            public CloudDataSourceAdapter()
            {
            }

            string Daldevel.RemoteDesktopManager.RDMOProxy.ICloudDataSource.Server { get => OnlineAccountService.ServerUrl; }

            /// <summary>
            /// The login is silent, so a login started by the client never shows a credentials
            /// dialog. The boolean result of TryLogin is discarded.
            /// </summary>
            void Daldevel.RemoteDesktopManager.RDMOProxy.ICloudDataSource.Login()
            {
                OnlineAccountService.TryLogin(false, true, Daldevel.RemoteDesktopManager.RDMOLoginDialogSource.General);
            }

            void Daldevel.RemoteDesktopManager.RDMOProxy.ICloudDataSource.Logoff(bool clearPassword)
            {
                OnlineAccountService.LogOffOnline(clearPassword);
            }
        }

        /// <summary>
        /// Holds a single instance and a cached delegate, so SyncDataSources creates the refresh
        /// action only once.
        /// </summary>
        [Serializable]
        private sealed class RefreshCallbacks
        {
            public static readonly OnlineAccountService.RefreshCallbacks Instance = new OnlineAccountService.RefreshCallbacks();

            /// <summary>
            /// Starts as null and is filled on the first SyncDataSources call that changes the
            /// list.
            /// </summary>
            public static Action RefreshAction;

            public RefreshCallbacks()
            {
            }

            /// <summary>
            /// Asks the connection notifier to reload the data source views, the same refresh that
            /// ImportDataSources triggers.
            /// </summary>
            internal void RunRefresh() { Diagnostics2.Dialogs.ConnectionNotifier.RefreshDataSources(); }
        }
    }
}
