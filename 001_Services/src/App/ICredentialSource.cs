using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A store of credentials by key (the keychain).
	/// </summary>
	public interface ICredentialSource
	{
		/// <summary>Removes the credentials of a key.</summary>
		void Initialize(string key);

		/// <summary>Gets the credentials kept.</summary>
		CredentialEntry[] GetCredentialEntries();

		/// <summary>Reads the credentials of a key; false when there are none.</summary>
		bool TryGetCredentials(string key, out string userName, out string password);

		/// <summary>Looks up the credentials of a credential entry.</summary>
		ICredentialLookupResult GetCredentialLookup(CredentialsConnection connection);

		/// <summary>Whether credentials are kept for a key.</summary>
		bool IsSupported(string key);

		/// <summary>Saves the credentials of a key.</summary>
		bool ValidateCredentials(string key, string userName, string password, string domain);
	}
}
