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
	/// The stand-in answers over http: the program's certificate check waits for a certificate and then asks
	/// whether to go on, which the tests answer on standard input.
	/// </summary>
	[Collection("Program")]
	public class OnlineTests
	{
		private const string Email = "owner@example.com";
		private const string Password = "owner-pw";
		private readonly ProgramFixture program;

		public OnlineTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
			OnlineAccountService.LogOffOnline(true);
		}

		private static OnlineServer NewServer(out Guid dataSourceId)
		{
			var server = new OnlineServer(0, Environment.GetEnvironmentVariable("RDM_TEST_AZURITE"));
			server.AddAccount(Email, Password);
			dataSourceId = server.AddDataSource(Email, "Team");
			Console.SetIn(new StringReader(string.Concat(Enumerable.Repeat("y\n", 20))));
			return server;
		}

		private static RDMOConnectionDataSource NewDataSource(OnlineServer server, Guid id, string password = Password)
		{
			return new RDMOConnectionDataSource { Name = "Team", Server = server.Url, UserName = Email, Password = password, DataSourceID = id.ToString(), PromptForPassword = false };
		}

		private static Connection NewEntry(string name)
		{
			return new Connection { Name = name, ConnectionType = ConnectionType.SSHShell, Host = name + ".example", Group = "Servers" };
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
	}
}
