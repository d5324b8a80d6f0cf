using System.Linq;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public static partial class Diagnostics2
	{
		public sealed partial class ConsoleDialogs
		{
			#region Outside vaults

			/// <summary>Asks for the passphrase (master password) of a vault account.</summary>
			public PassphrasePromptResult PromptForPassphrase(string accountName)
			{
				string passphrase = ReadLine(string.Format("Password of {0}:", accountName), true);
				return new PassphrasePromptResult { Canceled = string.IsNullOrEmpty(passphrase), Passphrase = passphrase };
			}

			/// <summary>
			/// Lets the user pick the item of the open PasswordBox vault a credential entry takes its credentials
			/// from; the entry keeps the item's id and name.
			/// </summary>
			public VaultItemPromptResult PromptForCredentials(CredentialsConnection connection)
			{
				Account[] accounts = (PasswordBoxCache.GetAccounts() ?? Enumerable.Empty<Account>()).ToArray();
				int index = ReadChoice("Items of " + connection.PasswordBoxAccountName + ":", accounts.Select(a => a.Name).ToList());
				if (index < 0)
					return new VaultItemPromptResult { Canceled = true };
				connection.PasswordBoxUuId = accounts[index].Id;
				connection.PasswordBoxName = accounts[index].Name;
				return new VaultItemPromptResult { UuId = accounts[index].Id };
			}

			/// <summary>Asks for the Password Manager Pro auth token of a user on this workstation; null when cancelled.</summary>
			public PMProToken EditPMProToken(object owner, PMProToken token, bool userNameEditable, bool isNew)
			{
				if (userNameEditable || string.IsNullOrEmpty(token.UserName))
				{
					string userName = ReadLine(string.Format("Password Manager Pro user [{0}]:", token.UserName));
					if (userName == null)
						return null;
					if (userName.Length > 0)
						token.UserName = userName;
				}
				string value = ReadLine(string.Format("Auth token of {0} on {1}:", token.UserName, token.Workstation), true);
				if (string.IsNullOrEmpty(value))
					return null;
				token.Token = value;
				return token;
			}

			#endregion
		}
	}
}
