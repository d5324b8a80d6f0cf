/*
 * Holds one process-wide vault session, opened from a token, user name and API URL, and serves
 * account lookups from it. Until TryOpenVault succeeds, lookups return null or an empty array.
 */
using System;
using Daldevel.ZohoVaultManagement;

namespace App
{
    public static class ZohoVaultSession
    {
        private static Vault _zohoVault = null;
        private static bool _isInitialized;

        public static bool IsInitialized
        {
            get { return _isInitialized; }
            set { _isInitialized = value; }
        }

        public static Account FindAccountById(string id)
        {
            if (!IsInitialized || _zohoVault == null)
            {
                return null;
            }

            foreach (var zohoAccount in _zohoVault.Accounts)
            {
                // Both sides are lowered with the invariant culture, so the match ignores case.
                // The id must not be null once the vault is open.
                if (zohoAccount.Id.ToLowerInvariant() == id.ToLowerInvariant())
                {
                    return zohoAccount;
                }
            }

            return null;
        }

        public static Account[] GetAccounts()
        {
            if (!IsInitialized || _zohoVault == null)
            {
                return new Account[0];
            }

            return _zohoVault.Accounts;
        }

        public static bool TryOpenVault(string token, string userName, string vaultApiUrl)
        {
            try
            {
                // If Open throws, the previous vault and IsInitialized keep their values, and the
                // error is logged and shown to the user instead of being passed to the caller.
                _zohoVault = Vault.Open(token, userName, vaultApiUrl);
                IsInitialized = true;
                return true;
            }
            catch (Exception ex)
            {
                Diagnostics2.DebugLogger.WriteLine(ex);
                Diagnostics2.Dialogs.LogError(ex.Message, false);
            }

            return false;
        }
    }
}
