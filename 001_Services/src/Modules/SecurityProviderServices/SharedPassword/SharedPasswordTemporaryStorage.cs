/*
 * Carries a passphrase for the shared-password provider in stretched Base64 form, and saves it to
 * the keychain when the settings are persisted.
 */
using System;

namespace App
{
    public sealed class SharedPasswordProviderSettings : SecurityProviderConfigurationBase
    {
        private bool _IsRegistry;

        private string _Passphrase;

        public SharedPasswordProviderSettings(ConnectionContext2 context, string passphrase, string configuration, bool isRegistry = false) : base(context, true, configuration)
        {
            Passphrase = Convert.ToBase64String(CryptoHelper.StretchPassword(passphrase));
            IsRegistry = isRegistry;
        }

        public bool IsRegistry { get => _IsRegistry; private set => _IsRegistry = value; }
        public string Passphrase { get => _Passphrase; private set => _Passphrase = value; }

        /// <summary>
        /// Stores the stretched passphrase under the DataSource ID, the form
        /// retrieveCachedPassphrase later reads back, before the base persistence runs.
        /// </summary>
        public override void Persist()
        {
            bool ret = SharedPasswordSecurityProvider2.SaveProtectedKey(DataSource, Passphrase);
            base.Persist();
        }
    }
}
