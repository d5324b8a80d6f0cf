// Stands in for Rebex.Net.FtpState of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// State of an FTP session.
    /// </summary>
    public enum FtpState
    {
        /// <summary>Not connected.</summary>
        Disconnected = 0,

        /// <summary>Connecting.</summary>
        Connecting = 1,

        /// <summary>Logging in.</summary>
        Authenticating = 2,

        /// <summary>Connected and waiting for a command.</summary>
        Ready = 3,
    }
}
