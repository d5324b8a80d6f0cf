// Stands in for Rebex.Net.ConnectionState of the Rebex FTP and SFTP libraries (paid licence, not used), for the FTP and
// SFTP session stand-ins (Ftp.cs, Sftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// State of the connection of a session.
    /// </summary>
    public class ConnectionState
    {
        internal ConnectionState(bool connected)
        {
            this.Connected = connected;
        }

        /// <summary>Whether the connection is open.</summary>
        public bool Connected { get; private set; }
    }
}
