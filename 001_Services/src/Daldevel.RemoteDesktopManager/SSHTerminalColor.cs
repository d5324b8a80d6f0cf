namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Colours of a terminal (the ANSI colours, then the text, background and cursor colours); the value is the index in the colour table.
	/// </summary>
	public enum SSHTerminalColor
	{
		Black = 0,
		Red = 1,
		Green = 2,
		Yellow = 3,
		Blue = 4,
		Magenta = 5,
		Cyan = 6,
		White = 7,
		BrightBlack = 8,
		BrightRed = 9,
		BrightGreen = 10,
		BrightYellow = 11,
		BrightBlue = 12,
		BrightMagenta = 13,
		BrightCyan = 14,
		BrightWhite = 15,
		Foreground = 16,
		Background = 17,
		Cursor = 18
	}
}
