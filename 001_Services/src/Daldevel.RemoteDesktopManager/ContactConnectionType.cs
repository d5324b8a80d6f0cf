namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of a contact entry.
	/// </summary>
	public enum ContactConnectionType
	{
		AzureVault = 0,
		Clipboard = 1,
		File = 2,
		KeePass = 3,
		NetworkPath = 4,
		RemoteDesktopManager = 5,
		RoboForm = 6,
		Vaults = 7
	}
}
