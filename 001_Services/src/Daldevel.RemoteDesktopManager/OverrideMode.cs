namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which part of an entry an override applies to.
	/// </summary>
	public enum OverrideMode
	{
		All = 0,
		Credentials = 1,
		Local = 2,
		Session = 3,
		WithoutAddingItem = 4
	}
}
