// Stands in for Rebex.Security.Certificates.CertificateChain of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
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

        /// <summary>Loads a certificate with its private key from a PKCS #12 (.pfx) file.</summary>
        public static CertificateChain LoadPfx(string path, string password)
        {
            return new CertificateChain(new Certificate(new X509Certificate2(path, password, X509KeyStorageFlags.Exportable)));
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
}
