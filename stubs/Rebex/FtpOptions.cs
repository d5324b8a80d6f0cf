// Stands in for Rebex.Net.FtpOptions of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// Options of an FTP session.
    /// </summary>
    [Flags]
    public enum FtpOptions
    {
        /// <summary>No option.</summary>
        None = 0,

        /// <summary>Larger transfer buffers.</summary>
        UseLargeBuffers = 1,
    }
}
