using System.Collections.Generic;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The PasswordBox vault of credential entries of that kind: opened with the account the entry holds.
	/// </summary>
	public interface IPasswordBoxProvider
	{
		/// <summary>Gets whether a vault is open.</summary>
		bool IsVaultEnabled { get; }

		/// <summary>Gets the items of the open vault; null when none is open.</summary>
		IEnumerable<Account> GetAccounts();

		/// <summary>Opens the vault of the account a credential entry holds.</summary>
		void SaveAccount(CredentialsConnection credentials);

		/// <summary>Opens the vault when needed and lets the user pick an item for a credential entry.</summary>
		Account GetAccount(CredentialsConnection credentials);

		/// <summary>Finds an item of the open vault by id.</summary>
		bool TryGetAccount(string accountId, out Account account);
	}
}
