using System;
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
	/// The SQLite data source on a database file in a temp folder.
	/// </summary>
	[Collection("Program")]
	public class SQLiteDataSourceTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-sqlite-" + Guid.NewGuid().ToString("N"));

		public SQLiteDataSourceTests(ProgramFixture program)
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		private SQLiteConnectionDataSource CreateDataSource()
		{
			var dataSource = new SQLiteConnectionDataSource { Database = Path.Combine(folder, "test.db") };
			Assert.True(dataSource.Initialize());
			return dataSource;
		}

		[Fact]
		public void NewDatabaseSavesLoadsAndDeletesEntries()
		{
			var dataSource = CreateDataSource();
			Assert.True(File.Exists(dataSource.DatabasePathExpanded));
			Assert.True(dataSource.DatabaseVersion > 0);

			var entry = new Connection { Name = "server01", Group = "Servers" };
			Assert.True(dataSource.SaveConnectionsAndSettings(new[] { entry }, null));

			var loaded = dataSource.GetConnections().Single();
			Assert.Equal(entry.ID, loaded.ID);
			Assert.Equal("server01", loaded.Name);

			Assert.True(dataSource.DeleteConnection(loaded));
			Assert.Empty(dataSource.GetConnections());
		}
	}
}
