namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Character encoding of a terminal.
	/// </summary>
	public enum TerminalEncoding
	{
		UTF8 = 0
	}
}
