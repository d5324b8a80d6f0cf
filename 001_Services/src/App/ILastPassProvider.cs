using System.Collections.Generic;
using Daldevel.LastPassManagement;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The LastPass vault as the credential entries use it.
	/// </summary>
	public interface ILastPassProvider
	{
		/// <summary>Gets a value indicating whether a vault is open.</summary>
		bool IsEnabled { get; }

		/// <summary>Gets the items of the open vault.</summary>
		IEnumerable<Account> GetAccounts();

		/// <summary>Opens the vault of a credential entry.</summary>
		void ResolveCredentials(CredentialsConnection connection);

		/// <summary>Gets the item a credential entry names.</summary>
		Account FindAccount(CredentialsConnection connection);

		/// <summary>Gets an item by id.</summary>
		bool TryGetAccount(string accountId, out Account account);
	}
}
