using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Base of the security providers: how a data source's entries, logs and values are serialized,
	/// encrypted and decrypted. Every decryption goes through <see cref="DecryptValue"/>; this base stores
	/// entries serialized and values as they are.
	/// </summary>
	public abstract class ConnectionIdResolver : ISecurityProviderHost
	{
		/// <summary>Gets the name of the provider (its key in the data source settings).</summary>
		public abstract string Name { get; }

		/// <summary>Gets the message of the last error.</summary>
		public string LastErrorMessage { get; protected set; }

		/// <summary>Creates a new instance of the provider.</summary>
		public virtual ConnectionIdResolver CreateInstance()
		{
			return (ConnectionIdResolver)Activator.CreateInstance(GetType(), true);
		}

		/// <summary>Decrypts one value of an entry.</summary>
		public virtual string DecryptValue(ConnectionContext2 context, Guid id, string value)
		{
			return value;
		}

		/// <summary>Decrypts a text of an entry (a session log text ...).</summary>
		public string DecryptText(ConnectionContext2 context, Guid connectionId, string text)
		{
			return DecryptValue(context, connectionId, text);
		}

		/// <summary>Decrypts the data of a connection log entry.</summary>
		public string DecryptLogData(ConnectionContext2 context, Guid connectionId, string data)
		{
			return DecryptValue(context, connectionId, data);
		}

		/// <summary>Decrypts the data of an entry's history.</summary>
		public string DecryptHistoryData(ConnectionContext2 context, Guid connectionId, string data)
		{
			return DecryptValue(context, connectionId, data);
		}

		/// <summary>Decrypts a value stored by the data source for an entry.</summary>
		public string DecryptDataSourceValue(ConnectionContext2 context, Guid connectionId, string data)
		{
			return DecryptValue(context, connectionId, data);
		}

		/// <summary>
		/// Decrypts an entry read from a gateway's data, and renames the gateway's session type names to this
		/// program's.
		/// </summary>
		public string UpdateGatewayConnectionTypeNameToRdmFormat(ConnectionContext2 context, Guid connectionId, string data)
		{
			string value = DecryptValue(context, connectionId, data);
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			return value.Replace("<ConnectionType>RDPGateway</ConnectionType>", "<ConnectionType>RemoteDesktopGatewayConnection</ConnectionType>")
				.Replace("<ConnectionType>Gateway</ConnectionType>", "<ConnectionType>RemoteDesktopGatewayConnection</ConnectionType>");
		}

		/// <summary>Encrypts an entry for storage.</summary>
		public virtual string EncryptConnection(ConnectionContext2 context, Connection connection)
		{
			return ObjectSerializer.SerializeToString(connection);
		}

		/// <summary>Serializes (and encrypts) an entry for a data source.</summary>
		public string Serialize(DataSourceBase dataSource, Connection connection)
		{
			return EncryptConnection(dataSource as ConnectionContext2, connection);
		}

		/// <summary>Serializes (and encrypts) an entry for a data source.</summary>
		public string Serialize(ConnectionContext2 context, Connection connection)
		{
			return EncryptConnection(context, connection);
		}

		/// <summary>Serializes (and encrypts) an entry for a data source.</summary>
		public string SerializeConnection(DataSourceBase dataSource, Connection connection)
		{
			return Serialize(dataSource, connection);
		}

		/// <summary>
		/// Runs what the provider needs once the user is authenticated on a data source (loading its
		/// settings); returns false, with <see cref="LastErrorMessage"/> set, when it fails.
		/// </summary>
		public virtual bool DoPostAuthenticationProcedure(DataSource2 dataSource, string settings)
		{
			LastErrorMessage = null;
			return true;
		}

		/// <summary>
		/// Reads the settings a server keeps for the provider; a provider that keeps none accepts them.
		/// Returns false, with <see cref="LastErrorMessage"/> set, when they can't be used.
		/// </summary>
		public virtual bool ReadServerSettings(ConnectionContext2 context, string settings)
		{
			LastErrorMessage = null;
			return true;
		}

		/// <summary>
		/// Configures the provider for a data source; returns whether the entries must be encrypted again
		/// (always, as the provider changes).
		/// </summary>
		public virtual bool Configure(DataSourceBase dataSource, ProviderSettings settings)
		{
			LastErrorMessage = null;
			return true;
		}

		/// <summary>
		/// Throws when the current user may not use the provider's configuration on a data source.
		/// </summary>
		public virtual void EnsureUserHasAccessOrThrow(ConnectionContext2 context, SecurityProviderConfigurationBase configuration)
		{
			if (context == null)
			{
				throw new UnauthorizedAccessException("No data source to check the access to.");
			}
		}
	}
}
