using System;
using System.IO;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.VaultServer;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Credential entries that take their credentials from an outside vault (PasswordBox, Zoho Vault,
	/// Password Manager Pro, TeamPass), read from the vault stand-in when an entry linked to them is opened.
	/// </summary>
	[Collection("Program")]
	public class CredentialVaultsTests
	{
		private readonly ProgramFixture program;

		public CredentialVaultsTests(ProgramFixture program)
		{
			this.program = program;
		}

		/// <summary>
		/// Saves a credential entry of a kind and an RDP entry linked to it in an XML data source, starts the
		/// program on that data source (the console stops opening the entry at the paid-edition check) and
		/// prepares the RDP entry for opening as the program's open command does.
		/// </summary>
		private Connection Open(CredentialResolverConnectionType kind, Action<CredentialsConnection> fill, Action<XmlConnectionDataSource> setUp = null)
		{
			var credential = new Connection { Name = kind + " account", ConnectionType = ConnectionType.Credential };
			fill(Credentials(kind, credential.Credentials));
			var rdp = new Connection { Name = "rdp-" + kind, ConnectionType = ConnectionType.RDPConfigured, Host = "rdp01.example.com", CredentialConnectionID = credential.ID.ToString() };
			var dataSource = new XmlConnectionDataSource { Name = "Vaults", FileName = Path.Combine(program.Home, Guid.NewGuid().ToString("N") + ".xml") };
			dataSource.SaveConnection(credential);
			dataSource.SaveConnection(rdp);
			setUp?.Invoke(dataSource);
			OptionManager.CurrentOption.DataSourceList.Add(dataSource);
			OptionManager.SaveOptions(true);
			program.Run("/enterpriseDataSourceId:" + dataSource.ID, "/sessionId:" + rdp.ID);
			return ConnectionService2.PrepareConnection(ConnectionService2.FindConnection(rdp.ID), true, false, false);
		}

		private static CredentialsConnection Credentials(CredentialResolverConnectionType kind, CredentialsConnection credentials = null)
		{
			credentials = credentials ?? new CredentialsConnection();
			credentials.CredentialType = kind;
			return credentials;
		}

		private static string[] Resolve(CredentialsConnection credentials)
		{
			CredentialResolution resolution = CredentialHelper.CreateResolution(credentials);
			return new[] { resolution.UserName, resolution.ResolvedPassword };
		}

		[Fact]
		public void PasswordBoxEntryTakesTheItemOfTheMembersVaultThroughTheProxy()
		{
			var server = new VaultServer();
			VaultAccount member = server.Add("passwordbox", "ann@example.com", "box-pw");
			member.Items.Add(new VaultItem { Id = "a1", Name = "rdp01", Login = "ann", Password = "rdp-pw" });
			Action<ProxySettingType, int> proxy = (type, port) =>
			{
				OptionManager.CurrentOption.DefaultProxy.ProxySettingType = type;
				OptionManager.CurrentOption.DefaultProxy.Address = "127.0.0.1";
				OptionManager.CurrentOption.DefaultProxy.Port = port;
			};
			proxy(ProxySettingType.Custom, server.Port);
			Action<CredentialsConnection> account = c => { c.PasswordBoxAccountName = "ann@example.com"; c.PasswordBoxPassword = "box-pw"; c.PasswordBoxUuId = "a1"; };
			try
			{
				PasswordBoxCache.Reset();
				Connection prepared = Open(CredentialResolverConnectionType.PasswordBox, account);
				Assert.Equal(new[] { "ann", "rdp-pw" }, new[] { prepared.HostUserName, prepared.HostPassword });

				// The open vault is kept: a deleted item is reported, the server is not asked again.
				CredentialsConnection credentials = Credentials(CredentialResolverConnectionType.PasswordBox);
				account(credentials);
				credentials.PasswordBoxUuId = "gone";
				Assert.Equal(new string[2], Resolve(credentials));
				server.Dispose();
				credentials.PasswordBoxUuId = "a1";
				Assert.Equal(new[] { "ann", "rdp-pw" }, Resolve(credentials));

				// Once cleared, the vault is opened again: unreachable, then a wrong password is refused.
				PasswordBoxCache.Reset();
				Assert.Equal(new string[2], Resolve(credentials));
				server = new VaultServer();
				server.Add("passwordbox", "ann@example.com", "other-pw").Items.AddRange(member.Items);
				proxy(ProxySettingType.Custom, server.Port);
				Assert.Equal(new string[2], Resolve(credentials));
				Assert.False(PasswordBoxCache.IsVaultLoaded);

				// Without a stored password the member's password is asked for and kept in memory.
				credentials.PasswordBoxPassword = null;
				Console.SetIn(new StringReader("other-pw\n"));
				Assert.Equal(new[] { "ann", "rdp-pw" }, Resolve(credentials));
				Assert.True(PasswordBoxCache.HasPassword("ann@example.com"));

				// The item picker lists the vault's items; the entry keeps the one picked.
				Console.SetIn(new StringReader("1\n"));
				var picked = new CredentialsConnection { PasswordBoxAccountName = "ann@example.com" };
				Assert.Equal("a1", new PasswordBoxAdapter().GetAccount(picked).Id);
				Assert.Equal(new[] { "a1", "rdp01" }, new[] { picked.PasswordBoxUuId, picked.PasswordBoxName });
			}
			finally
			{
				Console.SetIn(new StringReader(string.Empty));
				server.Dispose();
				proxy(ProxySettingType.NoProxy, 0);
				OptionManager.SaveOptions(false);
				PasswordBoxCache.Reset();
			}
		}

		[Fact]
		public void ZohoVaultEntryTakesTheSecretTheTokenReads()
		{
			using (var server = new VaultServer())
			{
				server.Add("zoho", "zoho-token", "bob@example.com").Items.Add(new VaultItem { Id = "S1", Name = "rdp01", Login = "bob", Password = "zoho-pw" });
				string url = "http://127.0.0.1:" + server.Port;
				ZohoVaultSession.IsInitialized = false;

				Connection prepared = Open(CredentialResolverConnectionType.ZohoVault, c => { c.ZohoVaultApiUrl = url; c.ZohoVaultUserName = "bob@example.com"; c.ZohoVaultAuthToken = "zoho-token"; c.ZohoVaultSecretId = "s1"; });

				Assert.Equal(new[] { "bob", "zoho-pw" }, new[] { prepared.HostUserName, prepared.HostPassword });
				Assert.Equal("rdp01", Assert.Single(new ZohoVaultProvider().GetAccounts()).Name);
				CredentialsConnection credentials = Credentials(CredentialResolverConnectionType.ZohoVault);
				credentials.ZohoVaultSecretId = "S2";
				Assert.Equal(new string[2], Resolve(credentials));
				ZohoVaultSession.IsInitialized = false;
				Assert.False(new ZohoVaultProvider().ValidateCredentials("bad-token", "bob@example.com", url));
				Assert.False(new ZohoVaultProvider().ValidateCredentials("zoho-token", "eve@example.com", url));
				Assert.False(new ZohoVaultProvider().ValidateCredentials("zoho-token", "bob@example.com", "http://127.0.0.1:1"));
			}
		}

		[Fact]
		public void PasswordManagerProEntryReadsTheAccountWithThisWorkstationsToken()
		{
			using (var server = new VaultServer())
			{
				server.Add("pmpro", "token-here", "ops").Items.Add(new VaultItem { Id = "7", Name = "admin account", Login = "administrator", Password = "pmp-pw", Resource = "rdp01" });
				Action<CredentialsConnection> account = c => { c.PMProWebUrl = "http://127.0.0.1"; c.PMProPort = server.Port; c.PMProAuthToken = "token-there"; c.PMProResourceID = "rdp01"; c.PMProAccountID = "7"; };

				Connection prepared = Open(CredentialResolverConnectionType.PasswordManagerPro, account, d =>
				{
					d.UserSettings.PMProTokenList.Add(new PMProToken { UserName = "ops", Workstation = "OTHER-PC", Token = "token-there" });
					d.UserSettings.PMProTokenList.Add(new PMProToken { UserName = "ops", Workstation = Environment.MachineName, Token = "token-here" });
				});

				Assert.Equal(new[] { "administrator", "pmp-pw" }, new[] { prepared.HostUserName, prepared.HostPassword });
				Assert.Equal("rdp01", Assert.Single(PMProClient.GetResources(PathJoiner.BuildUrl("http://127.0.0.1", server.Port), "token-here")).Value);
				CredentialsConnection credentials = Credentials(CredentialResolverConnectionType.PasswordManagerPro);
				account(credentials);
				credentials.PMProAccountID = "8";
				Assert.Equal(new[] { string.Empty, null }, Resolve(credentials));
				credentials.PMProAuthToken = "unknown-token";
				Assert.Equal(new string[2], Resolve(credentials));
				Assert.Empty(PMProClient.GetAccounts(PathJoiner.BuildUrl("http://127.0.0.1", server.Port), "rdp01", "token-there"));
			}
		}

		[Fact]
		public void CredentialEntryOfAVaultResolvesToTheVaultItem()
		{
			using (var server = new VaultServer())
			{
				server.Add("teampass", "tp-key", null).Items.Add(new VaultItem { Id = "12", Name = "rdp01", Login = "carol", Password = "tp-pw" });
				var entry = new Connection { Name = "TeamPass account", ConnectionType = ConnectionType.Credential };
				CredentialsConnection credentials = Credentials(CredentialResolverConnectionType.TeamPass, entry.Credentials);
				credentials.TeamPassUrl = "http://127.0.0.1:" + server.Port;
				credentials.TeamPassApiKey = "tp-key";
				credentials.TeamPassItemId = "12";

				CredentialResolution resolution = CredentialHelper.ResolveCredentials(entry, null, CredentialRepositoryDestination.Default, CredentialResolveMode.Resolve);

				Assert.Equal(new[] { "carol", "tp-pw" }, new[] { resolution.UserName, resolution.ResolvedPassword });
			}
		}

		[Fact]
		public void TeamPassEntryTakesTheItemTheApiKeyReads()
		{
			var server = new VaultServer();
			server.Add("teampass", "tp-key", null).Items.Add(new VaultItem { Id = "12", Name = "rdp01", Login = "carol", Password = "tp-pw" });
			Action<CredentialsConnection> item = c => { c.TeamPassUrl = "http://127.0.0.1:" + server.Port; c.TeamPassApiKey = "tp-key"; c.TeamPassItemId = "12"; };
			using (server)
			{
				Connection prepared = Open(CredentialResolverConnectionType.TeamPass, item);

				Assert.Equal(new[] { "carol", "tp-pw" }, new[] { prepared.HostUserName, prepared.HostPassword });
				CredentialsConnection credentials = Credentials(CredentialResolverConnectionType.TeamPass);
				item(credentials);
				credentials.TeamPassItemId = "13";
				Assert.Equal(new string[2], Resolve(credentials));
				credentials.TeamPassItemId = "12";
				credentials.TeamPassApiKey = "bad-key";
				Assert.Equal(new string[2], Resolve(credentials));
			}
			CredentialsConnection unreachable = Credentials(CredentialResolverConnectionType.TeamPass);
			item(unreachable);
			Assert.Equal(new string[2], Resolve(unreachable));
		}
	}
}
