// Stands in for Rebex.Security.Certificates.ValidationOptions of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
    /// <summary>
    /// Options of a chain validation.
    /// </summary>
    [Flags]
    public enum ValidationOptions
    {
        None = 0,
    }
}
