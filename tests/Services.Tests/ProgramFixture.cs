using System;
using System.IO;
using Xunit;

// The program keeps its state in statics (options, current data source, console): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Services.Tests
{
	/// <summary>
	/// Runs the program in this process with its own home folder, and captures what it writes.
	/// </summary>
	public sealed class ProgramFixture : IDisposable
	{
		public ProgramFixture()
		{
			Home = Path.Combine(Path.GetTempPath(), "rdm-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Home);
			Environment.SetEnvironmentVariable("HOME", Home);
		}

		public string Home { get; }

		/// <summary>Runs the program's entry point with the given arguments, as a new process would (no proxy until the options set one); returns its exit code and output.</summary>
		public (int ExitCode, string Output) Run(params string[] args)
		{
			return RunWithInput(string.Empty, args);
		}

		/// <summary>Runs the program as <see cref="Run"/> does, with the given text as its standard input.</summary>
		public (int ExitCode, string Output) RunWithInput(string input, params string[] args)
		{
			TextWriter stdout = Console.Out, stderr = Console.Error;
			TextReader stdin = Console.In;
			var output = new StringWriter();
			Console.SetOut(output);
			Console.SetError(output);
			Console.SetIn(new StringReader(input));
			try
			{
				App.CommandLineHandler.ResetCommandLine();
				System.Net.WebRequest.DefaultWebProxy = null;
				return (App.Program.Main(args), output.ToString());
			}
			finally
			{
				Console.SetOut(stdout);
				Console.SetError(stderr);
				Console.SetIn(stdin);
			}
		}

		public void Dispose()
		{
			try { Directory.Delete(Home, true); } catch (IOException) { }
		}
	}

	[CollectionDefinition("Program")]
	public sealed class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}
}
