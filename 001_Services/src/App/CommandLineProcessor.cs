namespace App
{
	/// <summary>
	/// Runs the command line handed over by another instance of the program.
	/// </summary>
	public static class CommandLineProcessor
	{
		/// <summary>
		/// Runs the arguments through <see cref="CommandLineHandler.RunCommandLine"/>; returns its exit code.
		/// </summary>
		public static int? Process(string[] args)
		{
			if (args == null)
				return null;
			return CommandLineHandler.RunCommandLine(args);
		}
	}
}
