// Stands in for Rebex.Net.FtpProxy of the Rebex FTP library (paid licence, not used), for the FTP session stand-in (Ftp.cs).
using System;
using System.Net;

namespace Rebex.Net
{
    /// <summary>
    /// The proxy an FTP session connects through.
    /// </summary>
    public class FtpProxy
    {
        /// <summary>A proxy without login.</summary>
        public FtpProxy(FtpProxyType proxyType, string host, int port)
        {
            this.ProxyType = proxyType;
            this.Host = host;
            this.Port = port;
        }

        /// <summary>A proxy with a login.</summary>
        public FtpProxy(FtpProxyType proxyType, FtpProxyAuthentication authentication, string host, int port, bool bypassProxyOnLocal, NetworkCredential credentials)
            : this(proxyType, host, port)
        {
            this.Authentication = authentication;
            this.BypassProxyOnLocal = bypassProxyOnLocal;
            this.Credentials = credentials;
        }

        /// <summary>Kind of proxy.</summary>
        public FtpProxyType ProxyType { get; private set; }

        /// <summary>How the session logs in to the proxy.</summary>
        public FtpProxyAuthentication Authentication { get; private set; }

        /// <summary>Proxy host.</summary>
        public string Host { get; private set; }

        /// <summary>Proxy port.</summary>
        public int Port { get; private set; }

        /// <summary>True to reach local servers directly.</summary>
        public bool BypassProxyOnLocal { get; private set; }

        /// <summary>Login of the proxy; null for none.</summary>
        public NetworkCredential Credentials { get; private set; }
    }
}
