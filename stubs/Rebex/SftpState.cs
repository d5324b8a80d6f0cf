// Stands in for Rebex.Net.SftpState of the Rebex SFTP library (paid licence, not used), for the SFTP session stand-in (Sftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// State of an SFTP session.
    /// </summary>
    public enum SftpState
    {
        /// <summary>Not connected.</summary>
        Disconnected = 0,

        /// <summary>Connected, the server's key known, not logged in.</summary>
        Connected = 1,

        /// <summary>Logged in and waiting for a command.</summary>
        Ready = 2,
    }
}
