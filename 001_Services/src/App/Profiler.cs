using System;
using System.Globalization;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Times operations: <see cref="Begin(string, bool, ProfilerLevel)"/> starts a scope that writes its
	/// duration to the log when it ends, for operations at or below <see cref="Level"/>.
	/// </summary>
	public static class Profiler
	{
		private static ProfilerLevel level = ProfilerLevel.None;

		/// <summary>The most detailed level timed; <see cref="ProfilerLevel.None"/> turns the profiler off.</summary>
		public static ProfilerLevel Level
		{
			get { return level; }
			set { level = value; }
		}

		/// <summary>Whether detailed operations are timed.</summary>
		public static bool IsDetailedLogging => level >= ProfilerLevel.Detailed;

		/// <summary>Starts timing an operation; dispose the scope to end it.</summary>
		public static ProfilerScope Begin(string name, bool start, ProfilerLevel operationLevel)
		{
			return Begin(name, null, start, false, operationLevel);
		}

		/// <summary>Starts timing a part of an operation; its time is written under its parent.</summary>
		public static ProfilerScope Begin(string name, ProfilerScope parent, bool start, bool accumulate, ProfilerLevel operationLevel)
		{
			ProfilerScope scope = new ProfilerScope(name, parent, operationLevel != ProfilerLevel.None && operationLevel <= level);
			if (start)
				scope.Start(false);
			return scope;
		}

		/// <summary>Formats a profiler message.</summary>
		public static string Format(string format, object value)
		{
			return string.Format(CultureInfo.InvariantCulture, format, value);
		}

		/// <summary>Formats a profiler message with a count.</summary>
		public static string FormatMessage(string format, object value)
		{
			return string.Format(CultureInfo.InvariantCulture, format, value);
		}

		/// <summary>Writes a trace message with its time at the given level.</summary>
		public static void FormatTrace(string message, DebugLevel debugLevel)
		{
			Logger.HandleError(string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} {1}", DateTime.Now, message), debugLevel, false);
		}
	}
}
