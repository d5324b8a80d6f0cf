using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Credential entry settings of an entry.
	/// </summary>
	[Serializable]
	public class CredentialsConnection
	{
		/// <summary>
		/// Kind of credential.
		/// </summary>
		public CredentialResolverConnectionType CredentialType { get; set; }

		/// <summary>
		/// Add-on id of the credential kind.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Domain.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Connection string, as stored.
		/// </summary>
		public string ConnectionString { get; set; }

		/// <summary>
		/// Connection string, as typed.
		/// </summary>
		public string ClearTextConnectionString { get; set; }

		/// <summary>
		/// True when the credentials are asked for.
		/// </summary>
		public bool PromptForCredential { get; set; }

		/// <summary>
		/// True when the password is asked for.
		/// </summary>
		public bool PromptForPassword { get; set; }

		/// <summary>Gets or sets the LastPass account (e-mail).</summary>
		public string LastPassAccountName { get; set; }

		/// <summary>Gets or sets the LastPass master password.</summary>
		public string LastPassPassword { get; set; }

		/// <summary>Gets or sets the name of the chosen LastPass item.</summary>
		public string LastPassName { get; set; }

		/// <summary>Gets or sets a value indicating whether the LastPass master password is always asked.</summary>
		public bool LastPassAlwaysPromptForPassword { get; set; }

		/// <summary>Gets or sets a value indicating whether an asked LastPass password opens the vault anew.</summary>
		public bool LastPassForceResetPasswordOnAlwaysAsk { get; set; }

		/// <summary>Gets or sets a value indicating whether LastPass trusts this device.</summary>
		public bool LastPassTrustThisDevice { get; set; }

		/// <summary>Gets or sets the 1Password data folder.</summary>
		public string OnePasswordDatabase { get; set; }

		/// <summary>Gets or sets the 1Password master password.</summary>
		public string OnePasswordDatabasePassword { get; set; }

		/// <summary>Gets or sets a value indicating whether the 1Password master password is always asked.</summary>
		public bool OnePasswordAlwaysPromptForPassword { get; set; }

		/// <summary>Gets or sets the id of the chosen 1Password item.</summary>
		public string OnePasswordID { get; set; }

		/// <summary>Gets or sets the name of the chosen 1Password item.</summary>
		public string OnePasswordName { get; set; }
		/// <summary>
		/// PasswordBox: the member's e-mail.
		/// </summary>
		public string PasswordBoxAccountName { get; set; }

		/// <summary>
		/// PasswordBox: the member's password.
		/// </summary>
		public string PasswordBoxPassword { get; set; }

		/// <summary>
		/// PasswordBox: true when the member's password is asked for.
		/// </summary>
		public bool PasswordBoxAlwaysPromptForPassword { get; set; }

		/// <summary>
		/// PasswordBox: id of the chosen item.
		/// </summary>
		public string PasswordBoxUuId { get; set; }

		/// <summary>
		/// PasswordBox: name of the chosen item.
		/// </summary>
		public string PasswordBoxName { get; set; }

		/// <summary>
		/// Password Manager Pro: address of the server.
		/// </summary>
		public string PMProWebUrl { get; set; }

		/// <summary>
		/// Password Manager Pro: port of the server.
		/// </summary>
		public int PMProPort { get; set; }

		/// <summary>
		/// Password Manager Pro: auth token.
		/// </summary>
		public string PMProAuthToken { get; set; }

		/// <summary>
		/// Password Manager Pro: id of the chosen resource.
		/// </summary>
		public string PMProResourceID { get; set; }

		/// <summary>
		/// Password Manager Pro: id of the chosen account of the resource.
		/// </summary>
		public string PMProAccountID { get; set; }

		/// <summary>
		/// Zoho Vault: address of the vault's server.
		/// </summary>
		public string ZohoVaultApiUrl { get; set; }

		/// <summary>
		/// Zoho Vault: the user (Zoho login).
		/// </summary>
		public string ZohoVaultUserName { get; set; }

		/// <summary>
		/// Zoho Vault: the user's auth token.
		/// </summary>
		public string ZohoVaultAuthToken { get; set; }

		/// <summary>
		/// Zoho Vault: id of the chosen secret.
		/// </summary>
		public string ZohoVaultSecretId { get; set; }

		/// <summary>
		/// TeamPass: address of the server.
		/// </summary>
		public string TeamPassUrl { get; set; }

		/// <summary>
		/// TeamPass: API key.
		/// </summary>
		public string TeamPassApiKey { get; set; }

		/// <summary>
		/// TeamPass: id of the chosen item.
		/// </summary>
		public string TeamPassItemId { get; set; }
	}
}
