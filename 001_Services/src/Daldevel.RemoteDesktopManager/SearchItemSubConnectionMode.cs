namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Whether a saved search also looks at the sub-entries of the entries.
	/// </summary>
	public enum SearchItemSubConnectionMode
	{
		IncludeSubConnections = 0,
		IncludeParentConnection = 1
	}
}
