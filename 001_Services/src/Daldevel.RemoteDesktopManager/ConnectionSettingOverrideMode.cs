namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which setting overrides are allowed on entries.
	/// </summary>
	public enum ConnectionSettingOverrideMode
	{
		None = 0,
		All = 1,
		LocalOnly = 2,
		UserOnly = 3
	}
}
