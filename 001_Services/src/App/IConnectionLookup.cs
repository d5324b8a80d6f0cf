using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Finds the accounts (keywords) a text names.
	/// </summary>
	public interface IConnectionLookup
	{
		/// <summary>Finds the accounts a text names.</summary>
		AccountRecord[] FindAccounts(string value);

		/// <summary>Finds the accounts a text names among entries.</summary>
		ItemList<AccountRecord> FindAccounts(string value, Connection[] connections);
	}
}
