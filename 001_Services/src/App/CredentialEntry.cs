namespace App
{
	/// <summary>
	/// A credential kept by a credential source (a keychain item ...).
	/// </summary>
	public interface CredentialEntry
	{
		/// <summary>Gets the name of the credential.</summary>
		string Name { get; }
	}
}
