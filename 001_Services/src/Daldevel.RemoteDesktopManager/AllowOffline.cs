namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Whether an entry may be used offline.
	/// </summary>
	public enum AllowOffline
	{
		DENY = 0,
		ALLOW
	}
}
