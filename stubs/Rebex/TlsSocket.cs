// Stands in for Rebex.Net.TlsSocket of the Rebex TLS library (paid licence, not used): a TLS client socket whose
// handshake asks the certificate verifier of its parameters; the handshake is done by System.Net.Security.SslStream.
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
    /// A TLS connection to a server.
    /// </summary>
    public class TlsSocket : IDisposable
    {
        private TcpClient client;
        private SslStream stream;
        private string serverName;

        /// <summary>Creates an unconnected socket with default parameters.</summary>
        public TlsSocket()
        {
            this.Parameters = new TlsParameters();
        }

        /// <summary>The TLS parameters (certificate verifier, common name, ...).</summary>
        public TlsParameters Parameters { get; set; }

        /// <summary>The certificate chain the server presented; null before the handshake.</summary>
        public CertificateChain ServerCertificate { get; private set; }

        /// <summary>The stream of the negotiated connection.</summary>
        public Stream Stream
        {
            get { return this.stream; }
        }

        /// <summary>Connects the TCP socket to a server.</summary>
        public void Connect(string serverName, int serverPort)
        {
            this.serverName = serverName;
            this.client = new TcpClient();
            this.client.Connect(serverName, serverPort);
        }

        /// <summary>
        /// Runs the TLS handshake; the server certificate is accepted only when the verifier answers Accept (without a
        /// verifier, when it validates). Throws <see cref="TlsException"/> when it is refused or the handshake fails.
        /// </summary>
        public void Negotiate()
        {
            if (this.client == null)
            {
                throw new InvalidOperationException("The socket is not connected.");
            }
            TlsCertificateAcceptance acceptance = TlsCertificateAcceptance.Other;
            this.stream = new SslStream(this.client.GetStream(), false, (sender, certificate, chain, errors) =>
            {
                this.ServerCertificate = CertificateChain.FromServer(certificate, chain);
                string commonName = this.Parameters.CommonName ?? this.serverName;
                if (this.Parameters.CertificateVerifier != null)
                {
                    acceptance = this.Parameters.CertificateVerifier.Verify(this, commonName, this.ServerCertificate);
                }
                else
                {
                    acceptance = this.ServerCertificate.Validate(commonName, ValidationOptions.None).Valid ? TlsCertificateAcceptance.Accept : TlsCertificateAcceptance.Other;
                }
                return acceptance == TlsCertificateAcceptance.Accept;
            });
            try
            {
                this.stream.AuthenticateAsClient(this.Parameters.CommonName ?? this.serverName);
            }
            catch (AuthenticationException ex)
            {
                throw new TlsException(acceptance == TlsCertificateAcceptance.Accept ? ex.Message : "Server certificate was rejected by the verifier.", ex);
            }
            catch (IOException ex)
            {
                throw new TlsException(ex.Message, ex);
            }
        }

        /// <summary>Closes the connection.</summary>
        public void Dispose()
        {
            if (this.stream != null)
            {
                this.stream.Dispose();
            }
            if (this.client != null)
            {
                this.client.Close();
            }
        }
    }
}
