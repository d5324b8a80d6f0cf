namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where the two-factor configuration is kept.
	/// </summary>
	public enum TwoFactorUsageMode
	{
		/// <summary>In the user's cache.</summary>
		UserCache = 0
	}
}
