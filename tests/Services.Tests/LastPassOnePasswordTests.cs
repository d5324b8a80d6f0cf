using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using App;
using Daldevel.LastPassManagement;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Newtonsoft.Json.Linq;
using VendorServices;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Entries linked to credential entries whose user name and password an outside vault holds: LastPass (its
	/// service's stand-in) and a 1Password data folder the test writes.
	/// </summary>
	[Collection("Program")]
	public class LastPassOnePasswordTests
	{
		private readonly ProgramFixture program;

		public LastPassOnePasswordTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
			Console.SetIn(new StringReader(string.Empty));
		}

		private Connection PrepareLinked(Connection credential)
		{
			credential.ConnectionType = ConnectionType.Credential;
			var rdp = new Connection { Name = "rdp", ConnectionType = ConnectionType.RDPConfigured, Host = "rdp01", HostUserName = "own", CredentialConnectionID = credential.ID.ToString() };
			var dataSource = new XmlConnectionDataSource { Name = "Vaults", FileName = Path.Combine(program.Home, Guid.NewGuid().ToString("N") + ".xml") };
			ConnectionService2.CurrentDataSource = dataSource;
			dataSource.SaveConnection(credential);
			dataSource.SaveConnection(rdp);
			Assert.True(ConnectionService2.SyncDataSource(dataSource));
			return ConnectionService2.PrepareConnection(ConnectionService2.FindConnection(rdp.ID), true, false, false);
		}

		[Fact]
		public void LastPassItemGivesTheLinkedEntryItsUserAndPasswordAndAWrongPasswordIsRefused()
		{
			using (var server = new LastPassServer())
			{
				server.AddAccount("ops@example.com", "master-pw");
				server.AddItem("ops@example.com", "101", "db admin", "dbadmin", "Pa55!", "https://db.example.com", "Servers");
				server.AddAccount("audit@example.com", "audit-pw");
				Vault.BaseUrl = server.Url;
				var credential = new Connection { Name = "lastpass" };
				credential.Credentials.CredentialType = CredentialResolverConnectionType.LastPass;
				credential.Credentials.LastPassAccountName = "ops@example.com";
				credential.Credentials.LastPassPassword = "master-pw";
				credential.Credentials.LastPassName = "db admin";

				Connection prepared = PrepareLinked(credential);

				Assert.Equal(new[] { "dbadmin", "Pa55!" }, new[] { prepared.HostUserName, prepared.HostPassword });
				Assert.True(LastPassSession.IsVaultCached("ops@example.com"));
				Assert.Equal("db admin", Assert.Single(ConnectionTypeRegistry.Resolve<ILastPassProvider>().GetAccounts()).Name);

				var wrong = new CredentialsConnection { CredentialType = CredentialResolverConnectionType.LastPass, LastPassAccountName = "audit@example.com", LastPassPassword = "guess" };
				var output = new StringWriter();
				Console.SetOut(output);
				Console.SetError(output);
				LastPassSession.Login(wrong);
				Assert.False(LastPassSession.IsLoggedIn);
				Assert.Contains(Messages.LastPassExceptionMessage_InvalidPasword, output.ToString());
			}
		}

		[Fact]
		public void OnePasswordItemGivesTheLinkedEntryItsUserAndPasswordAndAWrongMasterPasswordOpensNothing()
		{
			string folder = Path.Combine(program.Home, "Personal.opvault");
			WriteOpVault(folder, "op-master", "4F2D1A", "web admin", "webadmin", "W3b!");
			var credential = new Connection { Name = "1password" };
			credential.Credentials.CredentialType = CredentialResolverConnectionType.OnePassword;
			credential.Credentials.OnePasswordDatabase = folder;
			credential.Credentials.OnePasswordDatabasePassword = "op-master";
			credential.Credentials.OnePasswordID = "4F2D1A";

			Connection prepared = PrepareLinked(credential);

			Assert.Equal(new[] { "webadmin", "W3b!" }, new[] { prepared.HostUserName, prepared.HostPassword });
			credential.Credentials.OnePasswordDatabasePassword = "guess";
			Assert.Null(OnePasswordVaultCache.GetKeychainItem(credential.Credentials));
			credential.Credentials.OnePasswordDatabasePassword = "op-master";
			credential.Credentials.OnePasswordID = "missing";
			Assert.Null(OnePasswordVaultCache.GetKeychainItem(credential.Credentials));
		}

		[Fact]
		public void OnePasswordPromptAsksAgainAfterAWrongMasterPasswordAndReadsAnItemWithUnnamedFields()
		{
			string folder = Path.Combine(program.Home, "Prompted.opvault");
			WriteOpVault(folder, "op-master", "7C3E5B", "db admin", "dbadmin", "D8!", new JObject { { "name", "remember" }, { "value", "1" } }, new JObject { { "name", "team" }, { "value", "ops" } });
			var credentials = new CredentialsConnection { OnePasswordDatabase = folder, OnePasswordID = "7C3E5B" };

			Console.SetIn(new StringReader("guess\n"));
			Assert.Null(OnePasswordVaultCache.GetKeychainItem(credentials));
			Console.SetIn(new StringReader("op-master\n\n"));
			var item = OnePasswordVaultCache.GetKeychainItem(credentials);
			Assert.Equal(new[] { "dbadmin", "D8!" }, new[] { item?.UserName, item?.Password });
		}

		/// <summary>Writes a 1Password data folder (OPVault) holding one login item.</summary>
		private static void WriteOpVault(string folder, string password, string uuid, string title, string userName, string itemPassword, params JObject[] otherFields)
		{
			byte[] salt = Random(16), masterMaterial = Random(256), overviewMaterial = Random(256), itemKeys = Random(64);
			byte[] derived;
			using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, 1000, HashAlgorithmName.SHA512))
			{
				derived = pbkdf2.GetBytes(64);
			}

			byte[] master, overview;
			using (var sha = SHA512.Create())
			{
				master = sha.ComputeHash(masterMaterial);
				overview = sha.ComputeHash(overviewMaterial);
			}

			byte[] iv = Random(16);
			byte[] sealedKey = iv.Concat(Encrypt(master, iv, itemKeys)).ToArray();
			var profile = new JObject { { "salt", Convert.ToBase64String(salt) }, { "iterations", 1000 }, { "masterKey", OpData(masterMaterial, derived) }, { "overviewKey", OpData(overviewMaterial, derived) } };
			var details = new JObject { { "fields", new JArray(new[] { new JObject { { "designation", "username" }, { "value", userName } }, new JObject { { "designation", "password" }, { "value", itemPassword } } }.Concat(otherFields)) } };
			var item = new JObject
			{
				{ "uuid", uuid },
				{ "k", Convert.ToBase64String(sealedKey.Concat(Mac(master, sealedKey)).ToArray()) },
				{ "d", OpData(Encoding.UTF8.GetBytes(details.ToString()), itemKeys) },
				{ "o", OpData(Encoding.UTF8.GetBytes(new JObject { { "title", title } }.ToString()), overview) }
			};
			Directory.CreateDirectory(Path.Combine(folder, "default"));
			File.WriteAllText(Path.Combine(folder, "default", "profile.js"), "var profile=" + profile + ";");
			File.WriteAllText(Path.Combine(folder, "default", "band_" + uuid[0] + ".js"), "ld(" + new JObject { { uuid, item } } + ");");
		}

		private static string OpData(byte[] plain, byte[] keys)
		{
			byte[] iv = Random(16);
			byte[] padded = Random(16 - plain.Length % 16).Concat(plain).ToArray();
			byte[] data = Encoding.ASCII.GetBytes("opdata01").Concat(BitConverter.GetBytes((long)plain.Length)).Concat(iv).Concat(Encrypt(keys, iv, padded)).ToArray();
			return Convert.ToBase64String(data.Concat(Mac(keys, data)).ToArray());
		}

		private static byte[] Encrypt(byte[] keys, byte[] iv, byte[] plain)
		{
			using (var aes = Aes.Create())
			{
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform encryptor = aes.CreateEncryptor(keys.Take(32).ToArray(), iv))
				{
					return encryptor.TransformFinalBlock(plain, 0, plain.Length);
				}
			}
		}

		private static byte[] Mac(byte[] keys, byte[] data)
		{
			using (var hmac = new HMACSHA256(keys.Skip(32).Take(32).ToArray()))
			{
				return hmac.ComputeHash(data);
			}
		}

		private static byte[] Random(int length)
		{
			var bytes = new byte[length];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}

			return bytes;
		}
	}
}
