using System;
using System.IO;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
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
			string bin = program.ClientsOnPath("vpnconf", "ssh");
			var addOn = new TheGreenBowVPNAddOn();
			var entry = new Connection { Name = "vpnaddon01", ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = 2222, HostUserName = "alice" };
			entry.VPN.Enabled = true;
			entry.VPN.Application = VPNApplication.AddOn;
			entry.VPN.ApplicationSubType = addOn.AddOnID.ToString();
			entry.AddOn.Properties = addOn.SetHost(null, "office");
			var dataSource = program.SaveEntries(entry);

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entry.ID);

			Assert.Equal(new[] { "vpnconf /open:office", "ssh -p 2222 alice@127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 2));
		}

		[Fact]
		public void LinkOpensTheNetworkManagerAndVascoVpnsBeforeTheEntry()
		{
			string bin = program.ClientsOnPath("nmcli", "openconnect", "ssh");
			var nm = new Connection { Name = "vpnnm01", ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = 2222, HostUserName = "alice" };
			var vasco = new Connection { Name = "vpnvasco01", ConnectionType = ConnectionType.SshShell, Host = "127.0.0.1", HostPort = 2222, HostUserName = "alice" };
			foreach (var (entry, kind, name) in new[] { (nm, (VpnApplicationDescriptor)new VPNAddOnElementRasDialer(), "office-nm"), (vasco, new VPNAddOnElementVasco(), "vpn.example.com") })
			{
				entry.VPN.Enabled = true;
				entry.VPN.Application = kind.Application;
				entry.VPN.ApplicationSubType = kind.ApplicationSubType;
				entry.VPN.VPNName = name;
			}
			var dataSource = program.SaveEntries(nm, vasco);

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + nm.ID);
			Assert.Equal(new[] { "nmcli connection up id office-nm", "ssh -p 2222 alice@127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 2));
			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + vasco.ID);
			Assert.Equal(new[] { "openconnect --user=alice vpn.example.com", "ssh -p 2222 alice@127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 4).Skip(2));
		}
	}
}
