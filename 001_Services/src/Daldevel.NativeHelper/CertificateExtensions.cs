using System.Security.Cryptography.X509Certificates;

namespace Daldevel.NativeHelper
{
	/// <summary>
	/// Conversions of the certificates read from the user's key store.
	/// </summary>
	public static class CertificateExtensions
	{
		/// <summary>
		/// A .NET certificate of its own (with the private key when the store gave it) for a key store certificate,
		/// so that the caller may dispose it without touching the cached one.
		/// </summary>
		/// <param name="certificate">The key store certificate.</param>
		/// <returns>The new certificate, or null.</returns>
		public static X509Certificate2 ToX509Certificate2(this X509Certificate2 certificate)
		{
			return certificate == null ? null : new X509Certificate2(certificate);
		}
	}
}
