// Stands in for Rebex.ProxyType of the Rebex SSH library (paid licence, not used), for the SFTP session stand-in (Sftp.cs).
using System;

namespace Rebex
{
    /// <summary>
    /// Kind of proxy an SSH session goes through.
    /// </summary>
    public enum ProxyType
    {
        /// <summary>Direct connection.</summary>
        None = 0,

        /// <summary>SOCKS4.</summary>
        Socks4 = 1,

        /// <summary>SOCKS4a.</summary>
        Socks4a = 2,

        /// <summary>SOCKS5.</summary>
        Socks5 = 3,

        /// <summary>HTTP CONNECT.</summary>
        HttpConnect = 4,
    }
}
