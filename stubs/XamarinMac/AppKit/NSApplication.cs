// Stand-in for macOS AppKit: the application object; Terminate ends the process.
using System;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// The running application.
	/// </summary>
	public class NSApplication : NSResponder
	{
		static readonly NSApplication sharedApplication = new NSApplication();

		NSApplication()
		{
		}

		/// <summary>
		/// The application object.
		/// </summary>
		public static NSApplication SharedApplication
		{
			get { return sharedApplication; }
		}

		/// <summary>
		/// Ends the application.
		/// </summary>
		public void Terminate(NSObject sender)
		{
			Environment.Exit(0);
		}
	}
}
