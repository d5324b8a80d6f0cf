// Stand-in for the Sparkle updater of macOS (SUUpdater): it keeps the feed it is given; the check itself
// (Sparkle's own download, windows and installer) does not exist off macOS, so a check does nothing.
using Foundation;

namespace Daldevel.Sparkle
{
	/// <summary>
	/// The updater of the application.
	/// </summary>
	public class SUUpdater : NSObject
	{
		static readonly SUUpdater sharedUpdater = new SUUpdater();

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
		}

		/// <summary>
		/// Checks for updates, telling the user only when one is found.
		/// </summary>
		public void CheckForUpdatesInBackground()
		{
		}
	}
}
