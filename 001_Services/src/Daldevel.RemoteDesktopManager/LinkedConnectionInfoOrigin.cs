namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where the settings of a linked entry come from.
	/// </summary>
	public enum LinkedConnectionInfoOrigin
	{
		Local = 0,
		Override = 1,
		Shared = 2
	}
}
