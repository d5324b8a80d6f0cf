// Stands in for Rebex.Net.TlsCipherSuite of the Rebex TLS library (paid licence, not used), for the TLS parameters stand-in (TlsParameters.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// Cipher suites a TLS connection may use.
    /// </summary>
    [Flags]
    public enum TlsCipherSuite
    {
        /// <summary>None chosen: the system's.</summary>
        None = 0,

        /// <summary>Strong ciphers (128 bits and more).</summary>
        Strong128 = 1,

        /// <summary>Every cipher the system offers.</summary>
        All = 3,
    }
}
