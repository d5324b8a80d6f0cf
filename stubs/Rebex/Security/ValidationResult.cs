// Stands in for Rebex.Security.Certificates.ValidationResult of the Rebex TLS library (paid licence, not used); the work is
// done by System.Security.Cryptography.X509Certificates.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
    /// <summary>
    /// The outcome of a chain validation.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(ValidationStatus status, int errorCode)
        {
            this.Status = status;
            this.ErrorCode = errorCode;
        }

        /// <summary>True when nothing is wrong.</summary>
        public bool Valid
        {
            get { return this.Status == 0; }
        }

        /// <summary>What is wrong.</summary>
        public ValidationStatus Status { get; private set; }

        /// <summary>The code of an unknown error.</summary>
        public int ErrorCode { get; private set; }
    }
}
