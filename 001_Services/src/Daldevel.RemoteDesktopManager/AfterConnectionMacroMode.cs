namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the typing macro of an entry is run once its session is opened.
	/// </summary>
	public enum AfterConnectionMacroMode
	{
		Manual = 0,
		Script = 1
	}
}
