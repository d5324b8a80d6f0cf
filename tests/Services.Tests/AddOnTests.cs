using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using RemoteDesktopManager.AddOn.TheGreenBowVPNAddOn;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The add-ons the start registers: their catalog entries, and an entry whose VPN is an add-on's.
	/// </summary>
	[Collection("Program")]
	public class AddOnTests
	{
		private readonly ProgramFixture program;

		public AddOnTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
		}

		[Fact]
		public void EveryRegisteredAddOnIsInTheCatalog()
		{
			var addOns = ConnectionHandlerRegistry.Handlers.OfType<SessionConnection>().Select(h => Tuple.Create(h.SessionAddOn.AddOnID, h.SessionAddOn.Name))
				.Concat(VpnManager.Handlers.OfType<AddOnConnection>().Select(h => Tuple.Create(new Guid(h.ApplicationSubType), h.AddOn.Name))).ToArray();

			Assert.Contains(addOns, a => a.Item2 == "NoMachine");
			Assert.Contains(addOns, a => a.Item2 == "TheGreenBow VPN");
			foreach (var addOn in addOns)
			{
				Assert.Equal(addOn.Item2, AddOnRegistry2.ResolveAddOnName(addOn.Item1));
				Assert.Equal(addOn.Item1, AddOnRegistry2.FindAddOnById(addOn.Item1).AddOnID);
			}
		}

		[Fact]
		public void LinkOpensTheAddOnVpnBeforeTheEntry()
		{
			string bin = Path.Combine(program.Home, "bin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(bin);
			foreach (string name in new[] { "vpnconf", "ssh" })
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientPrograms", "client.sh"), Path.Combine(bin, name));
				Process.Start("chmod", "+x " + Path.Combine(bin, name)).WaitForExit();
			}
			string clientLog = Path.Combine(bin, "clients.log");
			Environment.SetEnvironmentVariable("RDM_CLIENT_LOG", clientLog);
			Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			var addOn = new TheGreenBowVPNAddOn();
			var entry = new Connection { Name = "intra02", ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = 2222, HostUserName = "alice" };
			entry.VPN.Enabled = true;
			entry.VPN.Application = VPNApplication.AddOn;
			entry.VPN.ApplicationSubType = addOn.AddOnID.ToString();
			entry.AddOn.Properties = addOn.SetHost(null, "office");
			var dataSource = new XmlConnectionDataSource { Name = "Servers", FileName = Path.Combine(program.Home, Guid.NewGuid() + ".xml") };
			Assert.NotNull(dataSource.SaveConnection(entry));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

			for (int i = 0; i < 100 && (!File.Exists(clientLog) || File.ReadAllLines(clientLog).Length < 2); i++)
				Thread.Sleep(100);
			Assert.Equal(new[] { "vpnconf /open:office", "ssh -p 2222 alice@127.0.0.1" }, File.ReadAllLines(clientLog));
		}
	}
}
