using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using Ionic.Zip;
using RemoteDesktopManager.AddOn.OpenVPNAddOn;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Entry files and formats: .rdm files, exports, .rdp files, imports, data-source definitions, OpenVPN and RTF.
	/// </summary>
	[Collection("Program")]
	public class EntryFilesTests
	{
		private readonly ProgramFixture program;

		public EntryFilesTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
			ConnectionService2.CurrentDataSource = new XmlConnectionDataSource { Name = "Entries", FileName = NewPath(".xml") };
		}

		private string NewPath(string extension)
		{
			return Path.Combine(program.Home, Guid.NewGuid().ToString("N") + extension);
		}

		private static Connection Entry(string name, string host)
		{
			return new Connection { Name = name, ConnectionType = ConnectionType.SSHShell, Host = host, Group = "Servers" };
		}

		private static T WithInput<T>(string input, Func<T> action)
		{
			TextReader stdin = Console.In;
			Console.SetIn(new StringReader(input));
			try
			{
				return action();
			}
			finally
			{
				Console.SetIn(stdin);
			}
		}

		[Fact]
		public void RdmFileRoundTripsPlain()
		{
			string path = NewPath(".rdm");
			ConnectionFileIO.SaveConnectionsFile(path, new[] { Entry("web01", "web01.example.com") }, true, false, false);

			Connection[] loaded = ConnectionFileIO.LoadConnectionsFromFile(path);

			Assert.Equal("web01.example.com", Assert.Single(loaded).Host);
		}

		[Fact]
		public void RdmFileWithMasterKeyAsksForTheKeyAndRefusesAWrongOne()
		{
			string path = NewPath(".rdm");
			ConnectionFileIO.SaveConnectionsFile(path, new[] { Entry("db01", "db01.example.com") }, true, false, false, StringUtils.ToSecureString("s3cret"));
			Assert.DoesNotContain("db01.example.com", File.ReadAllText(path));

			Connection[] loaded = WithInput("s3cret\n", () => ConnectionFileIO.LoadConnectionsFromFile(path));
			Assert.Equal("db01.example.com", Assert.Single(loaded).Host);

			Assert.Null(WithInput("bad1\nbad2\nbad3\nbad4\n", () => ConnectionFileIO.UnlockEncryptedContent(File.ReadAllText(path))));
		}

		[Fact]
		public void RdmFileOnTheCommandLineIsOpened()
		{
			string path = NewPath(".rdm");
			var entry = new Connection { Name = "desk01", ConnectionType = ConnectionType.RemoteDesktop, Host = "desk01", OpenEmbedded = true };
			ConnectionFileIO.SaveConnectionsFile(path, new[] { entry }, true, false, false);
			program.Run("/bogus");
			QuickConnect.Connection = null;

			Assert.Null(CommandLineHandler.RunCommandLine(new[] { path }));
			Assert.Equal(entry.ID, QuickConnect.Connection.ID);
			QuickConnect.Connection = null;
		}

		[Fact]
		public void RdmFileWithoutAnOpenableEntryIsRefused()
		{
			string path = NewPath(".rdm");
			var credentials = new[] { new Connection { Name = "ops", ConnectionType = ConnectionType.Credential }, new Connection { Name = "dba", ConnectionType = ConnectionType.Credential } };
			ConnectionFileIO.SaveConnectionsFile(path, credentials, true, false, false);

			Assert.Equal(-1, CommandLineHandler.RunCommandLine(new[] { path }));
		}

		[Fact]
		public void CsvExportIsAPasswordProtectedZip()
		{
			string path = NewPath(".zip");
			var note = new Connection { Name = "site", ConnectionType = ConnectionType.DataEntry };
			note.DataEntry.Url = "https://intranet.example.com";
			note.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo { DataEntryConnectionType = DataEntryConnectionType.UrlLink });

			ConnectionFileIO.ExportEncryptedDataSource(new[] { Entry("web01", "web01.example.com"), note }, path, "zip-pass");

			string[] lines = ReadZip(path, "zip-pass").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			int urlColumn = Array.IndexOf(ParseCsv(lines[0]), StringTable.DecodeString(971788));
			Assert.Contains("web01", lines[1]);
			Assert.Equal("https://intranet.example.com", ParseCsv(lines[2])[urlColumn]);
			Assert.Throws<BadPasswordException>(() => ReadZip(path, "wrong"));
		}

		[Fact]
		public void XmlExportIsAPasswordProtectedZip()
		{
			string path = NewPath(".zip");

			ConnectionFileIO.SaveXmlConnections(new[] { Entry("web02", "web02.example.com") }, path, "zip-pass");

			string xml = ReadZip(path, "zip-pass");
			Assert.StartsWith("<?xml", xml);
			Assert.Contains("<Name>web02</Name>", xml);
		}

		[Fact]
		public void HtmlExportIsEncryptedWithThePassword()
		{
			string path = NewPath(".html");

			var entry = new Connection { Name = "web03", ConnectionType = ConnectionType.RemoteDesktop, Host = "web03.example.com", Url = "web03.example.com" };
			ConnectionFileIO.SaveEncryptedConnections(new[] { entry }, path, "html-pass");

			string page = File.ReadAllText(path);
			Assert.DoesNotContain("web03.example.com", page);
			string cipher = Regex.Match(page, "<div class=\"encrypted\" id=\"[^\"]+\" data-cipher=\"aes\">([^<]+)</div>").Groups[1].Value;
			Assert.Contains("web03.example.com", DecryptGibberish(cipher, "html-pass"));
		}

		[Fact]
		public void HostListIsExportedSimpleAndExtended()
		{
			string simple = NewPath(".csv"), extended = NewPath(".csv");
			var entries = new[] { Entry("web04", "web04.example.com"), new Connection { Name = "folder", ConnectionType = ConnectionType.Group } };
			entries[0].HostPort = 2222;

			ConnectionFileIO.ExportHostList(simple, entries, false);
			ConnectionFileIO.ExportHostList(extended, entries, true);

			Assert.Equal(new[] { "web04.example.com" }, File.ReadAllLines(simple));
			string[] lines = File.ReadAllLines(extended);
			Assert.Equal(2, lines.Length);
			Assert.Equal(new[] { "web04.example.com", "2222", "", "web04", "Servers" }, ParseCsv(lines[1]).Take(5));
		}

		[Fact]
		public void HostListWithDetailsIsExportedOnTheLocalDataSource()
		{
			// the local SQLite data source has no security groups: its database is not even opened
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			ConnectionService2.CurrentDataSource = new SQLiteConnectionDataSource { Name = LabelSource.gbLocalDataSource, Database = NewPath(".rdd") };
			string path = NewPath(".csv");

			ConnectionFileIO.ExportHostList(path, new[] { Entry("web02", "127.0.0.1") }, true);

			Assert.Equal(new[] { "127.0.0.1", "", "", "web02", "Servers", "" }, ParseCsv(File.ReadAllLines(path)[1]));
		}

		[Fact]
		public void HtmlReportListsTheEntries()
		{
			IReportExporter exporter = new ReportExporter();

			string html = exporter.ExportConnections(new List<Connection> { Entry("web05", "web05.example.com") }, "Inventory", new HtmlExportOptions());

			Assert.Contains("<html", html);
			Assert.Contains("Inventory", html);
			Assert.Contains("<span class=\"Name\">web05</span>", html);
		}

		[Fact]
		public void RdpFileRoundTrips()
		{
			string path = NewPath(".rdp");
			var entry = new Connection { Name = "rdp01", ConnectionType = ConnectionType.RemoteDesktop, Url = "rdp01.example.com", ScreenSize = ScreenSize.Screen1280 };

			new ConnectionFacade().OpenConnection(entry, path, OpenConnectionMode.Default);
			Assert.Contains("desktopwidth:i:1280", File.ReadAllText(path, Encoding.Unicode));

			var parsed = new Connection { ConnectionType = ConnectionType.RemoteDesktop };
			Assert.True(ConnectionFileIO.ParseRdpFile(parsed, path));
			Assert.Equal("rdp01.example.com", parsed.Url);
			Assert.Equal(ScreenSize.Screen1280, parsed.ScreenSize);

			QuickConnect.Connection = null;
			Assert.Null(CommandLineHandler.RunCommandLine(new[] { path }));
			Assert.Equal("rdp01.example.com", QuickConnect.Connection.Url);
		}

		[Fact]
		public void ImportHandlesADuplicateAndSavesToTheDataSource()
		{
			var dataSource = new XmlConnectionDataSource { Name = "Import", FileName = NewPath(".xml") };
			ConnectionService2.CurrentDataSource = dataSource;
			var existing = Entry("app01", "app01.example.com");
			dataSource.SaveConnection(existing);
			Assert.True(ConnectionService2.SyncDataSource(dataSource));

			var copy = existing.GeneralCloneConnection(true);
			copy.ID = existing.ID;
			var database = new Connection { Name = "db01", ConnectionType = ConnectionType.Credential };
			database.Credentials.CredentialType = CredentialResolverConnectionType.ConnectionString;
			database.Credentials.ConnectionString = "Server=db01";
			ConnectionQueryResult result = WithInput("3\n", () => ConnectionFileIO.PrepareConnectionsForImport("Imported", new[] { copy, Entry("app02", "app02.example.com"), database }));

			Assert.Equal(3, result.AddedConnections.Length);
			Assert.NotEqual(existing.ID, result.AddedConnections[0].ID);
			Connection[] saved = new XmlConnectionDataSource { FileName = dataSource.FileName }.GetConnections();
			Assert.Equal(4, saved.Length);
			Assert.Equal("Server=db01", saved.Single(c => c.Name == "db01").Credentials.ConnectionString);
		}

		[Fact]
		public void DataSourceDefinitionsRoundTrip()
		{
			string path = NewPath(".rdd");
			var dataSource = new XmlConnectionDataSource { Name = "Shared", FileName = "/srv/shared.xml" };

			ConnectionFileIO.SaveDataSource(path, dataSource);
			DataSourceBase[] loaded = ConnectionFileIO.LoadDataSources(path);

			var xml = Assert.IsType<XmlConnectionDataSource>(Assert.Single(loaded));
			Assert.Equal(dataSource.ID, xml.ID);
			Assert.Equal("/srv/shared.xml", xml.FileName);
		}

		[Fact]
		public void OvpnFileRoundTripsWithItsKeyFiles()
		{
			string folder = Path.Combine(program.Home, "ovpn-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "ca.crt"), "CA");
			File.WriteAllText(Path.Combine(folder, "client.crt"), "CERT");
			File.WriteAllText(Path.Combine(folder, "client.key"), "KEY");
			File.WriteAllText(Path.Combine(folder, "ta.key"), "TLS");
			File.WriteAllText(Path.Combine(folder, "office.ovpn"), string.Join("\n",
				"client", "dev tun", "remote vpn1.example.com 1194", "<connection>", "remote vpn2.example.com 443", "proto tcp-client", "</connection>",
				"ca ca.crt", "cert client.crt", "key client.key", "tls-auth ta.key", "cipher AES-256-CBC", "auth SHA256"));

			OpenVPNConfiguration imported = OpenVPNHelper.Import(Path.Combine(folder, "office.ovpn"));
			var entryConfig = OpenVPNConfiguration.FromXml(imported.ToXml());
			string exported = OpenVPNHelper.Export(entryConfig, Path.Combine(folder, "out"), false);
			OpenVPNConfiguration again = OpenVPNHelper.Import(exported);

			Assert.Equal(new[] { "vpn1.example.com", "vpn2.example.com" }, again.HostConfigurations.Select(h => h.Host));
			Assert.Equal("tcp-client", again.HostConfigurations[1].Proto);
			Assert.Equal("KEY", Encoding.ASCII.GetString(again.KeyFileData));
			Assert.Equal("TLS", Encoding.ASCII.GetString(again.TLSKeyFile));
			Assert.Equal("AES-256-CBC", again.Cipher);
			Assert.Contains("auth SHA256", again.AdditionalParameters);
		}

		[Fact]
		public void OvpnFileKeepsItsGlobalOptions()
		{
			string folder = Path.Combine(program.Home, "ovpn-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "office.ovpn"), string.Join("\n",
				"client", "remote vpn1.example.com 1194", "lport 1195", "connect-retry 5", "float", "socks-proxy 10.0.0.1 1080"));

			OpenVPNConfiguration again = OpenVPNHelper.Import(OpenVPNHelper.Export(OpenVPNHelper.Import(Path.Combine(folder, "office.ovpn")), Path.Combine(folder, "out"), false));

			Assert.Equal(1195, again.LocalPort);
			Assert.Equal(5, again.ConnectRetry);
			Assert.True(again.AllowFloat);
			Assert.Equal("10.0.0.1", again.SocksProxy);
			Assert.Equal("1080", again.SocksProxyPort);
		}

		[Fact]
		public void RtfIsShownAsPlainText()
		{
			IDisplayNameSource source = new DisplayNameProvider();

			string text = source.GetDisplayName(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\b Backup\b0  server\par}");

			Assert.Equal("Backup server", text.Trim());
		}

		private static string[] ParseCsv(string line)
		{
			var values = new List<string>();
			var value = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				if (line[i] == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
					value.Append(line[++i]);
				else if (line[i] == '"')
					quoted = !quoted;
				else if (line[i] == ',' && !quoted)
				{
					values.Add(value.ToString());
					value.Clear();
				}
				else
					value.Append(line[i]);
			}
			values.Add(value.ToString());
			return values.ToArray();
		}

		private static string ReadZip(string path, string password)
		{
			using (ZipFile zip = ZipFile.Read(path))
			using (var memory = new MemoryStream())
			{
				ZipEntry entry = zip.Entries.Single();
				entry.ExtractWithPassword(memory, password);
				return Encoding.UTF8.GetString(memory.ToArray());
			}
		}

		private static string DecryptGibberish(string base64, string password)
		{
			byte[] data = Convert.FromBase64String(base64);
			byte[] salt = data.Skip(8).Take(8).ToArray();
			byte[] keyIv = new byte[48], block = new byte[0];
			using (MD5 md5 = MD5.Create())
			{
				for (int filled = 0; filled < 48; filled += 16)
				{
					block = md5.ComputeHash(block.Concat(Encoding.UTF8.GetBytes(password)).Concat(salt).ToArray());
					Buffer.BlockCopy(block, 0, keyIv, filled, 16);
				}
			}
			using (Aes aes = Aes.Create())
			using (ICryptoTransform decryptor = aes.CreateDecryptor(keyIv.Take(32).ToArray(), keyIv.Skip(32).ToArray()))
			{
				return System.Net.WebUtility.HtmlDecode(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16)));
			}
		}
	}
}
