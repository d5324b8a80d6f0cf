// Stand-in for macOS Foundation: the notification center records the notifications delivered to it.
using System;
using System.Collections.Generic;

namespace Foundation
{
	/// <summary>
	/// Delivers user notifications.
	/// </summary>
	public class NSUserNotificationCenter : NSObject
	{
		static readonly NSUserNotificationCenter defaultCenter = new NSUserNotificationCenter();

		readonly List<NSUserNotification> delivered = new List<NSUserNotification>();

		NSUserNotificationCenter()
		{
		}

		/// <summary>
		/// The application's notification center.
		/// </summary>
		public static NSUserNotificationCenter DefaultUserNotificationCenter
		{
			get { return defaultCenter; }
		}

		/// <summary>
		/// The notifications delivered so far.
		/// </summary>
		public NSUserNotification[] DeliveredNotifications
		{
			get
			{
				lock (delivered)
					return delivered.ToArray();
			}
		}

		/// <summary>
		/// Delivers a notification now.
		/// </summary>
		public void DeliverNotification(NSUserNotification notification)
		{
			if (notification == null)
				throw new ArgumentNullException("notification");
			notification.ActualDeliveryDate = NSDate.FromDateTime(DateTime.UtcNow);
			lock (delivered)
				delivered.Add(notification);
		}
	}
}
