using System.IO;
using App;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The start's adapters: the local log writer and the command line adapter.
	/// </summary>
	[Collection("Program")]
	public class StartAdaptersTests
	{
		private readonly ProgramFixture program;

		public StartAdaptersTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void LocalLogWriterAppendsToTheLogFile()
		{
			program.Run("/bogus");
			string message = "local log " + System.Guid.NewGuid();

			new LocalLogWriter().WriteLog(LocalLogType.Warning, message);

			Assert.Contains("[Warning] " + message, File.ReadAllText(AppDirectories.LogFilePath));
		}

		[Fact]
		public void SyncAdapterHandsArgumentsToTheCommandLine()
		{
			program.Run("/bogus");

			Assert.Equal(0, new SyncAdapter().CountItems(new[] { "/bogus", "/filter:x" }));
		}
	}
}
