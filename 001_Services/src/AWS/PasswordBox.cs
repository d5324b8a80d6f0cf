/*
 * Keeps one process-wide password vault in static state, along with per-account passwords and
 * sessions held in dictionaries, and opens that vault on demand from a connection's account name
 * and password. LoadAccount opens the vault if needed, prompts for credentials and resolves the
 * chosen entry by its id through TryGetAccount. To open the vault, the code uses a cached password
 * when one is held; otherwise it prompts or uses the connection's stored password, and caches a
 * prompted password for later opens. Password calls throw when no vault is loaded, while the
 * session and Has checks return null or false instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public static class PasswordBoxCache
    {
        #region Password Box

        private static string _passwordBoxReference;

        public enum PasswordBoxStatus
        {
            Running,
            NotInstalled,
            NotRunning,
            UserAbort,
            WrongVersion
        }

        /// <summary>
        /// The loaded vault, or null. IsVaultLoaded and every guard in this class test this
        /// reference, so clearing it makes cached passwords and sessions unreachable even though
        /// the dictionaries still hold them.
        /// </summary>
        private static Vault _passwordBoxVault;
        /// <summary>
        /// Passwords keyed by account name. Entries are added by StorePassword and read back when
        /// the vault is reopened.
        /// </summary>
        private static readonly Dictionary<string, SecureString> _passwordBoxWeakMemStore = new Dictionary<string, SecureString>();
        /// <summary>
        /// Sessions keyed by account name. A key, once present, can later hold null, because
        /// StoreSession overwrites existing keys with whatever it is given.
        /// </summary>
        private static readonly Dictionary<string, Session> _passwordBoxSessionIdDictionary = new Dictionary<string, Session>();

        public static bool IsVaultLoaded
        {
            get { return _passwordBoxVault != null; }
        }

        /// <summary>
        /// Return the password box account collection if its loaded in memory..
        /// </summary>
        public static IEnumerable<Account> GetAccounts()
        {
            if (_passwordBoxVault == null)
                return null;

            return _passwordBoxVault.Accounts;
        }

        /// <summary>
        /// Throws InvalidOperationException when no vault is loaded. A second store for the same
        /// name replaces the first value instead of failing on a duplicate key.
        /// </summary>
        public static void StorePassword(string accountName, SecureString password)
        {
            AssertStatusIsRunning();

            if (_passwordBoxWeakMemStore.ContainsKey(accountName))
            {
                LogMessage("PasswordBoxMemStore", string.Concat("Memory -> [Updating] ", accountName));
                _passwordBoxWeakMemStore[accountName] = password;

                return;
            }
            else
            {
                LogMessage("PasswordBoxMemStore", string.Concat("Memory -> [Saving] ", accountName));
            }

            _passwordBoxWeakMemStore.Add(accountName, password);
        }

        /// <summary>
        /// An existing key is overwritten even with a null session. A new key is added only when
        /// the session is non-null, so storing null for an unknown name does nothing.
        /// </summary>
        public static void StoreSession(string accountName, Session session)
        {
            if (_passwordBoxSessionIdDictionary.ContainsKey(accountName))
            {
                LogMessage("PasswordBoxMemStore", string.Concat("SessionId -> [Updating] ", accountName));
                _passwordBoxSessionIdDictionary[accountName] = session;

                return;
            }

            if (session != null)
            {
                LogMessage("PasswordBoxMemStore", string.Concat("SessionId -> [Saving] ", accountName));
                _passwordBoxSessionIdDictionary.Add(accountName, session);
            }
        }

        /// <summary>
        /// Clears the cached passwords, then the sessions, then the vault reference. After this,
        /// the next LoadAccount opens the vault again from the connection.
        /// </summary>
        public static void Reset()
        {
            LogMessage("PasswordBoxMemDelete", "Enter");

            ClearPasswords();
            PasswordBoxMemClearSessionIds();
            ClearVault();
        }

        public static void ClearPasswords()
        {
            _passwordBoxWeakMemStore.Clear();
        }

        public static void ClearVault()
        {
            _passwordBoxVault = null;
        }

        /// <summary>
        /// Throws when no vault is loaded. Otherwise it returns the cached password, or null when
        /// the name has none.
        /// </summary>
        public static SecureString GetPassword(string accountName)
        {
            AssertStatusIsRunning();

            if (_passwordBoxWeakMemStore.ContainsKey(accountName))
            {
                LogMessage("PasswordBoxMemRead", string.Concat("Memory -> [Reading] ", accountName));
                return _passwordBoxWeakMemStore[accountName];
            }

            return null;
        }

        /// <summary>
        /// Unlike GetPassword, this returns null instead of throwing when no vault is loaded.
        /// </summary>
        public static Session GetSession(string accountName)
        {
            if (!IsVaultLoaded)
                return null;

            if (_passwordBoxSessionIdDictionary.ContainsKey(accountName))
            {
                LogMessage("PasswordBoxSessionIdRead", string.Concat("Memory -> [Reading] ", accountName));
                return _passwordBoxSessionIdDictionary[accountName];
            }

            return null;
        }

        /// <summary>
        /// Reports false whenever no vault is loaded, even if a password for the name is still
        /// cached.
        /// </summary>
        public static bool HasPassword(string accountName)
        {
            if (IsVaultLoaded)
                return _passwordBoxWeakMemStore.ContainsKey(accountName);

            return false;
        }

        public static bool HasSession(string accountName)
        {
            if (IsVaultLoaded)
                return _passwordBoxSessionIdDictionary.ContainsKey(accountName);

            return false;
        }

        /// <summary>
        /// Replaces the current vault reference with the result of a new open, which is null if
        /// opening failed or was cancelled.
        /// </summary>
        public static void OpenVault(CredentialsConnection connection)
        {
            LogMessage("InitialisePasswordBoxVault", "Enter");

            _passwordBoxVault = TryInitialisePasswordBoxVault(connection);

            LogMessage("InitialisePasswordBoxVault", "Exit");
        }

        /// <summary>
        /// Opens the vault only when none is loaded. If it is still missing afterwards, GetAccounts
        /// returns null and the method ends before prompting.
        /// </summary>
        public static Account LoadAccount(CredentialsConnection connection)
        {
            LogMessage("GetAccountFromPasswordBoxVault", "Enter");

            if (!IsVaultLoaded)
                OpenVault(connection);

            if (GetAccounts() == null)
            {
                LogMessage("No accounts, Exit");
                return null;
            }

            // The user's choice is resolved by the UuId of the prompt result, not by the
            // connection's own entry name, which is used only in the log.
            var newAccountWindow = Diagnostics2.Dialogs.PromptForCredentials(connection);

            if (newAccountWindow.Canceled)
            {
                LogMessage("GetAccountFromPasswordBoxVault", "Canceled, Exit");
                return null;
            }

            Account acct;
            if (!TryGetAccount(newAccountWindow.UuId, out acct))
            {
                LogMessage(string.Concat("Invalid Account, Exit (Likely Deleted) ", connection.PasswordBoxName));

                Diagnostics2.Dialogs.ShowError(Messages.UnableToLoadPasswordBoxEntryHasItBeenDeleted);
                return null;
            }

            LogMessage("GetAccountFromPasswordBoxVault", "Exit");

            return acct;
        }

        /// <summary>
        /// The running check sits outside the try, so a missing vault throws to the caller. Only an
        /// InvalidOperationException raised by the vault lookup becomes false.
        /// </summary>
        public static bool TryGetAccount(string passwordBoxDataSource, out Account acct)
        {
            AssertStatusIsRunning();

            acct = null;

            try
            {
                var account = _passwordBoxVault.GetAccount(passwordBoxDataSource);

                if (account != null)
                {
                    acct = account;

                    return true;
                }
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return false;
        }

        #region Helpers

        /// <summary>
        /// Guards the password calls and TryGetAccount. The session and Has methods check
        /// IsVaultLoaded themselves and return null or false instead.
        /// </summary>
        private static void AssertStatusIsRunning()
        {
            if (!IsVaultLoaded)
                throw new InvalidOperationException(Messages.PasswordBoxIsNotRunning);
        }

        private static void PasswordBoxMemClearSessionIds()
        {
            _passwordBoxSessionIdDictionary.Clear();
        }

        /// <summary>
        /// Maps a login failure reason to user-facing text. ChallengeNotUnderstood, and any reason
        /// not listed, fall back to the enum name.
        /// </summary>
        private static string PxBxLog(LoginException.FailureReason reason)
        {
            switch (reason)
            {
                case LoginException.FailureReason.InvalidCredentials:
                    return Messages.PasswordBoxExceptionMessage_InvalidCredentials;

                case LoginException.FailureReason.InvalidResponse:
                    return Messages.PasswordBoxExceptionMessage_InvalidResponse;

                case LoginException.FailureReason.ChallengeNotUnderstood:
                    return reason.ToString();

                case LoginException.FailureReason.Failed:
                    return Messages.PasswordBoxExceptionMessage_FailedForAnUnknownReason;

                default:
                    return reason.ToString();
            }
        }

        /// <summary>
        /// Returns null for an empty or null account name. Any exception from the open path is
        /// logged with its inner exception, shown as a generic error, and turned into null.
        /// </summary>
        private static Vault TryInitialisePasswordBoxVault(CredentialsConnection connection)
        {
            LogMessage("TryInitialisePasswordBoxVault", "Enter");

            LogCredentialInfo(connection.PasswordBoxAccountName, connection.PasswordBoxPassword);

            if (string.IsNullOrEmpty(connection.PasswordBoxAccountName))
            {
                LogMessage("TryInitialisePasswordBoxVault", "No Account Name, Exit");
                return null;
            }

            try
            {
                return InternalInitialisePasswordBoxVault(connection);
            }
            catch (Exception ex)
            {
                LogMessage(ex);

                if (ex.InnerException != null)
                    LogMessage(ex.InnerException);

                Diagnostics2.Dialogs.LogError(Messages.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog, false);
                return null;
            }
        }

        private static Vault InternalInitialisePasswordBoxVault(CredentialsConnection connection)
        {
            LogMessage("InternalInitialisePasswordBoxVault", "Enter");

            // HasPassword is false while no vault is loaded, so the cached password is used only
            // when a vault is already open and OpenVault is called again.
            if (HasPassword(connection.PasswordBoxAccountName))
            {
                LogMessage("InternalInitialisePasswordBoxVault", "Account Name");

                _passwordBoxVault = InternalInitDatasourceFloat(connection.PasswordBoxAccountName, StringUtils.SecureStringToString(_passwordBoxWeakMemStore[connection.PasswordBoxAccountName]));
                return _passwordBoxVault;
            }

            // The user is prompted when the connection asks to always prompt or has no stored
            // password. Otherwise the stored password is used directly in the final branch.
            if (connection.PasswordBoxAlwaysPromptForPassword || string.IsNullOrEmpty(connection.PasswordBoxPassword))
            {
                LogMessage("InternalInitialisePasswordBoxVault", "Ask for Password");

                var passwordPromptWindow = Diagnostics2.Dialogs.PromptForPassphrase(connection.PasswordBoxAccountName);

                if (passwordPromptWindow.Canceled == false)
                {
                    LogMessage("InternalInitialisePasswordBoxVault", "Not Canceled");

                    try
                    {
                        // The prompted passphrase is written back onto the connection before the
                        // open is attempted, so it stays there even if the login fails.
                        connection.PasswordBoxPassword = passwordPromptWindow.Passphrase;

                        // The vault must be assigned before StorePassword, which throws unless a
                        // vault is loaded. If Create returned null, that InvalidOperationException
                        // is not a LoginException, so it escapes to the general handler in
                        // TryInitialisePasswordBoxVault.
                        _passwordBoxVault = InternalInitDatasourceFloat(connection.PasswordBoxAccountName,
                            passwordPromptWindow.Passphrase);


                        StorePassword(connection.PasswordBoxAccountName,
                            passwordPromptWindow.Passphrase.ToSecureString());

                        return _passwordBoxVault;
                    }
                    catch (LoginException ex2)
                    {
                        LogMessage(ex2);
                        LogMessage(ex2.Reason.ToString());

                        var message = PxBxLog(ex2.Reason);

                        Diagnostics2.Dialogs.LogError(message, false);
                    }
                }
                else
                {
                    LogMessage("InternalInitialisePasswordBoxVault", "Password Prompt Canceled");
                }
            }
            else
            {
                LogMessage("InternalInitialisePasswordBoxVault", "Part deux");

                _passwordBoxVault = InternalInitDatasourceFloat(connection.PasswordBoxAccountName, connection.PasswordBoxPassword);
                return _passwordBoxVault;
            }

            return null;
        }

        /// <summary>
        /// Both branches call Vault.Create with the same arguments. GetSession is null while no
        /// vault is loaded, so on a first open the else branch runs. There StoreSession with a null
        /// session and a new key adds nothing.
        /// </summary>
        private static Vault InternalInitDatasourceFloat(string datasourceName, string password)
        {
            LogMessage("InternalInitDatasourceFloat", string.Empty);

            if (GetSession(datasourceName) != null)
            {
                Vault passwordBox = Vault.Create(datasourceName, password);

                // A known session whose vault could not be created is overwritten with null.
                // HasSession then still reports true for that name.
                if (passwordBox == null)
                    StoreSession(datasourceName, null);

                return passwordBox;
            }
            else
            {
                Vault passwordBox = Vault.Create(datasourceName, password);

                if (passwordBox != null)
                    StoreSession(datasourceName, null);

                return passwordBox;
            }
        }

        /// <summary>
        /// Logs only the lengths of the name and password, each embedded in a random GUID. For a
        /// 7-character name, the four characters at index 9 of the first GUID become "0007".
        /// </summary>
        private static void LogCredentialInfo(string accountName, string password)
        {
            string name = accountName ?? string.Empty;
            string secret = password ?? string.Empty;

            string first = Guid.NewGuid().ToString("D");
            string firstPart = first.Substring(9, 4);
            string nameLength = name.Length.ToString("D4");
            // Replace substitutes every occurrence of the four picked characters, not just the one
            // at index 9. A length above 9999 gives five digits.
            first = first.Replace(firstPart, nameLength);

            string second = Guid.NewGuid().ToString("D");
            string secondPart = second.Substring(9, 4);
            string secretLength = secret.Length.ToString("D4");
            second = second.Replace(secondPart, secretLength);

            LogMessage("LogCredentialInfo", first + " / " + second);
        }

        private static void LogMessage(string methodName, string logMessage)
        {
            // Every trace line is sent to Logger.HandleError at Critical level, formatted with the
            // library name, the method label and the message.
            Logger.HandleError(String.Format(LogMessageProvider.Passwordbox, "Daldevel.PasswordBoxManagement", methodName, logMessage), DebugLevel.Critical, false);
        }

        /// <summary>
        /// Logs under the method label "Trace" and then passes the same text to Logger.IsRetryable,
        /// whose result is discarded.
        /// </summary>
        private static void LogMessage(string log)
        {
            LogMessage("Trace", log);
            Logger.IsRetryable(log);
        }

        /// <summary>
        /// Only the exception message is logged here. The exception object is then passed to
        /// Logger.IsRetryable, whose result is kept in a local that is never read.
        /// </summary>
        private static void LogMessage(Exception exception)
        {
            LogMessage("Trace", exception.Message);
            var output = Logger.IsRetryable(exception);
        }
        #endregion

        #endregion
    }
}
