namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of an event a user subscribes to.
	/// </summary>
	public enum EventSubscriptionType
	{
		Unknown = 0
	}
}
