using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Foundation;

namespace Daldevel.NativeHelper
{
    /// <summary>
    /// Certificates and private keys of the user's key store (the CurrentUser/My certificate store).
    /// </summary>
    public static class KeychainHelper
    {
        /// <summary>
        /// The certificate with its private key whose thumbprint or subject name is <paramref name="name"/>; null when none has a private key.
        /// </summary>
        public static KeychainCertificate GetCertificatePrivateKeyPair(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    bool matches = string.Equals(certificate.Thumbprint, name.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase)
                        || string.Equals(certificate.GetNameInfo(X509NameType.SimpleName, false), name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(certificate.Subject, name, StringComparison.OrdinalIgnoreCase);
                    if (matches && certificate.HasPrivateKey)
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
