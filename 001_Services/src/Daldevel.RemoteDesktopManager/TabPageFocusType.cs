namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which tab page gets the focus.
	/// </summary>
	public enum TabPageFocusType
	{
		None = 0,
		Connection = 1
	}
}
