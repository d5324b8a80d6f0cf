using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Dropbox.Api;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The Web URL, WebDAV and Dropbox data sources against local servers: an HTTP server hosted here, the WebDAV
	/// server named by RDM_TEST_WEBDAV (http://user:password@127.0.0.1:port/) and the Dropbox stand-in.
	/// </summary>
	[Collection("Program")]
	public class WebDataSourcesTests
	{
		private readonly ProgramFixture program;

		public WebDataSourcesTests(ProgramFixture program)
		{
			this.program = program;
		}

		private static Connection[] ThreeEntries(string prefix)
		{
			return Enumerable.Range(1, 3).Select(i => new Connection { Name = prefix + i, ConnectionType = ConnectionType.SSHShell, Host = prefix + i }).ToArray();
		}

		private static void AssertSameEntries(Connection[] expected, Connection[] actual)
		{
			Assert.Equal(expected.Select(c => c.ID + c.Name).OrderBy(s => s), actual.Select(c => c.ID + c.Name).OrderBy(s => s));
		}

		/// <summary>Serves a folder over HTTP on 127.0.0.1; files under /secure/ need basic authentication.</summary>
		private sealed class FolderServer : IDisposable
		{
			private readonly HttpListener listener = new HttpListener();

			public FolderServer(string user, string password)
			{
				Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rdm-web-" + Guid.NewGuid().ToString("N"))).FullName;
				var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
				probe.Stop();
				listener.Prefixes.Add(Address);
				listener.Start();
				string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
				new Thread(() =>
				{
					while (listener.IsListening)
					{
						HttpListenerContext context;
						try { context = listener.GetContext(); } catch (Exception) { return; }
						string file = Path.Combine(Folder, context.Request.Url.AbsolutePath.TrimStart('/'));
						if (context.Request.Url.AbsolutePath.StartsWith("/secure/") && context.Request.Headers["Authorization"] != expected)
						{
							context.Response.StatusCode = 401;
							context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"entries\"");
						}
						else if (!File.Exists(file))
						{
							context.Response.StatusCode = 404;
						}
						else
						{
							byte[] data = File.ReadAllBytes(file);
							context.Response.OutputStream.Write(data, 0, data.Length);
						}
						context.Response.Close();
					}
				}) { IsBackground = true }.Start();
			}

			public string Folder { get; }

			public string Address { get; }

			public void Write(string path, Connection[] entries)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, path)));
				File.WriteAllText(Path.Combine(Folder, path), ObjectSerializer.Serialize(entries));
			}

			public void Dispose()
			{
				listener.Close();
			}
		}

		[Fact]
		public void WebUrlReadsTheEntriesFileWithAndWithoutCredentialsAndRefreshes()
		{
			using (var server = new FolderServer("reader", "web-pw"))
			{
				Connection[] open = ThreeEntries("open"), secure = ThreeEntries("secure");
				server.Write("open/entries.json", open);
				server.Write("secure/entries.json", secure);
				var dataSource = new WebConnectionDataSource { FileName = server.Address + "secure/entries.json", UserName = "reader", Password = "web-pw" };

				AssertSameEntries(open, new WebConnectionDataSource { FileName = server.Address + "open/entries.json" }.LoadConnections());
				AssertSameEntries(secure, dataSource.LoadConnections());
				server.Write("secure/entries.json", secure.Take(2).ToArray());
				AssertSameEntries(secure.Take(2).ToArray(), dataSource.LoadConnections());
			}
		}

		[Fact]
		public void WebUrlReportsAMissingFileAndARefusedLogin()
		{
			using (var server = new FolderServer("reader", "web-pw"))
			{
				server.Write("secure/entries.json", ThreeEntries("secure"));

				var missing = Assert.Throws<DataSourceException>(() => new WebConnectionDataSource { FileName = server.Address + "open/none.json" }.LoadConnections());
				var refused = Assert.Throws<DataSourceException>(() => new WebConnectionDataSource { FileName = server.Address + "secure/entries.json", UserName = "reader", Password = "wrong" }.LoadConnections());

				Assert.Contains("404", missing.Message);
				Assert.Contains("401", refused.Message);
			}
		}

		/// <summary>Runs the console command on the data source; checks that it became current with the entries.</summary>
		private void AssertLoadedFromTheStart(DataSourceBase dataSource, Connection[] entries)
		{
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			var (_, output) = program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + Guid.NewGuid());

			Assert.Equal(dataSource.ID, ConnectionService2.CurrentDataSource.ID);
			Assert.All(entries, e => Assert.Contains(ConnectionService2.AllConnections2, c => c.ID == e.ID));
		}

		[Fact]
		public void ConsoleCommandLoadsTheWebUrlDataSource()
		{
			using (var server = new FolderServer("reader", "web-pw"))
			{
				Connection[] entries = ThreeEntries("console");
				server.Write("secure/entries.json", entries);

				AssertLoadedFromTheStart(new WebConnectionDataSource { Name = "Web", FileName = server.Address + "secure/entries.json", UserName = "reader", Password = "web-pw" }, entries);
			}
		}

		private static WebDavConnectionDataSource NewWebDav(string directory, string password = null)
		{
			string address = Environment.GetEnvironmentVariable("RDM_TEST_WEBDAV");
			if (string.IsNullOrEmpty(address)) return null;
			var uri = new Uri(address);
			string[] user = Uri.UnescapeDataString(uri.UserInfo).Split(':');
			return new WebDavConnectionDataSource { Name = "WebDAV", Host = uri.Host, Port = uri.Port, Username = user[0], Password = password ?? user[1], Directory = directory, FileName = "entries.xml" };
		}

		[Fact]
		public void WebDavSavesRemovesAndLoadsEntriesThroughANewDataSourceAndFromTheStart()
		{
			string directory = "rdm-" + Guid.NewGuid().ToString("N");
			var dataSource = NewWebDav(directory);
			if (dataSource == null) return;
			Connection[] entries = ThreeEntries("dav");

			Assert.True(dataSource.Connect());
			foreach (var entry in entries)
				Assert.Equal(true, dataSource.SaveConnection(entry));
			Assert.True(dataSource.RemoveConnection(entries[1]));
			AssertSameEntries(new[] { entries[0], entries[2] }, dataSource.LoadConnections());

			var other = NewWebDav(directory);
			Assert.True(other.Connect());
			AssertSameEntries(new[] { entries[0], entries[2] }, other.LoadConnections());
			AssertLoadedFromTheStart(NewWebDav(directory), new[] { entries[0], entries[2] });
		}

		[Fact]
		public void WebDavKeepsTheOtherWebEntriesWhenOneIsSaved()
		{
			var dataSource = NewWebDav("rdm-" + Guid.NewGuid().ToString("N"));
			if (dataSource == null) return;
			Connection[] sites = Enumerable.Range(1, 2).Select(i => new Connection { Name = "site" + i, ConnectionType = ConnectionType.WebBrowser, Host = "site" + i }).ToArray();

			Assert.True(dataSource.Connect());
			foreach (var site in sites)
				Assert.Equal(true, dataSource.SaveConnection(site));
			AssertSameEntries(sites, dataSource.LoadConnections());
		}

		[Fact]
		public void WebDavRefusesAWrongPassword()
		{
			var dataSource = NewWebDav("rdm", "wrong");
			if (dataSource == null) return;

			Assert.False(dataSource.Connect());
		}

		[Fact]
		public void DropboxLocalFolderSavesEntriesFromTheEntryServiceAndLoadsThem()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rdm-dropbox-" + Guid.NewGuid().ToString("N"), "RDM")).Parent.FullName;
			Connection[] entries = ThreeEntries("local");
			var dataSource = new DropBoxConnectionDataSource { Name = "Synced Dropbox", Mode = DropboxMode.Local, LocalPath = folder, Directory = "RDM", FileName = "connections.xml" };
			Assert.Equal(true, dataSource.AddConnection(entries[0]));
			AssertLoadedFromTheStart(dataSource, entries.Take(1).ToArray());

			Assert.True(ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, entries[1], ConnectionDataSourceDestination.Both));
			Assert.True(ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, entries[2], ConnectionDataSourceDestination.Both));

			AssertSameEntries(entries, new DropBoxConnectionDataSource { Mode = DropboxMode.Local, LocalPath = folder, Directory = "RDM", FileName = "connections.xml" }.GetConnections());
			Assert.Equal(false, new DropBoxConnectionDataSource { Mode = DropboxMode.Local, LocalPath = folder, Directory = "Missing", FileName = "connections.xml" }.AddConnection(entries[0]));
		}

		[Fact]
		public void DropboxFindsAnEntryWithoutDeletingIt()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rdm-dropbox-" + Guid.NewGuid().ToString("N"), "RDM")).Parent.FullName;
			Connection[] entries = ThreeEntries("kept");
			var dataSource = new DropBoxConnectionDataSource { Mode = DropboxMode.Local, LocalPath = folder, Directory = "RDM", FileName = "connections.xml" };
			foreach (var entry in entries)
				Assert.Equal(true, dataSource.AddConnection(entry));

			Assert.True(dataSource.ContainsConnection(entries[1]));
			AssertSameEntries(entries, dataSource.GetConnections());
		}

		[Fact]
		public void LinkOpensTheDropboxEntryInOfflineModeReadWrite()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rdm-dropbox-" + Guid.NewGuid().ToString("N"), "RDM")).Parent.FullName;
			string bin = program.ClientsOnPath("ssh");
			var dataSource = new DropBoxConnectionDataSource();
			dataSource.SetDefaults();
			dataSource.Mode = DropboxMode.Local;
			dataSource.LocalPath = folder;
			dataSource.Directory = "RDM";
			Assert.Equal(OfflineMode.ReadWrite, dataSource.OfflineMode);
			Connection[] entries = Enumerable.Range(1, 3).Select(i => new Connection { Name = "web0" + i, ConnectionType = ConnectionType.SSHShell, Host = "127.0.0.1", HostPort = 2200 + i, HostUserName = "alice" }).ToArray();
			foreach (Connection entry in entries)
				Assert.Equal(true, dataSource.SaveConnection(entry));
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);

			program.Run("rdmurl://open?DataSource=" + dataSource.ID + "&Session=" + entries[1].ID);

			Assert.Equal(new[] { "ssh -p 2202 alice@127.0.0.1" }, ProgramFixture.RecordedCalls(bin, 1));
		}

		[Fact]
		public void DropboxOnlineSavesAndLoadsEntriesThroughTheApiAndRefusesABadToken()
		{
			string folder = Path.Combine(Path.GetTempPath(), "rdm-dropbox-" + Guid.NewGuid().ToString("N"));
			using (var server = new Daldevel.DropboxServer.DropboxServer(folder, "good-token"))
			{
				DropboxClient.ApiBaseAddress = DropboxClient.ContentBaseAddress = server.BaseAddress;
				Connection[] entries = ThreeEntries("online");
				var dataSource = new DropBoxConnectionDataSource { Mode = DropboxMode.Online, Directory = "RDM", FileName = "connections.xml", UserToken = "good-token" };
				ConnectionService2.CurrentDataSource = dataSource;

				Assert.Empty(dataSource.GetConnections());
				foreach (var entry in entries)
					Assert.Equal(true, dataSource.AddConnection(entry));

				Assert.True(File.Exists(Path.Combine(folder, "rdm", "connections.xml")));
				AssertSameEntries(entries, new DropBoxConnectionDataSource { Mode = DropboxMode.Online, Directory = "RDM", FileName = "connections.xml", UserToken = "good-token" }.GetConnections());
				Assert.Throws<MaintenanceException>(() => new DropBoxConnectionDataSource { Mode = DropboxMode.Online, Directory = "RDM", FileName = "connections.xml", UserToken = "bad-token" }.GetConnections());
				AssertLoadedFromTheStart(new DropBoxConnectionDataSource { Name = "Dropbox", Mode = DropboxMode.Online, Directory = "RDM", FileName = "connections.xml", UserToken = "good-token" }, entries);
			}
		}
	}
}
