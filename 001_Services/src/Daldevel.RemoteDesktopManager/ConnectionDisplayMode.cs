namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where a session is displayed.
	/// </summary>
	public enum ConnectionDisplayMode
	{
		Embedded = 0,
		EmbeddedTab = 1,
		ExternalApplication = 2,
		Detach = 3,
		WindowTab = 4,
		UsePrevious = 5,
		RDMLikeDisplayMode = 6
	}
}
