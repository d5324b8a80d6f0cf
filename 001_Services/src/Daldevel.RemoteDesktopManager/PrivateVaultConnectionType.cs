namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Storage of a private vault.
	/// </summary>
	public enum PrivateVaultConnectionType
	{
		Cloud = 0,
		File = 1,
		GoogleDrive = 2,
		OneDrive = 3,
		Local = 4,
		Remote = 5
	}
}
