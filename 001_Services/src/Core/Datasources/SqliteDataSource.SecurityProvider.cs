/*
 * Security provider for a shared passphrase. The constructor passes the data source and passphrase
 * stamp to the base with true and keeps the passphrase. CheckPassphrase stores that passphrase
 * through SharedPasswordSecurityProvider.StorePassphrase before running the base check.
 */
using System.Security.Cryptography;
using Daldevel.Utils;
using Daldevel.Crypto;

namespace App
{
    /// <summary>
    /// Shared password security device
    /// </summary>
    public sealed class SharedPasswordSecurityProvider3 : SecurityProviderConfigurationBase
    {
        public SharedPasswordSecurityProvider3(ConnectionContext2 dataSource, string passphrase, string passphraseStamp)
            : base(dataSource, true, passphraseStamp)
        {
            this.Passphrase = passphrase;
        }

        private string mPassphrase = null;

        public string Passphrase
        {
            get { return mPassphrase; }
            private set { mPassphrase = value; }
        }

        public override void CheckPassphrase()
        {
            bool valid = SharedPasswordSecurityProvider.StorePassphrase(this.DataSource, this.Passphrase);
            base.CheckPassphrase();
        }
    }
}
