namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the outcome of a server action is reported.
	/// </summary>
	public enum ExecuteActionLogMode
	{
		Default = 0,
		Ignore = 1,
		Never = 2,
		Quiet = 3,
		ShowError = 4,
		Silent = 5,
		Verbose = 6,
		Warning = 7,
		None = 8
	}
}
