namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Outcome of a save request sent to a server data source.
	/// </summary>
	public enum SaveResult
	{
		Ok,
		OK = Ok,
		Success = Ok,
		Saved = Ok,
		NoAction,
		Update,
		Error,
		ConnectionLost,
		CouldNotGetFreeSpace,
		DuplicateEmail,
		InvalidSession,
		Logout,
		MaximumSizeReached
	}
}
