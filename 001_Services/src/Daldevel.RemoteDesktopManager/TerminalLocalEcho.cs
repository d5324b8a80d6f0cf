namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Local echo of a terminal.
	/// </summary>
	public enum TerminalLocalEcho
	{
		Default = 0,
		AutoDetect = 1,
		On = 2
	}
}
