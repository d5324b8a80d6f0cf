namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of an information entry.
	/// </summary>
	public enum DataEntryConnectionType
	{
		BankInformation = 0,
		ConnectionString = 1,
		Contact = 2,
		Credential = 3,
		CreditCard = 4,
		EmailAccount = 5,
		Environment = 6,
		Invoice = 7,
		Note = 8,
		Passport = 9,
		SecureNote = 10,
		ServerWithExternalCredential = 11,
		Software = 12,
		StaticUrl = 13,
		UrlLink = 14,
		UsernamePassword = 15,
		VaultManaged = 16,
		Wifi = 17,
		AddOn = 18
	}
}
