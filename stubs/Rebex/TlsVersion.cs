// Stands in for Rebex.Net.TlsVersion of the Rebex TLS library (paid licence, not used), for the TLS parameters stand-in (TlsParameters.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// Protocol versions a TLS connection may use.
    /// </summary>
    [Flags]
    public enum TlsVersion
    {
        /// <summary>None chosen: the system's.</summary>
        None = 0,

        /// <summary>SSL 3.0.</summary>
        SSL30 = 1,

        /// <summary>TLS 1.0.</summary>
        TLS10 = 2,

        /// <summary>TLS 1.1.</summary>
        TLS11 = 4,

        /// <summary>TLS 1.2.</summary>
        TLS12 = 8,
    }
}
