/*
 * Shows a macOS notification giving the trial's remaining days, with a Buy action button, and
 * opens the purchase site when the Buy action is handled.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace App
{
    public static class TrialNotifier
    {
        private static readonly NSObject CancelButtonKey = new NSObject(IntPtr.Zero);

        /// <summary>
        /// Any action other than Buy is ignored.
        /// </summary>
        public static void HandleNotificationAction(NotificationAction identifier)
        {
            if (identifier == NotificationAction.Buy)
            {
                UrlHelper.OpenUrl(Diagnostics2.CurrentUserScope.WebSites.Buy, UrlHelper.Text12);
            }
        }

        public static void ShowTrialNotice()
        {
            ShowTrialExpiredNotice();
        }

        public static void ShowTrialExpiredNotice()
        {
            // Licensed users get no notification, and ShowTrialNotice reaches this same check.
            if (!LicenseManager.IsTrial)
            {
                return;
            }

            var notification = new NSUserNotification();

            notification.Title = Diagnostics2.CurrentUserScope.ApplicationName;
            // The number of remaining trial days fills the message format's placeholder.
            notification.InformativeText = string.Format(Messages.TrialExpireInXDaysTrayNotifier, LicenseManager.TrialDaysRemaining);
            notification.SetValueForKey(CancelButtonKey, new NSString("_showsButtons"));
            notification.HasActionButton = true;
            notification.ActionButtonTitle = LabelSource.butBuy;
            // UserInfo tags the notification with the integer value of NotificationAction.Buy
            // under the key identifier.
            notification.UserInfo = NSDictionary.FromObjectAndKey(NSNumber.FromInt32((int)NotificationAction.Buy), new NSString("identifier"));

            NSUserNotificationCenter.DefaultUserNotificationCenter.DeliverNotification(notification);
        }

    }
}
