/*
 * Presents the static PasswordBoxCache as an IPasswordBoxProvider. The vault-loaded flag, the
 * account listing and account lookups by credentials or by id are all forwarded, so the cache
 * keeps every piece of state.
 */
using System.Collections.Generic;

using System.ComponentModel;

using Daldevel.RemoteDesktopManager.Business;

using Daldevel.PasswordBoxManagement;
using System.Security;

using Daldevel;

namespace App
{
    sealed public class PasswordBoxAdapter : IPasswordBoxProvider, IConnectionType
    {
        public PasswordBoxAdapter() { }

        public bool IsVaultEnabled
        {
            get { return PasswordBoxCache.IsVaultLoaded; }
        }

        public string DisplayName {
            get { return StringTable.DecodeString(952835); }
        }

        public IEnumerable<Account> GetAccounts()
        {
            return PasswordBoxCache.GetAccounts();
        }

        public void SaveAccount(CredentialsConnection credentials)
        {
            PasswordBoxCache.OpenVault(credentials);
        }

        public Account GetAccount(CredentialsConnection credentials)
        {
            return PasswordBoxCache.LoadAccount(credentials);
        }

        public bool TryGetAccount(string accountId, out Account account)
        {
            // Follows the cache's Try pattern: the return value says whether the id was found, and
            // the cache must assign account in both cases, as the out parameter rule requires.
            return PasswordBoxCache.TryGetAccount(accountId, out account);
        }
    }
}
