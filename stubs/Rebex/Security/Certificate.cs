// Stands in for Rebex.Security.Certificates.Certificate of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
    /// <summary>
    /// An X.509 certificate.
    /// </summary>
    public class Certificate
    {
        /// <summary>Wraps a .NET certificate.</summary>
        public Certificate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            this.X509 = certificate;
        }

        internal X509Certificate2 X509 { get; private set; }

        /// <summary>The SHA-1 hash of the certificate.</summary>
        public byte[] GetCertHash()
        {
            return this.X509.GetCertHash();
        }
    }
}
