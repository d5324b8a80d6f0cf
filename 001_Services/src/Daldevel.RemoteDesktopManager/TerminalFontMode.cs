namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the font of a terminal is chosen.
	/// </summary>
	public enum TerminalFontMode
	{
		Forced = 0
	}
}
