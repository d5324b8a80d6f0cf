namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Auto wrap of a telnet terminal.
	/// </summary>
	public enum TelnetAutoWrapMode
	{
		Off = 0,
		On = 1
	}
}
