/// <summary>
/// Shows and clears the program's notifications for add-ons.
/// </summary>
public interface INotificationFacade
{
	/// <summary>Gets the title of the facade.</summary>
	string Title { get; }

	/// <summary>Shows a notification.</summary>
	void ShowNotification(Daldevel.RemoteDesktopManager.NotificationAction action);

	/// <summary>Clears the notifications.</summary>
	void ClearNotifications();
}
