// Stand-in for macOS AppKit: running applications are the host's processes. The current application has
// the main bundle's identifier and so has every other process running the same program; any other
// identifier matches processes named after its last component (com.vendor.Tool -> Tool).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A running application.
	/// </summary>
	public class NSRunningApplication : NSObject
	{
		NSRunningApplication(int processIdentifier, string bundleIdentifier, string localizedName)
		{
			ProcessIdentifier = processIdentifier;
			BundleIdentifier = bundleIdentifier;
			LocalizedName = localizedName;
		}

		/// <summary>
		/// The application activated last; the current application until another is activated.
		/// </summary>
		internal static NSRunningApplication Frontmost { get; private set; }

		/// <summary>
		/// The current application.
		/// </summary>
		internal static NSRunningApplication Current
		{
			get
			{
				using (var process = Process.GetCurrentProcess())
					return new NSRunningApplication(process.Id, NSBundle.MainBundle.BundleIdentifier, NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleName")?.ToString() ?? process.ProcessName);
			}
		}

		/// <summary>
		/// The process id.
		/// </summary>
		public int ProcessIdentifier { get; private set; }

		/// <summary>
		/// The bundle identifier.
		/// </summary>
		public string BundleIdentifier { get; private set; }

		/// <summary>
		/// The application's name.
		/// </summary>
		public string LocalizedName { get; private set; }

		/// <summary>
		/// The running applications of a bundle identifier, the current one first.
		/// </summary>
		public static NSRunningApplication[] GetRunningApplications(string bundleIdentifier)
		{
			if (string.IsNullOrEmpty(bundleIdentifier))
				return new NSRunningApplication[0];
			var result = new List<NSRunningApplication>();
			var current = Process.GetCurrentProcess();
			var own = bundleIdentifier == NSBundle.MainBundle.BundleIdentifier;
			if (own)
				result.Add(Current);
			var ownCommand = CommandLine(current.Id);
			var name = bundleIdentifier.Substring(bundleIdentifier.LastIndexOf('.') + 1);
			foreach (var process in Process.GetProcesses())
			{
				using (process)
				{
					if (process.Id == current.Id)
						continue;
					bool matches;
					if (own)
						matches = ownCommand != null ? CommandLine(process.Id) == ownCommand : SafeName(process) == current.ProcessName;
					else
						matches = string.Equals(SafeName(process), name, StringComparison.OrdinalIgnoreCase);
					if (matches)
						result.Add(new NSRunningApplication(process.Id, bundleIdentifier, own ? result[0].LocalizedName : SafeName(process)));
				}
			}
			current.Dispose();
			return result.ToArray();
		}

		/// <summary>
		/// Brings the application to the front.
		/// </summary>
		public bool Activate(NSApplicationActivationOptions options)
		{
			try
			{
				using (var process = Process.GetProcessById(ProcessIdentifier))
				{
					if (process.HasExited)
						return false;
				}
			}
			catch (ArgumentException)
			{
				return false;
			}
			Frontmost = this;
			return true;
		}

		/// <summary>
		/// The command line of a process, where the host publishes it (/proc); null elsewhere.
		/// </summary>
		static string CommandLine(int processId)
		{
			try
			{
				var path = "/proc/" + processId + "/cmdline";
				return File.Exists(path) ? File.ReadAllText(path) : null;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				return null;
			}
		}

		static string SafeName(Process process)
		{
			try
			{
				return process.ProcessName;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}
	}
}
