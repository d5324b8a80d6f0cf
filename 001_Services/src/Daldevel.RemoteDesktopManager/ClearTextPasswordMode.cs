namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where clear-text passwords may be shown from.
	/// </summary>
	public enum ClearTextPasswordMode
	{
		DataSource = 0,
		Disabled = 1,
		Local = 2
	}
}
