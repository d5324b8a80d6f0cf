/*
 * Static helpers in a partial class that answer queries over connection collections held elsewhere
 * in the class and in other registries. They pick a list by content kind, filter by group prefix
 * or shared session, find parents and credential links, collect tab group names and check
 * restrictions. Most methods read static collections such as AllConnections, AllConnections2 or
 * the handler registries, and return an empty array instead of null when input is null or nothing
 * applies. A few change shared state: GetCachedConnection fills a cache keyed by group name,
 * RaiseChanged fires StateChanged, SetActiveSession replaces Settings, and LogOff clears the
 * session fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
	public static partial class ConnectionService2
	{
		/// <summary>
		/// Maps each content kind to the array behind it. Some arrays are returned straight from
		/// static properties, while the template and sync lists are copied with ToArray. Any kind
		/// without a case gets an empty array rather than null, so callers can iterate without a
		/// null check.
		/// </summary>
		public static Connection[] GetConnectionsByContent(ConnectionContent connectionContent)
		{
			switch (connectionContent)
			{
			case ConnectionContent.ConnectionTree:
				return ConnectionService2.AllConnections;
			case ConnectionContent.FavoritesConnections:
				return ConnectionService2.ReadyConnections;
			case ConnectionContent.RecentConnections:
				return TemplateManager.SharedTemplates.ToArray();
			case ConnectionContent.RecentlyUsedConnections:
				return TemplateManager.LocalConnections.ToArray();
			case ConnectionContent.SearchResults:
				return ConnectionService2.CredentialConnections;
			case ConnectionContent.TabContents:
				return ConnectionService2.DisplayConnections;
			case ConnectionContent.OpenedConnections:
				return ConnectionService2.Documents;
			case ConnectionContent.Computers:
				return ConnectionService2.ChildStoredConnections;
			case ConnectionContent.ADComputers:
				return ConnectionService2.Credentials;
			case ConnectionContent.ADGroups:
				return ConnectionService2.SafeStoredConnections;
			case ConnectionContent.AdminTools:
				return ConnectionService2.VisibleConnections;
			case ConnectionContent.ADGroupsComputers:
				return ConnectionService2.Scripts;
			case ConnectionContent.LastPassFolders:
				return ConnectionService2.DataEntryConnections;
			case ConnectionContent.ADGroupsUsers:
				return ConnectionService2.ReadOnlyConnections;
			case ConnectionContent.MacAdminTools:
				return ConnectionService2.ItemConnections;
			case ConnectionContent.Credentials:
				return ConnectionService2.Inventory;
			case ConnectionContent.ADUsers:
				return ConnectionService2.DocumentConnections;
			case ConnectionContent.AzureComputers:
				return ConnectionService2.UnsharedDocumentConnections;
			case ConnectionContent.CredentialsTraffic:
				return SyncManager.SyncConnections.ToArray();
			default:
				return new Connection[0];
			}
		}

		/// <summary>
		/// Filters AllConnections2 through a GroupPrefixMatcher that holds the prefix. A null or
		/// empty source yields an empty array. A null or empty prefix returns the source array
		/// itself, unfiltered, so the caller then holds that same array and not a copy.
		/// </summary>
		public static Connection[] GetConnectionsMatching(string groupPrefix)
		{
			ConnectionService2.GroupPrefixMatcher groupPrefixMatcher = new ConnectionService2.GroupPrefixMatcher();
			groupPrefixMatcher.GroupPrefix = groupPrefix;
			Connection[] array = AllConnections2;
			if (ArrayUtils.IsNullOrEmpty(array))
			{
				return new Connection[0];
			}
			if (!string.IsNullOrEmpty(groupPrefixMatcher.GroupPrefix))
			{
				return array.Where(new Func<Connection, bool>(groupPrefixMatcher.IsInGroupPrefix)).ToArray<Connection>();
			}
			return array;
		}

		/// <summary>
		/// Collects connections that refer to the credential by its ID string, scanning
		/// ConnectionRegistry.AvailableConnections first and then AllConnections. In each pass, an
		/// active credential override naming the credential as shared or personal credential is
		/// recorded as Override. The continue then skips the direct field checks, so that
		/// connection is added once in that pass. Otherwise the connection's own and tool
		/// credential IDs are compared, tagged Shared in the first pass and Local in the second,
		/// which also checks the data entry credential. A connection present in both sources can
		/// appear twice. A null credential gives an empty array.
		/// </summary>
		public static LinkedConnection[] GetCredentialLinks(Connection credential)
		{
			if (credential == null)
			{
				return new LinkedConnection[0];
			}
			List<LinkedConnection> list = new List<LinkedConnection>();
			foreach (Connection connection in ConnectionRegistry.AvailableConnections)
			{
				if (ConnectionOverrideManager.UsesCredentialOverride(connection, OverrideMode.Credentials))
				{
					// The stored IDs are compared as strings with credential.ID.ToString(), so
					// they only match when stored in that same text form.
					if (ConnectionOverrideManager.FindOverride(connection, OverrideMode.Credentials).CredentialConnectionID == credential.ID.ToString() || ConnectionOverrideManager.FindOverride(connection, OverrideMode.Credentials).PersonalCredentialConnectionID == credential.ID.ToString())
					{
						list.Add(new LinkedConnection(connection, LinkedConnectionInfoOrigin.Override));
						continue;
					}
				}
				if (connection.CredentialConnectionID == credential.ID.ToString() || connection.Tools.CredentialConnectionID == credential.ID.ToString() || connection.Tools.IntelAMTCredentialConnectionID == credential.ID.ToString() || connection.Tools.IntelAMTKVMCredentialConnectionID == credential.ID.ToString() || connection.Tools.ILOCredentials.CredentialConnectionID == credential.ID.ToString() || connection.Tools.SpiceworksCredentials.CredentialConnectionID == credential.ID.ToString())
				{
					list.Add(new LinkedConnection(connection, LinkedConnectionInfoOrigin.Shared));
				}
			}
			foreach (Connection connection2 in AllConnections)
			{
				if (ConnectionOverrideManager.UsesCredentialOverride(connection2, OverrideMode.Credentials))
				{
					if (ConnectionOverrideManager.FindOverride(connection2, OverrideMode.Credentials).CredentialConnectionID == credential.ID.ToString() || ConnectionOverrideManager.FindOverride(connection2, OverrideMode.Credentials).PersonalCredentialConnectionID == credential.ID.ToString())
					{
						list.Add(new LinkedConnection(connection2, LinkedConnectionInfoOrigin.Override));
						continue;
					}
				}
				if (connection2.CredentialConnectionID == credential.ID.ToString() || connection2.Tools.CredentialConnectionID == credential.ID.ToString() || connection2.Tools.IntelAMTCredentialConnectionID == credential.ID.ToString() || connection2.Tools.IntelAMTKVMCredentialConnectionID == credential.ID.ToString() || connection2.Tools.ILOCredentials.CredentialConnectionID == credential.ID.ToString() || connection2.Tools.SpiceworksCredentials.CredentialConnectionID == credential.ID.ToString() || connection2.DataEntry.CredentialConnectionID == credential.ID.ToString())
				{
					list.Add(new LinkedConnection(connection2, LinkedConnectionInfoOrigin.Local));
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Returns null for null input or for groups. A set Parent property is returned directly.
		/// Otherwise AllConnections2 is scanned for an entry whose direct Children hold the child's
		/// ID. Meeting the child itself at top level first means it sits at the root, so null is
		/// returned. Only one level of children is searched per entry.
		/// </summary>
		public static Connection FindParentConnection(Connection child)
		{
			if (child == null || child.ConnectionType == ConnectionType.Group)
			{
				return null;
			}
			if (child.Parent != null)
			{
				return child.Parent;
			}
			foreach (Connection connection in ConnectionService2.AllConnections2)
			{
				if (child.ID == connection.ID)
				{
					return null;
				}
				foreach (Connection connection2 in connection.Children)
				{
					if (connection2.ID == child.ID)
					{
						return connection;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Splits on the decoded separator, dropping empty segments, and rejoins all but the last
		/// segment. Example: segments A, B and C give A and B joined by the separator. One segment,
		/// or a path made only of separators, gives an empty string, while a null or empty path is
		/// returned unchanged. Because empty entries are removed, leading, trailing or doubled
		/// separators do not survive into the result.
		/// </summary>
		public static string RemoveLastSegment(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return path;
			}
			string[] source = path.Split(new string[]
			{
				StringTable.DecodeString(13455)
			}, StringSplitOptions.RemoveEmptyEntries);
			if (source.Length < 2)
			{
				return string.Empty;
			}
			List<string> list = new List<string>(source);
			list.RemoveAt(list.Count - 1);
			return StringUtils.Concat(list.ToArray(), StringTable.DecodeString(13455));
		}

		/// <summary>
		/// Returns the connections in AllConnections for which
		/// ExistingSessionMatcher.HasSameExistingSession holds against the source. A null source
		/// gives an empty array.
		/// </summary>
		public static Connection[] GetDependentConnections(Connection source)
		{
			ConnectionService2.ExistingSessionMatcher existingSessionMatcher = new ConnectionService2.ExistingSessionMatcher();
			existingSessionMatcher.Source = source;
			if (existingSessionMatcher.Source == null)
			{
				return new Connection[0];
			}
			return ConnectionService2.AllConnections.Where(new Func<Connection, bool>(existingSessionMatcher.HasSameExistingSession)).ToArray<Connection>();
		}

		/// <summary>
		/// Asks OpenedConnectionTracker to close the entry matching this connection's ID, type and
		/// main group. The result is discarded, and a null connection does nothing.
		/// </summary>
		public static void RefreshConnectionState(Connection connection)
		{
			if (connection == null)
			{
				return;
			}
			bool flag = OpenedConnectionTracker.TryCloseMatchingEntry(connection.ID, connection.ConnectionType, connection.GroupMain);
		}

		/// <summary>
		/// Fills a decoded format string with the name and the configured duplicate suffix, after
		/// the suffix passes through PathNormalizer.Normalize.
		/// </summary>
		public static string FormatDuplicateName(string name)
		{
			return string.Format(StringTable.DecodeString(877492), name, PathNormalizer.Normalize(OptionManager.CurrentOption.DuplicateEntrySuffix));
		}

		/// <summary>
		/// Returns the handlers or descriptors registered for each item type as an ApplicationGroup
		/// array. Unlisted types give an empty array.
		/// </summary>
		public static ApplicationGroup[] GetItemsByType(ItemTypeEnum itemType)
		{
			switch (itemType)
			{
			case ItemTypeEnum.Session:
				return ConnectionHandlerRegistry.Handlers.ToArray<ApplicationGroup>();
			case ItemTypeEnum.Contact:
				return ContactHandlerRegistry.Handlers.ToArray<ApplicationGroup>();
			case ItemTypeEnum.Credential:
				return CredentialHelper.Handlers.ToArray<ApplicationGroup>();
			case ItemTypeEnum.Document:
				return global::App.DocumentConnections.Handlers.ToArray<ApplicationGroup>();
			case ItemTypeEnum.Information:
				return ConnectionTracker.Handlers.ToArray<ApplicationGroup>();
			case ItemTypeEnum.DataEntry:
				return DataEntryRegistry.Descriptors.ToArray<ApplicationGroup>();
			case ItemTypeEnum.Macro:
				return ToolRegistry.AllTools.ToArray<ApplicationGroup>();
			case ItemTypeEnum.Vpn:
				return VpnManager.Handlers.ToArray<ApplicationGroup>();
			default:
				return new ApplicationGroup[0];
			}
		}

		public static int CountConnections(Connection[] connections)
		{
			if (ArrayUtils.IsNullOrEmpty(connections))
			{
				return 0;
			}
			// The predicate delegate is built on first use and stored in
			// PredicateCache.IsDefaultEntry, so later calls reuse it. It counts connections that
			// pass PredicateCache.Instance.IsVisibleByRules, and null or empty input counts as
			// zero.
			return connections.Count(ConnectionService2.PredicateCache.IsDefaultEntry ?? (ConnectionService2.PredicateCache.IsDefaultEntry = new Func<Connection, bool>(ConnectionService2.PredicateCache.Instance.IsVisibleByRules)));
		}

		public static string GetGroupName(object item)
		{
			Connection connection = item as Connection;
			if (connection == null)
			{
				return null;
			}
			return connection.GroupMain;
		}

		/// <summary>
		/// Gathers distinct non-empty GroupTab values from AllConnections2 in first-seen order.
		/// IndexOf makes each duplicate check a linear scan over the names found so far.
		/// </summary>
		public static string[] GetTabGroupNames()
		{
			List<string> list = new List<string>();
			foreach (Connection connection in ConnectionService2.AllConnections2)
			{
				if (!string.IsNullOrEmpty(connection.GroupTab))
				{
					if (list.IndexOf(connection.GroupTab) < 0)
					{
						list.Add(connection.GroupTab);
					}
				}
			}
			return list.ToArray();
		}

		public static string GetConnectionId(object item)
		{
			Connection connection = item as Connection;
			if (connection == null)
			{
				return null;
			}
			return connection.ID.ToString();
		}

		/// <summary>
		/// Prompts only when the connection asks for an open comment. A null answer sets cancelled
		/// and returns null when the comment is required. Otherwise the answer, null or text, is
		/// returned with cancelled left false. A null connection or a connection with no prompt
		/// gives null, not cancelled.
		/// </summary>
		public static string GetOpenCommentText(Connection connection, out bool cancelled)
		{
			cancelled = false;
			if (connection != null && connection.Events.OpenCommentPrompt)
			{
				string comment = Diagnostics2.Dialogs.PromptOpenComment(connection);
				if (comment == null)
				{
					if (connection.Events.OpenCommentIsRequired)
					{
						cancelled = true;
						return null;
					}
				}
				return comment;
			}
			return null;
		}

		/// <summary>
		/// Reports not cancelled and returns null without prompting.
		/// </summary>
		public static string GetOpenCommentFallback(Connection connection, out bool cancelled)
		{
			bool flag = false;
			cancelled = flag;
			return null;
		}

		/// <summary>
		/// Passes the sequence to ExpandGroupedConnections and returns its result.
		/// </summary>
		public static Connection[] ToConnectionArray(IEnumerable<Connection> connections)
		{
			return ExpandGroupedConnections(connections);
		}

		/// <summary>
		/// Looks up connectionCache3 by group name. On a miss it builds a virtual group with
		/// CreateVirtualGroup and stores it through RegisterWeakReference under the same name, so
		/// the next call for that name finds it while the reference is still held.
		/// </summary>
		public static Connection GetCachedConnection(string groupName)
		{
			Connection connection = TryGetCachedConnection(ConnectionService2.connectionCache3, groupName);
			if (connection != null)
			{
				return connection;
			}
			connection = CreateVirtualGroup(groupName);
			RegisterWeakReference(ConnectionService2.connectionCache3, groupName, connection);
			return connection;
		}

		public static void RaiseChanged()
		{
			// The null check keeps the call from failing when no handler is attached.
			if (ConnectionService2.StateChanged != null)
			{
				ConnectionService2.StateChanged();
			}
		}

		/// <summary>
		/// A type ID counts as restricted if the current options restrict it, or if a data source
		/// has settings loaded and those settings restrict it.
		/// </summary>
		public static bool IsRestrictedPath(string typeId)
		{
			return OptionManager.CurrentOption.IsRestricted(typeId) || (DataSourceManager.CurrentSettings != null && DataSourceManager.CurrentSettings.IsRestricted(typeId));
		}

		public static bool IsRestrictedConnection(ApplicationGroup group)
		{
			// Uses the same two restriction checks on the group's TypeID, and also treats a
			// disabled group as restricted.
			return OptionManager.CurrentOption.IsRestricted(group.TypeID) || !group.IsEnabled || (DataSourceManager.CurrentSettings != null && DataSourceManager.CurrentSettings.IsRestricted(group.TypeID));
		}

		/// <summary>
		/// Appends a decoded suffix to the name to form a prefix. The name is reported free only
		/// when no connection satisfies IsSubGroupOfPrefix or IsGroupOfPrefix for it.
		/// </summary>
		public static bool IsNameAvailable(string name, List<Connection> connections)
		{
			ConnectionService2.DuplicateNameChecker duplicateNameChecker = new ConnectionService2.DuplicateNameChecker();
			duplicateNameChecker.GroupPrefixValue = name + StringTable.DecodeString(9755);
			return !connections.Any(new Func<Connection, bool>(duplicateNameChecker.IsSubGroupOfPrefix)) && !connections.Any(new Func<Connection, bool>(duplicateNameChecker.IsGroupOfPrefix));
		}

		/// <summary>
		/// True when there are no terminal settings, the port is 0, or the port equals the value
		/// paired with the sub mode: 22 for modes 2 and 3, 23 for mode 1. Example: SubMode 1 with
		/// port 22 gives false, and SubMode 2 with port 22 gives true.
		/// </summary>
		public static bool HasDefaultPuttyPort(Connection connection)
		{
			return connection.Putty == null || connection.Putty.Port == 0 || (connection.SubMode == 0 && connection.Putty.Port == 0) || (connection.SubMode == 2 && connection.Putty.Port == 22) || (connection.SubMode == 3 && connection.Putty.Port == 22) || (connection.SubMode == 1 && connection.Putty.Port == 23);
		}

		public static bool ContainsValidName(string name, bool validate = true)
		{
			// Passes the connection found by FindConnection for the name to AuditConstants.IsValid
			// together with true.
			return AuditConstants.IsValid(FindConnection(name), true);
		}

		public static void SetActiveSession(DataSourceBase dataSource)
		{
			// Replaces Settings with those loaded by AppRuntime for the given data source.
			ConnectionService2.Settings = AppRuntime.LoadSettings(dataSource);
		}

		/// <summary>
		/// Logs off the current data source, then clears the ready flag and the user key. Dialogs
		/// are refreshed while IsInLogOffState is true, and the finally block resets that flag even
		/// if Refresh throws, so later code never sees a leftover log-off state.
		/// </summary>
		public static void LogOff()
		{
			ConnectionService2.CurrentDataSource.Logoff(true);
			ConnectionService2.IsReady = false;
			ConnectionService2.currentUserKey = null;
			IsInLogOffState = true;
			try
			{
				Diagnostics2.Dialogs.Refresh(false);
			}
			finally
			{
				IsInLogOffState = false;
			}
		}

		public static OpenResult OpenConnection(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// Wraps the mode in an OpenConnectionParameter and passes null as the third argument
			// to the full overload.
			return ConnectionService2.OpenConnection(connection, new OpenConnectionParameter(openConnectionMode), null);
		}
	}
}
