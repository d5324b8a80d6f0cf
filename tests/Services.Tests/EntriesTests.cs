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
	/// Options, the XML data source and its entries, as the program loads them.
	/// </summary>
	[Collection("Program")]
	public class EntriesTests
	{
		private readonly ProgramFixture program;

		public EntriesTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
		}

		private XmlConnectionDataSource NewDataSource(string name)
		{
			return new XmlConnectionDataSource { Name = name, FileName = Path.Combine(program.Home, name + ".xml") };
		}

		private static Connection NewEntry(string name, string group)
		{
			return new Connection { Name = name, ConnectionType = ConnectionType.SSHShell, Host = name, Group = group };
		}

		[Fact]
		public void XmlDataSourceSavesReloadsFindsAndDeletesEntries()
		{
			var dataSource = NewDataSource("servers");
			Connection web = NewEntry("web01", "Web"), web2 = NewEntry("web02", "Web"), db = NewEntry("db01", "Databases");

			Assert.Equal(false, dataSource.SaveConnection(web));
			Assert.Equal(false, dataSource.SaveConnection(web2));
			Assert.Equal(false, dataSource.SaveConnection(db));
			web.Host = "web01.example";
			Assert.Equal(true, dataSource.SaveConnection(web));

			Connection[] loaded = NewDataSource("servers").GetConnections();
			Assert.Equal(3, loaded.Length);
			Assert.Equal(new[] { "Databases", "Web" }, loaded.Select(c => c.Group).Distinct().OrderBy(g => g).ToArray());
			Connection found = loaded.Single(c => c.ID == web.ID);
			Assert.Equal("web01.example", found.Host);

			Assert.True(dataSource.DeleteConnection(found));
			Assert.Equal(new[] { "db01", "web02" }, dataSource.GetConnections().Select(c => c.Name).OrderBy(n => n).ToArray());
		}

		[Fact]
		public void XmlDataSourceBatchWritesOnFlush()
		{
			var dataSource = NewDataSource("batch");
			Assert.True(dataSource.InitializeNewFile());
			Assert.True(File.Exists(dataSource.FullFileName));

			dataSource.LoadBatchConnections();
			dataSource.SaveConnection(NewEntry("a", "G"));
			dataSource.SaveConnection(NewEntry("b", "G"));
			Assert.Empty(NewDataSource("batch").GetConnections());
			dataSource.FlushBatch();

			Assert.Equal(2, NewDataSource("batch").GetConnections().Length);
		}

		[Fact]
		public void XmlDataSourceSeesTheFileChangeOnDisk()
		{
			var dataSource = NewDataSource("stale");
			dataSource.SaveConnections(new[] { NewEntry("a", "G") });
			dataSource.GetConnections();
			Assert.False(dataSource.IsCacheStale());

			NewDataSource("stale").SaveConnections(new[] { NewEntry("a", "G"), NewEntry("b", "G") });

			Assert.True(dataSource.IsCacheStale());
			Assert.Equal(2, dataSource.GetConnections().Length);
		}

		[Fact]
		public void XmlDataSourceMissingFileHasNoEntriesAndMissingFolderRefusesToSave()
		{
			Assert.Empty(NewDataSource("absent").GetConnections());

			var dataSource = new XmlConnectionDataSource { Name = "nowhere", FileName = Path.Combine(program.Home, "no-such-folder", "x.xml") };

			Assert.Null(dataSource.SaveConnection(NewEntry("a", "G")));
		}

		[Fact]
		public void XmlDataSourceOnAnExportFileIsReadOnly()
		{
			string path = Path.Combine(program.Home, "export.ps_remotedesktopmanager");
			File.WriteAllText(path, "[]");
			var dataSource = new XmlConnectionDataSource { Name = "export", FileName = path };

			Assert.Empty(dataSource.GetConnections());

			Assert.True(dataSource.IsReadOnly);
		}

		[Fact]
		public void XmlDataSourceFileNameChangeIsFollowed()
		{
			var dataSource = NewDataSource("first");
			Assert.EndsWith("first.xml", dataSource.FullFileName);

			dataSource.FileName = Path.Combine(program.Home, "second.xml");

			Assert.EndsWith("second.xml", dataSource.FullFileName);
		}

		[Fact]
		public void OptionsRoundTripThroughTheOptionsFile()
		{
			var dataSource = NewDataSource("options");
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			OptionManager.ApplyRuntimeSettings();

			Assert.Contains(OptionManager.CurrentOption.DataSources, d => d.ID == dataSource.ID && d.Name == "options");
			Assert.Same(OptionManager.CurrentOption.DataSourceList.First(d => d.ID == dataSource.ID), DataSourceManager.FindDataSourceByKey(dataSource.ID.ToString().ToUpperInvariant()));
			Assert.Null(DataSourceManager.FindDataSourceByKey(Guid.NewGuid().ToString()));
		}

		[Fact]
		public void OptionsWithoutDataSourceGetTheDefaultOneAndSavingKeepsABackup()
		{
			ObjectSerializer.SaveToFile(AppDirectories.CacheDirectory, new Option());

			OptionManager.ApplyRuntimeSettings();
			OptionManager.SaveOptions(true);

			DataSourceBase dataSource = Assert.Single(OptionManager.CurrentOption.DataSources);
			Assert.Equal(LabelSource.gbLocalDataSource, dataSource.Name);
			Assert.True(File.Exists(AppDirectories.CacheIndexPath));
		}

		[Fact]
		public void DuplicateDataSourceIdsAreMadeUnique()
		{
			XmlConnectionDataSource first = NewDataSource("dup1"), second = NewDataSource("dup2");
			second.ID = first.ID;
			var list = new ItemList<DataSourceBase> { first, second };

			DataSourceManager.NormalizeDataSources(list);

			Assert.NotEqual(first.ID, second.ID);
		}

		[Fact]
		public void RestartOptionsCarryTheDataSourceLocation()
		{
			Guid id = Guid.NewGuid();
			OptionManager.CurrentOption.DataSourceLocation = new DataSourceLocation { DataSourceID = id };

			Assert.Contains(id.ToString(), Daldevel.RemoteDesktopManager.Business.Options.RestartOptions.Current.ToString());
		}

		[Fact]
		public void SubConnectionsAreRefusedInTheFreeEdition()
		{
			Assert.False(SubConnectionPolicy.IsSubConnectionAllowed);
		}

		[Fact]
		public void TemplateIsFoundByNameAndClonedAsANewEntry()
		{
			var template = new Connection { Name = "ssh-template", TemplateName = "SSH jump", ConnectionType = ConnectionType.SSHShell, Host = "jump01" };
			TemplateManager.AddTemplate(template);

			Assert.Same(template, TemplateManager.FindConnection("ssh jump"));
			Connection copy = TemplateManager.CloneConnectionById(template.ID.ToString());
			Assert.NotEqual(template.ID, copy.ID);
			Assert.Equal("jump01", copy.Host);
			Assert.Null(TemplateManager.CloneConnectionById(Guid.NewGuid().ToString()));
		}

		[Fact]
		public void GroupTreeHasOneRootPerGroupOfTheEntries()
		{
			Connection[] entries = { NewEntry("a", "Web"), NewEntry("b", "Web"), NewEntry("c", "Databases") };

			var roots = ConnectionGrouping.CollectGroupRoots(entries);

			Assert.Equal(new[] { "Databases", "Web" }, roots.Select(r => r.GroupMain).OrderBy(g => g).ToArray());
		}

		[Fact]
		public void OfflineCacheWithoutAUserSessionIsEmptyReadOnlyAndRefusesToSave()
		{
			CurrentUser2.Reset();
			var cache = new CachedXmlConnectionDataSource();

			Assert.Empty(cache.GetConnections());
			Assert.True(cache.IsReadOnly);
			Assert.Null(cache.CanCacheConnection(NewEntry("a", "G")));
		}

		[Fact]
		public void LocalOverrideIsKeptPerEntryAndSurvivesItsSavedText()
		{
			Connection entry = NewEntry("override01", "Web");
			ConnectionOverrideManager.SetOverride(entry, new BaseConnectionOverride { OverrideCredential = true, CredentialConnectionID = "cred-1" }, OverrideMode.Local);
			string saved = ConnectionOverrideManager.LocalOverrides;

			ConnectionOverrideManager.LocalOverrides = null;
			Assert.Null(ConnectionOverrideManager.FindOverride(entry, OverrideMode.Local));
			ConnectionOverrideManager.LocalOverrides = saved;

			Assert.Equal("cred-1", ConnectionOverrideManager.FindOverride(entry, OverrideMode.Local).CredentialConnectionID);
			Assert.Null(ConnectionOverrideManager.FindOverride(entry, OverrideMode.Session));
			Assert.Equal(ConnectionSettingOverrideMode.LocalOnly, ConnectionOverrideManager.GetOverrideMode(entry));
		}

		[Fact]
		public void QuickConnectHistoryKeepsTheLatestHostFirstOnce()
		{
			QuickConnectHelper.AddQuickConnectHistory("host-a");
			QuickConnectHelper.AddQuickConnectHistory("host-b");
			QuickConnectHelper.AddQuickConnectHistory("host-a");
			QuickConnectHelper.AddQuickConnectHistory("  ");

			Assert.Equal("host-a", OptionManager.CurrentOption.QuickConnect[0]);
			Assert.Equal(1, OptionManager.CurrentOption.QuickConnect.Count(h => h == "host-a"));
			Assert.DoesNotContain("  ", OptionManager.CurrentOption.QuickConnect);
		}

		[Fact]
		public void PlayListsAreSavedRenamedListedAndDeleted()
		{
			ConnectionService2.CurrentDataSource = NewDataSource("plays");
			var list = new ConnectionPlayList("morning", new[] { new ConnectionPlayListItem(Guid.NewGuid(), Guid.NewGuid(), OpenConnectionMode.Default, "Web", 0) });

			Assert.True(PlayListService.SavePlayList(list));
			Assert.True(PlayListService.RenamePlayList("morning", "evening"));

			Assert.Contains("evening", PlayListService.GetPlayListNames());
			Assert.DoesNotContain("morning", PlayListService.GetPlayListNames());
			Assert.Single(PlayListService.LoadPlayList("evening").List);
			PlayListService.DeletePlayList("evening");
			Assert.DoesNotContain("evening", PlayListService.GetPlayListNames());
			Assert.False(PlayListService.SavePlayList(new ConnectionPlayList("", new ConnectionPlayListItem[0])));
		}

		[Fact]
		public void ConsoleCommandLoadsTheXmlDataSource()
		{
			var dataSource = NewDataSource("console");
			Connection entry = NewEntry("console01", "Web");
			dataSource.SaveConnection(entry);
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());

			Assert.DoesNotContain(Messages.ConsoleManagerDataSourceNotFound, output);
			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.Contains(ConnectionService2.AllConnections2, c => c.ID == entry.ID);
			Assert.Equal(0, exitCode);
		}

		[Fact]
		public void EntryServiceSavesANewEntryInTheLoadedDataSource()
		{
			var dataSource = NewDataSource("service");
			dataSource.SaveConnection(NewEntry("first", "Web"));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);
			program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());
			Connection entry = NewEntry("second", "Databases");

			Assert.True(ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, entry, ConnectionDataSourceDestination.Both));

			Assert.Contains(NewDataSource("service").GetConnections(), c => c.ID == entry.ID && c.Group == "Databases");
		}

		[Fact]
		public void SynchronizationDeletesAnEntryItsSourceNoLongerGives()
		{
			var dataSource = NewDataSource("synced");
			Connection kept = NewEntry("kept", "Web"), gone = NewEntry("gone", "Web");
			dataSource.SaveConnection(kept);
			dataSource.SaveConnection(gone);
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);
			program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());
			var context = new SyncContext(1, DataSourceManager.CurrentDataSourceId, ConnectionIdentity.DataSourcesFileName);
			var source = new SyncSource(NewEntry("sync", "Web"));
			source.DeletedConnections.Add(gone);
			context.Complete(source);

			Assert.NotNull(SyncManager.StartSyncJob(context));

			Assert.Equal(new[] { "kept" }, NewDataSource("synced").GetConnections().Select(c => c.Name).ToArray());
		}

		[Fact]
		public void ConsoleOpenTemplateIsRefusedWithoutAPaidLicence()
		{
			var (exitCode, output) = program.Run("/openTemplate:" + Guid.NewGuid(), "/hostname:server01");

			Assert.Contains(string.Format(Messages.ConsoleManagerThisCommandCanOnlyBeUsedWithAnXEdition, LicenseManager.EnterpriseEditionName), output);
			Assert.Equal(-1, exitCode);
		}

		[Fact]
		public void ConsoleCloseIsDoneAfterTheCommandLine()
		{
			var (exitCode, _) = program.Run("/closevpn", "/sessionId:" + Guid.NewGuid());

			Assert.Equal(0, exitCode);
			Assert.False(QuickConnect.Close);
			Assert.Empty(QuickConnect.ConnectionIDs);
		}

		[Fact]
		public void ConsoleFilterIsAppliedAfterTheCommandLine()
		{
			var (exitCode, _) = program.Run("/filter:console", "/enterpriseDataSourceId:" + Guid.NewGuid());
			string filter = FilterSettings.Filter;
			FilterSettings.QuickConnectFilterTextStartUp = null;
			FilterSettings.Apply(null);
			QuickConnect.Filter = null;

			Assert.Equal("console", filter);
			Assert.Equal(0, exitCode);
		}
	}
}
