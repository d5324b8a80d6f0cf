namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Auto wrap of a terminal.
	/// </summary>
	public enum TerminalAutoWrap
	{
		Of1500 = 0,
		With = 1,
		Without = 2
	}
}
