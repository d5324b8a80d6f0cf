/*
 * Decides whether the app may keep running when only one instance is allowed. It counts the
 * running applications that share this bundle's identifier and can bring one of them to the front.
 */
using System.Windows.Forms;
using AppKit;
using Foundation;

namespace App
{
	public static class SingleInstanceGuard
	{
		private static string instanceName;

		private static bool oneInstance;

		public static string InstanceName
		{
			get
			{
				return instanceName;
			}
			set
			{
				instanceName = value;
			}
		}

		public static bool OneInstance
		{
			get
			{
				return oneInstance;
			}
			set
			{
				oneInstance = value;
			}
		}

		public static void ActivateExistingInstance()
		{
			// Activates the first running application with this bundle identifier that the system
			// returns, and does nothing when there is none.
			NSRunningApplication[] app = NSRunningApplication.GetRunningApplications( NSBundle.MainBundle.BundleIdentifier );
			if(app.Length > 0) {
				app [0].Activate (NSApplicationActivationOptions.ActivateIgnoringOtherWindows);
			}
		}

		public static bool EnsureSingleInstance() {
			return EnsureSingleInstance(false);
		}

		/// <summary>
		/// When OneInstance is false the result is always true. Otherwise the result is true only
		/// when exactly one application with this bundle identifier is running, which is this
		/// process; with two running it is false.
		/// </summary>
		public static bool EnsureSingleInstance(bool activateExisting) {
			if(!OneInstance) {
				return true;
			}

			var result = NSRunningApplication.GetRunningApplications( NSBundle.MainBundle.BundleIdentifier ).Length == 1;

			if (!result && activateExisting) {
				ActivateExistingInstance ();
			}

			return result;
		}
	}
}
