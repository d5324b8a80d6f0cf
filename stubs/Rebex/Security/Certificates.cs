// Stands in for Rebex.Security.Certificates of the Rebex TLS library (paid licence, not used): certificates,
// chains and their validation, and the certificate store; the work is done by System.Security.Cryptography.X509Certificates.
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

    /// <summary>
    /// A certificate and the certificates of its issuers, leaf first.
    /// </summary>
    public class CertificateChain
    {
        private readonly List<Certificate> certificates = new List<Certificate>();

        /// <summary>Makes a chain of the given certificates, leaf first.</summary>
        public CertificateChain(params Certificate[] certificates)
        {
            this.certificates.AddRange(certificates);
        }

        /// <summary>The end-entity certificate.</summary>
        public Certificate LeafCertificate
        {
            get { return this.certificates.Count == 0 ? null : this.certificates[0]; }
        }

        internal static CertificateChain FromServer(X509Certificate certificate, X509Chain chain)
        {
            CertificateChain result = new CertificateChain(new Certificate(new X509Certificate2(certificate)));
            if (chain != null)
            {
                for (int i = 1; i < chain.ChainElements.Count; i++)
                {
                    result.certificates.Add(new Certificate(chain.ChainElements[i].Certificate));
                }
            }
            return result;
        }

        /// <summary>
        /// Validates the chain against the trusted roots and its leaf against <paramref name="serverName"/>
        /// (revocation is not checked).
        /// </summary>
        public ValidationResult Validate(string serverName, ValidationOptions options)
        {
            Certificate leaf = this.LeafCertificate;
            if (leaf == null)
            {
                return new ValidationResult(ValidationStatus.Malformed, 0);
            }
            ValidationStatus status = 0;
            int errorCode = 0;
            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                for (int i = 1; i < this.certificates.Count; i++)
                {
                    chain.ChainPolicy.ExtraStore.Add(this.certificates[i].X509);
                }
                chain.Build(leaf.X509);
                foreach (X509ChainStatus element in chain.ChainStatus)
                {
                    switch (element.Status)
                    {
                        case X509ChainStatusFlags.NoError:
                            break;
                        case X509ChainStatusFlags.NotTimeValid:
                            status |= ValidationStatus.TimeNotValid;
                            break;
                        case X509ChainStatusFlags.Revoked:
                            status |= ValidationStatus.Revoked;
                            break;
                        case X509ChainStatusFlags.UntrustedRoot:
                            status |= ValidationStatus.RootNotTrusted;
                            break;
                        case X509ChainStatusFlags.PartialChain:
                            status |= ValidationStatus.PartialChain;
                            break;
                        case X509ChainStatusFlags.NotSignatureValid:
                        case X509ChainStatusFlags.InvalidExtension:
                            status |= ValidationStatus.Malformed;
                            break;
                        default:
                            status |= ValidationStatus.UnknownError;
                            errorCode = (int)element.Status;
                            break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(serverName) && !MatchesName(leaf.X509, serverName))
            {
                status |= ValidationStatus.CnNotMatch;
            }
            return new ValidationResult(status, errorCode);
        }

        private static bool MatchesName(X509Certificate2 certificate, string serverName)
        {
            string name = certificate.GetNameInfo(X509NameType.DnsName, false);
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (name.StartsWith("*.", StringComparison.Ordinal))
            {
                int dot = serverName.IndexOf('.');
                return dot > 0 && string.Equals(serverName.Substring(dot), name.Substring(1), StringComparison.OrdinalIgnoreCase);
            }
            return string.Equals(name, serverName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Options of a chain validation.
    /// </summary>
    [Flags]
    public enum ValidationOptions
    {
        None = 0,
    }

    /// <summary>
    /// What is wrong with a certificate chain.
    /// </summary>
    [Flags]
    public enum ValidationStatus
    {
        TimeNotValid = 0x1,
        Revoked = 0x4,
        RootNotTrusted = 0x20,
        PartialChain = 0x10000,
        UnknownCa = 0x20000,
        CnNotMatch = 0x40000,
        Malformed = 0x80000,
        UnknownError = 0x40000000,
    }

    /// <summary>
    /// The outcome of a chain validation.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(ValidationStatus status, int errorCode)
        {
            this.Status = status;
            this.ErrorCode = errorCode;
        }

        /// <summary>True when nothing is wrong.</summary>
        public bool Valid
        {
            get { return this.Status == 0; }
        }

        /// <summary>What is wrong.</summary>
        public ValidationStatus Status { get; private set; }

        /// <summary>The code of an unknown error.</summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// A distinguished name (of a certificate issuer).
    /// </summary>
    public class DistinguishedName
    {
        public DistinguishedName(string name)
        {
            this.X500 = new X500DistinguishedName(name);
        }

        internal X500DistinguishedName X500 { get; private set; }
    }

    /// <summary>
    /// What certificates a search in a store keeps.
    /// </summary>
    [Flags]
    public enum CertificateFindOptions
    {
        None = 0,
        IsTimeValid = 0x1,
        HasPrivateKey = 0x2,
        ClientAuthentication = 0x4,
    }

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
