// Stand-in for the Sparkle updater of macOS (SUUpdater): a check reads the appcast at the feed address (FeedURL, else
// the SUFeedURL of the main bundle), compares its newest version (the sparkle:version of the items' enclosures) with
// the application's (the CFBundleVersion of the main bundle) and tells the user on the console, where Sparkle shows
// its window: a newer version, that the application is up to date, or that the appcast could not be read. Sparkle's
// download and installer do not exist off macOS.
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Foundation;

namespace Daldevel.Sparkle
{
	/// <summary>
	/// The updater of the application.
	/// </summary>
	public class SUUpdater : NSObject
	{
		static readonly SUUpdater sharedUpdater = new SUUpdater();
		static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

		/// <summary>
		/// Gets the updater of the application.
		/// </summary>
		public static SUUpdater SharedUpdater
		{
			get { return sharedUpdater; }
		}

		/// <summary>
		/// Gets or sets the address of the appcast.
		/// </summary>
		public NSUrl FeedURL { get; set; }

		/// <summary>
		/// Checks for updates, showing the result to the user.
		/// </summary>
		/// <param name="sender">The sender of the action.</param>
		public void CheckForUpdates(NSObject sender)
		{
			Check(true);
		}

		/// <summary>
		/// Checks for updates, telling the user only when one is found.
		/// </summary>
		public void CheckForUpdatesInBackground()
		{
			Check(false);
		}

		void Check(bool showAll)
		{
			NSBundle host = NSBundle.MainBundle;
			string name = Convert.ToString(host.ObjectForInfoDictionary("CFBundleName"));
			Version current = Version.Parse(host.ObjectForInfoDictionary("CFBundleVersion").ToString());
			Version newest;
			try
			{
				string feed = FeedURL != null ? FeedURL.AbsoluteString : Convert.ToString(host.ObjectForInfoDictionary("SUFeedURL"));
				if (string.IsNullOrEmpty(feed))
					throw new InvalidOperationException("No appcast address: set SUFeedURL in Info.plist or the updater's feed address.");
				using (var client = new WebClient())
					newest = XDocument.Parse(client.DownloadString(feed)).Descendants("item").Select(item => item.Element("enclosure"))
						.Select(enclosure => enclosure == null ? null : (string)enclosure.Attribute(SparkleNamespace + "version"))
						.Select(text => { Version version; return Version.TryParse(text, out version) ? version : null; })
						.Where(version => version != null).DefaultIfEmpty(new Version(0, 0)).Max();
			}
			catch (Exception ex)
			{
				if (showAll)
					Console.WriteLine("Update Error! An error occurred in retrieving update information: " + ex.Message);
				return;
			}
			if (newest > current)
				Console.WriteLine("A new version of {0} is available! {0} {1} is now available - you have {2}.", name, newest, current);
			else if (showAll)
				Console.WriteLine("You're up-to-date! {0} {1} is currently the newest version available.", name, current);
		}
	}
}
