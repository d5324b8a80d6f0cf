using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// One row of a data source's entry table while it is loaded: the entry's identifier, its stored
	/// (serialized) value, its counters and security group, and the entry once read. A record also stands for
	/// an entry type in the add/edit rules (<see cref="TypeValue"/>, <see cref="Name"/>).
	/// </summary>
	public class ConnectionRecord : IDisposable
	{
		#region Fields

		private Connection connection;
		private object value;
		private string name;
		private object typeValue;

		#endregion

		#region Properties

		/// <summary>Gets or sets the identifier of the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>
		/// Gets or sets the stored value of the entry: its serialized XML as read, or what a reader made of it.
		/// </summary>
		public dynamic Value
		{
			get { return value; }
			set { this.value = (object)value; }
		}

		/// <summary>Gets or sets the security group of the entry.</summary>
		public Guid? SecurityGroup { get; set; }

		/// <summary>Gets or sets the number of attachments of the entry.</summary>
		public int AttachmentCount { get; set; }

		/// <summary>Gets or sets the number of private attachments of the entry.</summary>
		public int AttachmentPrivateCount { get; set; }

		/// <summary>Gets or sets the number of open to-do items of the entry.</summary>
		public int TodoOpenCount { get; set; }

		/// <summary>Gets or sets the number of handbook pages of the entry.</summary>
		public int HandbookCount { get; set; }

		/// <summary>Gets or sets the security context the record was read under.</summary>
		public ConnectionIdResolver ActiveConnection { get; set; }

		/// <summary>Gets the entry's XML once its security was opened (null before).</summary>
		public string Data { get; private set; }

		/// <summary>Gets the hash of <see cref="Data"/>, kept by the offline cache (null before the security was opened).</summary>
		public string OfflineHash { get; private set; }

		/// <summary>Gets the entry read from the record (null before it is read).</summary>
		public Connection Connection
		{
			get { return connection; }
		}

		/// <summary>Gets the entry read from the record (null before it is read).</summary>
		public Connection Entry
		{
			get { return connection; }
		}

		/// <summary>Gets the name of the entry, or of the entry type the record stands for.</summary>
		public string Name
		{
			get
			{
				if (name != null)
				{
					return name;
				}
				return connection == null ? string.Empty : connection.Name ?? string.Empty;
			}
		}

		/// <summary>Gets the kind value (an enum member) of the entry or entry type.</summary>
		public object TypeValue
		{
			get
			{
				if (typeValue != null)
				{
					return typeValue;
				}
				return connection == null ? null : (object)connection.ConnectionType;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Opens the record: takes the entry's XML from the stored value (decrypted by the record's security
		/// context, else the current security provider, when it is not plain XML) and computes its hash.
		/// </summary>
		public void OpenSecurityAndDecrypt(DataSourceBase dataSource, bool prompt)
		{
			string value = this.value as string;
			if (value == null && this.value != null)
			{
				value = ObjectSerializer.Serialize(this.value);
			}
			if (string.IsNullOrEmpty(value))
			{
				Data = null;
				OfflineHash = null;
				return;
			}
			if (!value.TrimStart().StartsWith("<", StringComparison.Ordinal))
			{
				ConnectionIdResolver resolver = ActiveConnection ?? SecurityProviderRegistry.CurrentSecurityProvider;
				if (resolver != null)
				{
					value = resolver.DecryptValue(dataSource as ConnectionContext2, ConnectionID, value);
				}
			}
			if (string.IsNullOrEmpty(value))
			{
				Data = null;
				OfflineHash = null;
				return;
			}
			Data = value;
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value));
				OfflineHash = BitConverter.ToString(hash).Replace("-", string.Empty);
			}
		}

		/// <summary>
		/// Reads the entry from the opened XML.
		/// </summary>
		/// <param name="encrypted">Whether the entry's secure fields stay encrypted.</param>
		public void SetSecureFieldsEncrypted(bool encrypted)
		{
			if (string.IsNullOrEmpty(Data))
			{
				return;
			}
			Connection read = ObjectSerializer.Deserialize<Connection>(Data, false);
			if (read == null)
			{
				return;
			}
			Apply(read);
		}

		/// <summary>Releases the entry's text.</summary>
		public void Dispose()
		{
			Data = null;
			value = null;
		}

		/// <summary>
		/// Reads the entries of records (those already read are kept) and returns them.
		/// </summary>
		public static Connection[] ToConnections(DataSourceBase dataSource, List<ConnectionRecord> records)
		{
			List<Connection> connections = new List<Connection>();
			if (records == null)
			{
				return connections.ToArray();
			}
			foreach (ConnectionRecord record in records)
			{
				if (record == null)
				{
					continue;
				}
				if (record.connection == null)
				{
					Connection read = record.value as Connection;
					if (read == null)
					{
						if (record.Data == null && record.value is string)
						{
							record.OpenSecurityAndDecrypt(dataSource, false);
						}
						string xml = record.Data;
						if (!string.IsNullOrEmpty(xml))
						{
							read = ObjectSerializer.Deserialize<Connection>(xml, false);
						}
					}
					if (read == null)
					{
						continue;
					}
					record.Apply(read);
				}
				connections.Add(record.connection);
			}
			return connections.ToArray();
		}

		private void Apply(Connection read)
		{
			if (read.ID == Guid.Empty)
			{
				read.ID = ConnectionID;
			}
			if (SecurityGroup.HasValue)
			{
				read.SecurityGroup = SecurityGroup.Value;
			}
			connection = read;
		}

		/// <summary>
		/// Gives the record that stands for an entry type in the add/edit rules.
		/// </summary>
		public static explicit operator ConnectionRecord(ConnectionFilter filter)
		{
			ApplicationGroup group = ApplicationGroup.FromFilter(filter);
			if (group == null)
			{
				return new ConnectionRecord { name = string.Empty };
			}
			object kind = group.Kind;
			string kindName = group.Name;
			if (group.IsAddOn || Equals(kind, Daldevel.RemoteDesktopManager.ConnectionType.Addon))
			{
				// add-on types are known by their add-on identifier
				kind = Daldevel.RemoteDesktopManager.ConnectionType.Addon;
				kindName = group.SubTypeValue;
			}
			return new ConnectionRecord { name = kindName, typeValue = kind };
		}

		#endregion
	}
}
