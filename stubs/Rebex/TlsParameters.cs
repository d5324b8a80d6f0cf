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
    }
}
