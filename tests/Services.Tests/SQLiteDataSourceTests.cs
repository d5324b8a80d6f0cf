using System;
using System.IO;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The SQLite data source and its database features, on a database file in a temp folder.
	/// </summary>
	[Collection("Program")]
	public class SQLiteDataSourceTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-sqlite-" + Guid.NewGuid().ToString("N"));
		private readonly ProgramFixture program;

		public SQLiteDataSourceTests(ProgramFixture program)
		{
			this.program = program;
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		private SQLiteConnectionDataSource CreateDataSource()
		{
			// System.Data.SQLite.dll.config maps the native library to a path under the output folder; the
			// program's start moves the current folder to the host's, so come back before SQLite loads it
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			var dataSource = new SQLiteConnectionDataSource { Database = Path.Combine(folder, "test.db") };
			Assert.True(dataSource.Initialize());
			return dataSource;
		}

		private static Connection SaveEntry(SQLiteConnectionDataSource dataSource)
		{
			var entry = new Connection { Name = "server01", Group = "Servers" };
			Assert.True(dataSource.SaveConnectionsAndSettings(new[] { entry }, null));
			return entry;
		}

		[Fact]
		public void NewDatabaseRunsEveryUpgradeStepAndKeepsEntries()
		{
			var dataSource = CreateDataSource();
			Assert.True(File.Exists(dataSource.DatabasePathExpanded));
			Assert.Equal(dataSource.UpgradeScriptCount, dataSource.DatabaseVersion);
			Assert.False(dataSource.IsUpgradeRequired);

			var entry = SaveEntry(dataSource);
			var loaded = dataSource.GetConnections().Single();
			Assert.Equal(entry.ID, loaded.ID);
			Assert.Equal("server01", loaded.Name);

			Assert.True(dataSource.DeleteConnection(loaded));
			Assert.Empty(dataSource.GetConnections());
		}

		[Fact]
		public void OlderDatabaseIsUpgradedToTheLastStep()
		{
			var dataSource = CreateDataSource();
			dataSource.ExecuteCommand("UPDATE DatabaseInfo SET Version = 5");

			var reopened = new SQLiteConnectionDataSource { Database = dataSource.Database };
			Assert.True(reopened.Initialize());
			Assert.Equal(5, reopened.DatabaseVersion);
			Assert.True(reopened.IsUpgradeRequired);

			Assert.True(reopened.UpgradeDatabase(true));
			Assert.Equal(reopened.UpgradeScriptCount, reopened.DatabaseVersion);
		}

		[Fact]
		public void SchemaIsExportedOneFilePerStep()
		{
			var dataSource = CreateDataSource();
			var export = Directory.CreateDirectory(Path.Combine(folder, "schema")).FullName;

			dataSource.ExportScripts(export);

			Assert.Equal(dataSource.UpgradeScriptCount, Directory.GetFiles(export).Length);
			Assert.StartsWith("CREATE TABLE IF NOT EXISTS DatabaseInfo", File.ReadAllText(Directory.GetFiles(export).OrderBy(f => f).First()));
		}

		[Fact]
		public void MissingFileNameIsRefused()
		{
			Assert.False(new SQLiteConnectionDataSource { Database = string.Empty }.Initialize());
		}

		[Fact]
		public void SettingsHistoryIsReadBack()
		{
			var dataSource = CreateDataSource();
			Assert.Empty(dataSource.GetDataSourceSettingHistory());
			dataSource.ExecuteCommand("INSERT INTO DataSourceSettingHistory (ID, LastModifiedDate, LastModifiedUserName, Data) VALUES (1, CURRENT_TIMESTAMP, 'admin', '<settings/>')");

			var history = Assert.Single(dataSource.GetDataSourceSettingHistory());
			Assert.Equal("admin", history.ModifiedUserName);
			Assert.Equal("<settings/>", dataSource.GetDataSourceSettingData(history.ID));
		}

		[Fact]
		public void LockedDataSourceUnlocksOnlyWithTheRightPassword()
		{
			var dataSource = CreateDataSource();
			dataSource.RequiresPassword = true;
			dataSource.Lock();
			Assert.True(dataSource.IsLocked);

			TextReader input = Console.In;
			try
			{
				Console.SetIn(new StringReader("wrong" + Environment.NewLine));
				Assert.False(dataSource.Unlock());
				Assert.True(dataSource.IsLocked);

				// the file has no password: the empty one opens it
				Console.SetIn(new StringReader(Environment.NewLine));
				Assert.True(dataSource.Unlock());
				Assert.False(dataSource.IsLocked);
			}
			finally
			{
				Console.SetIn(input);
			}
		}

		[Fact]
		public void ConnectionLogIsWrittenQueriedAndPurged()
		{
			var dataSource = CreateDataSource();
			var entry = SaveEntry(dataSource);

			dataSource.Log.LogConnectionStart(new ConnectionLogArgs { Connection = entry, Message = "impersonated", StartDateTime = DateTime.Now, StartDateTimeUtc = DateTime.UtcNow });

			var logs = dataSource.Log.GetConnectionLogs(new LogFilter { ConnectionID = entry.ID, MachineName = Environment.MachineName });
			Assert.Equal("impersonated", Assert.Single(logs).Message);
			Assert.Equal("server01", logs[0].ConnectionName);
			Assert.Empty(dataSource.Log.GetConnectionLogs(new LogFilter { ConnectionID = entry.ID, MachineName = "elsewhere" }));

			dataSource.Log.PurgeLogs(DateTime.UtcNow.AddMinutes(1));
			Assert.Empty(dataSource.Log.GetConnectionLogs(new LogFilter { ConnectionID = entry.ID }));
		}

		[Fact]
		public void AttachmentRoundTrip()
		{
			CryptoHelper.RotateMasterkey("attachments");
			var dataSource = CreateDataSource();
			var entry = SaveEntry(dataSource);
			var item = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = entry.ID };

			dataSource.Attachment.Save(item, Path.Combine(folder, "notes.txt"), new byte[] { 1, 2, 3 });

			Assert.Equal("notes.txt", Assert.Single(dataSource.Attachment.GetByConnection(entry)).Filename);
			Assert.Equal(new byte[] { 1, 2, 3 }, dataSource.Attachment.GetContent(item));

			dataSource.Attachment.DeleteAttachment(item);
			Assert.Empty(dataSource.Attachment.GetByConnection(entry));
		}

		[Fact]
		public void AttachmentSavedAgainKeepsTheNewContent()
		{
			CryptoHelper.RotateMasterkey("attachments");
			var dataSource = CreateDataSource();
			var item = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = Guid.NewGuid() };
			dataSource.Attachment.Save(item, Path.Combine(folder, "notes.txt"), new byte[] { 1, 2, 3 });

			dataSource.Attachment.Save(item, Path.Combine(folder, "notes.txt"), new byte[] { 4, 5 });

			Assert.Equal(new byte[] { 4, 5 }, dataSource.Attachment.GetContent(item));
		}

		[Fact]
		public void TodoIsSavedReadAndDeletedWithItsEntry()
		{
			var dataSource = CreateDataSource();
			var entry = SaveEntry(dataSource);
			var todo = new TodoEntity { ID = Guid.NewGuid(), ConnectionID = entry.ID, Name = "patch", Comment = "reboot after" };

			dataSource.Todo.SaveTodo(todo);

			Assert.True(dataSource.Todo.TodoExists(todo.ID));
			Assert.Equal("patch", Assert.Single(dataSource.Todo.GetTodos(new TodoFilter { ConnectionID = entry.ID })).Name);

			Assert.True(dataSource.DeleteConnection(entry));
			Assert.False(dataSource.Todo.TodoExists(todo.ID));
		}

		[Fact]
		public void ClosedDateOfATodoIsKeptWhenAddedAndWhenChanged()
		{
			var dataSource = CreateDataSource();
			var closed = new DateTime(2026, 3, 4, 5, 6, 7);
			var todo = new TodoEntity { ID = Guid.NewGuid(), ConnectionID = Guid.NewGuid(), Name = "patch", ClosedDate = closed };

			dataSource.Todo.SaveTodo(todo);
			Assert.Equal(closed, Assert.Single(dataSource.Todo.GetTodos(new TodoFilter { TodoID = todo.ID })).ClosedDate);

			todo.ClosedDate = closed.AddDays(1);
			dataSource.Todo.SaveTodo(todo);
			Assert.Equal(closed.AddDays(1), Assert.Single(dataSource.Todo.GetTodos(new TodoFilter { TodoID = todo.ID })).ClosedDate);
		}

		[Fact]
		public void CheckOutStateIsListedThenReset()
		{
			var dataSource = CreateDataSource();
			var entry = SaveEntry(dataSource);
			var states = new SqlConnectionStateStore { Parent = dataSource };

			Assert.True(states.AddConnectionState(entry, "checked out", DateTime.UtcNow.AddHours(1)));
			Assert.True(states.SetConnectionStateConnected(entry.ID));

			Assert.Equal(entry.ID, Assert.Single(states.GetConnectionStateList()).ConnectionID);

			Assert.True(states.ResetConnectionState(entry.ID));
			Assert.Empty(states.GetConnectionStateList());
		}

		[Fact]
		public void UserAndRoleAreSavedAndReadBack()
		{
			var dataSource = CreateDataSource();
			var security = Assert.IsAssignableFrom<UserRepository>(dataSource.Security);

			Assert.True(security.CreateUser());
			Assert.Equal(1, security.CountUsers());

			var role = new RoleEntity();
			role.UserSecurity.Name = "Operators";
			var member = Guid.NewGuid();
			Assert.Equal(SaveDataRowResult.Saved, security.SaveRole(role, new[] { member }, SaveRoleElement.All));
			Assert.False(security.IsUserMissing(role.ID));
			Assert.Equal(SaveDataRowResult.Updated, security.SaveRole(role, new[] { member }, SaveRoleElement.All));
		}

		[Fact]
		public void RoamingSettingIsSavedAndReadBack()
		{
			var dataSource = CreateDataSource();
			try
			{
				Assert.True(CurrentUser2.LoadUserInfo(dataSource));
				dataSource.SaveRoamingSetting(UserRoamingSettingType.None, "ds01", "<settings/>");
				Assert.Equal("<settings/>", dataSource.GetRoamingSetting(UserRoamingSettingType.None, "ds01"));
			}
			finally
			{
				CurrentUser2.Reset();
			}
		}

		[Fact]
		public void RoleDataAccessSavesARoleOnTheCurrentDataSource()
		{
			program.Run("/bogus");
			var previous = ConnectionService2.CurrentDataSource;
			var dataSource = CreateDataSource();
			ConnectionService2.CurrentDataSource = dataSource;
			try
			{
				var role = new RoleEntity();
				role.UserSecurity.Name = "Auditors";

				Assert.Equal(SaveDataRowResult.Saved, new RoleDataAccess().SaveRole(role, new[] { Guid.NewGuid() }, SaveRoleElement.All));
				Assert.False(((UserRepository)dataSource.Security).IsUserMissing(role.ID));
			}
			finally
			{
				ConnectionService2.CurrentDataSource = previous;
			}
		}

		[Fact]
		public void ConsoleCommandLoadsTheSQLiteDataSource()
		{
			program.Run("/bogus");
			var dataSource = CreateDataSource();
			var entry = SaveEntry(dataSource);
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());

			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.True(ConnectionService2.AllConnections2.Any(c => c.ID == entry.ID), output);
			Assert.Equal(0, exitCode);
		}

		[Fact]
		public void DefaultDataSourceIsMadeOnFirstUseOpensItsEntryFromALinkAndTakesImports()
		{
			string bin = program.ClientsOnPath("ssh");
			program.Run("/bogus");
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			var dataSource = OptionManager.CurrentOption.DataSources.OfType<SQLiteConnectionDataSource>().First(d => d.Database.EndsWith("Daldevel.RemoteDesktopManager.Local.rdd"));
			File.Delete(dataSource.DatabasePathExpanded);
			ConnectionService2.CurrentDataSource = dataSource;
			ConnectionService2.IsReady = false; // as at the start of a new process: no entries loaded yet
			var web01 = new Connection { Name = "web01", ConnectionType = ConnectionType.SSHShell, Host = "127.0.0.1", HostPort = 2222, HostUserName = "alice" };
			ConnectionService2.SaveConnection(dataSource, web01, (Connection)null);

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + web01.ID);
			Assert.Equal(new[] { "ssh -p 2222 alice@127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 1));

			ConnectionFileIO.PrepareConnectionsForImport("Imported", new[] { new Connection { Name = "web02", ConnectionType = ConnectionType.SSHShell, Host = "web02.example" } });
			var saved = new SQLiteConnectionDataSource { Database = dataSource.Database }.GetConnections().Select(c => c.Name);
			Assert.Equal(new[] { "web01", "web02" }, saved.OrderBy(n => n));
		}
	}
}
