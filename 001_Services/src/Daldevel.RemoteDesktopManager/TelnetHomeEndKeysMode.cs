namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Sequences sent by the home and end keys of a telnet terminal.
	/// </summary>
	public enum TelnetHomeEndKeysMode
	{
		CasMode = 0,
		LinuxMode = 1
	}
}
