// Stand-in for macOS Security: a keychain certificate wraps the .NET certificate it was made from.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Security
{
	/// <summary>
	/// A certificate of the keychain.
	/// </summary>
	public class SecCertificate
	{
		readonly X509Certificate2 certificate;

		public SecCertificate(X509Certificate2 certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");
			this.certificate = certificate;
		}

		/// <summary>
		/// The certificate as a .NET certificate (with its private key when the keychain holds it).
		/// </summary>
		public X509Certificate2 ToX509Certificate2()
		{
			return certificate;
		}
	}
}
