using System;

namespace Daldevel.Crypto
{
    /// <summary>
    /// What a self-signed certificate is made with.
    /// </summary>
    public class SelfSignedCertProperties
    {
        /// <summary>Creates properties for a 2048-bit certificate valid one year from now.</summary>
        public SelfSignedCertProperties()
        {
            this.ValidFrom = DateTime.UtcNow.Date;
            this.ValidTo = this.ValidFrom.AddYears(1);
            this.KeySize = CertificateKeySize.ck2048;
        }

        /// <summary>Subject distinguished name ("CN=...").</summary>
        public string Name { get; set; }

        /// <summary>Start of validity.</summary>
        public DateTime ValidFrom { get; set; }

        /// <summary>End of validity.</summary>
        public DateTime ValidTo { get; set; }

        /// <summary>RSA key size.</summary>
        public CertificateKeySize KeySize { get; set; }
    }
}
