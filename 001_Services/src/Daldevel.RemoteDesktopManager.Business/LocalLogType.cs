namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// The kind of a line of the local log.
	/// </summary>
	public enum LocalLogType
	{
		Information = 0,
		Warning = 1,
		Error = 2
	}
}
