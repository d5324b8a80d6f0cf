/*
 * Drives Sparkle update checks on macOS. Both public entry points first probe the release feed
 * over HTTP with IsNewerVersionAvailable. If an update exists but the upgrade period has lapsed,
 * they ask the user before going on, and declining turns off the startup check. The manual path
 * sets the feed URL and runs the check through a re-entrancy guard and an error-logging wrapper,
 * while the launch path asks the shared updater to check in the background. The probe deserializes
 * the appcast and compares each item's version with the running app's version.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using Foundation;
using System.Windows.Forms;
using Daldevel.Utils;
using Daldevel.Sparkle;
using System.Net.NetworkInformation;

namespace App
{
	internal static class UpdateChecker
	{
        /// <summary>
        /// Set only while a guarded check runs, so a second call made meanwhile returns at once.
        /// </summary>
        private static bool isChecking;
        public static void CheckForUpdatesGuarded()
        {
            if (UpdateChecker.isChecking) return;
            
            UpdateChecker.isChecking = true;
            try
            {
                UpdateChecker.CheckForUpdatesSafe();
            }
            finally
            {
                // Cleared in finally so a failed check cannot leave the guard set and block every
                // later check.
                UpdateChecker.isChecking = false;
            }
        }
        private static void CheckForUpdatesSafe()
        {
            try
            {
                UpdateChecker.CheckForUpdates();
            }
            catch (Exception ex)
            {
                // Exceptions from the updater are logged here instead of reaching the caller.
                Logger.HandleError(ex);
            }
        }
        public static void ConfigureAndCheckForUpdates()
        {
            bool useBetaFeed;
            // The beta feed is chosen when beta versions are included or the license is a beta
            // one, and otherwise only when the auto-update type is Beta.
            if (!AppHost.UpdatePreferences.IncludeBetaVersions && !AppHost.LicenseState.IsBetaLicense)
            {
                    useBetaFeed = AppHost.UpdatePreferences.AutoUpdateType == Daldevel.RemoteDesktopManager.AutoUpdateType.Beta;
            }
            else
            {
                    useBetaFeed = true;
            }
            
            SUUpdater.SharedUpdater.FeedURL = new NSUrl(useBetaFeed ? AppEnvironment.FeedUrls.BetaFeedUrl : AppEnvironment.FeedUrls.ReleaseFeedUrl);
            OptionManager.CurrentOption.ForceUpdate = false;
            // When the upgrade period has expired, declining the warning disables the startup
            // check and stops here. Accepting, or still being within the period, falls through to
            // the check.
            if (UpdateChecker.IsNewerVersionAvailable())
            {
                    if (!AppHost.LicenseState.IsInUpgradePeriod())
            {
                    if (!AppHost.Dialogs.Confirm(Messages.AnUpdateWasFoundBuYourFreeUpgradePeriodIsExpiredDo, false, MessageBoxIcon.Warning))
            {
                    OptionManager.CurrentOption.CheckForUpdateAtStartup = false;
                    return;
            }
            
            }
            
            }
            
            UpdateChecker.CheckForUpdatesGuarded();
        }
        
        private static void CheckForUpdates()
        {
            SUUpdater.SharedUpdater.CheckForUpdates(new NSObject());
        }
        public static void CheckForUpdatesOnLaunch()
        {
            OptionManager.CurrentOption.ForceUpdate = false;
            if (UpdateChecker.IsNewerVersionAvailable())
            {
                    if (!AppHost.LicenseState.IsInUpgradePeriod())
            {
                    if (!AppHost.Dialogs.Confirm(Messages.AnUpdateWasFoundBuYourFreeUpgradePeriodIsExpiredDo, false, MessageBoxIcon.Warning))
            {
                    OptionManager.CurrentOption.CheckForUpdateAtStartup = false;
                    return;
            }
            
            }
            
            }
            
            // Unlike the manual path, this skips the re-entrancy guard and the logging wrapper and
            // keeps whatever feed URL is already set.
            UpdateChecker.CheckForUpdatesInBackground();
        }
        
        private static void CheckForUpdatesInBackground()
        {
            SUUpdater.SharedUpdater.CheckForUpdatesInBackground();
        }
        public static bool IsNewerVersionAvailable()
        {
            try
            {
                // Always probes the release feed, whichever feed the updater uses; any failure
                // below is logged and reported as no update.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(AppEnvironment.FeedUrls.ReleaseFeedUrl));
                request.KeepAlive = false;
                request.Timeout = 5000;
                // With no network this returns false before GetResponse sends anything, and the
                // 5000 ms timeout bounds the wait otherwise.
                if (!NetworkHelper.IsNetworkAvailable)
                {
                    return false;
                }
                
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        if (stream == null)
                        {
                            return false;
                        }
                        
                        VersionFilter filter = new VersionFilter();
                        XmlReader reader = XmlReader.Create(stream);
                        // Advances to the first element with the decoded name, or to end of input,
                        // so ReadSubtree deserializes only that element.
                        while (reader.LocalName != StringTable.DecodeString(904081) && reader.Read())
                        {
                        }
                        
                        // Sets the sparkle namespace mapping on the feed type before
                        // deserializing.
                        AppcastFeed.XmlSerializerNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { new XmlQualifiedName("sparkle", "http://www.andymatuschak.org/xml-namespaces/sparkle") });
                        AppcastFeed feed = ObjectSerializer.GetSerializer(typeof(AppcastFeed), null).Deserialize(reader.ReadSubtree()) as AppcastFeed;
                        filter.CurrentVersion = new Version(AppHost.AppInfo.VersionString);
                        // True when at least one item is newer: running 2.1.0 with items 2.0.5 and
                        // 2.2.0 gives one match, so true.
                        return !ArrayUtils.IsNullOrEmpty(feed.UpdatePosts.Where(filter.IsNewerThanCurrent).ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                AppHost.ErrorLogger.Log(ex);
                return false;
            }
        }
        private sealed class VersionFilter
        {
            // Fields
            public Version CurrentVersion;
            
            // Methods
            public VersionFilter()
            {
            
            }
            internal bool IsNewerThanCurrent(AppcastItem item)
            {
                // Strict comparison, so an item equal to the running version does not count as an
                // update.
                return item.Detail.Version > this.CurrentVersion;
            }
        }
	}
}
