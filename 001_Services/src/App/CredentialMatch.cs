namespace App
{
	/// <summary>
	/// How the credentials an entry resolves to match a user name and domain.
	/// </summary>
	public enum CredentialMatch
	{
		/// <summary>The user name differs.</summary>
		None,

		/// <summary>The user name matches, the domain differs.</summary>
		UserName,

		/// <summary>The user name and the domain match.</summary>
		UserNameAndDomain
	}
}
