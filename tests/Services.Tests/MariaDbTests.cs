using System;
using System.IO;
using System.Linq;
using System.Security;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using MySql.Data.MySqlClient;
using Xunit;
using Xunit.Abstractions;

namespace Services.Tests
{
	/// <summary>
	/// The MariaDB data source and its database features, against the server named by RDM_TEST_MYSQL.
	/// </summary>
	[Collection("Program")]
	public class MariaDbTests
	{
		private readonly ProgramFixture program;
		private readonly ITestOutputHelper output;

		public MariaDbTests(ProgramFixture program, ITestOutputHelper output)
		{
			this.program = program;
			this.output = output;
		}

		private static MySqlConnectionStringBuilder Server()
		{
			return MariaDbServer.Get()?.Settings;
		}

		private static MariaDBConnectionDataSource NewDataSource()
		{
			var server = Server();
			if (server == null) return null;
			return new MariaDBConnectionDataSource
			{
				Name = "MariaDB",
				Host = server.Server,
				Port = (int)server.Port,
				User = server.UserID,
				Password = server.Password,
				Database = "rdmtest_" + Guid.NewGuid().ToString("N").Substring(0, 12)
			};
		}

		[Fact]
		public void CreatesTheDatabaseAndConnectsToIt()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;

			MySqlSchemaExporter.CreateDatabase(dataSource.Database, Server().ConnectionString);

			Assert.True(MySqlSchemaExporter.DatabaseExists(dataSource.Database, Server().ConnectionString));
			Assert.Equal(string.Empty, MySqlSchemaExporter.TestConnection(dataSource.ConnectionString));
			Assert.Equal(string.Empty, MySQLConnectionDataSource.ReadVersion(dataSource.ConnectionString));
		}

		[Fact]
		public void WrongPasswordIsReported()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;
			MySqlSchemaExporter.CreateDatabase(dataSource.Database, Server().ConnectionString);
			dataSource.Password = "not-the-password";

