// Stands in for Rebex.Net.CertificateRequestHandler of the Rebex TLS library (paid licence, not used), for the TLS socket
// stand-in (TlsSocket.cs).
using System;
using Rebex.Security.Certificates;

namespace Rebex.Net
{
    /// <summary>
    /// Ready-made client certificate choices.
    /// </summary>
    public static class CertificateRequestHandler
    {
        /// <summary>A handler that always answers with <paramref name="certificateChain"/>.</summary>
        public static ICertificateRequestHandler CreateRequestHandler(CertificateChain certificateChain)
        {
            return new FixedCertificateRequestHandler(certificateChain);
        }

        private sealed class FixedCertificateRequestHandler : ICertificateRequestHandler
        {
            private readonly CertificateChain chain;

            public FixedCertificateRequestHandler(CertificateChain chain)
            {
                this.chain = chain;
            }

            public CertificateChain Request(TlsSocket socket, DistinguishedName[] issuers)
            {
                return this.chain;
            }
        }
    }
}
