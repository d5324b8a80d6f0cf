namespace Daldevel.Protocols
{
	/// <summary>
	/// Answer to an unknown SSH server key.
	/// </summary>
	public enum SshServerAuthenticationResponse
	{
		/// <summary>Trust the key and remember it.</summary>
		Allow = 0,

		/// <summary>Trust the key for this connection only.</summary>
		KeyAcceptedOnce = 1,

		/// <summary>Refuse the key: the connection is closed.</summary>
		Reject = 2
	}
}
