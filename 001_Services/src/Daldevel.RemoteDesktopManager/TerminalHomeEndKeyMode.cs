namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Sequences sent by the home and end keys of a terminal.
	/// </summary>
	public enum TerminalHomeEndKeyMode
	{
		ATT = 0,
		Linux = 1,
		Xterm = 2
	}
}
