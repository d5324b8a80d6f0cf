namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Action offered by a notification.
	/// </summary>
	public enum NotificationAction
	{
		Buy = 0
	}
}
