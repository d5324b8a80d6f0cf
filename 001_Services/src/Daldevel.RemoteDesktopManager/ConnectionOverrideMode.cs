namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which overrides are applied to an entry.
	/// </summary>
	public enum ConnectionOverrideMode
	{
		All = 0,
		LocalOnly = 1,
		SessionOnly = 2
	}
}
