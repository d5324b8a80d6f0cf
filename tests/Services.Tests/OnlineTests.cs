using System;
using System.IO;
using System.Linq;
using App;
using Daldevel.OnlineServer;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The online service (through its stand-in): account, online data source, online drive, and the backups.
	/// The stand-in answers over http: the program's certificate check finds no certificate in its answer and asks
	/// whether to go on, which the tests answer on standard input.
	/// </summary>
	[Collection("Program")]
	public class OnlineTests : IDisposable
	{
		private const string Email = "owner@example.com";
		private const string Password = "owner-pw";
		private readonly ProgramFixture program;

		public OnlineTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
		}

		public void Dispose()
		{
			// a data source of a test whose server is gone is not left as the current one
			ConnectionService2.CurrentDataSource = new XmlConnectionDataSource { Name = "local", FileName = Path.Combine(program.Home, "current.xml") };
			OnlineAccountService.LogOffOnline(true);
			Console.SetIn(new StringReader(string.Empty));
		}

		private static OnlineServer NewServer(out Guid dataSourceId)
		{
			var server = new OnlineServer(0, Environment.GetEnvironmentVariable("RDM_TEST_AZURITE"));
			server.AddAccount(Email, Password);
			dataSourceId = server.AddDataSource(Email, "Team");
			Console.SetIn(new StringReader(string.Concat(Enumerable.Repeat("y\n", 20))));
			return server;
		}

		private static RDMOConnectionDataSource NewDataSource(OnlineServer server, Guid id)
		{
			return new RDMOConnectionDataSource { Name = "Team", Server = server.Url, UserName = Email, Password = Password, DataSourceID = id.ToString(), PromptForPassword = false };
		}

		private static Connection NewEntry(string name)
		{
			return new Connection { Name = name, ConnectionType = ConnectionType.SSHShell, Host = name + ".example", Group = "Servers" };
		}

		/// <summary>Adds the data source to the options and gives the link that opens the entry.</summary>
		private static string Link(DataSourceBase dataSource, Guid entryId)
		{
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);
			return "rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entryId;
		}

		[Fact]
		public void LinkOpensTheOnlineEntryInTheFreeEditionThenFromItsCacheWhenTheServerIsStopped()
		{
			string bin = program.ClientsOnPath("ssh");
			var web02 = new Connection { Name = "web02", ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = 2222, HostUserName = "alice" };
			string link;
			using (OnlineServer server = NewServer(out Guid id))
			{
				var dataSource = NewDataSource(server, id);
				dataSource.OfflineMode = OfflineMode.ReadWrite;
				dataSource.SaveConnection(web02);
				link = Link(dataSource, web02.ID);

				program.RunWithInput("y\n", link);
				Assert.Equal(new[] { "ssh -p 2222 alice@127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 1));
			}

			var other = new XmlConnectionDataSource { Name = "other", FileName = Path.Combine(program.Home, "other.xml") };
			other.SaveConnection(NewEntry("other01"));
			OptionManager.CurrentOption.DataSourceList.Add(other);
			OptionManager.SaveOptions(true);
			program.Run("/enterpriseDataSourceId:" + other.ID);

			var (_, output) = program.RunWithInput("y\n", link);
			Assert.Contains(Messages.DoYouWantToConnectInOfflineMode, output);
			Assert.DoesNotContain(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, output);
			Assert.Equal(2, ProgramFixture.RecordedCalls(bin, 2).Length);
		}

		[Fact]
		public void EnterpriseOnlineDataSourceIsRefusedInTheFreeEdition()
		{
			using (OnlineServer server = NewServer(out Guid id))
			{
				var dataSource = NewDataSource(server, id);
				dataSource.SubscriptionType = RDMOSubscriptionType.Enterprise;

				var (_, output) = program.RunWithInput("y\n", Link(dataSource, Guid.NewGuid()));

				Assert.Contains(string.Format(Messages.EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition, LicenseManager.EnterpriseEditionName), output);
			}
		}

		[Fact]
		public void WrongOnlinePasswordIsReportedAndTheRunEnds()
		{
			using (OnlineServer server = NewServer(out Guid id))
			{
				var dataSource = NewDataSource(server, id);
				dataSource.PromptForPassword = true;

				var (exitCode, output) = program.RunWithInput("\nnot-the-password\ny\n", Link(dataSource, Guid.NewGuid()));

				Assert.Equal(-1, exitCode);
				Assert.Contains(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, output);
				Assert.DoesNotContain("Exception", output);
			}
		}

		[Fact]
		public void OnlineDataSourceSavesEntriesThatANewObjectLoads()
		{
			using (OnlineServer server = NewServer(out Guid id))
			{
				var dataSource = NewDataSource(server, id);
				Connection[] entries = { NewEntry("web01"), NewEntry("web02"), NewEntry("db01") };
				foreach (Connection entry in entries)
				{
					Assert.Equal(false, dataSource.SaveConnection(entry));
				}

				Connection[] loaded = NewDataSource(server, id).GetConnections();

				Assert.Equal(new[] { "db01", "web01", "web02" }, loaded.Select(c => c.Name).OrderBy(n => n).ToArray());
				Assert.Equal("web02.example", loaded.Single(c => c.ID == entries[1].ID).Host);
				Assert.True(dataSource.DeleteConnection(entries[0]));
				Assert.Equal(2, dataSource.GetConnections().Length);
			}
		}

		[Fact]
		public void OnlineAccountRefusesAWrongPasswordListsItsDataSourcesAndKeepsTheOnlineBackup()
		{
			using (OnlineServer server = NewServer(out Guid id))
			{
				OptionManager.CurrentOption.RDMOUrl = server.Url;
				OptionManager.CurrentOption.RDMOUserName = Email;
				OptionManager.CurrentOption.RDMOPassword = "not-the-password";
				Assert.False(OnlineAccountService.TryLogin(false, true, RDMOLoginDialogSource.General));
				OptionManager.CurrentOption.RDMOPassword = Password;
				Assert.True(OnlineAccountService.TryLogin(false, true, RDMOLoginDialogSource.General));
				Assert.Equal(new[] { "Team" }, OnlineAccountService.ApiClient.GetDataSources(OnlineAccountService.CurrentUserName, OnlineAccountService.CurrentPassword).Select(d => d.Name));

				var local = new XmlConnectionDataSource { Name = "local", FileName = Path.Combine(program.Home, "online-backup.xml"), BackupConnectionType = BackupConnectionType.Online, OnlineBackupDataSourceName = "local" };
				local.SaveConnection(NewEntry("kept01"));
				OptionManager.CurrentOption.DataSourceList.Add(local);
				ConnectionService2.CurrentDataSource = local;
				BackupService.QueueManualBackup(local, local.GetConnections(), 1);

				var backup = OnlineAccountService.GetBackupHistory("local").Single();
				Assert.True(backup.ManualBackup);
				Assert.True(BackupService.TryCreateDataSource("local", backup.ID.ToString(), "restored"));
				Assert.Equal("restored", ConnectionService2.CurrentDataSource.Name);
				Assert.Equal(new[] { "kept01" }, ConnectionService2.CurrentDataSource.GetConnections().Select(c => c.Name));
			}
		}

		[Fact]
		public void OnlineDriveStoresAndReadsItsEntriesFile()
		{
			if (Environment.GetEnvironmentVariable("RDM_TEST_AZURITE") == null) return;
			using (OnlineServer server = NewServer(out Guid id))
			{
				var drive = new DaldevelOnlineDriveConnectionDataSource { Name = "drive", FileName = "mine.rdd", Server = server.Url, UserName = Email, Password = Password, UseDefaultDaldevelOnlineCredentials = false };
				drive.Login();
				Connection entry = NewEntry("drive01");
				Assert.Equal(true, drive.SaveConnection(entry));
				File.Delete(drive.FullFileName);
				drive.ResetFileDateTime();

				Assert.Equal(new[] { entry.ID }, drive.LoadConnections().Select(c => c.ID));
				using (var account = new OnlineDataSource(server.Url, Email, false, Password, false))
				{
					Assert.Equal(new[] { "mine.rdd" }, account.GetDriveDataSourceInfos().Select(d => d.FileName));
					Assert.True(account.IsLogged);
					account.Logoff();
					Assert.False(account.IsLogged);
					Assert.Empty(account.Password);
				}
			}
		}

		[Fact]
		public void LinkOpensTheOnlineDriveEntryInOfflineMode()
		{
			if (Environment.GetEnvironmentVariable("RDM_TEST_AZURITE") == null) return;
			string bin = program.ClientsOnPath("ssh");
			using (OnlineServer server = NewServer(out Guid id))
			{
				var drive = new DaldevelOnlineDriveConnectionDataSource { Name = "drive", FileName = "offline.rdd", Server = server.Url, UserName = Email, Password = Password, UseDefaultDaldevelOnlineCredentials = false, OfflineMode = OfflineMode.ReadWrite };
				drive.Login();
				Connection[] entries = { NewEntry("drive01"), new Connection { Name = "drive02", ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = 2223, HostUserName = "alice" }, NewEntry("drive03") };
				foreach (Connection entry in entries)
					drive.SaveConnection(entry);

				program.RunWithInput("y\n", Link(drive, entries[1].ID));

				Assert.Equal(new[] { "ssh -p 2223 alice@127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 1));
			}
		}

		[Fact]
		public void UnreachableServiceIsReported()
		{
			Console.SetIn(new StringReader(string.Empty));
			var dataSource = new RDMOConnectionDataSource { Name = "Team", Server = "http://127.0.0.1:1", UserName = Email, Password = Password, DataSourceID = Guid.NewGuid().ToString(), PromptForPassword = false };
			Assert.ThrowsAny<Exception>(() => dataSource.GetConnections());
			Assert.False(dataSource.IsLogged);

			using (var account = new OnlineDataSource("http://127.0.0.1:1", Email, false, Password, false))
			{
				Assert.Null(account.Connect());
				Assert.False(account.IsLogged);
			}
		}

		[Fact]
		public void LocalBackupsAreQueuedWrittenAtExitPrunedAndRestored()
		{
			var local = new XmlConnectionDataSource { Name = "local", FileName = Path.Combine(program.Home, "local-backup.xml"), BackupConnectionType = BackupConnectionType.Local };
			Connection first = NewEntry("first01");
			local.SaveConnection(first);
			OptionManager.CurrentOption.DataSourceList.Add(local);
			OptionManager.SaveOptions(true);
			program.Run("/enterpriseDataSourceId:" + local.ID);
			Connection entry = NewEntry("backed01");
			Assert.True(ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, entry, ConnectionDataSourceDestination.Both));
			Assert.True(BackupService.HasPendingBackups);
			program.Run("/enterpriseDataSourceId:" + local.ID);
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

			string folder = Path.Combine(AppDirectories.CurrentEntryBackupFolder, local.ID.ToString());
			Assert.False(BackupService.HasPendingBackups);
			Assert.True(BackupService.TryCreateDataSource(null, Assert.Single(Directory.GetFiles(folder, "*.rdm")), "restored-at-exit"));
			Assert.Equal(new[] { first.ID, entry.ID }.OrderBy(i => i), ConnectionService2.CurrentDataSource.GetConnections().Select(c => c.ID).OrderBy(i => i));
			ConnectionService2.CurrentDataSource = local;
			for (int i = 0; i < 11; i++)
			{
				BackupService.QueueManualBackup(ConnectionService2.CurrentDataSource, ConnectionService2.AllConnections2.ToArray(), 1);
				System.Threading.Thread.Sleep(2);
			}

			string[] files = Directory.GetFiles(folder, "*.rdm");
			Assert.Equal(10, files.Length);
			Assert.True(BackupService.TryCreateDataSource(null, files.Max(), "restored-local"));
			Assert.Contains(ConnectionService2.CurrentDataSource.GetConnections(), c => c.ID == first.ID);

			ConnectionService2.CurrentDataSource = local;
			Directory.Delete(folder, true);
			File.WriteAllText(folder, "not a folder");
			TextWriter stdout = Console.Out, stderr = Console.Error;
			var output = new StringWriter();
			Console.SetOut(output);
			Console.SetError(output);
			BackupService.QueueManualBackup(local, new[] { entry }, 1);
			Console.SetOut(stdout);
			Console.SetError(stderr);
			Assert.Contains(Messages.BackupFailed, output.ToString());
			File.Delete(folder);
		}
	}
}
