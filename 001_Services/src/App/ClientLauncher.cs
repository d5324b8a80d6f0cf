using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace App
{
	/// <summary>
	/// The one place where entries start their client programs (ssh, a VNC viewer, a browser ...).
	/// The starter can be replaced, for instance by a host that runs programs elsewhere.
	/// </summary>
	internal static class ClientLauncher
	{
		private static Func<ProcessStartInfo, Process> starter = DefaultStart;

		/// <summary>Gets or sets the function that starts a program.</summary>
		public static Func<ProcessStartInfo, Process> Starter
		{
			get { return starter; }
			set { starter = value ?? DefaultStart; }
		}

		/// <summary>
		/// Starts a program; returns null (and logs why) when it can't be started.
		/// </summary>
		public static Process Launch(ProcessStartInfo startInfo)
		{
			if (startInfo == null || string.IsNullOrEmpty(startInfo.FileName))
			{
				return null;
			}
			try
			{
				return starter(startInfo);
			}
			catch (Exception ex)
			{
				Logger.Log(string.Format("Unable to start {0} {1}: {2}", startInfo.FileName, startInfo.Arguments, ex.Message));
				return null;
			}
		}

		/// <summary>
		/// Opens a URL or document with the desktop's default program.
		/// </summary>
		public static Process OpenUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				return Launch(new ProcessStartInfo(url) { UseShellExecute = true });
			}
			return Launch(new ProcessStartInfo(DesktopOpener, QuoteArgument(url)) { UseShellExecute = false });
		}

		/// <summary>
		/// The program that opens a URL or document with the desktop's default program: <c>open</c> on macOS (where
		/// the runtime reports Unix), <c>xdg-open</c> elsewhere.
		/// </summary>
		public static string DesktopOpener
		{
			get { return Environment.OSVersion.Platform == PlatformID.MacOSX || RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "open" : "xdg-open"; }
		}

		/// <summary>
		/// Quotes one command-line argument when it holds blanks or quotes.
		/// </summary>
		public static string QuoteArgument(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return "\"\"";
			}
			if (value.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
			{
				return value;
			}
			return "\"" + value.Replace("\\\"", "\\\\\"").Replace("\"", "\\\"") + "\"";
		}

		private static Process DefaultStart(ProcessStartInfo startInfo)
		{
			return Process.Start(startInfo);
		}
	}
}
