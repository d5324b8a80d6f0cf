/*
 * Protects connection data with a master key that a shared passphrase unlocks. ValidatePassphrase
 * and ValidateConfiguration first clear the cached passphrase and master key. VerifyMasterkey then
 * decrypts the stored master key with a key derived from the passphrase and checks it against a
 * salted checksum before caching it. EncryptPassphrase and DecryptPassphrase derive a per-item key
 * from that cached master key. The passphrase is kept per connection ID in the keychain, wrapped
 * by ProtectedKey and then by DPAPI for the current user, and is read back lazily under a lock.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public sealed class SharedPasswordSecurityProvider2 : SecurityProviderBase
    {
        private readonly object passLock = new object();

        public SharedPasswordSecurityProvider2() : base()
        {
        }

        public static string ProviderHelpText => StringTable.DecodeString(30388);

        public SecureString AlwaysPromptForPassphrase { get; set; }

        public override string HelpLabel => LabelSource.lblHelp_SharedPasswordSecurityProvider;

        public override string Description => ProviderHelpText;

        public override bool IsPassphraseRequired => true;

        public SecureString Passphrase { get; set; }

        private bool IsRegistry
        {
            get;
            set;
        }

        private byte[] Masterkey
        {
            get;
            set;
        }

        /// <summary>
        /// Writes the passphrase to the keychain under the context ID, and reports true whenever
        /// storeProtectedKey returns without throwing.
        /// </summary>
        public static bool SaveProtectedKey(ConnectionContext2 context, string passphrase)
        {
            storeProtectedKey(passphrase, context.ID.ToString());
            return true;
        }

        public override SecurityProviderConfigurationBase GetConfiguration(ConnectionContext2 context)
        {
            return ApplicationHost.SecurityProviderService.CreateNew(this, context);
        }

        /// <summary>
        /// Empty input, and input that isEncodedEncryptedString accepts, come back unchanged.
        /// Otherwise the key is derived from Masterkey and the UTF-8 text of dataSourceId. Any
        /// failure during derivation or decryption also returns the input as it was.
        /// </summary>
        public override string DecryptPassphrase(ConnectionContext2 context, Guid dataSourceId, string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            if (isEncodedEncryptedString(input))
            {
                return input;
            }

            try
            {
                byte[] groupKey = Encoding.UTF8.GetBytes(dataSourceId.ToString());
                byte[] salt = CryptoHelper.DeriveKey(Masterkey, groupKey, 1);
                return Encoding.UTF8.GetString(CryptoHelper.DecryptPayload(input, salt));
            }
            catch
            {
                return input;
            }
        }

        /// <summary>
        /// Serializes the whole connection to XML, encrypts it with a key derived from Masterkey
        /// and the UTF-8 text of the connection's ID, and returns Base64. It relies on Masterkey
        /// having been set by an earlier successful VerifyMasterkey.
        /// </summary>
        public override string EncryptPassphrase(ConnectionContext2 context, Connection con)
        {
            string serializedObj = ObjectSerializer.ToXml(con);
            byte[] conID = Encoding.UTF8.GetBytes(con.ID.ToString());
            byte[] salt = CryptoHelper.DeriveKey(Masterkey, conID, 1);
            return Convert.ToBase64String(CryptoHelper.EncryptRijndael(serializedObj, salt));
        }

        /// <summary>
        /// Clearing the caches first makes the master key be verified again against this
        /// SecurityData. The passphrase comes from memory or the keychain. If it is missing or
        /// cannot unlock the key, the result comes from the security provider service, which
        /// receives the parsed configuration.
        /// </summary>
        public override bool ValidatePassphrase(ConnectionContext2 context, string SecurityData)
        {
            clearPassAndKeyCache();

            if (string.IsNullOrEmpty(SecurityData))
            {
                return false;
            }

            var masterKeyProperties = ObjectSerializer.FromXml<SharedPasswordSecurityProviderConfiguration>(SecurityData, false);
            this.IsRegistry = masterKeyProperties.IsRegistry;
            Passphrase = retrieveCachedPassphrase(context);

            if (VerifyMasterkey(masterKeyProperties, Passphrase, false))
            {
                return true;
            }

            return ApplicationHost.SecurityProviderService.GetNewPasswordForSecurityProvider(this, context, masterKeyProperties, true);
        }

        /// <summary>
        /// Checks the settings' Passphrase, which holds the Base64 of the stretched password, the
        /// same form VerifyMasterkey decodes.
        /// </summary>
        public override bool ValidateConfiguration(ConnectionContext2 context, SecurityProviderConfigurationBase dataSource)
        {
            clearPassAndKeyCache();

            var sharedDataSource = dataSource as SharedPasswordProviderSettings;
            if (string.IsNullOrEmpty(dataSource.Configuration))
            {
                return false;
            }

            var masterKeyProperties = ObjectSerializer.FromXml<SharedPasswordSecurityProviderConfiguration>(dataSource.Configuration, false);
            this.IsRegistry = masterKeyProperties.IsRegistry;
            return VerifyMasterkey(masterKeyProperties, StringUtils.ToSecureString(sharedDataSource.Passphrase), false);
        }

        /// <summary>
        /// The pass is the Base64 text of the stretched password. Decoding it and deriving with
        /// MasterkeySalt rebuilds the key the configuration constructor used. The decrypted bytes
        /// are accepted only if deriving them with ChecksumSalt reproduces MasterkeyChecksum. A
        /// cached Masterkey returns true at once unless force is set. A null pass, bad Base64 or a
        /// failed decryption gives false.
        /// </summary>
        public bool VerifyMasterkey(SharedPasswordSecurityProviderConfiguration securityData, SecureString pass, bool force = false)
        {
            if (pass == null)
            {
                return false;
            }

            if (Masterkey != null && !force)
            {
                return true;
            }

            byte[] computeChecksum;
            try
            {
                byte[] sKey = CryptoHelper.DeriveKey(Convert.FromBase64String(StringUtils.FromSecureString(pass)), Convert.FromBase64String(securityData.MasterkeySalt), 132);
                computeChecksum = CryptoHelper.DecryptPayload(Convert.FromBase64String(securityData.EncryptedMasterkey), sKey);
            }
            catch
            {
                return false;
            }

            if (Convert.ToBase64String(CryptoHelper.DeriveKey(computeChecksum, Convert.FromBase64String(securityData.ChecksumSalt), 132)) != securityData.MasterkeyChecksum)
            {
                return false;
            }

            this.Masterkey = computeChecksum;
            return true;
        }

        private static string GetCachedKeyName()
        {
            return Resources.PasswordCacheKeyName;
        }

        /// <summary>
        /// Reverse of retrieveCachedPassphrase: ProtectedKey encrypts the text, and its Base64
        /// result is decoded, wrapped by DPAPI for the current user and saved in the keychain under
        /// the connection ID.
        /// </summary>
        private static void storeProtectedKey(string passphrase, string connectionId)
        {
            ProtectedKey bag = new ProtectedKey(passphrase);
            byte[] data = Convert.FromBase64String(bag.EncryptedKey);
            data = ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
            bool ret = KeychainAccess.SavePassword(connectionId, Diagnostics2.CurrentUserScope.OnlyUser, data);
        }

        /// <summary>
        /// The test outside the lock avoids taking passLock when a passphrase is already held. The
        /// second test inside the lock stops two threads from both reading the keychain. A missing
        /// keychain entry, or any failure while unwrapping, returns null and caches nothing.
        /// </summary>
        private SecureString retrieveCachedPassphrase(ConnectionContext2 connection)
        {
            if (!StringUtils.IsNullOrEmpty(Passphrase))
            {
                return Passphrase;
            }

            lock (passLock)
            {
                if (!StringUtils.IsNullOrEmpty(Passphrase))
                {
                    return Passphrase;
                }

                try
                {
                    byte[] passwordBytes = KeychainAccess.GetPassword(connection.ID.ToString(), Diagnostics2.CurrentUserScope.OnlyUser);
                    if (passwordBytes == null)
                    {
                        return null;
                    }

                    passwordBytes = ProtectedData.Unprotect(passwordBytes, null, DataProtectionScope.CurrentUser);
                    ProtectedKey bag = new ProtectedKey();
                    bag.EncryptedKey = Convert.ToBase64String(passwordBytes);
                    Passphrase = StringUtils.ToSecureString(bag.PlainKey);

                    return Passphrase;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// With Masterkey null, the next VerifyMasterkey cannot return true from a key that was
        /// unlocked for earlier data.
        /// </summary>
        private void clearPassAndKeyCache()
        {
            Passphrase = null;
            Masterkey = null;
        }

        /// <summary>
        /// Setting PlainKey encrypts the text into EncryptedKey and reading PlainKey decrypts it.
        /// Only EncryptedKey takes part in XML serialization.
        /// </summary>
        public sealed class ProtectedKey
        {
            private string _encryptedKey;

            public ProtectedKey()
            {
            }

            public ProtectedKey(string plaintextKey)
            {
                PlainKey = plaintextKey;
            }

            public string EncryptedKey
            {
                get => _encryptedKey;
                set => _encryptedKey = value;
            }

            [XmlIgnore]
            public string PlainKey
            {
                // On Mac with MacWindowsAuthentication set, the getter uses CryptoHelper;
                // otherwise it uses StringProtection with the cached key name. The setter picks
                // its branch by the same two settings, so reading a value back relies on them
                // being unchanged since it was set.
                get
                {
                    if (ApplicationHost.ProviderSettings.RunningInMac)
                    {
                        if (ApplicationHost.ProviderSettings.MacWindowsAuthentication != null)
                        {
                            return Encoding.UTF8.GetString(CryptoHelper.DecryptVersioned(EncryptedKey, null));
                        }
                    }
                    return Diagnostics2.StringProtection.Decrypt(EncryptedKey, GetCachedKeyName());
                }
                set
                {
                    if (ApplicationHost.ProviderSettings.RunningInMac)
                    {
                        if (ApplicationHost.ProviderSettings.MacWindowsAuthentication != null)
                        {
                            EncryptedKey = Convert.ToBase64String(CryptoHelper.EncryptWithMasterkey(value, null));
                            return;
                        }
                    }
                    EncryptedKey = Diagnostics2.StringProtection.Encrypt(value, GetCachedKeyName());
                }
            }
        }
    }
}
