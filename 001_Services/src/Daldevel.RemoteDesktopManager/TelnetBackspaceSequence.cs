namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Sequence sent by the backspace key of a telnet terminal.
	/// </summary>
	public enum TelnetBackspaceSequence
	{
		AsciiDel = 0,
		Ctrlminush = 1
	}
}
