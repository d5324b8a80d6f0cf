// Stands in for Rebex.Proxy of the Rebex SSH libraries (paid licence, not used), for the SFTP session stand-in (Sftp.cs).
using System;
using System.Net;

namespace Rebex
{
    /// <summary>
    /// The proxy a session connects through.
    /// </summary>
    public class Proxy
    {
        /// <summary>A proxy without login.</summary>
        public Proxy(ProxyType proxyType, string host, int port)
        {
            this.ProxyType = proxyType;
            this.Host = host;
            this.Port = port;
        }

        /// <summary>A proxy with a login.</summary>
        public Proxy(ProxyType proxyType, ProxyAuthentication authentication, string host, int port, bool bypassProxyOnLocal, NetworkCredential credentials)
            : this(proxyType, host, port)
        {
            this.Authentication = authentication;
            this.BypassProxyOnLocal = bypassProxyOnLocal;
            this.Credentials = credentials;
        }

        /// <summary>Kind of proxy.</summary>
        public ProxyType ProxyType { get; private set; }

        /// <summary>How the session logs in to the proxy.</summary>
        public ProxyAuthentication Authentication { get; private set; }

        /// <summary>Proxy host.</summary>
        public string Host { get; private set; }

        /// <summary>Proxy port.</summary>
        public int Port { get; private set; }

        /// <summary>True to reach local servers directly.</summary>
        public bool BypassProxyOnLocal { get; private set; }

        /// <summary>Login of the proxy; null for none.</summary>
        public NetworkCredential Credentials { get; private set; }

        internal Renci.SshNet.ProxyTypes ToProxyTypes()
        {
            switch (this.ProxyType)
            {
                case ProxyType.Socks4:
                case ProxyType.Socks4a:
                    return Renci.SshNet.ProxyTypes.Socks4;
                case ProxyType.Socks5:
                    return Renci.SshNet.ProxyTypes.Socks5;
                case ProxyType.HttpConnect:
                    return Renci.SshNet.ProxyTypes.Http;
                default:
                    return Renci.SshNet.ProxyTypes.None;
            }
        }
    }
}
