using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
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

		/// <summary>Puts recording client programs of these names first on PATH; returns their folder (with clients.log).</summary>
		public string ClientsOnPath(params string[] names)
		{
			string bin = Path.Combine(Home, "bin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(bin);
			foreach (string name in names)
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientPrograms", "client.sh"), Path.Combine(bin, name));
				Process.Start("chmod", "+x " + Path.Combine(bin, name)).WaitForExit();
			}
			Environment.SetEnvironmentVariable("RDM_CLIENT_LOG", Path.Combine(bin, "clients.log"));
			Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			return bin;
		}

		/// <summary>The calls the recording client programs of a folder got, once there are this many (or after 10 s).</summary>
		public static string[] RecordedCalls(string bin, int count)
		{
			string log = Path.Combine(bin, "clients.log");
			for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < count); i++)
				Thread.Sleep(100);
			return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
		}

		/// <summary>Saves the entries in a new XML data source "Servers" of the program's options.</summary>
		public XmlConnectionDataSource SaveEntries(params Connection[] entries)
		{
			Run("/bogus");
			var dataSource = new XmlConnectionDataSource { Name = "Servers", FileName = Path.Combine(Home, Guid.NewGuid() + ".xml") };
			foreach (Connection entry in entries)
				Assert.NotNull(dataSource.SaveConnection(entry));
			App.OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			App.OptionManager.SaveOptions(true);
			return dataSource;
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
