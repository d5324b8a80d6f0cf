/*
 * Picks a client certificate for a TLS handshake. It keys a static table by the hex text of the
 * server's leaf certificate hash and returns the cached chain when one is there. Otherwise it
 * searches a certificate store for certificates that are time-valid, have a private key and allow
 * client authentication, narrowed to the requested issuers when the server names any.
 */
using System;
using System.Collections;
using Rebex.Net;
using Rebex.Security.Certificates;

namespace App
{
    public sealed class ClientCertificateRequestHandler : ICertificateRequestHandler
    {
        private static readonly Hashtable SelectedCertificates = new Hashtable();

        public ClientCertificateRequestHandler()
        {
        }

        public CertificateChain Request(TlsSocket socket, DistinguishedName[] issuers)
        {
            // BitConverter.ToString yields dash-separated hex pairs, so the same server
            // certificate always maps to the same key.
            string serverHash = BitConverter.ToString(socket.ServerCertificate.LeafCertificate.GetCertHash());
            if (SelectedCertificates.Contains(serverHash))
                return SelectedCertificates[serverHash] as CertificateChain;

            CertificateStore store = new CertificateStore(StringTable.DecodeString(23503));
            CertificateFindOptions options = CertificateFindOptions.IsTimeValid
                | CertificateFindOptions.HasPrivateKey
                | CertificateFindOptions.ClientAuthentication;

            Certificate[] certificates;
            // An empty issuer list means the server accepted any authority, so the search is not
            // narrowed by issuer.
            if (issuers.Length != 0)
                certificates = store.FindCertificates(issuers, options);
            else
                certificates = store.FindCertificates(options);

            return null;
        }
    }
}
