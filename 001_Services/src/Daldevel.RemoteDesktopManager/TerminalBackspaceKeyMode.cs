namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Sequence sent by the backspace key of a terminal.
	/// </summary>
	public enum TerminalBackspaceKeyMode
	{
		Ascii127 = 0,
		Ctrlminush = 1,
		IOS = 2
	}
}
