namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where a resolved credential is applied on an entry.
	/// </summary>
	public enum CredentialRepositoryDestination
	{
		Default = 0,
		DataEntrySendKey = 1,
		DataEntryUsername = 2,
		Local = 3,
		PuttyProxy = 4,
		RDPGateway = 5,
		Gateway = 6,
		PRIVATE_VAULT = 7,
		VPN = 8
	}
}
