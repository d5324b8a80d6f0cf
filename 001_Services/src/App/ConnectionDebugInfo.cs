using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// An entry read from a server data source or its cache: the record, plus the object it was read for,
	/// decrypted and read on demand.
	/// </summary>
	public class ConnectionDebugInfo : ConnectionRecord
	{
		/// <summary>Gets or sets the object the entry was read for (the caller's cache item).</summary>
		public object Object { get; set; }

		/// <summary>Decrypts the stored value of the entry.</summary>
		public void Decrypt(DataSourceBase dataSource, bool prompt)
		{
			OpenSecurityAndDecrypt(dataSource, prompt);
		}

		/// <summary>Fetches (decrypts) the stored value of the entry.</summary>
		public void FetchData(DataSourceBase dataSource, bool prompt)
		{
			OpenSecurityAndDecrypt(dataSource, prompt);
		}

		/// <summary>Reads the entry from its decrypted XML.</summary>
		public void Deserialize(bool encrypted)
		{
			SetSecureFieldsEncrypted(encrypted);
		}

		/// <summary>Decrypts and reads entries.</summary>
		public static void LoadConnections(DataSourceBase dataSource, List<ConnectionDebugInfo> infos)
		{
			if (infos == null)
			{
				return;
			}
			foreach (ConnectionDebugInfo info in infos)
			{
				if (info == null || info.Connection != null)
				{
					continue;
				}
				info.Decrypt(dataSource, false);
				info.Deserialize(false);
			}
		}

		/// <summary>Decrypts and reads entries; returns those that could be read.</summary>
		public static Connection[] ConvertConnectionStringAndApply(DataSourceBase dataSource, List<ConnectionDebugInfo> infos)
		{
			LoadConnections(dataSource, infos);
			List<Connection> connections = new List<Connection>();
			if (infos != null)
			{
				foreach (ConnectionDebugInfo info in infos)
				{
					if (info != null && info.Connection != null)
					{
						connections.Add(info.Connection);
					}
				}
			}
			return connections.ToArray();
		}

		/// <summary>Decrypts and reads the entries of a data source's table; returns those that could be read.</summary>
		public static Connection[] FromDataSourceConnectionList(DataSourceBase dataSource, List<ConnectionDebugInfo> infos)
		{
			return ConvertConnectionStringAndApply(dataSource, infos);
		}
	}
}
