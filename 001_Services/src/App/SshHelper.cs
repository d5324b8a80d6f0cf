namespace App
{
	using System;
	using System.Collections.Generic;
	using Rebex.Net;

	/// <summary>
	/// Host key check, private key and login of the SSH connections the program opens (SSH tunnels of FTP entries, SFTP
	/// sessions).
	/// </summary>
	public static class SshHelper
	{
		private static readonly Dictionary<string, string> TrustedFingerprints = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// A login name and password.
		/// </summary>
		public sealed class LoginCredentials
		{
			/// <summary>The login name.</summary>
			public string LoginName { get; set; }

			/// <summary>The password.</summary>
			public string Password { get; set; }
		}

		/// <summary>
		/// Tells whether a server's host key may be trusted: a fingerprint trusted before for the host is; a new or changed
		/// one is asked about (and kept for the run when the user trusts it).
		/// </summary>
		/// <param name="host">The server.</param>
		/// <param name="fingerprint">Fingerprint of the key it sent.</param>
		/// <returns><c>true</c> when the key is trusted.</returns>
		public static bool VerifySshRemoteHostFingerprint(string host, string fingerprint)
		{
			string known;
			lock (TrustedFingerprints)
			{
				if (TrustedFingerprints.TryGetValue(host, out known) && known == fingerprint)
				{
					return true;
				}
			}
			string question = known == null
				? string.Format("The server {0} is not known; its host key fingerprint is {1}. Trust it?", host, fingerprint)
				: string.Format("The host key of {0} changed: its fingerprint is now {1}. Trust it?", host, fingerprint);
			if (!Diagnostics2.Dialogs.Confirm(question))
			{
				return false;
			}
			lock (TrustedFingerprints)
			{
				TrustedFingerprints[host] = fingerprint;
			}
			return true;
		}

		/// <summary>
		/// Reads a private key (see <see cref="RemoteSessions.LoadPrivateKey"/>).
		/// </summary>
		public static SshPrivateKey GetSshPrivateKey(string fileName, string data, string passPhrase)
		{
			return RemoteSessions.LoadPrivateKey(fileName, data, passPhrase);
		}

		/// <summary>
		/// The login to use: the saved one, or the password asked for when it always is; null when the user cancels.
		/// </summary>
		public static LoginCredentials GetLoginCredentials(string userName, string password, bool alwaysAskForPassword)
		{
			if (alwaysAskForPassword)
			{
				password = Diagnostics2.Dialogs.ShowPasswordInput(userName, null);
				if (password == null)
				{
					return null;
				}
			}
			return new LoginCredentials { LoginName = userName, Password = password };
		}
	}
}
