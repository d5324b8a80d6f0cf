using System;
using System.IO;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The program's start and its console command line.
	/// </summary>
	[Collection("Program")]
	public class StartTests
	{
		private readonly ProgramFixture program;

		public StartTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void ConsoleSwitchPrintsHeaderAndItsResult()
		{
			var (exitCode, output) = program.Run("/sessionId:" + Guid.NewGuid(), "/enterpriseDataSourceId:" + Guid.NewGuid());

			Assert.Contains("Remote Desktop Manager", output);
			Assert.Contains("Daldevel. All rights reserved.", output);
			Assert.Contains(Messages.ConsoleManagerDataSourceNotFound, output);
			Assert.Equal(-1, exitCode);
		}

		[Fact]
		public void RdmUrlArgumentOpensItsDataSourceThroughTheQuickConnect()
		{
			program.Run("/bogus");
			var dataSource = new XmlConnectionDataSource { Name = "Url", FileName = Path.Combine(program.Home, "url.xml") };
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, _) = program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + Guid.NewGuid() + "&Host=server01");

			Assert.Equal(0, exitCode);
			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.Equal(Guid.Empty, QuickConnect.DataSourceID);
		}

		[Fact]
		public void UnknownSwitchShowsTheHelp()
		{
			var (exitCode, output) = program.Run("/bogus", "/filter:x");

			Assert.Contains("/bogus", output);
			Assert.Contains("/enterpriseDataSourceId", output);
			Assert.Equal(0, exitCode);
		}

		[Fact]
		public void InvalidDataSourceIdIsRefused()
		{
			var (exitCode, output) = program.Run("/enterpriseDataSourceId:not-a-guid", "/sessionId:" + Guid.NewGuid());

			Assert.Contains(Messages.ConsoleManagerInvalidDataSourceId, output);
			Assert.Equal(-1, exitCode);
		}

		[Fact]
		public void NewPasswordIsRefusedWithoutAPaidLicence()
		{
			program.Run("/bogus");
			var dataSource = new XmlConnectionDataSource { Name = "Entries", FileName = Path.Combine(program.Home, "entries.xml") };
			var entry = new Connection { Name = "server01", ConnectionType = ConnectionType.SSHShell, Host = "server01" };
			Assert.NotNull(dataSource.SaveConnection(entry));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, output) = program.Run("/newPassword:secret", "/sessionId:" + entry.ID, "/enterpriseDataSourceId:" + dataSource.ID);

			Assert.Contains(Messages.ConsoleManagerEnterpriseOnly, output);
			Assert.Equal(-1, exitCode);
		}
	}
}
