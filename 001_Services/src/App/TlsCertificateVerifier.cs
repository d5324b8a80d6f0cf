/*
 * Accepts or rejects a server certificate during TLS. It validates the chain against the expected
 * common name with default options and accepts it when validation passes. Otherwise it walks every
 * ValidationStatus value and turns each set flag into a readable reason in a message builder. It
 * then returns Other instead of Accept.
 */
using System;
using System.Text;
using Rebex.Net;
using Rebex.Security.Certificates;

namespace App
{
    public sealed class TlsCertificateVerifier : ICertificateVerifier
    {
        public TlsCertificateVerifier()
        {
        }

        public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, CertificateChain certificateChain)
        {
            ValidationResult result = certificateChain.Validate(commonName, ValidationOptions.None);
            if (result.Valid)
                return TlsCertificateAcceptance.Accept;

            ValidationStatus status = result.Status;
            // Enum.GetValues returns the defined flag values, so each set bit that has a named
            // value yields one reason.
            ValidationStatus[] values = (ValidationStatus[])Enum.GetValues(typeof(ValidationStatus));
            StringBuilder message = new StringBuilder();

            for (int index = 0; index < values.Length; index++)
            {
                // A flag that is not set in the result is skipped.
                if ((status & values[index]) == 0)
                    continue;

                // XOR clears the flag just handled from the local copy of the status.
                status ^= values[index];

                string reason;
                switch (values[index])
                {
                    case ValidationStatus.TimeNotValid:
                        reason = Messages.ServerCertificateHasExpiredOrIsNotValidYet;
                        break;
                    case ValidationStatus.Revoked:
                        reason = Messages.ServerCertificateHasBeenRevoked;
                        break;
                    case ValidationStatus.RootNotTrusted:
                        reason = Messages.ServerCertificateWasIssuedByAnUntrustedAuthority;
                        break;
                    case ValidationStatus.PartialChain:
                        reason = Messages.ServerCertificateDoesNotChainUpToATrustedRootAuthority;
                        break;
                    case ValidationStatus.UnknownError:
                        // For an unknown error, the library's numeric error code is inserted into
                        // the message.
                        reason = string.Format(Messages.ErrorXxEncounteredWhileValidatingServerSCertificate, result.ErrorCode);
                        break;
                    case ValidationStatus.UnknownCa:
                        reason = Messages.ServerCertificateWasIssuedByAnUnknownAuthority;
                        break;
                    case ValidationStatus.CnNotMatch:
                        reason = Messages.ServerHostnameDoesNotMatchTheCertificate;
                        break;
                    case ValidationStatus.Malformed:
                        reason = Messages.ServerCertificateIsMalformed;
                        break;
                    default:
                        // Flags without a dedicated message fall back to their enum name.
                        reason = values[index].ToString();
                        break;
                }

                message.AppendFormat(StringTable.DecodeString(23492), reason);
            }

            return TlsCertificateAcceptance.Other;
        }
    }
}
