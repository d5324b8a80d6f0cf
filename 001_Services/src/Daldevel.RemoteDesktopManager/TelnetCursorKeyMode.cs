namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Cursor keys mode of a telnet terminal.
	/// </summary>
	public enum TelnetCursorKeyMode
	{
		Application = 0,
		Normal = 1
	}
}
