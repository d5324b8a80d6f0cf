using System;
using System.Xml.Serialization;

namespace App
{
	/// <summary>
	/// State of a SQL data source kept between two loads: database identity, repository, tenant and cached values.
	/// </summary>
	public abstract partial class SqlDataSource2
	{
		/// <summary>
		/// Gets the name of the table of the users' security (login, password, second factor).
		/// </summary>
		public string TableUserSecurity
		{
			get { return SQLTablePrefix + "UserSecurity"; }
		}

		/// <summary>
		/// Gets the name of the table of the users' profiles.
		/// </summary>
		public string TableUserProfile
		{
			get { return SQLTablePrefix + "UserProfile"; }
		}

		/// <summary>
		/// Latest version of a database that holds no entry yet (same as <see cref="DataSourceBase.EmptyVersion"/>).
		/// </summary>
		protected static readonly byte[] SwappedByteArray = new byte[8];

		private string currentRepositoryId;

		/// <summary>
		/// Opens the data source: a SQL data source is open when a connection to its database opens (its
		/// <see cref="IsLogged"/> only says so once the entries are loaded).
		/// </summary>
		/// <returns><c>true</c> when the database was reached.</returns>
		public override bool Open()
		{
			ConnectionStatus = System.Data.ConnectionState.Connecting;
			try
			{
				Login();
				using (System.Data.IDbConnection connection = OpenConnection(null, false))
				{
					OpenConnection(connection);
				}

				ConnectionStatus = System.Data.ConnectionState.Open;
				return true;
			}
			catch
			{
				ConnectionStatus = System.Data.ConnectionState.Broken;
				throw;
			}
		}

		/// <summary>
		/// Identity of the database as last read (null until read).
		/// </summary>
		[XmlIgnore]
		public SqlDatabaseInfo DatabaseInfo { get; set; }

		/// <summary>
		/// Unique id of the database the cache was built from (kept in the definition).
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Hash of the database the cache was built from (kept in the definition).
		/// </summary>
		public string VersionHash { get; set; }

		/// <summary>
		/// Version stamp of the entries held in the local cache.
		/// </summary>
		[XmlIgnore]
		public byte[] CachedVersion
		{
			get { return CacheVersion ?? EmptyVersion; }
			set { CacheVersion = value; }
		}

		/// <summary>
		/// Id of the repository the user works in, as stored in the database; the loaded repository when not set.
		/// </summary>
		[XmlIgnore]
		public string CurrentRepositoryId
		{
			get
			{
				if (!string.IsNullOrEmpty(currentRepositoryId))
				{
					return currentRepositoryId;
				}
				return Repository != null && Repository.ID != Guid.Empty ? Repository.ID.ToString() : null;
			}
			set { currentRepositoryId = value; }
		}

		/// <summary>
		/// Same as <see cref="CurrentRepositoryId"/>.
		/// </summary>
		[XmlIgnore]
		public string CurrentRepositoryID
		{
			get { return CurrentRepositoryId; }
			set { CurrentRepositoryId = value; }
		}

		/// <summary>
		/// Same as <see cref="CurrentRepositoryId"/>, as the log stores read it.
		/// </summary>
		[XmlIgnore]
		public string RepositoryId
		{
			get { return CurrentRepositoryId; }
		}

		/// <summary>
		/// Azure AD tenant the users of the data source come from (empty when not linked to Azure AD).
		/// </summary>
		public string AzureTenantID { get; set; }

		/// <summary>
		/// Ids of the repositories the user was granted, as read with the entries.
		/// </summary>
		[XmlIgnore]
		public byte[] UserRepositoryPermissionIDs { get; set; }

		/// <summary>
		/// Credentials remembered for the session (cleared with the credentials).
		/// </summary>
		[XmlIgnore]
		public string CachedCredentials { get; set; }

		/// <summary>
		/// A GUID parameter value; DBNull for no or an empty GUID.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <returns>The value to pass.</returns>
		public static object ToGuidOrNull(Guid? guid)
		{
			if (!guid.HasValue || guid.Value == Guid.Empty)
			{
				return DBNull.Value;
			}
			return guid.Value;
		}

		/// <summary>
		/// Reads a binary database value (bytes, or their Base64 text); null for a null value.
		/// </summary>
		/// <param name="value">The value read.</param>
		/// <returns>The bytes.</returns>
		protected byte[] GetByte(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return null;
			}
			var bytes = value as byte[];
			if (bytes != null)
			{
				return bytes;
			}
			var text = value as string;
			if (text != null)
			{
				try
				{
					return Convert.FromBase64String(text);
				}
				catch (FormatException)
				{
					return System.Text.Encoding.UTF8.GetBytes(text);
				}
			}
			return ToByteArray(value);
		}
	}
}
