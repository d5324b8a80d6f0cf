namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of user setting kept on the server (roaming).
	/// </summary>
	public enum UserRoamingSettingType
	{
		/// <summary>No particular kind.</summary>
		None = 0
	}
}
