/*
 * Moves web cookies into and out of a shared macOS cookie store whose identifier depends on
 * whether the license is active. SetCookies replaces the store's contents and GetAndClearCookies
 * reads them and then empties the store, so a matching pair of calls hands a set of cookies over
 * once. On macOS 10.10 or earlier both methods do nothing, and the getter returns an empty array.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace App
{
    public static class WebCookieHelper
    {
        /// <summary>
        /// The identifier is worked out again on every access, so if the license state changes
        /// between a set and a get, the two calls use different stores.
        /// </summary>
        static string CookieStorageIdentifier
        {
            get
            {
                if (AppHost.LicenseState.IsActive)
                {
                    return StringTable.DecodeString(953790);
                }
                return StringTable.DecodeString(953873);
            }
        }

        public static void SetCookies(NSHttpCookie[] cookies)
        {
            if (cookies == null || SystemInfo.GetMacOsVersion() <= SystemInfo.Version10_10)
                return;

            NSHttpCookieStorage storage = NSHttpCookieStorage.GetSharedCookieStorage(CookieStorageIdentifier);
            // Removing cookies since the distant past covers every date, so the store afterwards
            // holds only the cookies passed in.
            storage.RemoveCookiesSinceDate(NSDate.DistantPast);
            foreach (var cookie in cookies)
            {
                storage.SetCookie(cookie);
            }
        }

        public static NSHttpCookie[] GetAndClearCookies()
        {
            if (SystemInfo.GetMacOsVersion() <= SystemInfo.Version10_10)
                return new NSHttpCookie[] { };

            var storage = NSHttpCookieStorage.GetSharedCookieStorage(CookieStorageIdentifier);
            var result = storage.Cookies;
            // This must run after the read above, or the returned array would always be empty.
            storage.RemoveCookiesSinceDate(NSDate.DistantPast);
            return result;
        }
    }
}
