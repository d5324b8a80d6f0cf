// Stand-in for macOS Security: a trust object holding a server certificate, the chain the server
// presented and the host name it must match; Evaluate checks the chain against the system's roots.
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Security
{
	/// <summary>
	/// A certificate trust evaluation.
	/// </summary>
	public class SecTrust
	{
		readonly X509Certificate2 certificate;
		readonly X509Certificate2Collection presented;
		readonly string host;

		internal SecTrust(X509Certificate2 certificate, X509Certificate2Collection presented, string host)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");
			this.certificate = certificate;
			this.presented = presented ?? new X509Certificate2Collection();
			this.host = host;
			Handle = ObjCRuntime.Runtime.NextHandle();
		}

		/// <summary>
		/// The handle of the trust object.
		/// </summary>
		public IntPtr Handle { get; private set; }

		/// <summary>
		/// Evaluates the certificate: <see cref="SecTrustResult.Unspecified"/> when it chains to a trusted root
		/// and matches the host, <see cref="SecTrustResult.RecoverableTrustFailure"/> otherwise.
		/// </summary>
		public SecTrustResult Evaluate()
		{
			using (var chain = new X509Chain())
			{
				chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				chain.ChainPolicy.ExtraStore.AddRange(presented);
				if (!chain.Build(certificate))
					return SecTrustResult.RecoverableTrustFailure;
			}
			if (!string.IsNullOrEmpty(host) && !MatchesHost(certificate, host))
				return SecTrustResult.RecoverableTrustFailure;
			return SecTrustResult.Unspecified;
		}

		static bool MatchesHost(X509Certificate2 certificate, string host)
		{
			foreach (var extension in certificate.Extensions)
			{
				if (extension.Oid.Value != "2.5.29.17")
					continue;
				foreach (var line in extension.Format(true).Split(new[] { '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					var entry = line.Trim();
					var equals = entry.IndexOfAny(new[] { '=', ':' });
					if (equals > 0 && entry.StartsWith("DNS", StringComparison.OrdinalIgnoreCase) && NameMatches(entry.Substring(equals + 1).Trim(), host))
						return true;
				}
			}
			return NameMatches(certificate.GetNameInfo(X509NameType.DnsName, false), host);
		}

		static bool NameMatches(string pattern, string host)
		{
			if (string.IsNullOrEmpty(pattern))
				return false;
			if (pattern.StartsWith("*.", StringComparison.Ordinal))
			{
				var dot = host.IndexOf('.');
				return dot > 0 && string.Equals(pattern.Substring(1), host.Substring(dot), StringComparison.OrdinalIgnoreCase);
			}
			return string.Equals(pattern, host, StringComparison.OrdinalIgnoreCase);
		}
	}
}
