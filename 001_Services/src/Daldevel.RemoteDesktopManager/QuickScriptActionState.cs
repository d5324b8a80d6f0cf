namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// State of a quick script action.
	/// </summary>
	public enum QuickScriptActionState
	{
		NEED_CONNECTION = 0,
		OK = 1
	}
}
