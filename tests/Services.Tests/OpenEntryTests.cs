using System;
using System.Diagnostics;
using System.IO;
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
		private readonly string clientLog;

		public OpenEntryTests(ProgramFixture program)
		{
			this.program = program;
			string bin = Path.Combine(program.Home, "bin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(bin);
			string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientPrograms", "client.sh");
			foreach (string name in new[] { "ssh", "xfreerdp", "openvpn", "touch" })
			{
				File.Copy(script, Path.Combine(bin, name));
				Process.Start("chmod", "+x " + Path.Combine(bin, name)).WaitForExit();
			}
			clientLog = Path.Combine(bin, "clients.log");
			Environment.SetEnvironmentVariable("RDM_CLIENT_LOG", clientLog);
			Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		}

		private XmlConnectionDataSource SaveEntries(params Connection[] entries)
		{
			program.Run("/bogus");
			var dataSource = new XmlConnectionDataSource { Name = "Servers", FileName = Path.Combine(program.Home, Guid.NewGuid() + ".xml") };
			foreach (Connection entry in entries)
				Assert.NotNull(dataSource.SaveConnection(entry));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);
			return dataSource;
		}

		private string[] RecordedCalls(int count)
		{
			for (int i = 0; i < 100 && (!File.Exists(clientLog) || File.ReadAllLines(clientLog).Length < count); i++)
				Thread.Sleep(100);
			return File.Exists(clientLog) ? File.ReadAllLines(clientLog) : new string[0];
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

			var (exitCode, output) = program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

			Assert.Equal(0, exitCode);
			Assert.Equal(new[] { "ssh -p 2222 alice@127.0.0.1" }, RecordedCalls(1));
			Assert.Contains("Open session: web01 127.0.0.1:2222 alice", File.ReadAllText(AppDirectories.SessionLogFilePath));
		}
	}
}
