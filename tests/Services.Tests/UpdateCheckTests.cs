using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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

		[Fact]
		public void ForceUpdateTellsOfANewerVersionOrThatTheProgramIsUpToDate()
		{
			string services = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Services.exe");
			Func<string> forceUpdate = () =>
			{
				var start = new ProcessStartInfo("mono", "\"" + services + "\" /forceupdate") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
				using (Process process = Process.Start(start))
				{
					process.StandardInput.Close();
					return process.StandardOutput.ReadToEnd();
				}
			};

			Assert.Contains("Services 2019.1.0.0 is now available - you have 2018.3.0.0.", WithAppcast(forceUpdate, "2018.1.0.0", "2019.1.0.0"));
			Assert.Contains("You're up-to-date! Services 2018.3.0.0 is currently the newest version available.", WithAppcast(forceUpdate, "2017.4.0.0", "2018.3.0.0"));
		}

		private bool CheckAgainst(params string[] versions)
		{
			program.Run("/bogus");
			return WithAppcast(() => new MaintenanceFacade().IsMaintenanceNeeded(), versions);
		}

		/// <summary>Serves an appcast of the given versions at RDM_UPDATE_FEED_URL while the check runs.</summary>
		private static T WithAppcast<T>(Func<T> check, params string[] versions)
		{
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
				int served = 0;
				Task.Run(() =>
				{
					while (listener.IsListening)
					{
						HttpListenerContext context = listener.GetContext();
						Interlocked.Increment(ref served);
						context.Response.ContentType = "application/rss+xml";
						context.Response.OutputStream.Write(feed, 0, feed.Length);
						context.Response.Close();
					}
				});
				Environment.SetEnvironmentVariable("RDM_UPDATE_FEED_URL", "http://127.0.0.1:" + port + "/appcast.xml");
				try
				{
					T result = check();
					Assert.True(served > 0);
					return result;
				}
				finally
				{
					Environment.SetEnvironmentVariable("RDM_UPDATE_FEED_URL", null);
				}
			}
		}
	}
}
