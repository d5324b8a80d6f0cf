/*
 * Holds process-wide state for reaching 1Password data: a shared array of vaults opened through
 * the web client, and a cache of master passwords as SecureString keyed by data folder. Local
 * keychains are opened with a connection's saved password, a cached password, or a password the
 * user types into a prompt. A successful prompt caches the password, so later opens of the same
 * folder skip the dialog. GetKeychainItem chains these steps: it opens the connection's keychain,
 * asks the user to pick an item and looks that item up by uuid.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using OnePassword;
using OnePasswordManagement;
using Vault = OnePassword.Vault;
using String = System.String;

namespace App
{
    public static class OnePasswordVaultCache
    {
        /// <summary>
        /// Shared by all callers and replaced only through the Vaults setter, which both
        /// TryOpenVaults methods use when the client call succeeds.
        /// </summary>
        private static Vault[] _vaults;

        /// <summary>
        /// Keys are the folder strings exactly as callers pass them, so two spellings of the same
        /// folder are separate entries.
        /// </summary>
        private static readonly Dictionary<string, SecureString> OnePasswordCache = new Dictionary<string, SecureString>();

        public static Vault[] Vaults
        {
            get { return _vaults; }
            set { _vaults = value; }
        }

        /// <summary>
        /// An existing entry is overwritten, so the latest password for a folder wins and a
        /// repeated folder never causes a duplicate-key error.
        /// </summary>
        public static void StorePassword(string dataFolder, SecureString masterPassword)
        {
            if (OnePasswordCache.ContainsKey(dataFolder))
            {
                OnePasswordCache[dataFolder] = masterPassword;
                return;
            }

            OnePasswordCache.Add(dataFolder, masterPassword);
        }

        public static SecureString GetStoredPassword(string dataFolder)
        {
            // Returns null when the folder has no entry.
            return OnePasswordCache.ContainsKey(dataFolder) ? OnePasswordCache[dataFolder] : null;
        }

        /// <summary>
        /// Unlike the other open methods, this one normalizes the folder path first and neither
        /// reads nor fills the password cache. Only ArgumentException becomes null; other
        /// exceptions reach the caller.
        /// </summary>
        public static Keychain CreateKeychain(string dataFolder, string masterPassword)
        {
            string path = PathNormalizer.OnePasswordFixPath(dataFolder);

            try
            {
                return new Keychain(path, masterPassword);
            }
            catch (ArgumentException ex)
            {
                Diagnostics2.DebugLogger.Log(ex);
                return null;
            }
        }

        public static Keychain OpenKeychainWithPrompt(string dataFolder)
        {
            // A cached password is tried before any prompt. If the Keychain constructor rejects
            // it, the method returns null without prompting, and the entry stays in the cache.
            if (HasStoredPassword(dataFolder))
            {
                try
                {
                    return new Keychain(dataFolder, OnePasswordCache[dataFolder].SecureStringToString());
                }
                catch (ArgumentException ex)
                {
                    Diagnostics2.DebugLogger.Log(ex);
                    return null;
                }
            }

            PassphrasePromptResult prompt = Diagnostics2.Dialogs.PromptMasterPassword(dataFolder);

            if (prompt.Canceled)
            {
                return null;
            }

            try
            {
                Keychain keychain = new Keychain(dataFolder, prompt.Passphrase);
                // The password is cached only after the constructor has accepted it, so a rejected
                // passphrase is never stored.
                StorePassword(dataFolder, prompt.Passphrase.ToSecureString());
                return keychain;
            }
            catch (ArgumentException ex)
            {
                Diagnostics2.DebugLogger.Log(ex);
                return null;
            }
        }

        public static Keychain OpenKeychainFromConnection(CredentialsConnection connection)
        {
            // A connection with no database has no local keychain, so null is returned.
            if (string.IsNullOrEmpty(connection.OnePasswordDatabase))
            {
                return null;
            }

            // This path prompts only when the folder has no cached password. Otherwise the cached
            // one is used.
            if (connection.OnePasswordAlwaysPromptForPassword || string.IsNullOrEmpty(connection.OnePasswordDatabasePassword))
            {
                return OpenKeychainWithPrompt(connection.OnePasswordDatabase);
            }

            try
            {
                return new Keychain(connection.OnePasswordDatabase, connection.OnePasswordDatabasePassword);
            }
            catch (ArgumentException ex)
            {
                Diagnostics2.DebugLogger.Log(ex);
                return null;
            }
        }

        public static bool HasStoredPassword(string dataFolder)
        {
            return OnePasswordCache.ContainsKey(dataFolder);
        }

        public static bool TryOpenVaults(string appId, string secretKey, string vaultApiKey, string uuid, string endpoint)
        {
            try
            {
                // The endpoint has every case-insensitive match of the string-table pattern
                // removed and then loses its trailing slashes, so for example "abc//" becomes
                // "abc". If nothing is left, the client is never called.
                endpoint = Regex.Replace(endpoint, StringTable.DecodeString(926504), String.Empty, RegexOptions.IgnoreCase).TrimEnd('/');

                if (String.IsNullOrEmpty(endpoint))
                {
                    return false;
                }

                Vaults = Client.OpenAllVaults(appId, secretKey, vaultApiKey, uuid, endpoint);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including the ArgumentNullException from Regex.Replace on a null
                // endpoint, returns false and leaves Vaults unchanged.
                Logger.HandleError(ex);
                return false;
            }
        }

        public static bool TryOpenVaultsForEndpoint(string appId, string secretKey, string vaultApiKey, string uuid, OnePasswordWebEndpoint endpoint)
        {
            try
            {
                // USA is the default, so Unknown and any enum value not listed here connect to the
                // US region.
                Client.Region region = Client.Region.USA;
                switch (endpoint)
                {
                    case OnePasswordWebEndpoint.Usa:
                    case OnePasswordWebEndpoint.Unknown:
                        region = Client.Region.USA;
                        break;
                    case OnePasswordWebEndpoint.Canada:
                        region = Client.Region.CAN;
                        break;
                    case OnePasswordWebEndpoint.Europe:
                        region = Client.Region.EUR;
                        break;
                }

                Vaults = Client.OpenAllVaults(appId, secretKey, vaultApiKey, uuid, region);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null whenever the keychain cannot be opened or the item cannot be found. The
        /// user is alerted only for the two cases handled below.
        /// </summary>
        public static KeychainItem GetKeychainItem(CredentialsConnection credentialsConnection)
        {
            Keychain keychain = null;

            if (!string.IsNullOrEmpty(credentialsConnection.OnePasswordDatabase))
            {
                try
                {
                    keychain = OpenKeychainFromConnection(credentialsConnection);
                }
                catch (ArgumentException ex)
                {
                    // Only an ArgumentException whose parameter name matches the string-table
                    // entry shows the alert here. Any other ArgumentException falls through with
                    // keychain still null and is caught by the null check below.
                    if (ex.ParamName == StringTable.DecodeString(926537))
                    {
                        Diagnostics2.DebugLogger.Log(ex);
                        Diagnostics2.Dialogs.ShowAlert(Messages.UnableToOpenOnePasswordDataFolder);
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics2.DebugLogger.Log(ex);
                    return null;
                }
            }

            if (keychain == null)
            {
                Diagnostics2.DebugLogger.Log(StringTable.DecodeString(926550));
                return null;
            }

            // Cancelling the item prompt does not stop the method. The lookup still runs with an
            // empty uuid, and if TryGetItem fails, the deleted-entry alert below is shown.
            var uuid = string.Empty;

            ItemPromptResult prompt = Diagnostics2.Dialogs.PromptOnePasswordItem(credentialsConnection);
            if (!prompt.Canceled)
            {
                uuid = prompt.UuId;
            }

            KeychainItem keychainItem;
            if (!keychain.TryGetItem(uuid, out keychainItem))
            {
                Diagnostics2.DebugLogger.Log(StringTable.DecodeString(926595) + credentialsConnection.OnePasswordName);
                Diagnostics2.Dialogs.ShowAlert(Messages.UnableToLoadOnePasswordEntryHasItBeenDeleted);
                return null;
            }

            return keychainItem;
        }

        public enum OnePasswordStatus
        {
            /// <summary>
            /// The numeric values are set explicitly, so reordering the members does not change
            /// them.
            /// </summary>
            Running = 0,
            NotInstalled = 1,
            NotRunning = 2,
            UserAbort = 3,
            WrongVersion = 4
        }
    }
}
