// Stands in for Rebex.ProxyAuthentication of the Rebex SSH library (paid licence, not used), for the SFTP session stand-in (Sftp.cs).
using System;

namespace Rebex
{
    /// <summary>
    /// How a session logs in to its proxy.
    /// </summary>
    public enum ProxyAuthentication
    {
        /// <summary>No login.</summary>
        None = 0,

        /// <summary>User name and password.</summary>
        Basic = 1,

        /// <summary>NTLM.</summary>
        Ntlm = 2,
    }
}
