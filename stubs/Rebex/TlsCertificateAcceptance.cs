// Stands in for Rebex.Net.TlsCertificateAcceptance of the Rebex TLS library (paid licence, not used), for the TLS socket stand-in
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
    /// What a certificate verifier answers.
    /// </summary>
    public enum TlsCertificateAcceptance
    {
        /// <summary>The certificate is accepted.</summary>
        Accept = 0,

        /// <summary>The certificate is refused.</summary>
        Other = 1,
    }
}
