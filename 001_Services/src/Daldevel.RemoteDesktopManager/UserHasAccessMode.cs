namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Mode in which access to a data source is checked.
	/// </summary>
	public enum UserHasAccessMode
	{
		/// <summary>Normal.</summary>
		Normal = 0,

		/// <summary>Read only.</summary>
		ReadOnly = 1
	}
}
