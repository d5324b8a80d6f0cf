namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an entry is opened through a jump host.
	/// </summary>
	public enum JumpType
	{
		None = 0,
		Connection = 1,
		MultipleConnections = 2
	}
}
