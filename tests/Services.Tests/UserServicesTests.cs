using System;
using System.IO;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Security;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The user, role, group and log services on the current data source, a SQLite file in a temp folder.
	/// </summary>
	[Collection("Program")]
	public class UserServicesTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-users-" + Guid.NewGuid().ToString("N"));
		private readonly DataSourceBase previous;
		private readonly SQLiteConnectionDataSource dataSource;

		public UserServicesTests(ProgramFixture program)
		{
			program.Run("/bogus");
			Directory.CreateDirectory(folder);
			// the native SQLite library is found from the output folder (see SQLiteDataSourceTests)
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			dataSource = new SQLiteConnectionDataSource { Database = Path.Combine(folder, "users.db") };
			Assert.True(dataSource.Initialize());
			previous = ConnectionService2.CurrentDataSource;
			ConnectionService2.CurrentDataSource = dataSource;
		}

		public void Dispose()
		{
			// the data source an earlier test left may point at a file since deleted: it is set back all the same
			try { ConnectionService2.CurrentDataSource = previous; } catch (System.Data.SQLite.SQLiteException) { }
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		[Fact]
		public void UserAndRoleSavedOnSQLiteAreReadBack()
		{
			var security = (UserRepository)dataSource.Security;
			Assert.True(security.CreateUser());
			var role = new RoleEntity();
			role.UserSecurity.Name = "Operators";
			var roles = new RoleDataAccess();
			Assert.Equal(SaveDataRowResult.Saved, roles.SaveRole(role, new Guid[0], SaveRoleElement.All));

			var users = new UserDataAccess();
			var user = Assert.Single(users.GetUsers());
			Assert.NotEqual(role.ID, user.ID);
			Assert.Equal(security.UserName, users.GetUserName(user.ID));
			Assert.Equal(user.ID, Assert.Single(users.GetUserLookup()).Value);
			Assert.Equal(role.ID, Assert.Single(roles.GetRoles()).ID);
			Assert.True(roles.HasRole(role));
			Assert.Equal(new[] { "Operators" }, roles.GetRoleNames());
			Assert.Equal(new[] { "operators" }, roles.FilterRoleNames(new[] { "operators", "Auditors" }));
		}

		[Fact]
		public void GroupIsSavedOnceUnderAName()
		{
			var groups = new GroupDataAccess();
			var id = Guid.NewGuid();

			Assert.True(groups.SaveGroup("Servers", id, null));
			Assert.False(groups.SaveGroup("Servers", Guid.NewGuid(), null));

			Assert.Equal(id, Assert.Single(groups.GetAllGroups()).ID);
			Assert.Equal("Servers", groups.GetGroupTable().Rows[0]["Name"]);
		}

		[Fact]
		public void ConnectionLogRecordIsWrittenAndClosedThroughTheLogService()
		{
			var entry = new Connection { Name = "server01", Group = "Servers" };
			Assert.True(dataSource.SaveConnectionsAndSettings(new[] { entry }, null));
			var logService = new LogService();
			var record = new ConnectionLogEntity { ConnectionID = entry.ID, ConnectionName = entry.Name, Message = "opened", StartDateTime = DateTime.Now, ClosePrompt = "done" };

			logService.AddConnectionLog(record);
			logService.CloseConnectionLog(record);

			var log = Assert.Single(dataSource.Log.GetConnectionLogs(new LogFilter { ConnectionID = entry.ID }));
			Assert.Equal(record.ID, log.ID);
			Assert.Equal("done", log.ClosePrompt);
			Assert.NotNull(log.EndDateTime);
			Assert.Equal("server01: opened", logService.FormatConnectionLog(log, "{1}: {2}", ConnectionLogGridDateKind.Local));
		}

		[Fact]
		public void EntryActivityIsLoggedOnlyWhereTheConnectionLogIsAFeature()
		{
			var entry = new Connection { Name = "server02" };
			Assert.True(dataSource.SaveConnectionsAndSettings(new[] { entry }, null));

			// the SQLite connection log belongs to the paid edition: without a licence the activity is only written to the program's log
			Assert.False(LicenseManager.IsPaidEdition);
			new LogService().LogConnectionOpened(entry, "from the tests", null);

			Assert.Empty(dataSource.Log.GetConnectionLogs(new LogFilter { ConnectionID = entry.ID }));
		}

		[Fact]
		public void CredentialIsStoredOnceUnderItsNameInTheRepository()
		{
			var repository = new RepositoryAccess();

			Assert.True(repository.StoreCredential("backup", "first-pw", null));
			Assert.True(repository.StoreCredential("Backup", "second-pw", null));

			var credential = Assert.Single(dataSource.GetConnections());
			Assert.Equal(ConnectionType.Credential, credential.ConnectionType);
			Assert.Equal("second-pw", ConnectionHandlerRegistry.GetPassword(credential, false));
			Assert.True(repository.CheckPermission(Guid.Empty, dataSource.ID));
			Assert.False(repository.CheckPermission(Guid.NewGuid(), null));
		}
	}
}
