using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using CoreGraphics;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The program's start and its console command line.
	/// </summary>
	[Collection("Program")]
	public class StartTests
	{
		private readonly ProgramFixture program;

		public StartTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void ConsoleSwitchPrintsHeaderAndItsResult()
		{
			var (exitCode, output) = program.Run("/sessionId:" + Guid.NewGuid(), "/enterpriseDataSourceId:" + Guid.NewGuid());

			Assert.Contains("Remote Desktop Manager", output);
			Assert.Contains("Daldevel. All rights reserved.", output);
			Assert.Contains(Messages.ConsoleManagerDataSourceNotFound, output);
			Assert.Equal(-1, exitCode);
		}

		[Fact]
		public void RdmUrlArgumentOpensItsDataSourceThroughTheQuickConnect()
		{
			program.Run("/bogus");
			var dataSource = new XmlConnectionDataSource { Name = "Url", FileName = Path.Combine(program.Home, "url.xml") };
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, _) = program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + Guid.NewGuid() + "&Host=server01");

			Assert.Equal(0, exitCode);
			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.Equal(Guid.Empty, QuickConnect.DataSourceID);
		}

		[Fact]
		public void UnknownSwitchShowsTheHelp()
		{
			var (exitCode, output) = program.Run("/bogus", "/filter:x");

			Assert.Contains("/bogus", output);
			Assert.Contains("/enterpriseDataSourceId", output);
			Assert.Equal(0, exitCode);
		}

		[Fact]
		public void InvalidDataSourceIdIsRefused()
		{
			var (exitCode, output) = program.Run("/enterpriseDataSourceId:not-a-guid", "/sessionId:" + Guid.NewGuid());

			Assert.Contains(Messages.ConsoleManagerInvalidDataSourceId, output);
			Assert.Equal(-1, exitCode);
		}

		[Fact]
		public void NewPasswordIsRefusedWithoutAPaidLicence()
		{
			program.Run("/bogus");
			var dataSource = new XmlConnectionDataSource { Name = "Entries", FileName = Path.Combine(program.Home, "entries.xml") };
			var entry = new Connection { Name = "server01", ConnectionType = ConnectionType.SSHShell, Host = "server01" };
			Assert.NotNull(dataSource.SaveConnection(entry));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (exitCode, output) = program.Run("/newPassword:secret", "/sessionId:" + entry.ID, "/enterpriseDataSourceId:" + dataSource.ID);

			Assert.Contains(Messages.ConsoleManagerEnterpriseOnly, output);
			Assert.Equal(-1, exitCode);
		}

		[Fact]
		public void LinkRunEndsOnceItsTypingMacroIsTyped()
		{
			program.ClientsOnPath("xfreerdp");
			var entry = new Connection { Name = "desk02", ConnectionType = ConnectionType.RdpConnection, Host = "127.0.0.1", HostUserName = "alice" };
			entry.Events.AfterConnectionTypingMacroEnabled = true;
			entry.Events.AfterConnectionTypingMacro = "ok{ENTER}";
			XmlConnectionDataSource dataSource = program.SaveEntries(entry);
			int posted = CGEvent.Posted.Length;

			program.Run(Link(dataSource, entry));

			var keys = CGEvent.Posted.Skip(posted).Where(e => e.KeyDown).Select(e => e.GetUnicodeString() == string.Empty ? "#" + e.VirtualKey : e.GetUnicodeString());
			Assert.Equal(new[] { "o", "k", "#36" }, keys);
		}

		[Fact]
		public void NoInputAnswersNoAndTheEntryOfAVpnThatFailsStaysClosed()
		{
			string bin = program.ClientsOnPath("ssh");
			var entry = new Connection { Name = "intra02", ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = 2222, HostUserName = "alice" };
			entry.VPN.Enabled = true;
			entry.VPN.Application = VPNApplication.OpenVPN;
			entry.VPN.VPNName = "office.ovpn";
			XmlConnectionDataSource dataSource = program.SaveEntries(entry);
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", bin);
			try
			{
				Assert.Contains(Messages.UnableToOpenVPNContinue, program.Run(Link(dataSource, entry)).Output);
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
			Assert.False(File.Exists(AppDirectories.SessionLogFilePath) && File.ReadAllText(AppDirectories.SessionLogFilePath).Contains("Open session: intra02"));
		}

		[Fact]
		public void VpnPingModeOpensTheVpnOnlyForAHostThatDoesNotAnswer()
		{
			string bin = program.ClientsOnPath("nxplayer", "openvpn");
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Ping"));
			Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			Connection[] entries = { new Connection { Host = "127.0.0.1" }, new Connection { Host = "127.0.0.2" } };
			foreach (Connection entry in entries)
			{
				entry.Name = entry.Host;
				entry.ConnectionType = ConnectionType.NoMachineConnection;
				entry.HostUserName = "alice";
				entry.VPN.Application = VPNApplication.OpenVPN;
				entry.VPN.VPNName = "office.ovpn";
				entry.VPN.Mode = VPNMode.Ping;
			}
			XmlConnectionDataSource dataSource = program.SaveEntries(entries);

			program.Run(Link(dataSource, entries[0]));
			Assert.Equal(new[] { "nxplayer --session 127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 1));

			// 127.0.0.2 doesn't answer in a network of its own where the loopback is 127.0.0.1 alone.
			string options = Path.GetDirectoryName(AppDirectories.SessionLogFilePath), script = Path.Combine(bin, "unanswered.sh");
			Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(options), "Services"));
			foreach (string file in Directory.GetFiles(options))
				File.Copy(file, Path.Combine(Path.GetDirectoryName(options), "Services", Path.GetFileName(file)), true);
			File.WriteAllText(script, "ip link set lo up && ip addr del 127.0.0.1/8 dev lo && ip addr add 127.0.0.1/32 dev lo && exec mono \"$1\" \"$2\" </dev/null >/dev/null 2>&1\n");
			Process.Start(new ProcessStartInfo("unshare", "-rn sh \"" + script + "\" \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Services.exe") + "\" \"" + Link(dataSource, entries[1]) + "\"") { UseShellExecute = false }).WaitForExit(60000);
			Assert.Equal(new[] { "openvpn --config office.ovpn", "nxplayer --session 127.0.0.2" }, ProgramFixture.RecordedCalls(bin, 3).Skip(1));
		}

		private static string Link(DataSourceBase dataSource, Connection entry)
		{
			return "rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID;
		}
	}
}
