namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Escape sequences sent by the function keys of a terminal.
	/// </summary>
	public enum TerminalFunctionKeysMode
	{
		Linux = 0,
		Sco = 1,
		Vt100Plus = 2,
		Vt400 = 3,
		Xterm = 4
	}
}
