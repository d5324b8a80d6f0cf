using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using App;
using Daldevel.RdmsServer;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The Daldevel Server (RDMS) data source and its two-factor logon, against the RDMS stand-in.
	/// </summary>
	[Collection("Program")]
	public class RdmsTests
	{
		// The base-32 secret of the ASCII key "12345678901234567890" (RFC 6238's test key)
		private const string Secret = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";

		// One server for the run: the program keeps the data source it last opened as its current one
		private static readonly RdmsServer server = new RdmsServer("admin", "admin-pw");
		private readonly ProgramFixture program;

		public RdmsTests(ProgramFixture program)
		{
			this.program = program;
		}

		private RDMSConnectionDataSource NewDataSource(string user = "admin", string password = "admin-pw", string address = null)
		{
			return new RDMSConnectionDataSource { Name = "RDMS", Server = address ?? server.Address, UserName = user, Password = password };
		}

		private RDMSConnectionDataSource LoggedOn(string user = "admin", string password = "admin-pw", string input = "")
		{
			var dataSource = NewDataSource(user, password);
			TextReader stdin = Console.In;
			Console.SetIn(new StringReader(input));
			try
			{
				dataSource.Login();
			}
			finally
			{
				Console.SetIn(stdin);
			}

			return dataSource;
		}

		private static Connection NewEntry(RDMSConnectionDataSource dataSource, string name)
		{
			var entry = new Connection { Name = name, ConnectionType = ConnectionType.SSHShell, Host = name };
			dataSource.SaveConnection(entry);
			return entry;
		}

		[Fact]
		public void SavedEntriesAndSettingsLoadBackThroughANewDataSource()
		{
			var dataSource = LoggedOn();
			Assert.True(dataSource.IsLogged);
			Assert.True(dataSource.IsServerVersionAtLeast("4.7", false));
			var entries = new[] { "rdms01", "rdms02", "rdms03" }.Select(name => NewEntry(dataSource, name)).ToArray();
			dataSource.SaveDataSourceSettings(new DataSourceSettings { AllowOfflineMode = true });

			var other = LoggedOn();
			Assert.True(other.GetDataSourceSettings().AllowOfflineMode);
			var loaded = other.GetConnections().Where(c => c.Name.StartsWith("rdms0")).ToArray();
			Assert.Equal(new[] { "rdms01", "rdms02", "rdms03" }, loaded.Select(c => c.Name).OrderBy(n => n));
			Assert.False(other.IsCacheOutdated());

			Assert.True(other.DeleteConnection(loaded.First(c => c.ID == entries[0].ID)));
			Assert.True(other.IsCacheOutdated());
			var third = LoggedOn();
			third.GetDataSourceSettings();
			Assert.Equal(new[] { entries[1].ID, entries[2].ID }.OrderBy(id => id), third.GetConnections().Where(c => c.Name.StartsWith("rdms0")).Select(c => c.ID).OrderBy(id => id));
		}

		[Fact]
		public void WrongPasswordAndUnreachableServerAreRefused()
		{
			Assert.False(NewDataSource(password: "not-the-password").Open());

			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string closed = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var unreachable = NewDataSource(address: closed);
			Assert.Throws<DataSourceException>(() => unreachable.Login());
			Assert.False(unreachable.IsLogged);
		}

		[Fact]
		public void ConnectionLogIsOpenedClosedAndRead()
		{
			var dataSource = LoggedOn();
			var entry = NewEntry(dataSource, "logged01");

			dataSource.Log.LogConnectionStart(new ConnectionLogArgs { Connection = entry, Message = "opened", StartDateTime = DateTime.Now, StartDateTimeUtc = DateTime.UtcNow });
			var log = Assert.Single(dataSource.Log.GetRecentConnectionLogsByConnection(entry.ID));
			Assert.Null(log.EndDateTime);
			dataSource.Log.UpdateConnectionLog(new AuditAction { ResultID = log.ID.ToString(), ClosePrompt = "done", EndDateTime = DateTime.Now });

			log = Assert.Single(dataSource.Log.GetConnectionLogs(new LogFilter { ConnectionID = entry.ID }));
			Assert.NotNull(log.EndDateTime);
			Assert.Equal("done", log.ClosePrompt);
		}

		[Fact]
		public void TodoAttachmentHandbookPageAndCheckOutOfAnEntry()
		{
			var dataSource = LoggedOn();
			var entry = NewEntry(dataSource, "extras01");

			dataSource.Todo.SaveTodo(new TodoEntity { ID = Guid.NewGuid(), ConnectionID = entry.ID, Name = "patch" });
			Assert.Equal("patch", Assert.Single(dataSource.Todo.GetTodos(new TodoFilter { ConnectionID = entry.ID })).Name);

			var item = new AttachmentItem { ID = Guid.NewGuid(), ConnectionID = entry.ID };
			dataSource.Attachment.Save(item, "notes.txt", new byte[] { 1, 2, 3 });
			Assert.Equal("notes.txt", Assert.Single(dataSource.Attachment.GetByConnection(entry)).Filename);
			Assert.Equal(new byte[] { 1, 2, 3 }, dataSource.Attachment.DownloadAttachment(item));
			dataSource.Attachment.DeleteAttachment(item);
			Assert.Empty(dataSource.Attachment.GetByConnection(entry));

			var page = new ConnectionHandbookPage { ID = Guid.NewGuid().ToString(), ConnectionID = entry.ID.ToString(), Name = "Runbook" };
			dataSource.Handbook.SavePage(page);
			Assert.Equal("Runbook", Assert.Single(dataSource.Handbook.GetPages(entry)).Name);

			Assert.True(dataSource.State.SetConnectionStateAt(entry, "admin", DateTime.UtcNow));
			Assert.Contains(dataSource.State.GetConnectionStates(), state => state.ConnectionID == entry.ID);
			Assert.True(dataSource.State.ClearConnectionState(entry.ID));
			Assert.DoesNotContain(dataSource.State.GetConnectionStates(), state => state.ConnectionID == entry.ID);
		}

		[Fact]
		public void UserCreatedOnTheServerLogsOnAndRolesAreKept()
		{
			var security = LoggedOn().Security;
			var user = new UserEntity();
			user.UserSecurity.Name = "operator";
			Assert.Equal(SaveDataRowResult.Created, security.SaveUser(user, false, "operator-pw", null, null, SaveUserElement.All));
			Assert.Contains(security.GetAllUsers(), u => u.UserSecurity.Name == "operator");
			Assert.True(LoggedOn("operator", "operator-pw").IsLogged);

			var role = new RoleEntity();
			role.UserSecurity.Name = "Operators";
			Assert.Equal(SaveDataRowResult.Created, security.SaveRole(role, null, SaveRoleElement.All));
			Assert.Equal(SaveDataRowResult.Updated, security.SaveRole(role, null, SaveRoleElement.All));
			Assert.Contains(security.GetRoles(), r => r.ID == role.ID && r.UserSecurity.Name == "Operators");
			Assert.True(security.DeleteRole(role));
			Assert.DoesNotContain(security.GetRoles(), r => r.ID == role.ID);

			Assert.True(security.DeleteUser(user));
			Assert.Throws<LicenseException>(() => LoggedOn("operator", "operator-pw"));
		}

		[Fact]
		public void AuthenticatorSecretMakesTheLogonAskForItsCode()
		{
			var facade = new TwoFactorFacade();
			string code = PasswordGenerator.GetOTP(Secret, 6);
			Assert.True(facade.Verify(new TwoFactorInfo { AuthenticationType = TwoFactorAuthenticationType.Google, Key = Secret, ValidationCode = code }, null));
			Assert.False(facade.Verify(new TwoFactorInfo { AuthenticationType = TwoFactorAuthenticationType.Google, Key = Secret, ValidationCode = code == "000000" ? "111111" : "000000" }, null));

			var user = new UserEntity();
			user.UserSecurity.Name = "second";
			LoggedOn().Security.SaveUser(user, false, "second-pw", null, null, SaveUserElement.All);
			var info = new TwoFactorInfo { AuthenticationType = TwoFactorAuthenticationType.Google, Key = Secret, AccountName = "second", IsConfigured = true };
			Assert.Equal(SaveResult.Success, LoggedOn("second", "second-pw").Client.ApplyTwoFactor(info).Result);

			Assert.Throws<DataSourceException>(() => LoggedOn("second", "second-pw", string.Empty));
			Assert.Throws<DataSourceException>(() => LoggedOn("second", "second-pw", "000001\n000002\n000003\n"));
			Assert.True(LoggedOn("second", "second-pw", PasswordGenerator.GetOTP(Secret, 6) + "\n").IsLogged);
			Assert.True(LoggedOn().IsLogged);
		}

		[Fact]
		public void ConsoleCommandLogsOnToTheServerUpToThePaidEditionCheck()
		{
			var entry = NewEntry(LoggedOn(), "console01");
			var dataSource = NewDataSource();
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);
			int logons = server.Calls.Count(call => call == "LoginToServer");

			var (_, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + entry.ID);

			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.Equal(logons + 1, server.Calls.Count(call => call == "LoginToServer"));
			Assert.True(dataSource.RequiresPaidEdition);
			Assert.False(ConnectionService2.AllConnections2.Any(c => c.ID == entry.ID), output);
		}
	}
}
