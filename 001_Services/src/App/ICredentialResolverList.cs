namespace App
{
	/// <summary>
	/// The kinds of credential entries.
	/// </summary>
	public interface ICredentialResolverList
	{
		/// <summary>Gets the descriptors of the kinds of credentials.</summary>
		CredentialItem[] Resolvers { get; }
	}
}
