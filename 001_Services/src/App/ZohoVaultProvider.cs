/*
 * Adapts the static vault session to the vault-source interface. Account lookups and the
 * credential check forward unchanged, so their results depend on the session's current state.
 */
using Daldevel.ZohoVaultManagement;

namespace App
{
	public sealed class ZohoVaultProvider : IZohoVaultSource, IConnectionType
	{
		#region Methods / Public
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953448);
			}
		}
		public Account GetAccount(string id)
		{
			return ZohoVaultSession.FindAccountById(id);
		}
		public Account[] GetAccounts()
		{
			return ZohoVaultSession.GetAccounts();
		}
		public bool ValidateCredentials(string login, string password, string passphrase)
		{
			return ZohoVaultSession.TryOpenVault(login, password, passphrase);
		}
		#endregion
	}
}
