namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How many sessions of an entry may be open.
	/// </summary>
	public enum OpenedMode
	{
		Single = 0
	}
}
