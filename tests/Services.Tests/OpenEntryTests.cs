using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Opening entries from the program's start: the client program (a recording script on PATH) gets the
	/// entry's host, port and user.
	/// </summary>
	[Collection("Program")]
	public class OpenEntryTests
	{
		private readonly ProgramFixture program;
		private readonly string bin, clientLog;

		public OpenEntryTests(ProgramFixture program)
		{
			this.program = program;
			bin = program.ClientsOnPath("ssh", "xfreerdp", "openvpn", "openconnect", "touch");
			clientLog = Path.Combine(bin, "clients.log");
		}

		private XmlConnectionDataSource SaveEntries(params Connection[] entries)
		{
			return program.SaveEntries(entries);
		}

		private string[] RecordedCalls(int count)
		{
			return ProgramFixture.RecordedCalls(bin, count);
		}

		private static Connection SshEntry(string name, int port)
		{
			return new Connection { Name = name, ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = port, HostUserName = "alice" };
		}

		[Fact]
		public void RdmUrlLinkOpensTheSshEntryAndLogsIt()
		{
			Connection entry = SshEntry("web01", 2222);
			XmlConnectionDataSource dataSource = SaveEntries(SshEntry("db01", 2201), entry, SshEntry("mail01", 2203));

			var (exitCode, _) = program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

			Assert.Equal(0, exitCode);
			Assert.Equal(new[] { "ssh -p 2222 alice@127.0.0.1" }, RecordedCalls(1));
			Assert.Contains("Open session: web01 127.0.0.1:2222 alice", File.ReadAllText(AppDirectories.SessionLogFilePath));
		}

		[Fact]
		public void QuickConnectTemplatesStartTheirClient()
		{
			XmlConnectionDataSource dataSource = SaveEntries();

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Template=SSH&Host=127.0.0.1&Port=2299&Username=carol");
			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Template=RDP&Host=127.0.0.1&Port=3391&Username=carol");

			Assert.Equal(new[] { "ssh -p 2299 carol@127.0.0.1", "xfreerdp /v:127.0.0.1:3391 /u:carol" }, RecordedCalls(2));
		}

		[Fact]
		public void SshEntryUnderEachNameOpensWithSsh()
		{
			string[] names = { "SSHShell", "SshShell", "Ssh", "SshConnection", "ExternalAppSSH" };
			Connection[] entries = names.Select((name, i) => new Connection { Name = name, ConnectionType = (ConnectionType)Enum.Parse(typeof(ConnectionType), name), Host = "127.0.0.1", HostPort = 2240 + i, HostUserName = "alice" }).ToArray();
			XmlConnectionDataSource dataSource = SaveEntries(entries);

			foreach (Connection entry in entries)
				program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

			Assert.Equal(entries.Select(e => "ssh -p " + e.HostPort + " alice@127.0.0.1"), RecordedCalls(entries.Length));
		}

		[Fact]
		public void AnyConnectVpnUnderEitherNameStartsBeforeTheClient()
		{
			Connection first = SshEntry("vpn01", 2250), second = SshEntry("vpn02", 2251);
			first.VPN.Application = VPNApplication.Anyconnect;
			second.VPN.Application = VPNApplication.CiscoAnyConnect;
			foreach (Connection entry in new[] { first, second })
			{
				entry.VPN.Enabled = true;
				entry.VPN.VPNName = "vpn.example.com";
			}
			XmlConnectionDataSource dataSource = SaveEntries(first, second);

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + first.ID);
			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + second.ID);

			Assert.Equal(new[] { "openconnect --user=alice vpn.example.com", "ssh -p 2250 alice@127.0.0.1", "openconnect --user=alice vpn.example.com", "ssh -p 2251 alice@127.0.0.1" }, RecordedCalls(4));
		}

		[Fact]
		public void LinkedCredentialAndKeyEntriesGiveTheUserAndTheKey()
		{
			var credential = new Connection { Name = "ops account", ConnectionType = ConnectionType.Credential };
			credential.Credentials.UserName = "ops";
			var key = new Connection { Name = "ops key", ConnectionType = ConnectionType.Credential };
			key.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
			CredentialHelper.SetPrivateKey(key, new DataPrivateKey { PrivateKeyData = "KEY" });
			Connection entry = SshEntry("log01", 2224);
			entry.HostUserName = string.Empty;
			entry.CredentialConnectionID = credential.ID.ToString();
			entry.PrivateKeyConnectionID = key.ID.ToString();
			XmlConnectionDataSource dataSource = SaveEntries(credential, key, entry);

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

			string keyFile = Path.Combine(Path.GetTempPath(), "key-" + entry.ID.ToString("N"));
			Assert.Equal(new[] { "ssh -i " + keyFile + " -p 2224 ops@127.0.0.1" }, RecordedCalls(1));
			Assert.Equal("KEY", File.ReadAllText(keyFile));
		}

		[Fact]
		public void RdpFileArgumentGivesItsHostAndPortToTheClient()
		{
			program.Run("/bogus");
			string file = Path.Combine(program.Home, "server.rdp");
			File.WriteAllText(file, "full address:s:127.0.0.1:3390\r\nusername:s:alice\r\n");

			var (exitCode, _) = program.Run(file);

			Assert.Equal(0, exitCode);
			Assert.Equal(new[] { "xfreerdp /v:127.0.0.1:3390 /u:alice" }, RecordedCalls(1));
		}

		[Fact]
		public void EventsRunAroundTheClientAndTheMacroIsTyped()
		{
			var entry = new Connection { Name = "desk01", ConnectionType = ConnectionType.RdpConnection, Host = "127.0.0.1", HostPort = 3390, HostUserName = "alice" };
			entry.Events.BeforeConnectionEvent = new ConnectionEvent { EventType = ConnectionEventType.ExecuteExternalCommandlet, CommandLine = "touch before", WaitForExit = true };
			entry.Events.AfterConnectionEvent = new ConnectionEvent { EventType = ConnectionEventType.ExecuteExternalCommandlet, CommandLine = "touch after", WaitForExit = true };
			entry.Events.BeforeConnectionPromptMessage = "Maintenance tonight";
			entry.Events.AfterConnectionTypingMacroEnabled = true;
			entry.Events.AfterConnectionTypingMacro = "ls{ENTER}";
			XmlConnectionDataSource dataSource = SaveEntries(entry);
			int posted = CoreGraphics.CGEvent.Posted.Length;
			TextWriter stderr = Console.Error;
			DebugLevel level = Daldevel.RemoteDesktopManager.Business.Logger.MinimumLevel;
			var log = new StringWriter();
			Console.SetError(log);
			Daldevel.RemoteDesktopManager.Business.Logger.MinimumLevel = DebugLevel.Debug;

			var (_, output) = program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

			Assert.Contains("Maintenance tonight", output);
			string[] calls = RecordedCalls(3);
			Assert.Equal("touch before", calls[0]);
			Assert.Contains("xfreerdp /v:127.0.0.1:3390 /u:alice", calls);
			Assert.Contains("touch after", calls);
			for (int i = 0; i < 50 && CoreGraphics.CGEvent.Posted.Length < posted + 6; i++)
				Thread.Sleep(100);
			Daldevel.RemoteDesktopManager.Business.Logger.MinimumLevel = level;
			Console.SetError(stderr);
			var keys = CoreGraphics.CGEvent.Posted.Skip(posted).Where(e => e.KeyDown).Select(e => e.GetUnicodeString() == string.Empty ? "#" + e.VirtualKey : e.GetUnicodeString());
			Assert.Equal(new[] { "l", "s", "#36" }, keys);
			Assert.DoesNotContain("Key: l", output + log);
		}

		[Fact]
		public void UnreachablePortIsReportedAfterTheWakeOnLanPacketAndNoClientStarts()
		{
			var closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			using (var wakeOnLan = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				Connection entry = SshEntry("nas01", port);
				entry.MetaInformation.MAC = "00:11:22:33:44:55";
				entry.WakeOnLANBroadcastIPAddress = "127.0.0.1";
				entry.WakeOnLANPort = ((IPEndPoint)wakeOnLan.Client.LocalEndPoint).Port;
				entry.Events.BeforeConnectionPowerOnMode = BeforeConnectionPowerOnMode.PowerOnAfterPromptMessage;
				entry.Events.BeforeConnectionWOLRetryCount = 0;
				entry.Events.BeforeConnectionWOLPortScanTimeout = 1;
				XmlConnectionDataSource dataSource = SaveEntries(entry);
				wakeOnLan.Client.ReceiveTimeout = 5000;

				var (_, output) = program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

				IPEndPoint from = null;
				byte[] packet = wakeOnLan.Receive(ref from);
				Assert.Equal(102, packet.Length);
				Assert.Equal(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 }, packet.Skip(96).ToArray());
				Assert.Contains(string.Format(Messages.TheHostIsUnreachableOnPortX, port), output);
				Thread.Sleep(500);
				Assert.False(File.Exists(clientLog));
			}
		}

		[Fact]
		public void AlternateHostThatAnswersIsOpened()
		{
			var closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			closed.Stop();
			var open = new TcpListener(IPAddress.Loopback, 0);
			open.Start();
			try
			{
				int openPort = ((IPEndPoint)open.LocalEndpoint).Port;
				Connection entry = SshEntry("app01", ((IPEndPoint)closed.LocalEndpoint).Port);
				entry.AlternateHostList = new[] { "127.0.0.1:" + openPort };
				entry.AlternateHostMode = AlternateHostMode.TryOriginalDefinedBeforeAndEvaluateFaster;
				XmlConnectionDataSource dataSource = SaveEntries(entry);

				program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

				Assert.Equal(new[] { "ssh -p " + openPort + " alice@127.0.0.1" }, RecordedCalls(1));
			}
			finally
			{
				open.Stop();
			}
		}

		[Fact]
		public void NetworkChecksAnswerForLocalListeners()
		{
			var listener = new HttpListener();
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			try
			{
				listener.BeginGetContext(r => { var context = listener.EndGetContext(r); context.Response.StatusCode = 200; context.Response.Close(); }, null);

				Assert.True(ConnectionChecker.TryTcpConnect("127.0.0.1", port, 2));
				Assert.True(ConnectionChecker.IsUrlReachable("http://127.0.0.1:" + port + "/"));
				Assert.Contains(IPAddress.Loopback, ConnectionChecker.ResolveHostAddresses("localhost", false));
			}
			finally
			{
				listener.Stop();
			}
			Assert.False(ConnectionChecker.TryTcpConnect("127.0.0.1", port, 2));
			Assert.False(ConnectionChecker.IsUrlReachable("http://127.0.0.1:" + port + "/"));
		}

		[Fact]
		public void VpnOfTheEntryStartsBeforeItsClientAndClosesWithTheSession()
		{
			Connection entry = SshEntry("intra01", 2222);
			entry.VPN.Enabled = true;
			entry.VPN.Application = VPNApplication.OpenVPN;
			entry.VPN.VPNName = "office.ovpn";
			XmlConnectionDataSource dataSource = SaveEntries(entry);
			Environment.SetEnvironmentVariable("RDM_CLIENT_WAIT", "60");
			TextReader stdin = Console.In;
			try
			{
				program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

				Assert.Equal(new[] { "openvpn --config office.ovpn", "ssh -p 2222 alice@127.0.0.1" }, RecordedCalls(2));
				Assert.True(OpenedConnectionTracker.IsConnectionOpen(entry) && VpnManager.CanDisconnect(entry));

				Assert.Equal(0, program.RunWithInput("y\n", "/closevpn", "/sessionId:" + entry.ID).ExitCode);

				// the confirmation comes when the closed session is seen, during the run or after it
				Console.SetIn(new StringReader("y\n"));
				for (int i = 0; i < 100 && VpnManager.CanDisconnect(entry); i++)
					Thread.Sleep(100);
				Assert.False(OpenedConnectionTracker.IsConnectionOpen(entry));
				Assert.False(VpnManager.CanDisconnect(entry));
			}
			finally
			{
				Console.SetIn(stdin);
				Environment.SetEnvironmentVariable("RDM_CLIENT_WAIT", null);
			}
		}
	}
}
