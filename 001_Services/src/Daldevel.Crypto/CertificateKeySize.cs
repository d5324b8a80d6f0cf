namespace Daldevel.Crypto
{
    /// <summary>
    /// RSA key size of a generated certificate (value: bits).
    /// </summary>
    public enum CertificateKeySize
    {
        /// <summary>384 bits.</summary>
        ck384 = 384,
        /// <summary>512 bits.</summary>
        ck512 = 512,
        /// <summary>1024 bits.</summary>
        ck1024 = 1024,
        /// <summary>2048 bits.</summary>
        ck2048 = 2048,
        /// <summary>8192 bits.</summary>
        ck8192 = 8192,
        /// <summary>16384 bits.</summary>
        ck16384 = 16384
    }
}
