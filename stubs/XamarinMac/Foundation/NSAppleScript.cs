// Stand-in for macOS Foundation: an AppleScript runs through the osascript tool when the host has one;
// otherwise it fails with an error dictionary, as a script that can not run does.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace Foundation
{
	/// <summary>
	/// An AppleScript.
	/// </summary>
	public class NSAppleScript : NSObject
	{
		internal const string ErrorMessageKey = "NSAppleScriptErrorMessage";
		internal const string ErrorNumberKey = "NSAppleScriptErrorNumber";
		internal const string ErrorBriefMessageKey = "NSAppleScriptErrorBriefMessage";

		/// <summary>
		/// errOSASystemError: the scripting system could not run the script.
		/// </summary>
		const int SystemError = -1750;

		static readonly Regex errorNumber = new Regex("\\((-?\\d+)\\)\\s*$", RegexOptions.Compiled);

		readonly string source;

		public NSAppleScript(string source)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			this.source = source;
		}

		/// <summary>
		/// Compiles and runs the script and returns its result; on failure returns null and sets
		/// <paramref name="errorInfo"/> (NSAppleScriptErrorMessage, NSAppleScriptErrorNumber, NSAppleScriptErrorBriefMessage).
		/// </summary>
		public NSAppleEventDescriptor ExecuteAndReturnError(out NSDictionary errorInfo)
		{
			errorInfo = null;
			var start = new ProcessStartInfo("osascript", "-")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardOutputEncoding = Encoding.UTF8,
				StandardErrorEncoding = Encoding.UTF8,
			};
			try
			{
				using (var process = Process.Start(start))
				{
					var error = process.StandardError.ReadToEndAsync();
					var output = process.StandardOutput.ReadToEndAsync();
					process.StandardInput.Write(source);
					process.StandardInput.Close();
					process.WaitForExit();
					if (process.ExitCode == 0)
						return new NSAppleEventDescriptor(output.Result.TrimEnd('\n'));
					var message = error.Result.Trim();
					var match = errorNumber.Match(message);
					errorInfo = ErrorInfo(message, match.Success ? int.Parse(match.Groups[1].Value) : SystemError);
					return null;
				}
			}
			catch (Win32Exception ex)
			{
				errorInfo = ErrorInfo("AppleScript can not run on this host: " + ex.Message, SystemError);
				return null;
			}
		}

		static NSDictionary ErrorInfo(string message, int number)
		{
			var info = new NSMutableDictionary();
			info.Add(new NSString(ErrorMessageKey), new NSString(message));
			info.Add(new NSString(ErrorBriefMessageKey), new NSString(message));
			info.Add(new NSString(ErrorNumberKey), NSNumber.FromInt32(number));
			return info;
		}
	}
}
