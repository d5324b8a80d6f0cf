namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The answer to "the name already exists, override it?" while importing many items.
	/// </summary>
	public enum OverrideMessageAction
	{
		Yes = 0,
		No = 1,
		YesToAll = 2,
		NoToAll = 3,
		CancelAll = 4
	}
}
