using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The credentials of a credential entry that takes them from an outside vault (PasswordBox, Zoho Vault,
	/// Password Manager Pro, TeamPass, LastPass, 1Password): the vault of the account
	/// the entry holds is opened (or its open session reused) and the user name and password of the item the
	/// entry chose are read from it. When the vault refuses the account, cannot be reached or no longer holds
	/// the item, the resolution has no credentials.
	/// </summary>
	public class ExternalCredentialResolution : CredentialResolution
	{
		private static readonly IPasswordBoxProvider passwordBox = new PasswordBoxAdapter();
		private static readonly IZohoVaultSource zohoVault = new ZohoVaultProvider();
		private static readonly ICredentialProvider passwordManagerPro = new CredentialAdapter();
		private static readonly ITeamPassSource teamPass = new TeamPassProvider();

		/// <summary>
		/// Initializes the resolution of a credential entry of an outside vault, reading the vault.
		/// </summary>
		public ExternalCredentialResolution(CredentialsConnection credentials)
			: base(credentials)
		{
			UserName = null;
			ResolvedPassword = null;
			try
			{
				Resolve(Credentials);
			}
			catch (Exception ex)
			{
				Diagnostics2.Dialogs.LogError(ex.GetBaseException().Message, false);
			}
		}

		/// <summary>Gets whether credential entries of a kind take their credentials from an outside vault.</summary>
		public static bool IsExternal(CredentialResolverConnectionType type)
		{
			switch (type)
			{
				case CredentialResolverConnectionType.PasswordBox:
				case CredentialResolverConnectionType.ZohoVault:
				case CredentialResolverConnectionType.PasswordManagerPro:
				case CredentialResolverConnectionType.TeamPass:
				case CredentialResolverConnectionType.LastPass:
				case CredentialResolverConnectionType.OnePassword:
					return true;
				default:
					return false;
			}
		}

		private void Resolve(CredentialsConnection credentials)
		{
			switch (credentials.CredentialType)
			{
				case CredentialResolverConnectionType.PasswordBox:
					if (!passwordBox.IsVaultEnabled)
						passwordBox.SaveAccount(credentials);
					Daldevel.PasswordBoxManagement.Account item;
					if (passwordBox.IsVaultEnabled && passwordBox.TryGetAccount(credentials.PasswordBoxUuId, out item))
					{
						UserName = item.Login;
						ResolvedPassword = item.Password;
					}
					else if (passwordBox.IsVaultEnabled)
						Diagnostics2.Dialogs.LogError(Messages.UnableToLoadPasswordBoxEntryHasItBeenDeleted, false);
					break;

				case CredentialResolverConnectionType.ZohoVault:
					if (!ZohoVaultSession.IsInitialized && !zohoVault.ValidateCredentials(credentials.ZohoVaultAuthToken, credentials.ZohoVaultUserName, credentials.ZohoVaultApiUrl))
						break;
					Daldevel.ZohoVaultManagement.Account secret = zohoVault.GetAccount(credentials.ZohoVaultSecretId ?? string.Empty);
					if (secret == null)
						Diagnostics2.Dialogs.LogError(Messages.TheVaultItemWasNotFound, credentials.ZohoVaultSecretId, false);
					else
					{
						UserName = secret.UserName;
						ResolvedPassword = secret.Password;
					}
					break;

				case CredentialResolverConnectionType.PasswordManagerPro:
					string token = passwordManagerPro.GetCredentialValue(credentials.PMProAuthToken);
					if (token == null)
						break;
					var local = new CredentialsConnection { PMProWebUrl = credentials.PMProWebUrl, PMProPort = credentials.PMProPort, PMProResourceID = credentials.PMProResourceID, PMProAccountID = credentials.PMProAccountID, PMProAuthToken = token };
					UserName = passwordManagerPro.GetUserName(local);
					ResolvedPassword = passwordManagerPro.GetPassword(local);
					break;

				case CredentialResolverConnectionType.TeamPass:
					string[,] login = teamPass.GetLoginCredentials(credentials.TeamPassUrl, credentials.TeamPassApiKey, credentials.TeamPassItemId);
					UserName = login[0, 0];
					ResolvedPassword = login[0, 1];
					break;

				case CredentialResolverConnectionType.LastPass:
					Daldevel.LastPassManagement.Account account = ConnectionTypeRegistry.Resolve<ILastPassProvider>().FindAccount(credentials);
					if (account != null)
					{
						UserName = account.Username;
						ResolvedPassword = account.Password;
					}
					break;

				case CredentialResolverConnectionType.OnePassword:
					OnePassword.KeychainItem keychainItem = OnePasswordVaultCache.GetKeychainItem(credentials);
					if (keychainItem != null)
					{
						UserName = keychainItem.UserName;
						ResolvedPassword = keychainItem.Password;
					}
					break;
			}
		}
	}
}
