// Stands in for Rebex.Net.TlsParameters of the Rebex TLS library (paid licence, not used), for the TLS socket stand-in
// (TlsSocket.cs), whose handshake is done by System.Net.Security.SslStream.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Rebex.Security.Certificates;

namespace Rebex.Net
{
    /// <summary>
    /// Parameters of a TLS connection.
    /// </summary>
    public class TlsParameters
    {
        /// <summary>Decides whether the server certificate is accepted.</summary>
        public ICertificateVerifier CertificateVerifier { get; set; }

        /// <summary>Chooses the client certificate the server asks for.</summary>
        public ICertificateRequestHandler CertificateRequestHandler { get; set; }

        /// <summary>The name the server certificate must be issued to (the host name when not set).</summary>
        public string CommonName { get; set; }

        /// <summary>The cipher suites allowed (the system chooses among its own).</summary>
        public TlsCipherSuite AllowedSuites { get; set; } = TlsCipherSuite.All;

        /// <summary>The protocol versions allowed.</summary>
        public TlsVersion Version { get; set; } = TlsVersion.TLS10 | TlsVersion.TLS11 | TlsVersion.TLS12;

        internal SslProtocols GetProtocols()
        {
            SslProtocols protocols = SslProtocols.None;
            if ((this.Version & TlsVersion.SSL30) != 0)
            {
#pragma warning disable CS0618
                protocols |= SslProtocols.Ssl3;
#pragma warning restore CS0618
            }
            if ((this.Version & TlsVersion.TLS10) != 0)
            {
                protocols |= SslProtocols.Tls;
            }
            if ((this.Version & TlsVersion.TLS11) != 0)
            {
                protocols |= SslProtocols.Tls11;
            }
            if ((this.Version & TlsVersion.TLS12) != 0)
            {
                protocols |= SslProtocols.Tls12;
            }
            return protocols;
        }
    }
}
