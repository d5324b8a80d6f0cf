// Stand-in for macOS Foundation: a user notification is a plain object that keeps what is set on it.
using System;

namespace Foundation
{
	/// <summary>
	/// A notification shown to the user.
	/// </summary>
	public class NSUserNotification : NSObject
	{
		public NSUserNotification()
		{
		}

		/// <summary>
		/// The title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// The body text.
		/// </summary>
		public string InformativeText { get; set; }

		/// <summary>
		/// Whether the notification has an action button.
		/// </summary>
		public bool HasActionButton { get; set; }

		/// <summary>
		/// The title of the action button.
		/// </summary>
		public string ActionButtonTitle { get; set; }

		/// <summary>
		/// Application data carried by the notification.
		/// </summary>
		public NSDictionary UserInfo { get; set; }

		/// <summary>
		/// When the notification was delivered; null until then.
		/// </summary>
		public NSDate ActualDeliveryDate { get; internal set; }
	}
}
