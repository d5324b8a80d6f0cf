// Stand-in for macOS Foundation: a task launches a real process.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Foundation
{
	/// <summary>
	/// A subprocess.
	/// </summary>
	public class NSTask : NSObject
	{
		Process process;

		public NSTask()
		{
		}

		/// <summary>
		/// The executable to run.
		/// </summary>
		public string LaunchPath { get; set; }

		/// <summary>
		/// The command line arguments.
		/// </summary>
		public string[] Arguments { get; set; }

		/// <summary>
		/// The standard input: an NSPipe, or null to inherit the parent's.
		/// </summary>
		public NSObject StandardInput { get; set; }

		/// <summary>
		/// Starts the process.
		/// </summary>
		public void Launch()
		{
			if (process != null)
				throw new InvalidOperationException("task already launched");
			if (string.IsNullOrEmpty(LaunchPath) || !File.Exists(LaunchPath))
				throw new InvalidOperationException("launch path not accessible");
			var pipe = StandardInput as NSPipe;
			var start = new ProcessStartInfo(LaunchPath, string.Join(" ", (Arguments ?? new string[0]).Select(Quote)))
			{
				UseShellExecute = false,
				RedirectStandardInput = pipe != null,
			};
			try
			{
				process = Process.Start(start);
			}
			catch (Win32Exception ex)
			{
				throw new InvalidOperationException("launch path not accessible: " + ex.Message, ex);
			}
			if (pipe != null)
				pipe.WritingStream = process.StandardInput.BaseStream;
		}

		/// <summary>
		/// Quotes an argument so the process receives it unchanged.
		/// </summary>
		static string Quote(string argument)
		{
			if (argument == null)
				return "\"\"";
			if (argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '\t', '"', '\\' }) < 0)
				return argument;
			var quoted = new StringBuilder("\"");
			var backslashes = 0;
			foreach (var c in argument)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				backslashes = 0;
				quoted.Append(c);
			}
			quoted.Append('\\', backslashes * 2);
			return quoted.Append('"').ToString();
		}
	}
}
