// Stands in for Rebex.Security.Certificates.CertificateStore of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
    /// <summary>
    /// A certificate store of the current user ("MY", "ROOT", ...).
    /// </summary>
    public class CertificateStore
    {
        private readonly string name;

        public CertificateStore(string name)
        {
            this.name = name;
        }

        /// <summary>The certificates of the store that meet the options.</summary>
        public Certificate[] FindCertificates(CertificateFindOptions options)
        {
            return this.FindCertificates(null, options);
        }

        /// <summary>The certificates of the store issued by one of <paramref name="issuers"/> that meet the options.</summary>
        public Certificate[] FindCertificates(DistinguishedName[] issuers, CertificateFindOptions options)
        {
            List<Certificate> found = new List<Certificate>();
            StoreName storeName = string.Equals(this.name, "ROOT", StringComparison.OrdinalIgnoreCase) ? StoreName.Root : StoreName.My;
            using (X509Store store = new X509Store(storeName, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if ((options & CertificateFindOptions.IsTimeValid) != 0 && (DateTime.Now < certificate.NotBefore || DateTime.Now > certificate.NotAfter))
                    {
                        continue;
                    }
                    if ((options & CertificateFindOptions.HasPrivateKey) != 0 && !certificate.HasPrivateKey)
                    {
                        continue;
                    }
                    if ((options & CertificateFindOptions.ClientAuthentication) != 0 && !AllowsClientAuthentication(certificate))
                    {
                        continue;
                    }
                    if (issuers != null && issuers.Length != 0 && !Array.Exists(issuers, issuer => issuer.X500.Name == certificate.IssuerName.Name))
                    {
                        continue;
                    }
                    found.Add(new Certificate(certificate));
                }
            }
            return found.ToArray();
        }

        private static bool AllowsClientAuthentication(X509Certificate2 certificate)
        {
            foreach (X509Extension extension in certificate.Extensions)
            {
                X509EnhancedKeyUsageExtension usage = extension as X509EnhancedKeyUsageExtension;
                if (usage != null)
                {
                    foreach (System.Security.Cryptography.Oid oid in usage.EnhancedKeyUsages)
                    {
                        if (oid.Value == "1.3.6.1.5.5.7.3.2")
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return true;
        }
    }
}
