// Stands in for Rebex.Security.Certificates.ValidationStatus of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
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
}
