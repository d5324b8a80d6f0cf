namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How values are put on the clipboard.
	/// </summary>
	public enum ClipboardCopyMethod
	{
		SingleLineFormat = 0,
		SecureCopy = 1
	}
}
