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
		/// Each read builds a new array from the cache, keeping only items that pass
		/// IsNotSharedCopy and then FilterPredicates.IsInventoryConnection.
		/// </summary>
		public static Connection[] Inventory
		{
			get
			{
				return ConnectionService2.connectionCache2.Items.Where(ConnectionService2.PredicateCache.Instance.IsNotSharedCopy).Where(FilterPredicates.IsInventoryConnection).ToArray<Connection>();
			}
		}

		public static Connection[] UnsharedDocumentConnections
		{
			get
			{
				// Walks AllConnections and keeps an entry only when it is not a shared template,
				// is of Document type and its document type is MAC. Any other document kind is
				// skipped, and the result is an empty array when nothing matches.
				List<Connection> list = new List<Connection>();
				foreach (Connection connection in ConnectionService2.AllConnections)
				{
					if (!connection.SharedTemplate && connection.ConnectionType == ConnectionType.Document)
					{
						DocumentConnectionType documentType = connection.Document.DocumentType;
						if (documentType == DocumentConnectionType.MAC)
						{
							list.Add(connection);
						}
					}
				}
				return list.ToArray();
			}
		}

		public static Connection[] StoredConnections
		{
			get
			{
				// Filters the cache through ToolRegistry.IsToolSupported, producing a fresh array
				// on every read.
				return ConnectionService2.connectionCache2.Items.Where(ToolRegistry.IsToolSupported).ToArray<Connection>();
			}
		}

		/// <summary>
		/// Wraps a static field whose setter is private, so only code in this partial class changes
		/// the count.
		/// </summary>
		public static int SessionCount
		{
			get
			{
				return ConnectionService2.sessionCount;
			}
			private set
			{
				ConnectionService2.sessionCount = value;
			}
		}

		public static Connection[] ReadyConnections
		{
			get
			{
				Connection[] array = ConnectionService2.AllConnections;
				Func<Connection, bool> func;
				// The delegate is created on the first read and stored in
				// PredicateCache.IsLocalEntry, so later reads reuse it. The stored delegate wraps
				// IsGroupVisible.
				if ((func = ConnectionService2.PredicateCache.IsLocalEntry) == null)
				{
					func = (ConnectionService2.PredicateCache.IsLocalEntry = new Func<Connection, bool>(ConnectionService2.PredicateCache.Instance.IsGroupVisible));
				}
				return array.Where(func).ToArray<Connection>();
			}
		}

		public static int SessionScriptToolCount
		{
			get
			{
				return ConnectionService2.sessionScriptToolCount;
			}
			private set
			{
				ConnectionService2.sessionScriptToolCount = value;
			}
		}

		public static Connection[] SafeStoredConnections
		{
			get
			{
				Connection[] result;
				// Any exception raised while filtering the cache is passed to Logger.HandleError
				// and turned into an empty array. Callers therefore get an array from this getter,
				// never an exception.
				try
				{
					result = ConnectionService2.connectionCache2.Items.Where(ConnectionService2.PredicateCache.Instance.IsTypeThirtyNotShared).ToArray<Connection>();
				}
				catch (Exception ex)
				{
					Logger.HandleError(ex);
					result = new Connection[0];
				}
				return result;
			}
		}

		public static int SubConnectionCount
		{
			get
			{
				// Returns the pendingItemCount field; only this class's private setter changes it.
				return ConnectionService2.pendingItemCount;
			}
			private set
			{
				ConnectionService2.pendingItemCount = value;
			}
		}

		public static Connection[] ChildStoredConnections
		{
			get
			{
				// Filters the cache through IsFavoriteVisible and returns a new array.
				return ConnectionService2.connectionCache2.Items.Where(ConnectionService2.PredicateCache.Instance.IsFavoriteVisible).ToArray<Connection>();
			}
		}

		/// <summary>
		/// In private vault mode a non-template connection is always saved to the current registry
		/// data source, replacing the one passed in.
		/// </summary>
		public static void SaveConnection(DataSourceBase dataSource, Connection connection, bool isSharedTemplate)
		{
			if (ConnectionRegistry.IsPrivateVaultMode && !isSharedTemplate)
			{
				dataSource = ConnectionRegistry.CurrentDataSource;
			}
			// In restricted mode the method always returns here. When offline editing is allowed,
			// the connection is stamped with the user and UTC time and marked ADD, then either
			// logged (private vault, non-template) or added to the offline store and the cache.
			// Afterwards the notifier is refreshed.
			if (AppRuntime.IsRestricted)
			{
				if (AppRuntime.CanEditOffline)
				{
					connection.CreatedBy = CurrentUser2.UserName2;
					connection.CreationDateTime = new DateTime?(DateTime.UtcNow);
					connection.OfflineAction = OfflineAction.ADD;
					if (ConnectionRegistry.IsPrivateVaultMode && !isSharedTemplate)
					{
						ConnectionService2.SaveConnectionLog(connection, null, dataSource);
					}
					else
					{
						AppRuntime.AddOfflineConnection(connection, dataSource);
						ConnectionService2.connectionCache2.Add(connection);
					}
					((BusyIndicator)Diagnostics2.Dialogs.ConnectionNotifier).RefreshConnections(false);
				}
				return;
			}
			// Online saves stop silently when the service is not ready; an expired data source
			// shows a message and also saves nothing.
			if (!ConnectionService2.IsReady)
			{
				return;
			}
			if (AppRuntime.IsRestricted)
			{
				return;
			}
			if (ConnectionService2.CurrentDataSource.IsExpired)
			{
				bool flag = Diagnostics2.Dialogs.ShowExpiredMessage();
				return;
			}
			// Any cached entry with the same ID is removed and disposed before the new one is
			// added, so this path leaves at most one cached entry per ID.
			Connection existing = ConnectionService2.FindConnection(connection.ID, null);
			if (existing != null)
			{
				ConnectionService2.connectionCache2.Remove(existing);
				existing.Dispose();
			}
			connection.SharedTemplate = isSharedTemplate;
			connection.CreatedBy = CurrentUser2.UserName2;
			connection.CreationDateTime = new DateTime?(DateTime.UtcNow);
			// Outside private vault mode, shared templates are registered but not put in the
			// cache. In private vault mode neither step runs and only the log and attachment calls
			// below apply.
			if (!ConnectionRegistry.IsPrivateVaultMode)
			{
				if (!isSharedTemplate)
				{
					ConnectionService2.connectionCache2.Add(connection);
				}
				AppRuntime.RegisterConnection(connection, null);
			}
			ConnectionService2.SaveConnectionLog(connection, null, dataSource);
			// The result of AddAttachment is not used.
			bool flag2 = ConnectionService2.AddAttachment(connection, connection.EmbeddedDataInfo, dataSource);
		}

		public static bool AreConnectionsEqual(Connection first, Connection second)
		{
			// Null on either side gives false, and the same reference gives true. Otherwise data
			// source ID and ID must match, and so must GroupMain, unless both have exactly one
			// group. For example, two copies with one differing group each still compare equal.
			return first != null && second != null && (first == second || (first.DataSourceID == second.DataSourceID && first.ID == second.ID && ((first.Groups.Length == 1 && second.Groups.Length == 1) || first.GroupMain == second.GroupMain)));
		}

		public static bool NeedsPrompt(Connection connection)
		{
			return ConnectionService2.NeedsPrompt(new Connection[]
			{
				connection
			});
		}

		/// <summary>
		/// Only the first element is checked: it must be open or be a RemoteScript. For example,
		/// [closed RDP, open entry] returns false.
		/// </summary>
		public static bool NeedsPrompt(Connection[] connections)
		{
			return connections != null && connections.Length >= 1 && (OpenedConnectionTracker.IsConnectionOpen(connections[0]) || connections[0].ConnectionType == ConnectionType.RemoteScript);
		}

		public static bool AnyNeedsPrompt(Connection[] connections)
		{
			// Unlike NeedsPrompt, every element is checked, but only for being open; RemoteScript
			// type alone does not count.
			if (connections != null && connections.Length >= 1)
			{
				foreach (Connection item in connections)
				{
					if (OpenedConnectionTracker.IsConnectionOpen(item))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool ShouldEditOnOpen(Connection connection)
		{
			return connection != null && CurrentUser2.CanEdit(connection) && WebSessionAddOn.IsWebSessionConnection(connection) && TextConfiguration.FromXml(connection.AddOn.Properties).EditOnOpen;
		}

		public static QuickScriptActionState GetQuickScriptState(Connection[] connections)
		{
			// A null or empty array gives OK. NEED_CONNECTION is returned as soon as any element
			// passes the lazily cached IsRdpType predicate.
			if (ArrayUtils.IsNullOrEmpty(connections))
			{
				return QuickScriptActionState.OK;
			}
			if (connections.Any(ConnectionService2.PredicateCache.IsHiddenEntry ?? (ConnectionService2.PredicateCache.IsHiddenEntry = new Func<Connection, bool>(ConnectionService2.PredicateCache.Instance.IsRdpType))))
			{
				return QuickScriptActionState.NEED_CONNECTION;
			}
			return QuickScriptActionState.OK;
		}

		public static bool HasLinkedConnection(Connection[] connections)
		{
			// True when any element passes IsRdpSupported. The delegate is cached in
			// IsVisibleInTree on first use.
			return connections != null && connections.Length >= 1 && connections.Any(ConnectionService2.PredicateCache.IsVisibleInTree ?? (ConnectionService2.PredicateCache.IsVisibleInTree = new Func<Connection, bool>(ConnectionService2.PredicateCache.Instance.IsRdpSupported)));
		}

		public static bool HasSecondaryConnection(Connection[] connections)
		{
			// True when any element passes IsSpecialMode, cached in IsMarkedForCache.
			return connections != null && connections.Length >= 1 && connections.Any(ConnectionService2.PredicateCache.IsMarkedForCache ?? (ConnectionService2.PredicateCache.IsMarkedForCache = new Func<Connection, bool>(ConnectionService2.PredicateCache.Instance.IsSpecialMode)));
		}

		public static bool IsSingleNonTypeConnection(Connection connection)
		{
			return connection != null && ConnectionService2.IsSingleNonTypeConnection(new Connection[]
			{
				connection
			});
		}

		public static bool IsSingleNonTypeConnection(Connection[] connections)
		{
			// Requires exactly one element that is open and not an SSHShell; two open connections
			// give false.
			return connections != null && connections.Length == 1 && OpenedConnectionTracker.IsConnectionOpen(connections[0]) && connections[0].ConnectionType != ConnectionType.SSHShell;
		}

		public static bool HasAnyVisibleConnection(Connection[] connections)
		{
			// True when any element passes IsProtocolSupported, cached in IsAutoConnect; null or
			// empty gives false.
			return !ArrayUtils.IsNullOrEmpty(connections) && connections.Any(ConnectionService2.PredicateCache.IsAutoConnect ?? (ConnectionService2.PredicateCache.IsAutoConnect = new Func<Connection, bool>(ConnectionService2.PredicateCache.Instance.IsProtocolSupported)));
		}

		public static Connection CloneConnection(Connection connection, bool deep)
		{
			// A null input gives null; otherwise Duplicate performs the copy, with deep passed
			// through.
			if (connection == null)
			{
				return null;
			}
			return connection.Duplicate(deep);
		}

		public static void DeleteConnectionById(Connection connection)
		{
			// A null connection is ignored; otherwise its ID is passed to
			// OpenedConnectionTracker.OpenById.
			if (connection == null)
			{
				return;
			}
			OpenedConnectionTracker.OpenById(connection.ID);
		}

		public static Connection[] GetAllTemplates()
		{
			List<Connection> list = new List<Connection>();
			// list2 refers to the same list, so filling it fills the result.
			List<Connection> list2 = list;
			Connection[] array = ConnectionService2.AllConnections;
			Func<Connection, bool> func;
			// The IsInGroupScope predicate is cached in IsRecentlyUpdated on first call.
			if ((func = ConnectionService2.PredicateCache.IsRecentlyUpdated) == null)
			{
				func = (ConnectionService2.PredicateCache.IsRecentlyUpdated = new Func<Connection, bool>(ConnectionService2.PredicateCache.Instance.IsInGroupScope));
			}
			list2.AddRange(array.Where(func));
			return list.ToArray();
		}

		/// <summary>
		/// Names are compared case-insensitively under the current culture. Connection handlers are
		/// searched first, then group descriptors, then credential items; the first match wins, and
		/// each match is created from a template. A handler match sets the sub type, a group match
		/// sets GroupType and a credential match sets CredentialType. With no match the result is
		/// null.
		/// </summary>
		public static Connection CreateConnectionByName(string name, string subType)
		{
			foreach (ConnectionHandler handler in ConnectionHandlerRegistry.Handlers)
			{
				if (string.Equals(((ISubTypedDocumentHandler)handler).Name, name, StringComparison.CurrentCultureIgnoreCase))
				{
					Connection connection = ConnectionService2.CreateConnection(handler.ConnectionType, true);
					connection.ConnectionSubType = subType;
					return connection;
				}
			}
			foreach (GroupConnectionTypeDescriptor descriptor in ConnectionTracker.All)
			{
				if (string.Equals(((ISubTypedDocumentHandler)descriptor).Name, name, StringComparison.CurrentCultureIgnoreCase))
				{
					Connection connection2 = ConnectionService2.CreateConnection(ConnectionType.Group, true);
					connection2.GroupDetails.GroupType = descriptor.Kind;
					return connection2;
				}
			}
			foreach (CredentialItem credentialItem in CredentialHelper.All)
			{
				if (string.Equals(((ISubTypedDocumentHandler)credentialItem).Name, name, StringComparison.CurrentCultureIgnoreCase))
				{
					Connection connection3 = ConnectionService2.CreateConnection(ConnectionType.Credentials, true);
					connection3.Credentials.CredentialType = credentialItem.Kind;
					return connection3;
				}
			}
			return null;
		}

		public static Connection CreateSecuredConnection(ConnectionType connectionType = ConnectionType.RDPConfigured, bool useTemplate = false)
		{
			// The security settings are applied after creation, so they override values that came
			// from a loaded template.
			Connection connection = ConnectionService2.CreateConnection(connectionType, useTemplate);
			connection.Security.CheckOutMode = CheckOutMode.AUTO;
			connection.Security.CheckOutCommentMode = CheckOutCommentMode.ALWAYS;
			connection.Security.AllowOffline = AllowOffline.ALLOW;
			return connection;
		}

		public static Connection CreateConnection(ConnectionType connectionType = ConnectionType.RDPConfigured, bool useTemplate = false)
		{
			// A template found for the type is returned as is, and default applications are
			// applied only to a newly built connection. For example, with useTemplate true and no
			// template available, a new connection of the requested type receives defaults.
			if (useTemplate)
			{
				Connection connection = TemplateManager.LoadTemplate(connectionType, string.Empty, true, string.Empty);
				if (connection != null)
				{
					return connection;
				}
			}
			Connection connection2 = new Connection
			{
				ConnectionType = connectionType
			};
			ConnectionService2.ApplyDefaultApplications(connection2, connectionType);
			return connection2;
		}

		public static Connection CreateFromHost(BusyIndicator host)
		{
			// A null host gives null. Otherwise a connection is found or created by host name as
			// MultiExec, with an empty string as the second argument.
			if (host == null)
			{
				return null;
			}
			return ConnectionService2.FindOrCreateConnection(host.HostName, string.Empty, ConnectionType.MultiExec);
		}

		public static Connection CreateGroupConnection(string group)
		{
			// Built without a template, as a Group connection whose Group is the given name.
			Connection connection = ConnectionService2.CreateConnection(ConnectionType.Group, false);
			connection.Group = group;
			if (string.IsNullOrEmpty(connection.Group))
			{
				connection.Group = group;
			}
			return connection;
		}
	}
}