			Assert.Contains("Access denied", MySqlSchemaExporter.TestConnection(dataSource.ConnectionString));
		}

		[Fact]
		public void LinkToTheDataSourceWithAWrongPasswordReportsItAndTheRunFails()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;
			dataSource.Password = "not-the-password";
			program.Run("/bogus");
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, output) = program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + Guid.NewGuid());

			Assert.Contains("Error: ", output);
			Assert.Contains("Access denied", output);
			Assert.DoesNotContain(" at ", output);
			Assert.Equal(-1, exitCode);
		}

		[Fact]
		public void MissingDatabaseIsReported()
		{
			var dataSource = NewDataSource();
			if (dataSource == null) return;

			Assert.False(MySqlSchemaExporter.DatabaseExists(dataSource.Database, Server().ConnectionString));
			Assert.Contains("Unknown database", MySqlSchemaExporter.TestConnection(dataSource.ConnectionString));
		}

		[Fact]
		public void UpgradeCreatesTheSchemaThatIsExported()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;

			Assert.Equal(dataSource.UpgradeScriptCount, dataSource.DatabaseVersion);
			string schema = MySqlSchemaExporter.ExportSchemaXml(dataSource.ConnectionString);
			Assert.Contains("connectionlog", schema.ToLowerInvariant());
			Assert.Contains("privateattachment", schema.ToLowerInvariant());
		}

		[Fact]
		public void SavesUpdatesAndDeletesAnEntry()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			var entry = new Connection { Name = "server01", ConnectionType = ConnectionType.SSHShell, Host = "server01" };

			Assert.Equal(false, dataSource.SaveConnection(entry));
			entry.Name = "server02";
			Assert.Equal(true, dataSource.SaveConnection(entry));

			var id = new[] { dataSource.CreateParameter("@ID", entry.ID.ToString()) };
			Assert.Equal("server02", (string)dataSource.ExecuteDataTable("SELECT Name FROM Connection WHERE ID = @ID", id).Rows[0][0]);
			Assert.Contains("server01", (string)dataSource.ExecuteDataTable("SELECT Data FROM Connection WHERE ID = @ID", id).Rows[0][0]);
			Assert.True(dataSource.DeleteConnection(entry));
			Assert.Empty(dataSource.ExecuteDataTable("SELECT Name FROM Connection WHERE ID = @ID", id).Rows);
		}

		[Fact]
		public void ClosesALogRowReadsItBackAndPurgesIt()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			Guid entryId = Guid.NewGuid(), resultId = Guid.NewGuid();
			dataSource.ExecuteCommand("INSERT INTO ConnectionLog (ID, ResultID, Message_Type, Connection_ID, Start_Date_Time) VALUES (@ID, @ResultID, 4, @Connection_ID, @Start)", new[]
			{
				dataSource.CreateParameter("@ID", Guid.NewGuid().ToString()), dataSource.CreateParameter("@ResultID", resultId.ToString()),
				dataSource.CreateParameter("@Connection_ID", entryId.ToString()), dataSource.CreateParameter("@Start", DateTime.Now.AddMinutes(-5))
			});
			DateTime end = new DateTime(2026, 1, 2, 3, 4, 5), endUtc = end.AddHours(5);

			dataSource.Log.UpdateConnectionLog(new AuditAction { ResultID = resultId.ToString(), CloseMode = LogConnectionClosedMode.Active, EndDateTime = end, EndDateTimeUtc = endUtc, ActiveTime = 300 });

			var param = new[] { dataSource.CreateParameter("@ResultID", resultId.ToString()) };
			Assert.Equal(end, Convert.ToDateTime(dataSource.ExecuteDataTable("SELECT End_Date_Time FROM ConnectionLog WHERE ResultID = @ResultID", param).Rows[0][0]));
			Assert.Equal(endUtc, Convert.ToDateTime(dataSource.ExecuteDataTable("SELECT End_Date_Time_UTC FROM ConnectionLog WHERE ResultID = @ResultID", param).Rows[0][0]));
			Assert.Single(dataSource.Log.GetRecentConnectionLogsByConnection(entryId));
			dataSource.Log.PurgeHistory(entryId);
			Assert.Empty(dataSource.Log.GetRecentConnectionLogsByConnection(entryId));
		}

		[Fact]
		public void PurgingHistoryBeforeADateKeepsLaterMessages()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			var id = new[] { dataSource.CreateParameter("@ID", Guid.NewGuid().ToString()) };
			dataSource.ExecuteCommand("INSERT INTO ConnectionLog (ID, Message_Type, Message, End_Date_Time) VALUES (@ID, 7, 'kept', NOW())", id);

			dataSource.Log.PurgeHistory(DateTime.Now.AddDays(-30));

			Assert.Single(dataSource.ExecuteDataTable("SELECT ID FROM ConnectionLog WHERE ID = @ID", id).Rows);
		}

		[Fact]
		public void KeepsHandbookPagesOfAnEntry()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			var entry = new Connection { Name = "server03", ConnectionType = ConnectionType.SSHShell };
			var page = new ConnectionHandbookPage
			{
				ID = Guid.NewGuid().ToString(), ConnectionID = entry.ID.ToString(), Name = "Runbook", Data = "Restart the service",
				SortPriority = 1, CreationDate = DateTime.UtcNow, ModifiedDate = DateTime.UtcNow
			};

			dataSource.Handbook.InsertPage(page);

			Assert.Equal("Runbook", Assert.Single(dataSource.Handbook.GetPages(entry)).Name);
			Assert.Contains(dataSource.Handbook.SearchPages("Run"), p => p.ID == page.ID);
			dataSource.Handbook.DeletePage(page);
			Assert.Empty(dataSource.Handbook.GetPages(entry));
		}

		[Fact]
		public void SavedEntriesLoadBack()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			var entry = new Connection { Name = "load01", ConnectionType = ConnectionType.SSHShell, Host = "load01" };
			dataSource.SaveConnection(entry);

			Assert.Contains(dataSource.GetConnections(), c => c.ID == entry.ID && c.Name == "load01");
		}

		[Fact]
		public void ConsoleCommandOpensTheMariaDbDataSourceUpToThePaidEditionCheck()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			var entry = new Connection { Name = "console01", ConnectionType = ConnectionType.SSHShell, Host = "console01" };
			dataSource.SaveConnection(entry);
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (_, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + entry.ID);

			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.True(dataSource.RequiresPaidEdition);
			Assert.False(ConnectionService2.AllConnections2.Any(c => c.ID == entry.ID), output);
		}

		[Fact]
		public void CreatesGrantsChangesThePasswordOfAndDeletesAMySqlUser()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			var users = (MySqlUserDataSource)dataSource.Security;
			string name = "rdmu_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var user = new UserEntity();
			user.UserSecurity.Name = name;
			user.UserSecurity.IsAdministrator = true;

			Assert.Equal(SaveDataRowResult.Created, users.SaveUser(user, false, "first-pw", new RepositoryBase.IntegratedSaveUserOptions(), new Guid[0], SaveUserElement.All));
			var grants = dataSource.ExecuteDataTable("SHOW GRANTS FOR '" + name + "'@'%'");
			Assert.Contains(grants.Rows.Cast<System.Data.DataRow>(), r => ((string)r[0]).StartsWith("GRANT ALL PRIVILEGES ON *.*"));

			var asUser = NewDataSource();
			asUser.Database = dataSource.Database;
			asUser.User = name;
			asUser.Password = "first-pw";
			var ownUser = (MySqlUserDataSource)asUser.Security;
			string error;
			Assert.False(ownUser.ChangePassword(user, Secure("wrong-pw"), Secure("second-pw"), out error));
			Assert.True(ownUser.ChangePassword(user, Secure("first-pw"), Secure("second-pw"), out error));
			Assert.Equal(string.Empty, MySqlSchemaExporter.TestConnection(asUser.ConnectionString));
			Assert.True(ownUser.ValidateUserPassword(user, "second-pw"));
			Assert.False(ownUser.ValidateUserPassword(user, "first-pw"));

			var duplicate = new UserEntity();
			duplicate.UserSecurity.Name = name;
			Assert.Contains(Messages.ThePasswordCantBeSetLoginAlreadyExistsButCreated, Captured(() => users.SaveUser(duplicate, false, "other-pw", new RepositoryBase.IntegratedSaveUserOptions(), new Guid[0], SaveUserElement.All)));

			Assert.True(users.AddUser(user));
			Assert.Empty(dataSource.ExecuteDataTable("SELECT User FROM mysql.user WHERE User = @User", new[] { dataSource.CreateParameter("@User", name) }).Rows);
		}

		[Fact]
		public void PasswordWithABackslashIsTheOneTheUserLogsOnWith()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			var user = new UserEntity();
			user.UserSecurity.Name = "rdmu_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			user.UserSecurity.IsAdministrator = true;
			Assert.Equal(SaveDataRowResult.Created, ((MySqlUserDataSource)dataSource.Security).SaveUser(user, false, @"first\pw", new RepositoryBase.IntegratedSaveUserOptions(), new Guid[0], SaveUserElement.All));
			var asUser = NewDataSource();
			asUser.Database = dataSource.Database;
			asUser.User = user.UserSecurity.Name;
			asUser.Password = @"first\pw";
			Assert.Equal(string.Empty, MySqlSchemaExporter.TestConnection(asUser.ConnectionString));

			string error;
			Assert.True(((MySqlUserDataSource)asUser.Security).ChangePassword(user, Secure(@"first\pw"), Secure(@"second\pw"), out error));
			Assert.Equal(string.Empty, MySqlSchemaExporter.TestConnection(asUser.ConnectionString));
			Assert.True(((MySqlUserDataSource)dataSource.Security).AddUser(user));
		}

		[Fact]
		public void KeepsAttachmentsOfAnEntry()
		{
			var dataSource = Upgraded();
			if (dataSource == null) return;
			CryptoHelper.RotateMasterkey("attachments");
			var entry = new Connection { Name = "server04", ConnectionType = ConnectionType.SSHShell };
			var item = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = entry.ID };

			dataSource.Attachment.Save(item, "notes.txt", new byte[] { 1, 2, 3 });

			Assert.Equal("notes.txt", Assert.Single(dataSource.Attachment.GetByConnection(entry)).Filename);
			Assert.Equal(new byte[] { 1, 2, 3 }, dataSource.Attachment.GetContent(item));
			dataSource.Attachment.DeleteAttachment(item);
			Assert.Empty(dataSource.Attachment.GetByConnection(entry));
		}

		private static SecureString Secure(string text)
		{
			var secure = new SecureString();
			foreach (char c in text) secure.AppendChar(c);
			return secure;
		}

		private static string Captured(Action action)
		{
			TextWriter stdout = Console.Out;
			var writer = new StringWriter();
			Console.SetOut(writer);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(stdout);
			}
			return writer.ToString();
		}

		private static MariaDBConnectionDataSource upgraded;

		/// <summary>A data source whose fresh database was created and brought to the last version by the program's upgrade.</summary>
		private MariaDBConnectionDataSource Upgraded()
		{
			lock (typeof(MariaDbTests))
			{
				if (upgraded == null)
				{
					var dataSource = NewDataSource();
					if (dataSource == null) return null;
					program.Run("/bogus");
					MySqlSchemaExporter.CreateDatabase(dataSource.Database, Server().ConnectionString);
					Assert.True(dataSource.UpgradeDatabase(true));
					upgraded = dataSource;
				}
				return upgraded;
			}
		}
	}
}
