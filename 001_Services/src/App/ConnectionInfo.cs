using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Base of the connection logs of the data sources, with the values of an entry the logs write: its
	/// names, folder, type, parent, security group and host (left out for private entries).
	/// </summary>
	public abstract class ConnectionInfo
	{
		/// <summary>Gets the name of an entry.</summary>
		public static string GetName(Connection connection)
		{
			return connection == null ? string.Empty : connection.Name ?? string.Empty;
		}

		/// <summary>Gets the name of an entry, with its parent's name for a sub entry.</summary>
		public static string GetConnectionName(Connection connection)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			if (connection.Parent != null)
			{
				return GetName(connection.Parent) + " - " + GetName(connection);
			}
			return GetName(connection);
		}

		/// <summary>Gets the name of an entry as the logs show it (a quick connect shows its host).</summary>
		public static string GetConnectionNameForLog(Connection connection)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			if (connection.IsQuickConnect && string.IsNullOrEmpty(connection.Name))
			{
				return connection.Host ?? string.Empty;
			}
			return GetConnectionName(connection);
		}

		/// <summary>Gets the folder and name of an entry.</summary>
		public static string GetConnectionNameFullPath(Connection connection)
		{
			string group = GetGroupName(connection);
			string name = GetConnectionName(connection);
			return string.IsNullOrEmpty(group) ? name : group + "\\" + name;
		}

		/// <summary>Gets the display name of an entry.</summary>
		public static string GetDisplayName(Connection connection)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			string display = ConnectionHandlerRegistry.GetDisplayName(connection);
			return string.IsNullOrEmpty(display) ? GetName(connection) : display;
		}

		/// <summary>Gets the folder of an entry (its parent's for a sub entry).</summary>
		public static string GetGroupName(Connection connection)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			Connection owner = connection.Parent ?? connection;
			return owner.GroupMain ?? string.Empty;
		}

		/// <summary>Gets the folder path of an entry, with the data source's name first.</summary>
		public static string GetGroupNameFullPath(Connection connection)
		{
			string group = GetGroupName(connection);
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || string.IsNullOrEmpty(dataSource.Name))
			{
				return group;
			}
			return string.IsNullOrEmpty(group) ? dataSource.Name : dataSource.Name + "\\" + group;
		}

		/// <summary>Gets the type of an entry as stored in the logs (the number of its type).</summary>
		public static object GetConnectionTypeId(Connection connection)
		{
			if (connection == null)
			{
				return DBNull.Value;
			}
			return (int)connection.ConnectionType;
		}

		/// <summary>Gets the identifier of an entry's parent entry (null when it has none).</summary>
		public static object GetParentId(Connection connection)
		{
			if (connection == null || connection.Parent == null)
			{
				return null;
			}
			return connection.Parent.ID;
		}

		/// <summary>Gets the security group of an entry as text (null when it has none).</summary>
		public static string GetSecurityGroup(Connection connection)
		{
			if (connection == null || connection.SecurityGroup == Guid.Empty)
			{
				return null;
			}
			return connection.SecurityGroup.ToString();
		}

		/// <summary>
		/// Gets the host written to the logs: the entry's host, or null for a private entry, whose host stays
		/// out of the shared logs.
		/// </summary>
		public static object GetProtectedHost(Connection connection)
		{
			if (connection == null || string.IsNullOrEmpty(connection.Host))
			{
				return null;
			}
			if (connection.IsPrivate)
			{
				return null;
			}
			return connection.Host;
		}
	}
}
