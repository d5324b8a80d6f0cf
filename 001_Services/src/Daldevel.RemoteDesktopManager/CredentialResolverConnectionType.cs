namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of a credential entry.
	/// </summary>
	public enum CredentialResolverConnectionType
	{
		Default = 0,
		ConnectionString = 1,
		AzureKeyVault = 2,
		Bitwarden = 3,
		CyberArk = 4,
		Dashlane = 5,
		Enpass = 6,
		KeePass = 7,
		Keeper = 8,
		LastPass = 9,
		OnePassword = 10,
		PasswordBox = 11,
		PasswordDepot = 12,
		PasswordHub = 13,
		PasswordManagerPro = 14,
		PasswordSafe = 15,
		PasswordServer = 16,
		Passwordstate = 17,
		Pleasant = 18,
		PrivateKey = 19,
		RoboForm = 20,
		SecretServer = 21,
		StickyPassword = 22,
		TeamPass = 23,
		TeamViewer = 24,
		TrueKey = 25,
		ZohoVault = 26,
		CredentialEntryVault = 27
	}
}
