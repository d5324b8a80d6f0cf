// Stands in for Rebex.Security.Certificates.CertificateFindOptions of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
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
}
