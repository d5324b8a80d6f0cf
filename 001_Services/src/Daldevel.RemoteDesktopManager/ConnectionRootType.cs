namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Root kind of an entry (session, credential or tool).
	/// </summary>
	public enum ConnectionRootType
	{
		Credential = 0,
		Session = 1,
		Tool = 2
	}
}
