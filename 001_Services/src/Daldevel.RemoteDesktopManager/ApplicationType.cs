namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of application the program runs as.
	/// </summary>
	public enum ApplicationType
	{
		Community,
		Enterprise,
		Daldevel_Server,
		Vault
	}
}
