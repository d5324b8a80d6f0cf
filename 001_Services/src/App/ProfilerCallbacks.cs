using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Receives profiler output from outside the program (the server's profiler logs).
	/// </summary>
	public static class ProfilerCallbacks
	{
		/// <summary>Writes profiler lines to the log.</summary>
		public static class Logger
		{
			/// <summary>Writes a profiler line.</summary>
			public static void WriteLog(string line)
			{
				App.Logger.HandleError(line, DebugLevel.ProfilerTime, false);
			}
		}
	}
}
