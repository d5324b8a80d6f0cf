namespace App
{
	/// <summary>
	/// Entry point of the program: starts the environment, runs the command line and cleans up on exit.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Starts the program with the given arguments and returns the process exit code.
		/// </summary>
		public static int Main(string[] args)
		{
			int? exitCode = AppEnvironment.Main(args);
			if (exitCode.HasValue)
				return exitCode.Value;

			AppEnvironment.Initialize(args);
			int? result = CommandLineHandler.ProcessStartupArguments(args);
			if (result == null || QuickConnect.Close)
				QuickConnect.Launch();
			AppEnvironment.CleanupOnExit();

			return result ?? 0;
		}
	}
}
