using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// First step of the start: decides the edition from the registered licence, sets the log and profiler
	/// levels, registers the connection types and starts the scheduler.
	/// </summary>
	public static class StartupManager
	{
		private static bool initialized;

		/// <summary>
		/// Prepares the program's services. The log level is the one of the options; the environment
		/// variables <c>RDM_LOG_LEVEL</c> (a <see cref="DebugLevel"/> name) and <c>RDM_PROFILER_LEVEL</c>
		/// (a <see cref="ProfilerLevel"/> name) override it.
		/// </summary>
		public static void Initialize()
		{
			if (initialized)
				return;
			initialized = true;

			DebugLevel level = OptionManager.CurrentOption == null ? Logger.MinimumLevel : OptionManager.CurrentOption.DebugLevel;
			string setting = Environment.GetEnvironmentVariable("RDM_LOG_LEVEL");
			if (!string.IsNullOrEmpty(setting))
				Enum.TryParse(setting, true, out level);
			Logger.MinimumLevel = level;

			ProfilerLevel profilerLevel = level >= DebugLevel.DetailedProfilerTime ? ProfilerLevel.Detailed
				: level >= DebugLevel.ProfilerTime ? ProfilerLevel.Normal : ProfilerLevel.None;
			setting = Environment.GetEnvironmentVariable("RDM_PROFILER_LEVEL");
			if (!string.IsNullOrEmpty(setting))
				Enum.TryParse(setting, true, out profilerLevel);
			Profiler.Level = profilerLevel;

			// The paid edition runs only with a valid licence; without one the program is the free edition.
			LicenseManager.IsFreeEdition = !LicenseManager.IsEnterpriseLicensed;

			ConnectionTypeBootstrap.Initialize();
			ConnectionTypeBootstrap.RaiseEvents();
			Scheduler.Start();
		}
	}
}
