using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A password server that credential entries read the account of a resource from (Password Manager Pro).
	/// </summary>
	public interface ICredentialProvider
	{
		/// <summary>Gets the name of the account a credential entry names.</summary>
		string GetUserName(CredentialsConnection connection);

		/// <summary>Gets the password of the account a credential entry names.</summary>
		string GetPassword(CredentialsConnection connection);

		/// <summary>Gets this workstation's value of a shared value (an auth token); null when there is none.</summary>
		string GetCredentialValue(string value);
	}
}
