// Stands in for Rebex.Net.FtpProxyAuthentication of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>
    /// How an FTP session logs in to its proxy.
    /// </summary>
    public enum FtpProxyAuthentication
    {
        /// <summary>User name and password.</summary>
        Basic = 0,

        /// <summary>NTLM.</summary>
        Ntlm = 1,
    }
}
