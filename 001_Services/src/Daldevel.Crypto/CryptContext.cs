using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Crypto
{
    /// <summary>
    /// A cryptographic context that makes self-signed certificates.
    /// </summary>
    public class CryptContext : IDisposable
    {
        private bool opened;

        /// <summary>Opens the context.</summary>
        public void Open()
        {
            this.opened = true;
        }

        /// <summary>
        /// A new self-signed certificate with an exportable RSA private key.
        /// </summary>
        public X509Certificate2 CreateSelfSignedCertificate(SelfSignedCertProperties properties)
        {
            if (!this.opened)
            {
                throw new InvalidOperationException("The context is not open.");
            }
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            string subject = string.IsNullOrEmpty(properties.Name) ? "CN=" + Environment.MachineName : properties.Name;
            if (subject.IndexOf('=') < 0)
            {
                subject = "CN=" + subject;
            }
            using (RSA rsa = new RSACryptoServiceProvider((int)properties.KeySize))
            {
                return CertificateBuilder.CreateSelfSigned(new X500DistinguishedName(subject), rsa, properties.ValidFrom, properties.ValidTo);
            }
        }

        /// <summary>Closes the context.</summary>
        public void Dispose()
        {
            this.opened = false;
        }
    }
}
