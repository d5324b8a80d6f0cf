// Stands in for Rebex.Net.FtpSecurity of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// TLS of an FTP session.
    /// </summary>
    public enum FtpSecurity
    {
        /// <summary>No TLS.</summary>
        Unsecure = 0,

        /// <summary>TLS from the first byte.</summary>
        Implicit = 1,

        /// <summary>TLS asked for with AUTH TLS after connecting.</summary>
        Explicit = 2,
    }
}
