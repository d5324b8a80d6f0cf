namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.Utils;

	/// <summary>
	/// Base of the security providers that encrypt the entries of a data source. The base encrypts nothing:
	/// entries are stored serialized, values are returned as they are and no passphrase is needed.
	/// </summary>
	public abstract class SecurityProviderBase : ConnectionIdResolver
	{
		/// <summary>
		/// Gets the name of the provider (its key in the data source settings); the name of its type unless it gives one.
		/// </summary>
		public override string Name
		{
			get
			{
				return this.GetType().Name;
			}
		}

		/// <summary>
		/// Gets the description of the provider.
		/// </summary>
		public virtual string Description
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the label of the provider's help.
		/// </summary>
		public virtual string HelpLabel
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the help text of the provider.
		/// </summary>
		public virtual string HelpText
		{
			get
			{
				return this.Description;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a passphrase is required.
		/// </summary>
		public virtual bool IsPassphraseRequired
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a passphrase may be used.
		/// </summary>
		public virtual bool IsPassphraseSupported
		{
			get
			{
				return this.IsPassphraseRequired;
			}
		}

		/// <summary>
		/// Gets the configuration of the provider for a data source.
		/// </summary>
		/// <param name="context">The data source.</param>
		/// <returns>The configuration, or null when the provider needs none.</returns>
		public virtual SecurityProviderConfigurationBase GetConfiguration(ConnectionContext2 context)
		{
			return null;
		}

		/// <summary>
		/// Gets the configuration context of the provider for a data source.
		/// </summary>
		/// <param name="context">The data source.</param>
		/// <returns>The configuration, or null.</returns>
		public virtual SecurityProviderConfigurationBase GetProviderContext(ConnectionContext2 context)
		{
			return this.GetConfiguration(context);
		}

		/// <summary>
		/// Checks a configuration before it is applied.
		/// </summary>
		/// <returns><c>true</c> when it is valid.</returns>
		public virtual bool ValidateConfiguration(ConnectionContext2 context, SecurityProviderConfigurationBase configuration)
		{
			return true;
		}

		/// <summary>
		/// Checks the stored security data of a data source against the passphrase.
		/// </summary>
		/// <returns><c>true</c> when it matches.</returns>
		public virtual bool ValidatePassphrase(ConnectionContext2 context, string securityData)
		{
			return !this.IsPassphraseRequired;
		}

		/// <summary>
		/// Checks a passphrase configuration.
		/// </summary>
		/// <returns><c>true</c> when it matches.</returns>
		public virtual bool CheckPassphrase(ConnectionContext2 context, string configuration)
		{
			return !this.IsPassphraseRequired;
		}

		/// <summary>
		/// Checks whether a passphrase is known for a data source.
		/// </summary>
		/// <returns><c>true</c> when one is known.</returns>
		public virtual bool HasPassphrase(ConnectionContext2 context, SecurityProviderConfigurationBase configuration)
		{
			return false;
		}

		/// <summary>
		/// Serializes (and, in providers that encrypt, encrypts with the passphrase) an entry.
		/// </summary>
		/// <returns>The stored form of the entry.</returns>
		public virtual string EncryptPassphrase(ConnectionContext2 context, Connection connection)
		{
			return base.EncryptConnection(context, connection);
		}

		/// <summary>
		/// Encrypts an entry for storage through <see cref="EncryptPassphrase"/>.
		/// </summary>
		/// <returns>The stored form of the entry.</returns>
		public override string EncryptConnection(ConnectionContext2 context, Connection connection)
		{
			return this.EncryptPassphrase(context, connection);
		}

		/// <summary>
		/// Decrypts one value of an entry through <see cref="DecryptPassphrase"/>.
		/// </summary>
		/// <returns>The value in clear.</returns>
		public override string DecryptValue(ConnectionContext2 context, Guid id, string value)
		{
			return this.DecryptPassphrase(context, id, value);
		}

		/// <summary>
		/// Decrypts a value encrypted with the passphrase.
		/// </summary>
		/// <returns>The value in clear.</returns>
		public virtual string DecryptPassphrase(ConnectionContext2 context, Guid dataSourceId, string value)
		{
			return value;
		}

		/// <summary>
		/// Tells whether a stored value is plain serialized data (XML or JSON) rather than an encrypted payload.
		/// </summary>
		/// <param name="value">The stored value.</param>
		/// <returns><c>true</c> for plain data.</returns>
		protected static bool IsDataPacket(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			string trimmed = value.TrimStart();
			return trimmed.StartsWith("<", StringComparison.Ordinal) || trimmed.StartsWith("{", StringComparison.Ordinal);
		}

		/// <summary>
		/// Tells whether a stored value is not a base-64 payload of this provider (plain data, or text in another encoding),
		/// in which case it is kept as it is.
		/// </summary>
		/// <param name="value">The stored value.</param>
		/// <returns><c>true</c> when the value is not a payload to decrypt.</returns>
		protected static bool isEncodedEncryptedString(string value)
		{
			if (IsDataPacket(value))
			{
				return true;
			}

			string trimmed = value.Trim();
			if (trimmed.Length % 4 != 0)
			{
				return true;
			}

			try
			{
				Convert.FromBase64String(trimmed);
				return false;
			}
			catch (FormatException)
			{
				return true;
			}
		}
	}
}
