using System;
using System.IO;
using System.Reflection;
using App;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using VendorServices;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Power commands sent to a machine's Intel AMT web interface (its stand-in on 127.0.0.1:16992): refused in
	/// the free edition, and behind that check the digest-authenticated redirection messages.
	/// </summary>
	[Collection("Program")]
	public class IntelAmtTests
	{
		private const int AmtPort = 16992;
		private static readonly Type Helper = typeof(IntelAmtPowerHelper);

		public IntelAmtTests(ProgramFixture program)
		{
			program.Run("/bogus");
		}

		private static object Send(string method, params object[] arguments)
		{
			return Helper.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments);
		}

		private static object Endpoint(string password)
		{
			Type type = Helper.GetNestedType("AmtEndpoint", BindingFlags.NonPublic);
			return Activator.CreateInstance(type, "127.0.0.1", "admin", password, false);
		}

		[Fact]
		public void PowerCommandIsRefusedInTheFreeEdition()
		{
			using (var server = new AmtServer(AmtPort, "admin", "amt-pw"))
			{
				var output = new StringWriter();
				Console.SetOut(output);
				Console.SetError(output);
				var machine = new Connection { Name = "pc01", Host = "127.0.0.1" };
				machine.Intel.Username = "admin";
				machine.Intel.Password = "amt-pw";

				IntelAmtPowerHelper.SendPowerCommand(machine, PowerState.PowerOff, "power off");

				Assert.Contains(string.Format(Messages.TheIntelAMTIsOnlyAvailableInTheXEdition, LicenseManager.EnterpriseEditionName), output.ToString());
				Assert.Empty(server.Messages);
			}
		}

		[Fact]
		public void BootConfigurationAndPowerStateReachTheMachineWithItsAccount()
		{
			using (var server = new AmtServer(AmtPort, "admin", "amt-pw"))
			{
				object endpoint = Endpoint("amt-pw");
				Type option = Helper.GetNestedType("PowerOption", BindingFlags.NonPublic);

				Send("PostSetBootConfig", endpoint, Enum.Parse(option, "BootToBios"));
				Send("PostResponse", endpoint, "{\"powerstate\":" + (int)PowerState.Reset + "}");

				Assert.Contains("\"returntobios\":1", server.Messages[0]);
				Assert.Equal("{\"mode\":\"finaltransaction\"}", server.Messages[2]);
				Assert.Equal((int)PowerState.Reset, server.PowerState);

				Assert.Equal(string.Empty, Send("PostResponse", Endpoint("wrong"), "{\"powerstate\":" + (int)PowerState.PowerOff + "}"));
				Assert.Equal((int)PowerState.Reset, server.PowerState);
			}
		}
	}
}
