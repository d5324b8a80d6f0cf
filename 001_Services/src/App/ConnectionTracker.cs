using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Folders and the bookkeeping of entries: the folder kinds, the values a folder entry holds, the parents
	/// of an entry, folder paths, and which entries were changed since they were loaded.
	/// </summary>
	public static class ConnectionTracker
	{
		#region Fields

		private const char GroupLevelSeparator = '\\';

		private static readonly List<GroupConnectionTypeDescriptor> descriptors = new List<GroupConnectionTypeDescriptor>();
		private static readonly HashSet<Guid> changedConnections = new HashSet<Guid>();
		private static readonly HashSet<Guid> changedAttachments = new HashSet<Guid>();
		private static readonly List<Connection> subConnectionClipboard = new List<Connection>();
		private static readonly object sync = new object();

		#endregion

		#region Constructors

		static ConnectionTracker()
		{
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Normal, string.Empty, "Folder"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Database, string.Empty, "Database"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.ApplicationAliases, string.Empty, "Application Aliases"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Credential, string.Empty, "Credentials"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Docker, string.Empty, "Docker Host"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.HyperV, string.Empty, "Hyper-V Host"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Multi, string.Empty, "Multi Sessions"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Purity, string.Empty, "Pure Storage"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Tabbed, string.Empty, "Tabbed Folder"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.Unsorted, string.Empty, "Unsorted"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.VMware, string.Empty, "VMware Host"));
			descriptors.Add(new GroupConnectionTypeDescriptor(GroupConnectionType.XenServer, string.Empty, "XenServer Host"));
		}

		#endregion

		#region Properties

		/// <summary>Gets every folder kind.</summary>
		public static GroupConnectionTypeDescriptor[] All
		{
			get { return descriptors.ToArray(); }
		}

		/// <summary>Gets every folder kind.</summary>
		public static GroupConnectionTypeDescriptor[] Descriptors
		{
			get { return descriptors.ToArray(); }
		}

		/// <summary>Gets every folder kind.</summary>
		public static List<GroupConnectionTypeDescriptor> Handlers
		{
			get { return new List<GroupConnectionTypeDescriptor>(descriptors); }
		}

		#endregion

		#region Methods / Kinds

		/// <summary>Gets the key of a folder kind, used by templates.</summary>
		public static string BuildTypeKey(GroupConnectionType groupType, string subType)
		{
			return "Group" + groupType + StringUtilsNullToEmpty(subType);
		}

		/// <summary>Finds the descriptor of a folder kind and sub type.</summary>
		public static GroupConnectionTypeDescriptor FindHandler(GroupConnectionType groupType, string subType)
		{
			return descriptors.FirstOrDefault(d => d.Type == groupType && string.Equals(d.ConnectionSubType, StringUtilsNullToEmpty(subType), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Gets whether a folder's kind is known and allowed.</summary>
		public static bool IsSupported(GroupConnection group)
		{
			if (group == null)
			{
				return false;
			}
			GroupConnectionTypeDescriptor descriptor = FindHandler(group.GroupType, group.ConnectionSubType);
			return descriptor != null && ConnectionActionRules.CanAddOrEdit(descriptor);
		}

		#endregion

		#region Methods / Folder values

		/// <summary>Gets the host of a folder entry.</summary>
		public static string GetHostName(Connection connection)
		{
			return connection == null ? string.Empty : connection.Host ?? string.Empty;
		}

		/// <summary>Sets the host of a folder entry.</summary>
		public static void SetHostName(Connection connection, string value)
		{
			connection.Host = value;
		}

		/// <summary>Gets the user name of a folder entry.</summary>
		public static string GetUserName(Connection connection)
		{
			return connection == null ? string.Empty : connection.HostUserName ?? string.Empty;
		}

		/// <summary>Sets the user name of a folder entry.</summary>
		public static void SetUserName(Connection connection, string value)
		{
			connection.HostUserName = value;
		}

		/// <summary>Gets the domain of a folder entry.</summary>
		public static string GetDomain(Connection connection)
		{
			return connection == null ? string.Empty : connection.HostDomain ?? string.Empty;
		}

		/// <summary>Sets the domain of a folder entry.</summary>
		public static void SetDomain(Connection connection, string value)
		{
			connection.HostDomain = value;
		}

		/// <summary>Gets the password of a folder entry.</summary>
		public static string GetPassword(Connection connection)
		{
			return connection == null ? string.Empty : connection.HostPassword ?? string.Empty;
		}

		/// <summary>Sets the password of a folder entry.</summary>
		public static bool SetPassword(Connection connection, string password)
		{
			if (connection == null)
			{
				return false;
			}
			connection.HostPassword = password;
			return true;
		}

		/// <summary>Sets the description of a folder entry.</summary>
		public static void SetDescription(Connection connection, string description)
		{
			connection.Description = description;
		}

		/// <summary>Gets the display name of a folder entry: its name, else the last level of its path.</summary>
		public static string GetDisplayName(Connection connection)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			if (!string.IsNullOrEmpty(connection.Name))
			{
				return connection.Name;
			}
			string[] levels = SplitInformationGroup(connection.GroupMain);
			return levels.Length == 0 ? string.Empty : levels[levels.Length - 1];
		}

		/// <summary>
		/// Gets the connection string of a database folder (kept in the folder's URL field).
		/// </summary>
		public static DataConnectionString GetConnectionString(Connection connection)
		{
			if (connection == null || connection.GroupDetails == null || connection.GroupDetails.GroupType != GroupConnectionType.Database || string.IsNullOrEmpty(connection.Url))
			{
				return null;
			}
			DataConnectionString connectionString = new DataConnectionString();
			connectionString.ConnectionString = connection.Url;
			return connectionString;
		}

		/// <summary>Sets the connection string of a database folder.</summary>
		public static void SetConnectionString(Connection connection, DataConnectionString connectionString)
		{
			if (connection == null)
			{
				return;
			}
			connection.Url = connectionString == null ? string.Empty : connectionString.ConnectionString;
		}

		#endregion

		#region Methods / Folder paths

		/// <summary>Splits a folder path into its levels.</summary>
		public static string[] SplitInformationGroup(string group)
		{
			if (string.IsNullOrEmpty(group))
			{
				return new string[0];
			}
			return group.Split(new[] { GroupLevelSeparator }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>Gets a folder path without a trailing separator.</summary>
		public static string GetFormattedGroupLastIsNotSlash(string group)
		{
			if (string.IsNullOrEmpty(group))
			{
				return string.Empty;
			}
			return group.TrimEnd(GroupLevelSeparator);
		}

		/// <summary>Removes one folder from the folders of an entry.</summary>
		public static void RemoveFromGroup(Connection connection, string group)
		{
			if (connection == null || string.IsNullOrEmpty(group))
			{
				return;
			}
			string[] groups = connection.Groups;
			if (groups.Length <= 1)
			{
				return;
			}
			string[] remaining = groups.Where(g => !string.Equals(GetFormattedGroupLastIsNotSlash(g), GetFormattedGroupLastIsNotSlash(group), StringComparison.OrdinalIgnoreCase)).ToArray();
			if (remaining.Length != groups.Length)
			{
				connection.Group = string.Join(";", remaining);
				MarkChanged(connection);
			}
		}

		/// <summary>
		/// Gets the folder entries above an entry, the nearest first.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <param name="includeParentEntry">Whether the entry's parent entry (for a sub entry) comes first.</param>
		/// <param name="includeSelf">Whether the entry itself comes first.</param>
		public static IEnumerable<Connection> GetParents(Connection connection, bool includeParentEntry, bool includeSelf)
		{
			List<Connection> parents = new List<Connection>();
			if (connection == null)
			{
				return parents;
			}
			if (includeSelf)
			{
				parents.Add(connection);
			}
			if (includeParentEntry && connection.Parent != null)
			{
				parents.Add(connection.Parent);
			}
			string[] levels = SplitInformationGroup(connection.GroupMain);
			if (levels.Length == 0)
			{
				return parents;
			}
			Connection[] all = ConnectionService2.AllConnections2 ?? new Connection[0];
			for (int depth = levels.Length; depth > 0; depth--)
			{
				string path = string.Join(GroupLevelSeparator.ToString(), levels, 0, depth);
				if (connection.ConnectionType == ConnectionType.Group && depth == levels.Length)
				{
					continue;
				}
				Connection folder = all.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && string.Equals(GetFormattedGroupLastIsNotSlash(c.GroupMain), path, StringComparison.OrdinalIgnoreCase));
				if (folder != null && folder.ID != connection.ID)
				{
					parents.Add(folder);
				}
			}
			return parents;
		}

		/// <summary>Gets the folder entries above an entry, the nearest first.</summary>
		public static IEnumerable<Connection> GetParentConnections(Connection connection, bool includeParentEntry, bool includeSelf)
		{
			return GetParents(connection, includeParentEntry, includeSelf);
		}

		#endregion

		#region Methods / Changes

		/// <summary>Notes that an entry was changed.</summary>
		public static void MarkChanged(Connection connection)
		{
			if (connection == null)
			{
				return;
			}
			lock (sync)
			{
				changedConnections.Add(connection.ID);
			}
			connection.UpdateDateTime = DateTime.Now;
		}

		/// <summary>Notes that the attachments of an entry were changed.</summary>
		public static void MarkAttachmentsChanged(Connection connection)
		{
			if (connection == null)
			{
				return;
			}
			lock (sync)
			{
				changedAttachments.Add(connection.ID);
			}
		}

		/// <summary>Gets whether an entry was changed since it was loaded or saved.</summary>
		internal static bool IsChanged(Connection connection)
		{
			lock (sync)
			{
				return connection != null && (changedConnections.Contains(connection.ID) || changedAttachments.Contains(connection.ID));
			}
		}

		/// <summary>Saves an entry to the current data source and clears its change marks.</summary>
		public static bool Save(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}
			bool saved = ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, ConnectionDataSourceDestination.Auto);
			if (saved)
			{
				lock (sync)
				{
					changedConnections.Remove(connection.ID);
					changedAttachments.Remove(connection.ID);
				}
			}
			return saved;
		}

		/// <summary>
		/// Readies an entry to take overrides: gives it the override settings of its type when it has none.
		/// </summary>
		public static void PrepareConnectionForOverride(Connection connection)
		{
			if (connection == null)
			{
				return;
			}
			ConnectionHandlerRegistry.PrepareConnection(connection);
			MarkChanged(connection);
		}

		/// <summary>
		/// Gets whether an imported entry is to be skipped: folders that already exist and entries already in
		/// the data source.
		/// </summary>
		/// <param name="connection">The imported entry.</param>
		/// <param name="allowDuplicates">Whether an entry with the same identifier may be imported again.</param>
		/// <param name="skipExistingGroups">Whether folders that already exist are skipped.</param>
		public static bool ShouldSkipImport(Connection connection, bool allowDuplicates, bool skipExistingGroups)
		{
			if (connection == null)
			{
				return true;
			}
			Connection[] all = ConnectionService2.AllConnections2 ?? new Connection[0];
			if (skipExistingGroups && connection.ConnectionType == ConnectionType.Group)
			{
				string path = GetFormattedGroupLastIsNotSlash(connection.GroupMain);
				if (all.Any(c => c.ConnectionType == ConnectionType.Group && string.Equals(GetFormattedGroupLastIsNotSlash(c.GroupMain), path, StringComparison.OrdinalIgnoreCase)))
				{
					return true;
				}
			}
			if (!allowDuplicates && all.Any(c => c.ID == connection.ID))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Puts copied sub entries on the sub entry clipboard, to be pasted under another entry.
		/// </summary>
		public static void AddToSubConnectionClipboard(Connection[] connections, Connection[] parents)
		{
			lock (sync)
			{
				subConnectionClipboard.Clear();
				if (connections == null)
				{
					return;
				}
				foreach (Connection connection in connections)
				{
					if (connection != null && (connection.IsChild || (parents != null && parents.Contains(connection))))
					{
						subConnectionClipboard.Add(connection);
					}
				}
			}
		}

		#endregion

		private static string StringUtilsNullToEmpty(string value)
		{
			return value ?? string.Empty;
		}

		#region Methods / Folder type provider

		/// <summary>Gets the folder types, as entry-type handlers.</summary>
		public static ApplicationGroup[] ConnectionItems
		{
			get { return Descriptors; }
		}

		/// <summary>Finds the folder type of a kind and sub type.</summary>
		public static GroupConnectionTypeDescriptor FindItem(GroupConnectionType type, string name)
		{
			return FindHandler(type, name);
		}

		/// <summary>Gets the key of a folder kind and sub type.</summary>
		public static string GetFormattedName(GroupConnectionType type, string name)
		{
			return BuildTypeKey(type, name);
		}

		/// <summary>Gets the host of a folder entry.</summary>
		public static string GetAddress(Connection connection)
		{
			return GetHostName(connection);
		}

		/// <summary>Sets the host of a folder entry.</summary>
		public static void SetHost(Connection connection, string value)
		{
			SetHostName(connection, value);
		}

		/// <summary>Gets the domain of a folder entry.</summary>
		public static string GetDomainName(Connection connection)
		{
			return GetDomain(connection);
		}

		/// <summary>Sets the password of a folder entry; false when there is no entry.</summary>
		public static bool TrySetPassword(Connection connection, string password)
		{
			return SetPassword(connection, password);
		}

		/// <summary>Clears the host, user name, domain and password a folder entry holds.</summary>
		public static void Reset(Connection connection)
		{
			if (connection == null)
			{
				return;
			}
			connection.Host = null;
			connection.HostUserName = null;
			connection.HostDomain = null;
			connection.HostPassword = null;
		}

		/// <summary>Gets the folder path of an entry, without separators at its ends.</summary>
		public static string GetPath(Connection connection)
		{
			return connection == null ? string.Empty : FormatPath(connection.Group);
		}

		/// <summary>Moves an entry to a folder path; true when its folder changed.</summary>
		public static bool SetPath(Connection connection, string path)
		{
			if (connection == null)
			{
				return false;
			}
			var formatted = FormatPath(path);
			if (string.Equals(FormatPath(connection.Group), formatted, StringComparison.Ordinal))
			{
				return false;
			}
			connection.Group = formatted;
			return true;
		}

		/// <summary>Sets the folder of an entry from its levels.</summary>
		public static void SetGroupNames(Connection connection, string[] groupNames)
		{
			connection.Group = string.Join(GroupLevelSeparator.ToString(), (groupNames ?? new string[0]).Where(n => !string.IsNullOrEmpty(n)).ToArray());
		}

		/// <summary>Gets a folder path without separators at its ends.</summary>
		public static string FormatPath(string path)
		{
			return string.IsNullOrEmpty(path) ? string.Empty : path.Trim(GroupLevelSeparator);
		}

		/// <summary>Splits a folder path into its levels.</summary>
		public static string[] ParseGroupNames(string groupName)
		{
			return SplitInformationGroup(groupName);
		}

		/// <summary>Gets the path of every level of a folder path, from the top ("A", "A\B", "A\B\C").</summary>
		public static string[] GetGroupNames(string groupName)
		{
			var levels = SplitInformationGroup(groupName);
			var result = new string[levels.Length];
			for (int i = 0; i < levels.Length; i++)
			{
				result[i] = i == 0 ? levels[0] : result[i - 1] + GroupLevelSeparator + levels[i];
			}
			return result;
		}

		/// <summary>True when a folder path is not blank and none of its levels is blank.</summary>
		public static bool IsValidGroupName(string groupName)
		{
			if (string.IsNullOrWhiteSpace(groupName))
			{
				return false;
			}
			return FormatPath(groupName).Split(GroupLevelSeparator).All(level => !string.IsNullOrWhiteSpace(level));
		}

		/// <summary>Gets the entries of the current data source in the folder of a folder entry.</summary>
		public static Connection[] GetChildConnections(Connection connection, bool recursive, bool includeGroups)
		{
			if (connection == null)
			{
				return new Connection[0];
			}
			return FindConnections(GetPath(connection), recursive, includeGroups).Where(c => c != connection && c.ID != connection.ID).ToArray();
		}

		/// <summary>
		/// Gets the entries of the current data source in a folder (and its sub folders when
		/// <paramref name="recursive"/>); folder entries only when <paramref name="includeGroups"/>.
		/// </summary>
		public static Connection[] FindConnections(string groupName, bool recursive, bool includeGroups = false)
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			var all = (dataSource == null ? null : dataSource.GetConnections()) ?? new Connection[0];
			var path = FormatPath(groupName);
			return all.Where(c => c != null && (includeGroups || c.ConnectionType != ConnectionType.Group)).Where(c =>
			{
				var group = FormatPath(c.Group);
				if (string.Equals(group, path, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				return recursive && (path.Length == 0 ? group.Length > 0 : group.StartsWith(path + GroupLevelSeparator, StringComparison.OrdinalIgnoreCase));
			}).ToArray();
		}

		#endregion
	}
}
