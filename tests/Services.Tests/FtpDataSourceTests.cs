using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using App;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The FTP/FTPS and SFTP data sources and the program's FTP and SFTP sessions, against the servers named by
	/// RDM_TEST_FTP and RDM_TEST_SFTP.
	/// </summary>
	[Collection("Program")]
	public class FtpDataSourceTests
	{
		private static readonly string[] Names = { "web01", "db01", "backup01" };
		private readonly ProgramFixture program;

		public FtpDataSourceTests(ProgramFixture program)
		{
			this.program = program;
		}

		private static DbConnectionStringBuilder Server(string variable)
		{
			string value = Environment.GetEnvironmentVariable(variable);
			return string.IsNullOrEmpty(value) ? null : new DbConnectionStringBuilder { ConnectionString = value };
		}

		private static FtpConnection Settings(DbConnectionStringBuilder server)
		{
			return new FtpConnection { Host = (string)server["Host"], Port = int.Parse((string)server["Port"]), UserName = (string)server["User"], Password = (string)server["Password"] };
		}

		private static string NewFileName()
		{
			return Guid.NewGuid().ToString("N") + ".rdm";
		}

		/// <summary>
		/// Opens an SFTP session to the server under the name <paramref name="host"/>, answering the program's question on
		/// its host key with <paramref name="answer"/>; a key trusted once is kept for the run.
		/// </summary>
		private static bool ConnectsAs(DbConnectionStringBuilder server, string host, string answer)
		{
			var settings = Settings(server);
			settings.Host = host;
			TextReader stdin = Console.In;
			Console.SetIn(new StringReader(answer));
			bool connected = SftpHelper.EnsureConnected(settings, null) != null;
			Console.SetIn(stdin);
			return connected;
		}

		private static SFTPConnectionDataSource NewSftp(DbConnectionStringBuilder server)
		{
			Assert.True(ConnectsAs(server, (string)server["Host"], "y\n"));
			var dataSource = new SFTPConnectionDataSource { Name = "SFTP", Filename = NewFileName(), FtpConnection = Settings(server) };
			dataSource.Password = (string)server["Password"];
			return dataSource;
		}

		private static void Trust(string certificateFile, bool trusted)
		{
			using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadWrite);
				var certificate = new X509Certificate2(certificateFile);
				if (trusted) store.Add(certificate); else store.Remove(certificate);
			}
		}

		/// <summary>Saves three entries, then loads them through a new data source of the same settings.</summary>
		private static T SavesThreeEntriesThatACopyLoads<T>(T dataSource) where T : DataSourceBase3, new()
		{
			Assert.True(dataSource.Connect());
			foreach (string name in Names)
			{
				Assert.Equal(true, dataSource.SaveConnections(new Connection { Name = name, Host = name + ".example.lan", ConnectionType = ConnectionType.SSHShell }));
			}
			var copy = new T();
			dataSource.CopyTo(copy);
			Assert.True(copy.Connect());
			Assert.Equal(Names.OrderBy(n => n), copy.GetConnections().Select(c => c.Name).OrderBy(n => n));
			return copy;
		}

		[Fact]
		public void FtpsDataSourceKeepsItsEntriesOnTheServerAndSeesChanges()
		{
			var server = Server("RDM_TEST_FTP");
			if (server == null) return;
			string log = Path.Combine(program.Home, "ftp.log");
			var dataSource = new FtpConnectionDataSource { Name = "FTP", Filename = NewFileName(), FtpConnection = Settings(server) };
			dataSource.FtpConnection.CommandReplyLogEnabled = true;
			dataSource.FtpConnection.LogPath = log;
			Trust((string)server["Certificate"], true);
			try
			{
				var copy = SavesThreeEntriesThatACopyLoads(dataSource);

				copy.SaveConnections(new Connection { Name = "web02", ConnectionType = ConnectionType.SSHShell });
				Assert.Contains(dataSource.GetConnections(), c => c.Name == "web02");
				Assert.Contains("Connecting to ftps://", File.ReadAllText(log));
			}
			finally
			{
				Trust((string)server["Certificate"], false);
			}
		}

		[Fact]
		public void FtpSessionLogsInWithOrWithoutTlsAndReportsRefusals()
		{
			var server = Server("RDM_TEST_FTP");
			if (server == null) return;
			var plain = Settings(server);
			var ftp = FtpConnector.EnsureConnected(plain, null);
			Assert.True(ftp.IsAuthenticated);
			Assert.True(FtpConnector.UploadFile(new MemoryStream(new byte[] { 1, 2, 3 }), "plain.bin", ftp));
			Assert.Equal(new byte[] { 1, 2, 3 }, FtpConnector.DownloadFile("plain.bin", ftp).ToArray());
			ftp.Dispose();

			var wrongPassword = Settings(server);
			wrongPassword.Password = "not-the-password";
			Assert.Null(FtpConnector.EnsureConnected(wrongPassword, null));
			var noServer = Settings(server);
			noServer.Port = 1;
			Assert.Null(FtpConnector.EnsureConnected(noServer, null));
			var untrusted = Settings(server);
			untrusted.SecurityType = FtpSecurityType.Explicit;
			Assert.Null(FtpConnector.EnsureConnected(untrusted, null));
		}

		[Fact]
		public void SftpDataSourceKeepsItsEntriesOnTheServerWithAPasswordOrAKey()
		{
			var server = Server("RDM_TEST_SFTP");
			if (server == null) return;
			SavesThreeEntriesThatACopyLoads(NewSftp(server));

			var withKey = NewSftp(server);
			withKey.Password = null;
			withKey.FtpConnection.UseFtpOverSsh = true;
			withKey.FtpConnection.PrivateKeyType = PrivateKeyType.File;
			withKey.FtpConnection.PrivateKeyFileName = (string)server["Key"];
			SavesThreeEntriesThatACopyLoads(withKey);
		}

		[Fact]
		public void SftpSessionHandsTheHostKeyOnAndReportsRefusals()
		{
			var server = Server("RDM_TEST_SFTP");
			if (server == null) return;
			Assert.False(ConnectsAs(server, "localhost", string.Empty));
			Assert.True(ConnectsAs(server, "localhost", "y\n"));
			Assert.True(ConnectsAs(server, (string)server["Host"], "y\n"));
			string fingerprint = null;
			var connected = new ManualResetEventSlim();
			var client = new SftpClient { Host = (string)server["Host"], Port = int.Parse((string)server["Port"]), User = (string)server["User"], Password = FrameworkExtensions.ToSecureText((string)server["Password"]) };
			client.OnAuthenticationRequested += (sender, code, key) => { fingerprint = key; return SshServerAuthenticationResponse.KeyAcceptedOnce; };
			client.OnConnect += (sender, e) => connected.Set();
			client.ConnectAsync();
			Assert.True(connected.Wait(30000));
			byte[] hostKey = Convert.FromBase64String(File.ReadAllText((string)server["HostKey"]).Split(' ')[1]);
			Assert.Equal(string.Join(":", MD5.Create().ComputeHash(hostKey).Select(b => b.ToString("x2"))), fingerprint);

			var wrongPassword = Settings(server);
			wrongPassword.Password = "not-the-password";
			Assert.Null(SftpHelper.EnsureConnected(wrongPassword, null));
			var noServer = Settings(server);
			noServer.Port = 1;
			Assert.Null(SftpHelper.EnsureConnected(noServer, null));
		}

		[Fact]
		public void ConsoleCommandLoadsTheEntriesOfAnSftpDataSource()
		{
			var server = Server("RDM_TEST_SFTP");
			if (server == null) return;
			var dataSource = NewSftp(server);
			Assert.True(dataSource.Connect());
			var entry = new Connection { Name = "console01", ConnectionType = ConnectionType.SSHShell, Host = "console01" };
			dataSource.SaveConnection(entry);
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (_, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + entry.ID);

			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.True(ConnectionService2.AllConnections2.Any(c => c.ID == entry.ID && c.Name == "console01"), output);
		}
	}
}
