// Stands in for Rebex.Net.TlsException of the Rebex TLS library (paid licence, not used), for the TLS socket stand-in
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
    /// A TLS handshake that failed or a server certificate that was refused.
    /// </summary>
    [Serializable]
    public class TlsException : Exception
    {
        public TlsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
