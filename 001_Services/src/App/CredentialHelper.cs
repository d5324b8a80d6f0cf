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

		/// <summary>Creates the resolution of stored credentials.</summary>
		public static CredentialResolution CreateResolution(CredentialsConnection credentials)
		{
			if (credentials == null)
			{
				return null;
			}
			return new CredentialResolution(credentials);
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
				return connection.Credentials == null ? null : new CredentialResolution(connection.Credentials);
			}
			if (source.ConnectionType == ConnectionType.Credential && source.Credentials != null)
			{
				return new CredentialResolution(source.Credentials);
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
	}
}
