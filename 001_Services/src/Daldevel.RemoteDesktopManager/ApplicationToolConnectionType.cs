namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of an application tool entry.
	/// </summary>
	public enum ApplicationToolConnectionType
	{
		None = 0
	}
}
