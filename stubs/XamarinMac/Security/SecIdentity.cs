// Stand-in for macOS Security: an identity is a certificate with its private key, as the keychain keeps it.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Security
{
	/// <summary>
	/// A certificate and its private key.
	/// </summary>
	public class SecIdentity
	{
		SecIdentity(X509Certificate2 certificate)
		{
			Certificate = new SecCertificate(certificate);
		}

		/// <summary>
		/// The identity of a certificate that carries its private key.
		/// </summary>
		public static SecIdentity Import(X509Certificate2 certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");
			if (!certificate.HasPrivateKey)
				throw new InvalidOperationException("The certificate has no private key.");
			return new SecIdentity(certificate);
		}

		/// <summary>
		/// The identity's certificate.
		/// </summary>
		public SecCertificate Certificate { get; private set; }
	}
}
