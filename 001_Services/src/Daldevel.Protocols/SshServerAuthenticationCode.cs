namespace Daldevel.Protocols
{
	/// <summary>
	/// Why the key of an SSH server must be confirmed.
	/// </summary>
	public enum SshServerAuthenticationCode
	{
		/// <summary>The server is not known yet.</summary>
		FingerprintNotFound = 0,

		/// <summary>The server's key changed.</summary>
		FingerprintMismatch = 1
	}
}
