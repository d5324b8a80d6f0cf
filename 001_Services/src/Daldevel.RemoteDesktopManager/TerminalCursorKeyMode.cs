namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Cursor keys mode of a terminal.
	/// </summary>
	public enum TerminalCursorKeyMode
	{
		Application = 0,
		Normal = 1,
		Reset = 2
	}
}
