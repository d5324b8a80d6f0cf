namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an entry with a status is opened.
	/// </summary>
	public enum ConnectionStatusBehavior
	{
		Default = 0,
		ReadOnlyWithLocker = 1
	}
}
