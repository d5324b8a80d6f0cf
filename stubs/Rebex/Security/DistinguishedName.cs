// Stands in for Rebex.Security.Certificates.DistinguishedName of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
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
}
