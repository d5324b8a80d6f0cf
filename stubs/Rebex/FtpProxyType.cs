// Stands in for Rebex.Net.FtpProxyType of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// Kind of proxy an FTP session goes through.
    /// </summary>
    public enum FtpProxyType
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

        /// <summary>FTP proxy, SITE command.</summary>
        FtpSite = 5,

        /// <summary>FTP proxy, USER user@host.</summary>
        FtpUser = 6,

        /// <summary>FTP proxy, OPEN command.</summary>
        FtpOpen = 7,
    }
}
