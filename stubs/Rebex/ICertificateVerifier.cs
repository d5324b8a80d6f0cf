// Stands in for Rebex.Net.ICertificateVerifier of the Rebex TLS library (paid licence, not used), for the TLS socket stand-in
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
    /// Decides whether a server certificate is accepted.
    /// </summary>
    public interface ICertificateVerifier
    {
        TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, CertificateChain certificateChain);
    }
}
