using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Foundation;
using Security;

namespace Daldevel.NativeHelper
{
    /// <summary>
    /// Certificates and private keys of the user's key store (the CurrentUser/My certificate store).
    /// </summary>
    public static class KeychainHelper
    {
        /// <summary>
        /// The attributes of the keychain's generic passwords, a dictionary each (svce: service, acct: account,
        /// labl: label); null when there is none.
        /// </summary>
        public static NSArray AllPasswordsAttributes
        {
            get
            {
                SecStatusCode status;
                SecRecord[] records = SecKeyChain.QueryAsRecord(new SecRecord(SecKind.GenericPassword), int.MaxValue, out status);
                if (status != SecStatusCode.Success)
                {
                    return null;
                }
                return NSArray.FromNSObjects(Array.ConvertAll(records, record =>
                {
                    var attributes = new NSMutableDictionary();
                    attributes.Add(new NSString("svce"), new NSString(record.Service ?? string.Empty));
                    attributes.Add(new NSString("acct"), new NSString(record.Account ?? string.Empty));
                    attributes.Add(new NSString("labl"), new NSString(record.Label ?? string.Empty));
                    return (NSObject)attributes;
                }));
            }
        }

        /// <summary>
        /// Whether the keychain holds a password of a key: a generic password labelled with it or an internet
        /// password of that server.
        /// </summary>
        public static bool ContainsPassword(string key)
        {
            SecStatusCode status;
            SecKeyChain.QueryAsRecord(new SecRecord(SecKind.GenericPassword) { Label = key }, out status);
            if (status != SecStatusCode.Success)
            {
                SecKeyChain.QueryAsRecord(new SecRecord(SecKind.InternetPassword) { Server = key }, out status);
            }
            return status == SecStatusCode.Success;
        }

        private static bool Matches(X509Certificate2 certificate, string name)
        {
            return string.Equals(certificate.Thumbprint, name.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase)
                || string.Equals(certificate.GetNameInfo(X509NameType.SimpleName, false), name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(certificate.Subject, name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The certificate with its private key whose thumbprint or subject name is <paramref name="name"/>, from the
        /// keychain's identities, then the CurrentUser/My store; null when none has a private key.
        /// </summary>
        public static KeychainCertificate GetCertificatePrivateKeyPair(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            SecStatusCode status;
            object[] identities = SecKeyChain.QueryAsConcreteType(new SecRecord(SecKind.Identity), int.MaxValue, out status);
            if (status == SecStatusCode.Success)
            {
                foreach (SecIdentity identity in identities)
                {
                    X509Certificate2 certificate = identity.Certificate.ToX509Certificate2();
                    if (Matches(certificate, name) && certificate.HasPrivateKey)
                    {
                        return new KeychainCertificate(certificate);
                    }
                }
            }
            using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (Matches(certificate, name) && certificate.HasPrivateKey)
                    {
                        return new KeychainCertificate(certificate);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Decrypts data with a private key (RSA, OAEP-SHA1 padding unless <paramref name="algorithm"/> names PKCS1);
        /// returns the plain bytes in base64, or null with <paramref name="error"/> set.
        /// </summary>
        public static string DecryptData(NSData data, IntPtr privateKeyHandle, NSString algorithm, out NSError error)
        {
            error = null;
            try
            {
                RSA key = KeychainPrivateKey.FromHandle(privateKeyHandle);
                if (key == null)
                {
                    throw new CryptographicException("No private key.");
                }
                string name = algorithm == null ? string.Empty : algorithm.ToString();
                RSAEncryptionPadding padding = name.IndexOf("PKCS1", StringComparison.OrdinalIgnoreCase) >= 0 ? RSAEncryptionPadding.Pkcs1
                    : name.IndexOf("SHA256", StringComparison.OrdinalIgnoreCase) >= 0 ? RSAEncryptionPadding.OaepSHA256
                    : RSAEncryptionPadding.OaepSHA1;
                return Convert.ToBase64String(key.Decrypt(data.ToArray(), padding));
            }
            catch (CryptographicException ex)
            {
                error = new NSError(new NSString("Daldevel.NativeHelper"), 1, null);
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
