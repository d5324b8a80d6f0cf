namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where a private key is read from.
	/// </summary>
	public enum PrivateKeyType
	{
		Content = 0,
		File = 1
	}
}
