namespace App
{
	/// <summary>
	/// Receives the notifications published by a <see cref="INotificationPublisher"/>.
	/// </summary>
	public interface INotificationSubscriber
	{
		/// <summary>Handles a published notification.</summary>
		void Invoke(NotificationEventArgs args);
	}
}
