namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Whether a macro or script tool is shown.
	/// </summary>
	public enum MacroScriptToolVisibility
	{
		ShowByDefault = 0
	}
}
