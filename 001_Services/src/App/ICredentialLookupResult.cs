namespace App
{
	/// <summary>
	/// The credentials a credential source found for an entry.
	/// </summary>
	public interface ICredentialLookupResult
	{
		/// <summary>Gets whether credentials were found.</summary>
		bool Result { get; }

		/// <summary>Gets the user name.</summary>
		string UserName { get; }

		/// <summary>Gets the password.</summary>
		string Password { get; }

		/// <summary>Gets the domain.</summary>
		string Domain { get; }
	}
}
