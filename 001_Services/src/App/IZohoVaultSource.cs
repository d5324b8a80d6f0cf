using Daldevel.ZohoVaultManagement;

namespace App
{
	/// <summary>
	/// The Zoho Vault of credential entries of that kind.
	/// </summary>
	public interface IZohoVaultSource
	{
		/// <summary>Finds a secret of the open vault by id; null when none.</summary>
		Account GetAccount(string id);

		/// <summary>Gets the secrets of the open vault.</summary>
		Account[] GetAccounts();

		/// <summary>Opens the vault with an auth token of a user on a vault server; false when refused.</summary>
		bool ValidateCredentials(string token, string userName, string vaultApiUrl);
	}
}
