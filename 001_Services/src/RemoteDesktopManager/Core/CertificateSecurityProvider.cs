/*
 * Protects connection data with a symmetric key that is kept wrapped by a certificate found in the
 * keychain by thumbprint. CheckPassphrase deserializes the provider configuration, unwraps the key
 * through DecryptKey, caches it per thumbprint and sets SecureKey. EncryptConnection and
 * DecryptValue then use that SecureKey text as the cipher password, with the connection GUID as
 * the third argument. EncryptWithCertificate produces the wrapped form that DecryptKey takes
 * apart, so CheckPassphrase has to succeed before the other two have a key to work with.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Daldevel.NativeHelper;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Foundation;

namespace App
{
    public sealed class CertificateSecurityProvider : SecurityProviderBase
    {
        public CertificateSecurityProvider()
        {
            this.CertificateConfiguration = new CertificateSecurityProviderConfiguration();
        }

        private CertificateSecurityProviderConfiguration certificateConfiguration;
        
        private SecureString secureKey;

        /// <summary>
        /// Unwrapped keys by certificate thumbprint, so a repeat CheckPassphrase for the same
        /// certificate skips the keychain decryption; entries are added here but never removed.
        /// </summary>
        private readonly Dictionary<string, SecureString> _privateKeys = new Dictionary<string, SecureString>();


        public CertificateSecurityProviderConfiguration CertificateConfiguration
        {
            get { return this.certificateConfiguration; }
            set { this.certificateConfiguration = value; }
        }


        public static string ProviderName
        {
            get
            {
                return StringTable.DecodeString(28126);
            }
        }

        public SecureString SecureKey
        {
            get { return this.secureKey; }
            set { this.secureKey = value; }
        }

        public override string HelpText
        {
            get
            {
                return LabelSource.lblHelp_CertificateSecurityProvider;
            }
        }
        public override string Name
        {
            get
            {
                return ProviderName;
            }
        }

        public override bool IsPassphraseSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Wraps a key in two layers: RSA encryption with the certificate's public key using OAEP
        /// padding (the true argument), then StringCipher with GetHash and the thumbprint, returned
        /// as Base64. DecryptKey removes the layers in reverse order. The cast throws if the public
        /// key is not an RSACryptoServiceProvider.
        /// </summary>
        public static string EncryptWithCertificate(byte[] plainText, X509Certificate2 certificate)
        {
            return Convert.ToBase64String(StringCipher.Encrypt(((RSACryptoServiceProvider) certificate.PublicKey.Key)
                .Encrypt(plainText, true), GetHash(), certificate.Thumbprint));
        }

        private static string GetHash()
        {
            return StringTable.DecodeString(28149);
        }


        public static X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration providerData)
        {
            var keychainCertificate = KeychainAccess.GetCertificate(providerData.Thumbprint);

            return keychainCertificate?.Certificate.ToX509Certificate2();
        }

        public override SecurityProviderConfigurationBase GetProviderContext(ConnectionContext2 item)
        {
            return ApplicationHost.SecurityProviderService.GetCertificateContext(this, item);
        }

        /// <summary>
        /// Returns the input unchanged when it is empty, is a data packet, the certificate is
        /// missing or decryption throws, so a failed decrypt looks the same as unencrypted text.
        /// The GUID is lowercased to match the lowercased ID that EncryptConnection uses.
        /// </summary>
        public override string DecryptValue(ConnectionContext2 item, Guid convert_GUID, string code)
        {
            if (string.IsNullOrEmpty(code))
                return code;
            if (IsDataPacket(code))
                return code;

            try
            {
                if (FindCertificate(CertificateConfiguration) == null)
                {
                    return code;
                }

                return StringCipher.Decrypt(code, SecureKey.FromSecureString(), convert_GUID.ToString().ToLower());
            }
            catch
            {
                return code;
            }
        }

        public override string EncryptConnection(ConnectionContext2 context, Connection item)
        {
            // Unlike DecryptValue, which falls back to returning its input, a missing certificate
            // throws here.
            if (FindCertificate(this.CertificateConfiguration) == null)
            {
                throw new CryptographicException(string.Format(Messages.UnableToFindCertificateThumbprint, this.CertificateConfiguration.Thumbprint));
            }

            return Convert.ToBase64String(
                StringCipher.Encrypt(ObjectSerializer.SerializeToBytes(item), this.SecureKey.FromSecureString(), item.ID.ToString().ToLower()));
        }

        /// <summary>
        /// Empty input fails at once; otherwise the code is the serialized configuration holding
        /// the thumbprint and, in Hash, the wrapped key. On success it replaces
        /// CertificateConfiguration and SecureKey for all later calls.
        /// </summary>
        public override bool CheckPassphrase(ConnectionContext2 item, string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            CertificateSecurityProviderConfiguration providerData =
                ObjectSerializer
                    .Deserialize<CertificateSecurityProviderConfiguration>(code, false);

            if (KeychainAccess.HasCertificate(providerData.Thumbprint))
            {
                this.CertificateConfiguration = providerData;

                if (_privateKeys.ContainsKey(this.CertificateConfiguration.Thumbprint))
                {
                    this.SecureKey = _privateKeys[this.CertificateConfiguration.Thumbprint];
                }
                else
                {
                    X509Certificate2 cert = FindCertificate(this.CertificateConfiguration);

                    byte[] key = DecryptKey(this.CertificateConfiguration.Hash, cert);

                    // DecryptKey yields an empty array when the keychain reports an error, which
                    // ends the check as failed without caching anything.
                    if (key == null || key.Length == 0)
                    {
                        return false;
                    }

                    // The key is kept as Base64 text, and that text, not the raw bytes, is the
                    // password later passed to StringCipher.
                    this.SecureKey = Convert.ToBase64String(key).ToSecureString();

                    _privateKeys.Add(this.CertificateConfiguration.Thumbprint, this.SecureKey);
                }

                return true;
            }

            Diagnostics2.Dialogs.LogError(string.Format(Messages.UnableToFindCertificateThumbprint, providerData.Thumbprint), false);

            return false;
        }

        private byte[] DecryptKey(string encryptedKeyData, X509Certificate2 cert)
        {
            // First layer: undo the StringCipher wrap from EncryptWithCertificate, using the same
            // GetHash value and thumbprint.
            var key = StringCipher.Decrypt(Convert.FromBase64String(encryptedKeyData), GetHash(), cert.Thumbprint);
            var privateKey = KeychainAccess.GetCertificate(cert.Thumbprint).PrivateKey;
            NSError error = null;
            // Second layer: the private key from the keychain removes the RSA layer; the bytes go
            // into NSData via Base64 and come back as a Base64 string.
            var session = KeychainHelper.DecryptData(new Foundation.NSData(Convert.ToBase64String(key), Foundation.NSDataBase64DecodingOptions.IgnoreUnknownCharacters), privateKey.Handle,
                AppKitConstants.Constant5, out error);

            if (error != null)
            {
                Diagnostics2.DebugLogger.Trace(error.LocalizedDescription);
                return new byte[0];
            }
            else
            {
                return Convert.FromBase64String(session);
            }
        }

        public override bool HasPassphrase(ConnectionContext2 item, SecurityProviderConfigurationBase status)
        {
            // Depends only on the current configuration having a thumbprint; both arguments are
            // ignored.
            return !string.IsNullOrEmpty(this.CertificateConfiguration.Thumbprint);
        }
    }
}
