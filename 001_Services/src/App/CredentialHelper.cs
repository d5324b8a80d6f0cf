using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Credential entries: their kinds, and the resolution of the credentials an entry uses (its own, or
	/// those of a linked credential entry) into the entry.
	/// </summary>
	public static class CredentialHelper
	{
		#region Fields

		private static readonly List<CredentialItem> items = new List<CredentialItem>();

		#endregion

		#region Constructors

		static CredentialHelper()
		{
			items.Add(new CredentialItem(CredentialResolverConnectionType.Default, string.Empty, "Username / Password"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.ConnectionString, string.Empty, "Connection String"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.PrivateKey, string.Empty, "Private Key"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.AzureKeyVault, string.Empty, "Azure Key Vault"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.Bitwarden, string.Empty, "Bitwarden"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.CyberArk, string.Empty, "CyberArk"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.Dashlane, string.Empty, "Dashlane"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.Enpass, string.Empty, "Enpass"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.KeePass, string.Empty, "KeePass"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.Keeper, string.Empty, "Keeper"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.LastPass, string.Empty, "LastPass"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.OnePassword, string.Empty, "1Password"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.PasswordBox, string.Empty, "PasswordBox"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.PasswordDepot, string.Empty, "Password Depot"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.PasswordHub, string.Empty, "Password Hub"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.PasswordManagerPro, string.Empty, "Password Manager Pro"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.PasswordSafe, string.Empty, "Password Safe"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.PasswordServer, string.Empty, "Password Server"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.Passwordstate, string.Empty, "Passwordstate"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.Pleasant, string.Empty, "Pleasant Password Server"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.RoboForm, string.Empty, "RoboForm"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.SecretServer, string.Empty, "Secret Server"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.StickyPassword, string.Empty, "Sticky Password"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.TeamPass, string.Empty, "TeamPass"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.TeamViewer, string.Empty, "TeamViewer"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.TrueKey, string.Empty, "True Key"));
			items.Add(new CredentialItem(CredentialResolverConnectionType.ZohoVault, string.Empty, "Zoho Vault"));
		}

		#endregion

		#region Properties

		/// <summary>Gets every kind of credential.</summary>
		public static CredentialItem[] All
		{
			get { return items.ToArray(); }
		}

		/// <summary>Gets every kind of credential.</summary>
		public static CredentialItem[] AllCredentials
		{
			get { return items.ToArray(); }
		}

		/// <summary>Gets every kind of credential.</summary>
		public static CredentialItem[] Descriptors
		{
			get { return items.ToArray(); }
		}

		/// <summary>Gets every kind of credential.</summary>
		public static List<CredentialItem> Handlers
		{
			get { return new List<CredentialItem>(items); }
		}

		/// <summary>Gets every kind of credential.</summary>
		public static CredentialItem[] Resolvers
		{
			get { return items.ToArray(); }
		}

		#endregion

		#region Methods / Kinds

		/// <summary>Gets the key of a kind of credential, used by templates.</summary>
		public static string BuildTypeKey(CredentialResolverConnectionType type, string subType)
		{
			return "Credential" + type + (subType ?? string.Empty);
		}

		/// <summary>Finds the descriptor of a kind of credential and sub type.</summary>
		public static CredentialItem FindHandler(CredentialResolverConnectionType type, string subType)
		{
			return items.FirstOrDefault(i => i.Type == type && string.Equals(i.ConnectionSubType, subType ?? string.Empty, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Finds the descriptor of a credential entry.</summary>
		public static CredentialItem FindDescriptor(Connection connection)
		{
			if (connection == null || connection.Credentials == null)
			{
				return null;
			}
			return FindHandler(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
		}

		/// <summary>Gets whether the kind of a credential is known and allowed.</summary>
		public static bool IsSupported(CredentialsConnection credentials)
		{
			if (credentials == null)
			{
				return false;
			}
			CredentialItem item = FindHandler(credentials.CredentialType, credentials.ConnectionSubType);
			return item != null && item.IsEnabled;
		}

		#endregion

		#region Methods / Values

		/// <summary>Gets the connection string of a credential entry.</summary>
		public static DataConnectionString GetConnectionString(Connection connection)
		{
			if (connection == null || connection.Credentials == null || connection.Credentials.CredentialType != CredentialResolverConnectionType.ConnectionString)
			{
				return null;
			}
			DataConnectionString connectionString = new DataConnectionString();
			connectionString.ConnectionString = string.IsNullOrEmpty(connection.Credentials.ClearTextConnectionString) ? connection.Credentials.ConnectionString : connection.Credentials.ClearTextConnectionString;
			return connectionString;
		}

		/// <summary>Sets the connection string of a credential entry.</summary>
		public static void SetConnectionString(Connection connection, DataConnectionString connectionString)
		{
			if (connection == null || connection.Credentials == null)
			{
				return;
			}
			connection.Credentials.ConnectionString = connectionString == null ? null : connectionString.ConnectionString;
			connection.Credentials.ClearTextConnectionString = null;
		}

		/// <summary>Gets the private key of a private key credential (kept serialized in the credential).</summary>
		public static DataPrivateKey GetPrivateKey(Connection connection)
		{
			if (connection == null || connection.Credentials == null || connection.Credentials.CredentialType != CredentialResolverConnectionType.PrivateKey || string.IsNullOrEmpty(connection.Credentials.ConnectionString))
			{
				return null;
			}
			return ObjectSerializer.Deserialize<DataPrivateKey>(connection.Credentials.ConnectionString, false);
		}

		/// <summary>Sets the private key of a private key credential.</summary>
		public static void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
		{
			if (connection == null || connection.Credentials == null)
			{
				return;
			}
			connection.Credentials.ConnectionString = privateKey == null ? null : ObjectSerializer.Serialize(privateKey);
		}

		#endregion

		#region Methods / Resolution

		/// <summary>Creates the resolution of stored credentials, read from the outside vault of their kind if any.</summary>
		public static CredentialResolution CreateResolution(CredentialsConnection credentials)
		{
			if (credentials == null)
			{
				return null;
			}
			return ExternalCredentialResolution.IsExternal(credentials.CredentialType) ? new ExternalCredentialResolution(credentials) : new CredentialResolution(credentials);
		}

		/// <summary>
		/// Resolves the credentials an entry uses: those of the linked credential entry when
		/// <paramref name="credentialConnectionId"/> names one, else the entry's own.
		/// </summary>
		public static CredentialResolution ResolveCredentials(Connection connection, string credentialConnectionId, CredentialRepositoryDestination destination, CredentialResolveMode mode)
		{
			return ResolveCredentials(connection, credentialConnectionId, destination, null, mode);
		}

		/// <summary>
		/// Resolves the credentials an entry uses; a private vault search string names the entry of the
		/// private vault to take them from.
		/// </summary>
		public static CredentialResolution ResolveCredentials(Connection connection, string credentialConnectionId, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode mode)
		{
			if (connection == null || mode == CredentialResolveMode.None)
			{
				return null;
			}
			Connection source = FindCredentialSource(connection, credentialConnectionId, privateVaultSearchString);
			if (source == null)
			{
				return CreateResolution(connection.Credentials);
			}
			if (source.ConnectionType == ConnectionType.Credential && source.Credentials != null)
			{
				return CreateResolution(source.Credentials);
			}
			CredentialsConnection taken = new CredentialsConnection();
			taken.UserName = ConnectionHandlerRegistry.GetUserName(source, true);
			taken.Domain = ConnectionHandlerRegistry.GetDomain(source, true);
			taken.Password = ConnectionHandlerRegistry.GetPassword(source, true);
			return new CredentialResolution(taken);
		}

		/// <summary>
		/// Resolves the credentials an entry uses and writes them into the entry for the destination (its
		/// own credentials for <see cref="CredentialRepositoryDestination.Local"/>). Returns whether
		/// credentials were found.
		/// </summary>
		public static bool ResolveCredential(Connection connection, string credentialConnectionId, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode mode)
		{
			if (connection == null || string.IsNullOrEmpty(credentialConnectionId) || credentialConnectionId == Guid.Empty.ToString())
			{
				return false;
			}
			Connection source = FindCredentialSource(connection, credentialConnectionId, privateVaultSearchString);
			if (source == null)
			{
				return false;
			}
			CredentialResolution resolution = ResolveCredentials(connection, credentialConnectionId, destination, privateVaultSearchString, mode);
			if (resolution == null)
			{
				return false;
			}
			if (destination == CredentialRepositoryDestination.Local || destination == CredentialRepositoryDestination.Default)
			{
				connection.HostUserName = resolution.UserName;
				connection.HostDomain = resolution.Domain;
				connection.HostPassword = resolution.ResolvedPassword;
			}
			return true;
		}

		private static Connection FindCredentialSource(Connection connection, string credentialConnectionId, string privateVaultSearchString)
		{
			if (!string.IsNullOrEmpty(privateVaultSearchString))
			{
				string vaultName = PathNormalizer.ResolveVariables(privateVaultSearchString, connection, 0, true);
				string id = ConnectionRegistry.GetConnectionIdByName(vaultName, true);
				if (!string.IsNullOrEmpty(id) && id != Guid.Empty.ToString())
				{
					return ConnectionRegistry.FindConnectionById(id);
				}
			}
			if (string.IsNullOrEmpty(credentialConnectionId) || credentialConnectionId == Guid.Empty.ToString() || Connection.IsPredefinedCredentialId(credentialConnectionId))
			{
				return null;
			}
			Connection source = ConnectionService2.FindConnection(credentialConnectionId);
			if (source == null || source.ID == connection.ID)
			{
				return null;
			}
			return source;
		}

		#endregion

		#region Methods / Linked credentials

		/// <summary>Finds the descriptor of a kind of credential and sub type (null when unknown).</summary>
		public static CredentialItem ResolveCredentialByType(CredentialResolverConnectionType type, string subType)
		{
			return FindHandler(type, subType);
		}

		/// <summary>Gets the name of a kind of credential and sub type (null when unknown).</summary>
		public static string GetCredentialValue(CredentialResolverConnectionType type, string subType)
		{
			CredentialItem item = FindHandler(type, subType);
			return item == null ? null : item.Name;
		}

		/// <summary>
		/// Finds the descriptor of the credential an entry uses: its own kind for a credential entry, else the
		/// kind of the credential entry it links to; null when it links to none.
		/// </summary>
		public static CredentialItem ResolveCredential(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}
			if (connection.ConnectionType == ConnectionType.Credential)
			{
				return FindDescriptor(connection);
			}
			Connection source = FindCredentialSource(connection, connection.CredentialConnectionID, connection.CredentialPrivateVaultSearchString);
			return source != null && source.ConnectionType == ConnectionType.Credential ? FindDescriptor(source) : null;
		}

		/// <summary>Links an entry to the credential entry it takes its credentials from.</summary>
		public static void BindConnections(Connection source, Connection target)
		{
			if (source == null || target == null || source.ID == target.ID)
			{
				return;
			}
			target.CredentialConnectionID = source.ID.ToString();
		}

		/// <summary>
		/// Gets the folder an entry inherits its credentials from: the nearest folder above it.
		/// </summary>
		public static Connection GetParentConnection(Connection connection)
		{
			return ConnectionTracker.GetParentConnections(connection, true, false).FirstOrDefault();
		}

		/// <summary>
		/// Tells how the credentials of a credential entry (or, without one, those an entry resolves to) match
		/// a user name and domain; user names and domains are compared without case.
		/// </summary>
		public static CredentialMatch MatchCredentials(Connection connection, Connection source, string userName, string domain)
		{
			CredentialResolution resolution;
			if (source != null && source.ConnectionType == ConnectionType.Credential)
			{
				resolution = CreateResolution(source.Credentials);
			}
			else
			{
				resolution = ResolveCredentials(connection, source == null ? connection == null ? null : connection.CredentialConnectionID : source.ID.ToString(), CredentialRepositoryDestination.Default, CredentialResolveMode.Resolve);
			}
			if (resolution == null || string.IsNullOrEmpty(userName) || !string.Equals(resolution.UserName, userName, StringComparison.OrdinalIgnoreCase))
			{
				return CredentialMatch.None;
			}
			return string.Equals(resolution.Domain ?? string.Empty, domain ?? string.Empty, StringComparison.OrdinalIgnoreCase) ? CredentialMatch.UserNameAndDomain : CredentialMatch.UserName;
		}

		/// <summary>
		/// Gets the credentials an entry uses for a destination: those of the credential entry the destination
		/// links to (looked for in the data source named, else the current one), else the entry's own.
		/// </summary>
		public static Daldevel.RemoteDesktopManager.AddOn.CredentialInfo GetCredentialInfo(Connection connection, string dataSourceName, CredentialRepositoryDestination destination, CredentialResolveMode mode)
		{
			Daldevel.RemoteDesktopManager.AddOn.CredentialInfo info = new Daldevel.RemoteDesktopManager.AddOn.CredentialInfo();
			if (connection == null || mode == CredentialResolveMode.None)
			{
				return info;
			}
			string id = GetCredentialLink(connection, destination);
			Connection source = FindLinkedEntry(connection, dataSourceName, id);
			if (source != null)
			{
				CredentialResolution resolution = source.ConnectionType == ConnectionType.Credential ? CreateResolution(source.Credentials) : null;
				info.UserName = resolution == null ? ConnectionHandlerRegistry.GetUserName(source, true) : resolution.UserName;
				info.Domain = resolution == null ? ConnectionHandlerRegistry.GetDomain(source, true) : resolution.Domain;
				info.Password = resolution == null ? ConnectionHandlerRegistry.GetPassword(source, true) : resolution.ResolvedPassword;
				info.CredentialConnectionID = source.ID.ToString();
				return info;
			}
			string[] own = GetOwnCredentials(connection, destination);
			info.UserName = own[0];
			info.Domain = own[1];
			info.Password = own[2];
			return info;
		}

		/// <summary>
		/// Keeps the credentials an entry holds for a destination in a credential entry of the data source named
		/// (else the current one), links the destination to it and saves the entry in the current data source:
		/// a new credential entry in the entry's folder, or, with
		/// <see cref="CredentialResolveMode.UsePreviousCanCreate"/>, the one already linked.
		/// </summary>
		public static void StoreCredential(Connection connection, string dataSourceName, CredentialRepositoryDestination destination, string credentialName, CredentialResolveMode mode)
		{
			DataSourceBase dataSource = FindDataSource(dataSourceName);
			if (connection == null || dataSource == null || mode == CredentialResolveMode.None)
			{
				return;
			}
			string name = string.IsNullOrEmpty(credentialName) ? connection.Name : credentialName;
			if (!IsValidCredentialName(name, false))
			{
				return;
			}
			Connection credential = mode == CredentialResolveMode.UsePreviousCanCreate ? FindLinkedEntry(connection, dataSourceName, GetCredentialLink(connection, destination)) : null;
			if (credential == null || credential.ConnectionType != ConnectionType.Credential)
			{
				credential = new Connection { ConnectionType = ConnectionType.Credential, Group = connection.Group };
			}
			string[] own = GetOwnCredentials(connection, destination);
			credential.Name = name;
			credential.Credentials.CredentialType = CredentialResolverConnectionType.Default;
			credential.Credentials.UserName = own[0];
			credential.Credentials.Domain = own[1];
			credential.Credentials.Password = own[2];
			if (dataSource.SaveConnection(credential) == null)
			{
				return;
			}
			SetCredentialLink(connection, destination, credential.ID.ToString());
			if (ConnectionService2.CurrentDataSource != null)
			{
				ConnectionService2.CurrentDataSource.SaveConnection(connection);
			}
		}

		/// <summary>
		/// Unlinks a destination of an entry from its credential entry and saves the entry in the current data
		/// source; the credential entry is deleted from the data source named (else the current one) unless
		/// another entry of it still uses it.
		/// </summary>
		public static void RemoveCredential(Connection connection, string dataSourceName, CredentialRepositoryDestination destination)
		{
			string id = connection == null ? null : GetCredentialLink(connection, destination);
			if (string.IsNullOrEmpty(id))
			{
				return;
			}
			Connection credential = FindLinkedEntry(connection, dataSourceName, id);
			SetCredentialLink(connection, destination, null);
			if (ConnectionService2.CurrentDataSource != null)
			{
				ConnectionService2.CurrentDataSource.SaveConnection(connection);
			}
			DataSourceBase dataSource = FindDataSource(dataSourceName);
			if (credential == null || dataSource == null || credential.ConnectionType != ConnectionType.Credential)
			{
				return;
			}
			CredentialRepositoryDestination[] destinations = (CredentialRepositoryDestination[])Enum.GetValues(typeof(CredentialRepositoryDestination));
			Connection[] entries = dataSource.GetConnections() ?? new Connection[0];
			if (!entries.Any(c => c != null && c.ID != connection.ID && destinations.Any(d => string.Equals(GetCredentialLink(c, d), id, StringComparison.OrdinalIgnoreCase))))
			{
				dataSource.DeleteConnection(credential);
			}
		}

		/// <summary>
		/// Resolves the credentials of the first entry for a destination, else those of the second (the entry
		/// it stands for, such as its host); null when neither resolves to a user name or password.
		/// </summary>
		public static CredentialResolution ResolveCredentialPair(Connection first, Connection second, CredentialRepositoryDestination destination, CredentialResolveMode mode)
		{
			foreach (Connection connection in new[] { first, second })
			{
				if (connection == null)
				{
					continue;
				}
				CredentialResolution resolution = ResolveCredentials(connection, GetCredentialLink(connection, destination), destination, mode);
				if (resolution != null && (!string.IsNullOrEmpty(resolution.UserName) || !string.IsNullOrEmpty(resolution.ResolvedPassword)))
				{
					return resolution;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets whether a name can be given to a credential entry: not blank, no folder separator, no control
		/// character; an empty name only when allowed.
		/// </summary>
		public static bool IsValidCredentialName(string name, bool allowEmpty)
		{
			if (string.IsNullOrEmpty(name))
			{
				return allowEmpty;
			}
			return name.Trim().Length > 0 && name.IndexOf('\\') < 0 && !name.Any(char.IsControl);
		}

		private static DataSourceBase FindDataSource(string dataSourceName)
		{
			if (string.IsNullOrEmpty(dataSourceName))
			{
				return ConnectionService2.CurrentDataSource;
			}
			return (ConnectionService2.DataSources ?? new DataSourceBase[0]).FirstOrDefault(d => d != null && string.Equals(d.Name, dataSourceName, StringComparison.OrdinalIgnoreCase));
		}

		private static Connection FindLinkedEntry(Connection connection, string dataSourceName, string id)
		{
			Guid key;
			if (string.IsNullOrEmpty(id) || !Guid.TryParse(id, out key) || key == Guid.Empty || key == connection.ID)
			{
				return null;
			}
			DataSourceBase dataSource = FindDataSource(dataSourceName);
			Connection found = dataSource == null || dataSource == ConnectionService2.CurrentDataSource ? ConnectionService2.FindConnection(key) : null;
			if (found == null && dataSource != null)
			{
				found = (dataSource.GetConnections() ?? new Connection[0]).FirstOrDefault(c => c != null && c.ID == key);
			}
			return found;
		}

		private static string GetCredentialLink(Connection connection, CredentialRepositoryDestination destination)
		{
			switch (destination)
			{
				case CredentialRepositoryDestination.VPN:
					return connection.VPN == null ? null : connection.VPN.VPNCredentialConnectionID;
				case CredentialRepositoryDestination.RDPGateway:
				case CredentialRepositoryDestination.Gateway:
					return connection.RDP == null ? null : connection.RDP.GatewayCredentialConnectionID;
				case CredentialRepositoryDestination.PuttyProxy:
					return connection.Putty == null ? null : connection.Putty.ProxyCredentialConnectionID;
				case CredentialRepositoryDestination.DataEntryUsername:
					return connection.DataEntry == null ? null : connection.DataEntry.CredentialConnectionID;
				case CredentialRepositoryDestination.DataEntrySendKey:
					return connection.DataEntry == null ? null : connection.DataEntry.SendKeyCredentialConnectionID;
				default:
					return connection.CredentialConnectionID;
			}
		}

		private static void SetCredentialLink(Connection connection, CredentialRepositoryDestination destination, string id)
		{
			switch (destination)
			{
				case CredentialRepositoryDestination.VPN:
					connection.VPN.VPNCredentialConnectionID = id;
					break;
				case CredentialRepositoryDestination.RDPGateway:
				case CredentialRepositoryDestination.Gateway:
					connection.RDP.GatewayCredentialConnectionID = id;
					break;
				case CredentialRepositoryDestination.PuttyProxy:
					connection.Putty.ProxyCredentialConnectionID = id;
					break;
				case CredentialRepositoryDestination.DataEntryUsername:
					connection.DataEntry.CredentialConnectionID = id;
					break;
				case CredentialRepositoryDestination.DataEntrySendKey:
					connection.DataEntry.SendKeyCredentialConnectionID = id;
					break;
				default:
					connection.CredentialConnectionID = id;
					break;
			}
		}

		/// <summary>Gets the user name, domain and password an entry holds itself for a destination.</summary>
		private static string[] GetOwnCredentials(Connection connection, CredentialRepositoryDestination destination)
		{
			switch (destination)
			{
				case CredentialRepositoryDestination.RDPGateway:
				case CredentialRepositoryDestination.Gateway:
					return new[] { connection.RDP.GatewayUserName, connection.RDP.GatewayDomain, connection.RDP.GatewayPassword };
				case CredentialRepositoryDestination.PuttyProxy:
					return new[] { connection.Putty.ProxyUserName, null, connection.Putty.ProxyPassword };
				default:
					if (connection.ConnectionType == ConnectionType.Credential && connection.Credentials != null)
					{
						return new[] { connection.Credentials.UserName, connection.Credentials.Domain, connection.Credentials.Password };
					}
					return new[] { connection.HostUserName, connection.HostDomain, connection.HostPassword };
			}
		}

		#endregion
	}
}
