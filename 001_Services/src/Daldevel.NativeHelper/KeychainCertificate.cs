using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.NativeHelper
{
    /// <summary>
    /// A certificate of the user's key store with its private key.
    /// </summary>
    public class KeychainCertificate
    {
        internal KeychainCertificate(X509Certificate2 certificate)
        {
            this.Certificate = certificate;
            RSA rsa = certificate.GetRSAPrivateKey();
            this.PrivateKey = rsa == null ? null : new KeychainPrivateKey(rsa);
        }

        /// <summary>The certificate.</summary>
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>Its private key, or null when the store does not hold it.</summary>
        public KeychainPrivateKey PrivateKey { get; private set; }
    }

    /// <summary>
    /// A private key referenced by a handle, as the key store functions take it.
    /// </summary>
    public class KeychainPrivateKey
    {
        private readonly GCHandle handle;

        internal KeychainPrivateKey(RSA key)
        {
            this.handle = GCHandle.Alloc(key);
        }

        /// <summary>Handle of the key, for <see cref="KeychainHelper.DecryptData"/>.</summary>
        public IntPtr Handle
        {
            get { return GCHandle.ToIntPtr(this.handle); }
        }

        internal static RSA FromHandle(IntPtr handle)
        {
            return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target as RSA;
        }
    }
}
