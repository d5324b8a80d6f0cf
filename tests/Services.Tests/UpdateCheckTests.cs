using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using App;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The update check against an appcast served on this machine.
	/// </summary>
	[Collection("Program")]
	public class UpdateCheckTests
	{
		private const string Appcast =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
			"<rss version=\"2.0\" xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\">\n" +
			"<channel><title>Remote Desktop Manager</title>{0}</channel></rss>";

		private const string Item =
			"<item><title>Version {0}</title><enclosure url=\"http://127.0.0.1/rdm-{0}.dmg\" sparkle:version=\"{0}\" type=\"application/octet-stream\"/></item>";

		private readonly ProgramFixture program;

		public UpdateCheckTests(ProgramFixture program)
		{
			this.program = program;
		}

		[Fact]
		public void NewerVersionInTheAppcastIsFound()
		{
			Assert.Equal("2018.3.0.0", AppHost.AppInfo.VersionString);
			Assert.True(CheckAgainst("2018.1.0.0", "2019.1.0.0"));
		}

		[Fact]
		public void NoNewerVersionInTheAppcast()
		{
			Assert.False(CheckAgainst("2017.4.0.0", "2018.3.0.0"));
		}

		private bool CheckAgainst(params string[] versions)
		{
			program.Run("/bogus");
			var items = new StringBuilder();
			foreach (string version in versions)
				items.AppendFormat(Item, version);
			byte[] feed = Encoding.UTF8.GetBytes(string.Format(Appcast, items));

			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				Task served = Task.Run(() =>
				{
					HttpListenerContext context = listener.GetContext();
					context.Response.ContentType = "application/rss+xml";
					context.Response.OutputStream.Write(feed, 0, feed.Length);
					context.Response.Close();
				});
				Environment.SetEnvironmentVariable("RDM_UPDATE_FEED_URL", "http://127.0.0.1:" + port + "/appcast.xml");
				try
				{
					bool newer = new MaintenanceFacade().IsMaintenanceNeeded();
					Assert.True(served.Wait(TimeSpan.FromSeconds(10)));
					return newer;
				}
				finally
				{
					Environment.SetEnvironmentVariable("RDM_UPDATE_FEED_URL", null);
				}
			}
		}
	}
}
