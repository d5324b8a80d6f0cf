using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The program's process as the profiler sees it: its instance, state texts and entry points.
	/// </summary>
	public interface IProfilerService
	{
		/// <summary>Gets the instance name.</summary>
		string LogDirectory { get; }

		/// <summary>Gets the application.</summary>
		ApplicationInfo Level { get; }

		/// <summary>Gets whether the process is not a 32-bit one.</summary>
		bool IsProfilingEnabled { get; }

		/// <summary>Gets whether the network is available.</summary>
		bool IsTracingEnabled { get; }

		/// <summary>Gets whether memory is profiled.</summary>
		bool IsMemoryProfiling { get; }

		/// <summary>Gets whether the program is the main application.</summary>
		bool IsVerbose { get; }

		/// <summary>Gets whether the program is a secondary application.</summary>
		bool IsTimingEnabled { get; }

		/// <summary>Gets the memory usage text.</summary>
		string OutputFilePath { get; }

		/// <summary>Gets the running-since text.</summary>
		string SessionName { get; }

		/// <summary>Gets the platform name.</summary>
		string Platform { get; }

		/// <summary>Gets whether profiling may start (not in player mode, not a managed instance).</summary>
		bool CanStartProfiling { get; }

		/// <summary>Gets the version.</summary>
		string Description { get; }

		/// <summary>Runs the program's start; returns an exit code when the program should stop.</summary>
		int? StartSession(string[] args);

		/// <summary>Initializes the program's services.</summary>
		void StopSession(string[] args);

		/// <summary>Gets whether a log level is enabled.</summary>
		bool IsLevelEnabled(ProfilerLevel level);

		/// <summary>Runs the command line; returns its exit code.</summary>
		int CountEvents(string[] args);
	}
}
