using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Descriptor of a kind of credential entry (user name and password, private key, password manager...).
	/// </summary>
	public class CredentialItem : ApplicationGroup
	{
		/// <summary>
		/// Creates the descriptor of a kind of credential.
		/// </summary>
		public CredentialItem(CredentialResolverConnectionType type, string connectionSubType, string name)
			: base(type, connectionSubType, name)
		{
			this.Type = type;
		}

		/// <summary>
		/// Kind of credential described.
		/// </summary>
		public CredentialResolverConnectionType Type { get; private set; }

		/// <summary>
		/// Kind of credential described.
		/// </summary>
		public new CredentialResolverConnectionType Kind
		{
			get { return this.Type; }
		}

		/// <summary>
		/// Kind of credential described, as used in image keys.
		/// </summary>
		public CredentialResolverConnectionType ConnectionType
		{
			get { return this.Type; }
		}

		/// <summary>
		/// Add-on id of the kind described (empty for a built-in kind).
		/// </summary>
		public string ConnectionSubType
		{
			get { return this.SubTypeValue; }
		}

		/// <summary>
		/// Gets the CSV column names of a credential entry.
		/// </summary>
		public virtual string[] GetCsvColumns(Connection connection)
		{
			return new[] { "UserName", "Domain", "Password" };
		}

		/// <summary>
		/// Gets the CSV values of a credential entry for one of its factors, in column order; the password is
		/// left out when passwords must stay protected.
		/// </summary>
		public virtual string[] GetCsvValues(Connection connection, bool allowProtectedPassword, int index)
		{
			if (connection == null || index >= GetMaxNumberOfFactor(connection))
			{
				return null;
			}
			CredentialsConnection credentials = connection.Credentials;
			return new[] { credentials.UserName ?? string.Empty, credentials.Domain ?? string.Empty, allowProtectedPassword ? string.Empty : credentials.Password ?? string.Empty };
		}

		/// <summary>
		/// Gets the number of authentication factors a credential entry holds.
		/// </summary>
		public virtual int GetMaxNumberOfFactor(Connection connection)
		{
			return 1;
		}
	}
}
