namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which entries a view shows.
	/// </summary>
	public enum ViewMode
	{
		None = 0,
		Private
	}
}
