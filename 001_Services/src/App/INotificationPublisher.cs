namespace App
{
	/// <summary>
	/// Publishes notifications to its subscribers.
	/// </summary>
	public interface INotificationPublisher
	{
		/// <summary>Adds a subscriber.</summary>
		void Subscribe(INotificationSubscriber subscriber);

		/// <summary>Sends a notification to every subscriber.</summary>
		void Publish(NotificationEventArgs args);

		/// <summary>Removes a subscriber.</summary>
		void Unsubscribe(INotificationSubscriber subscriber);

		/// <summary>Publishes a message with a title and an image.</summary>
		void ShowNotification(string title, string message, ImageResource image);
	}
}
