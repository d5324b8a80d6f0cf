namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Whether an entry is offered in the private vault.
	/// </summary>
	public enum PrivateVaultGlobalAvailability
	{
		Default = 0,
		AvailableInPrivateVault = 1
	}
}
