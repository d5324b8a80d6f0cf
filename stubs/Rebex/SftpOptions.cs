// Stands in for Rebex.Net.SftpOptions of the Rebex SFTP library (paid licence, not used), for the SFTP session stand-in (Sftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// Options of an SFTP session.
    /// </summary>
    [Flags]
    public enum SftpOptions
    {
        /// <summary>No option.</summary>
        None = 0,

        /// <summary>Larger transfer buffers.</summary>
        UseLargeBuffers = 1,
    }
}
