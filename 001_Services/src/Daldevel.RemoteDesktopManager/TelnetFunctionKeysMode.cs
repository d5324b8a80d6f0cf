namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Escape sequences sent by the function keys of a telnet terminal.
	/// </summary>
	public enum TelnetFunctionKeysMode
	{
		ESC_seq_linux = 0,
		ESC_seq_sco = 1,
		ESC_seq_vt100_plus = 2,
		ESC_seq_vt400 = 3,
		ESC_seq_xterm = 4
	}
}
