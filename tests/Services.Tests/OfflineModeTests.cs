using System.IO;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The offline mode: the encrypted offline cache of a data source, opened offline through the offline
	/// mode service, and the private vault data source the data-source adapter builds.
	/// </summary>
	[Collection("Program")]
	public class OfflineModeTests
	{
		private readonly ProgramFixture program;

		public OfflineModeTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
		}

		private XmlConnectionDataSource NewDataSource(string name)
		{
			var dataSource = new XmlConnectionDataSource { Name = name, FileName = Path.Combine(program.Home, name + ".xml") };
			dataSource.SaveConnections(new[]
			{
				new Connection { Name = "web01", ConnectionType = ConnectionType.SSHShell, Host = "web01", Group = "Web" },
				new Connection { Name = "db01", ConnectionType = ConnectionType.SSHShell, Host = "db01", Group = "Databases" }
			});
			return dataSource;
		}

		[Fact]
		public void EntriesAreCachedEncryptedAndReadBackOfflineWithTheirPasswordOnly()
		{
			IOfflineModeService offline = new OfflineModeService();
			var dataSource = NewDataSource("offline");
			string message = null;
			try
			{
				offline.SetOfflineFolder(Path.Combine(program.Home, "offline-cache"));
				offline.ApplyOfflineSecurity(OfflineSecurity.ReadWrite, "cache password", false);
				offline.RegisterOfflineItem(dataSource);

				string cacheFile = Path.Combine(program.Home, "offline-cache", offline.GetOfflineItemName(dataSource));
				Assert.True(offline.IsItemCached(dataSource));
				Assert.DoesNotContain("web01", File.ReadAllText(cacheFile));
				dataSource.SaveConnection(new Connection { Name = "added-online", ConnectionType = ConnectionType.SSHShell, Host = "new01" });

				offline.ApplyOfflineSecurity(OfflineSecurity.ReadWrite, "wrong password", false);
				Assert.False(offline.TryOpenOfflineItem(dataSource, m => message = m));
				Assert.Contains("password is wrong", message);
				Assert.Equal(OfflineStatus.Cached, offline.GetOfflineStatus(dataSource));

				offline.ApplyOfflineSecurity(OfflineSecurity.ReadWrite, "cache password", false);
				ConnectionService2.CurrentDataSource = dataSource;
				Assert.True(offline.TryOpenOfflineItem(dataSource));
				Assert.Equal(OfflineStatus.Offline, offline.GetOfflineStatus(dataSource));
				Assert.Equal(new[] { "db01", "web01" }, ConnectionService2.AllConnections.Select(c => c.Name).OrderBy(n => n).ToArray());
			}
			finally
			{
				AppRuntime.SetOfflineMode(dataSource, false);
				offline.ApplyOfflineSecurity(OfflineSecurity.ReadWrite, null, false);
				offline.SetOfflineFolder(null);
			}
		}

		[Fact]
		public void ChangesMadeOfflineWaitAndAreSentWhenBackOnline()
		{
			IOfflineModeService offline = new OfflineModeService();
			var dataSource = NewDataSource("pending");
			ConnectionService2.CurrentDataSource = dataSource;
			offline.RegisterOfflineItem(dataSource);
			Assert.True(offline.TryOpenOfflineItem(dataSource));
			Connection web = ConnectionService2.AllConnections.Single(c => c.Name == "web01");

			offline.SetConnectionCredentials(web, "operator", "secret");
			offline.FlushPendingChanges();

			Assert.True(offline.HasPendingChanges());
			Assert.Equal(OfflineStatus.Modified, offline.GetOfflineStatus(dataSource));
			Assert.Null(dataSource.GetConnections().Single(c => c.Name == "web01").UserName);

			AppRuntime.KeepAliveGoOnline();

			Assert.False(offline.HasPendingChanges());
			Assert.Equal("operator", dataSource.GetConnections().Single(c => c.Name == "web01").UserName);
		}

		[Fact]
		public void ADataSourceWithoutCacheDoesNotOpenOffline()
		{
			IOfflineModeService offline = new OfflineModeService();
			var dataSource = NewDataSource("never-cached");
			string message = null;

			Assert.False(offline.TryOpenOfflineItem(dataSource, m => message = m));
			Assert.Equal("never-cached has no offline cache.", message);
			Assert.Equal(OfflineStatus.NotCached, offline.GetOfflineStatus(dataSource));
		}

		[Fact]
		public void DataSourceAdapterBuildsThePrivateVaultOfTheCurrentDataSource()
		{
			IDataSourceAdapter adapter = new DataSourceAdapter();
			var dataSource = NewDataSource("vaulted");
			dataSource.PersonalDataSourceID = System.Guid.NewGuid();
			ConnectionService2.CurrentDataSource = dataSource;
			Assert.Same(dataSource, adapter.Connection);

			dataSource.PrivateVaultConnectionType = PrivateVaultConnectionType.Local;
			Assert.Null(adapter.ResolveConnection());

			dataSource.PrivateVaultConnectionType = PrivateVaultConnectionType.File;
			var cache = Assert.IsType<CachedXmlConnectionDataSource>(adapter.ResolveConnection());
			Assert.Equal(dataSource.PersonalDataSourceID, cache.ID);

			dataSource.PrivateVaultConnectionType = PrivateVaultConnectionType.Remote;
			dataSource.PrivateVaultFileName = "vault.rdm";
			dataSource.PrivateVaultConnectionMode = OfflineMode.Cache;
			var drive = Assert.IsType<DefaultOnlineDriveConnectionDataSource>(adapter.ResolveConnection());
			Assert.Equal("vault.rdm", drive.FileName);
			Assert.True(drive.PrivateVaultMode);
			Assert.Equal(OfflineMode.Cache, drive.OfflineMode);
		}
	}
}
