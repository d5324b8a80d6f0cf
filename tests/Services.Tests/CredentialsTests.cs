using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// Credential entries and the entries linked to them, the permission checks and the browser extension's
	/// view of the entries, over an XML data source loaded as the current one.
	/// </summary>
	[Collection("Program")]
	public class CredentialsTests
	{
		private readonly ProgramFixture program;

		public CredentialsTests(ProgramFixture program)
		{
			this.program = program;
			program.Run("/bogus");
		}

		private XmlConnectionDataSource Load(params Connection[] entries)
		{
			var dataSource = new XmlConnectionDataSource { Name = "Credentials", FileName = Path.Combine(program.Home, Guid.NewGuid().ToString("N") + ".xml") };
			ConnectionService2.CurrentDataSource = dataSource;
			foreach (Connection entry in entries)
			{
				dataSource.SaveConnection(entry);
			}
			Assert.True(ConnectionService2.SyncDataSource(dataSource));
			return dataSource;
		}

		private static Connection Credential(string name, string userName, string domain, string password)
		{
			var credential = new Connection { Name = name, ConnectionType = ConnectionType.Credential, Group = "Accounts" };
			credential.Credentials.UserName = userName;
			credential.Credentials.Domain = domain;
			credential.Credentials.Password = password;
			return credential;
		}

		private static CredentialResolverProxy Credentials()
		{
			return (CredentialResolverProxy)ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<CredentialResolverConnectionType, CredentialItem>>();
		}

		[Fact]
		public void RdpEntryResolvesTheCredentialEntryItLinksTo()
		{
			Connection credential = Credential("admin account", "admin", "corp", "s3cret");
			var rdp = new Connection { Name = "rdp01", ConnectionType = ConnectionType.RDPConfigured, Host = "rdp01.example.com", Group = "Servers" };
			var folder = new Connection { Name = "Servers", ConnectionType = ConnectionType.Group, Group = "Servers" };
			Credentials().BindConnections(credential, rdp);
			Load(credential, folder, rdp);
			Connection loaded = ConnectionService2.FindConnection(rdp.ID);
			var family = ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<CredentialResolverConnectionType, CredentialItem>>();
			var credentials = Assert.IsType<CredentialResolverProxy>(family);

			Assert.Contains(family.Handlers, k => k.Type == CredentialResolverConnectionType.PrivateKey);
			Assert.Equal(CredentialResolverConnectionType.Default, credentials.ResolveCredential(loaded).Type);
			var info = credentials.GetCredentialInfo(loaded, null, CredentialRepositoryDestination.Local);
			Assert.Equal(new[] { "admin", "corp", "s3cret", credential.ID.ToString() }, new[] { info.UserName, info.Domain, info.Password, info.CredentialConnectionID });
			Assert.Equal(CredentialMatch.UserNameAndDomain, credentials.MatchCredentials(loaded, null, "ADMIN", "Corp"));
			Assert.Equal(CredentialMatch.UserName, credentials.MatchCredentials(loaded, null, "admin", "other"));
			Assert.Equal(CredentialMatch.None, credentials.MatchCredentials(loaded, null, "bob", "corp"));
			Assert.Equal(folder.ID, credentials.GetParentConnection(loaded).ID);
		}

		[Fact]
		public void EntryLinkedToAMissingCredentialEntryKeepsItsOwnCredentials()
		{
			var rdp = new Connection { Name = "rdp02", ConnectionType = ConnectionType.RDPConfigured, HostUserName = "local", CredentialConnectionID = Guid.NewGuid().ToString() };
			Load(rdp);
			var credentials = Credentials();

			Assert.Null(credentials.ResolveCredential(rdp));
			var info = credentials.GetCredentialInfo(rdp, null, CredentialRepositoryDestination.Local);
			Assert.Equal("local", info.UserName);
			Assert.Null(info.CredentialConnectionID);
		}

		[Fact]
		public void StoredCredentialBecomesALinkedCredentialEntryAndRemovingUnlinksAndDeletesIt()
		{
			var ssh = new Connection { Name = "ssh01", ConnectionType = ConnectionType.SSHShell, Group = "Linux", HostUserName = "ops", HostPassword = "pw" };
			XmlConnectionDataSource current = Load(ssh);
			string vaultName = "Vault " + Guid.NewGuid().ToString("N");
			var vault = new XmlConnectionDataSource { Name = vaultName, FileName = Path.Combine(program.Home, vaultName + ".xml") };
			OptionManager.CurrentOption.DataSourceList.Add(vault);
			var credentials = Credentials();

			credentials.StoreCredential(ssh, vaultName, CredentialRepositoryDestination.Local, "bad\\name");
			Assert.Null(ssh.CredentialConnectionID);
			credentials.StoreCredential(ssh, vaultName, CredentialRepositoryDestination.Local, "ops account");
			ssh.HostUserName = "ops2";
			credentials.StoreCredential(ssh, vaultName, CredentialRepositoryDestination.Local, "ops account", CredentialResolveMode.UsePreviousCanCreate);

			Connection stored = Assert.Single(vault.GetConnections());
			Assert.Equal(new[] { "ops account", "ops2", "Linux" }, new[] { stored.Name, stored.Credentials.UserName, stored.Group });
			Assert.Equal(stored.ID.ToString(), current.GetConnections().Single(c => c.ID == ssh.ID).CredentialConnectionID);
			Assert.Equal("ops2", credentials.GetCredentialInfo(ssh, vaultName, CredentialRepositoryDestination.Local).UserName);

			credentials.RemoveCredential(ssh, vaultName, CredentialRepositoryDestination.Local);
			Assert.Null(current.GetConnections().Single(c => c.ID == ssh.ID).CredentialConnectionID);
			Assert.Empty(vault.GetConnections());
			Assert.False(credentials.IsValidCredentialName(""));
			Assert.True(credentials.IsValidCredentialName("", true));
		}

		[Fact]
		public void CredentialPairFallsBackToTheSecondEntry()
		{
			Connection credential = Credential("gateway account", "gw", null, "gwpw");
			var host = new Connection { Name = "host", ConnectionType = ConnectionType.RDPConfigured, CredentialConnectionID = credential.ID.ToString() };
			var session = new Connection { Name = "session", ConnectionType = ConnectionType.RDPConfigured };
			Load(credential, host, session);

			CredentialResolution resolution = Credentials().ResolveCredentialPair(session, host, CredentialRepositoryDestination.Default);

			Assert.Equal("gw", resolution.UserName);
			Assert.Null(Credentials().ResolveCredentialPair(session, null, CredentialRepositoryDestination.Default));
		}

		[Fact]
		public void CredentialResolverNamesTheKindsOfTheFamilies()
		{
			ICredentialResolver resolver = new CredentialResolverAdapter();

			Assert.Equal("Private Key", resolver.ResolveCredential(CredentialResolverConnectionType.PrivateKey, null));
			Assert.Null(resolver.ResolveCredential(CredentialResolverConnectionType.Default, "unknown add-on"));
		}

		[Fact]
		public void PermissionProviderAnswersForTheEntriesAndPutsAFolderInASecurityGroup()
		{
			var folder = new Connection { Name = "Linux", ConnectionType = ConnectionType.Group, Group = "Servers\\Linux" };
			var ssh = new Connection { Name = "ssh03", ConnectionType = ConnectionType.SSHShell, Group = "Servers\\Linux" };
			var other = new Connection { Name = "web", ConnectionType = ConnectionType.WebBrowser, Group = "Web" };
			XmlConnectionDataSource dataSource = Load(folder, ssh, other);
			IPermissionSource permissions = new PermissionProvider();
			var group = new GroupInfoEntity { ID = Guid.NewGuid(), Name = "Admins" };

			Assert.True(permissions.HasReadAccess(ssh.ID) && permissions.HasWriteAccess(ssh.ID) && permissions.HasDeleteAccess(ssh.ID));
			Assert.False(permissions.HasReadAccess(Guid.NewGuid()));
			Assert.Equal(folder.ID, permissions.GetGroupByName("Servers\\Linux").Connection.ID);
			Assert.False(permissions.GetGroupByName("Databases").Success);

			permissions.ApplyGroupSecurity(new[] { group }, true, null, new List<Guid> { folder.ID }, true, true, false);

			Connection[] saved = new XmlConnectionDataSource { FileName = dataSource.FileName }.GetConnections();
			Assert.Equal(group.ID, saved.Single(c => c.ID == ssh.ID).SecurityGroup);
			Assert.Equal(Guid.Empty, saved.Single(c => c.ID == other.ID).SecurityGroup);
		}

		[Fact]
		public void BrowserExtensionIsToldOfAWebEntry()
		{
			var web = new Connection { Name = "intranet", ConnectionType = ConnectionType.WebBrowser, Url = "https://intranet.example/login", HostUserName = "alice", Group = "Web" };
			Load(web);
			IBrowserExtension extension = new BrowserExtensionAdapter();

			BrowserExtensionMetaData data = extension.GetMetaData(web);

			Assert.Equal(new[] { "intranet", "https://intranet.example/login", "alice" }, new[] { data.Name, data.Url, data.UserName });
			Assert.True(extension.CanOpen(web, true) && extension.CanEdit(web, true) && extension.CanCopy(web, true));
			Assert.False(extension.CanOpen(null, true));
			Assert.Null(extension.GetMetaData(null));
		}
	}
}
