using System.Net;
using System.Net.Sockets;
using App;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// What the start registers and runs besides the command line: the profiler adapter, the current user's
	/// proxy, the entry action and the browser extension link.
	/// </summary>
	[Collection("Program")]
	public class StartServicesTests
	{
		private readonly ProgramFixture program;

		public StartServicesTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void ProfilerAdapterIsReachedThroughItsInterfaceAndRefusesInPlayerMode()
		{
			program.Run("/bogus");
			IProfilerService profiler = ConnectionTypeRegistry.Resolve<IProfilerService>();

			Assert.IsType<ProfilerService>(profiler);
			Assert.Equal(AppEnvironment.Version, profiler.Description);
			Assert.True(profiler.CanStartProfiling);
			AppHost.SessionState.IsPlayerMode = true;
			try
			{
				Assert.False(profiler.CanStartProfiling);
			}
			finally
			{
				AppHost.SessionState.IsPlayerMode = false;
			}
		}

		[Fact]
		public void BrowserLinkIsStartedByTheStartAndStoppedAtExitUnlessDisabled()
		{
			program.Run("/bogus");
			int port = FreePort();
			OptionManager.CurrentOption.HttpBrowserLinkerRDMPort = OptionManager.CurrentOption.HttpBrowserLinkerPVMPort = port;
			OptionManager.SaveOptions(true);
			AppEnvironment.InitialHttpBrowserLinkerPort = 0;

			program.Run("/bogus");

			Assert.Equal(port, AppEnvironment.InitialHttpBrowserLinkerPort);
			Assert.Equal(0, HttpLinkerStartup.Linker.Port);
			var probe = new TcpListener(IPAddress.Loopback, port);
			probe.Start();
			probe.Stop();

			OptionManager.CurrentOption.HttpBrowserLinkerRDMPort = OptionManager.CurrentOption.HttpBrowserLinkerPVMPort = FreePort();
			OptionManager.CurrentOption.DisableHttpLinker = true;
			OptionManager.SaveOptions(true);
			AppEnvironment.InitialHttpBrowserLinkerPort = 0;
			try
			{
				program.Run("/bogus");

				Assert.Equal(0, AppEnvironment.InitialHttpBrowserLinkerPort);
			}
			finally
			{
				OptionManager.CurrentOption.DisableHttpLinker = false;
				OptionManager.SaveOptions(true);
			}
		}

		[Fact]
		public void UserProxyAnswersTheUsersRightsAndTheEntryActionRuns()
		{
			program.Run("/bogus");
			IUserSession session = ConnectionTypeRegistry.Resolve<IUserSession>();
			var entry = new Connection { Name = "web", PrivateKeyConnectionID = System.Guid.NewGuid().ToString() };

			Assert.True(session.CanView);
			Assert.True(session.CanEdit);
			Assert.Equal("web", session.GetConnectionCopy(entry).Connection.Name);

			ConnectionTypeRegistry.Resolve<IConnectionAction>().ExecuteOnConnection(entry);

			Assert.Equal(string.Empty, entry.PrivateKeyConnectionID);
		}

		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
