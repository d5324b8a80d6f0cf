using System;

namespace App
{
	/// <summary>
	/// A notification sent to the subscribers of a <see cref="INotificationPublisher"/>.
	/// </summary>
	public class NotificationEventArgs : EventArgs
	{
	}
}
