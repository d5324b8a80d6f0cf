using System;
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// The entries of the current data source: lists, counts, lookups, creation, saving and opening.
	/// </summary>
	public interface IConnectionCatalog
	{
		/// <summary>Gets the contacts.</summary>
		Connection[] Contacts { get; }

		/// <summary>Gets the credentials.</summary>
		Connection[] Credentials { get; }

		/// <summary>Gets the favorites.</summary>
		Connection[] Favorites { get; }

		/// <summary>Gets the templates.</summary>
		Connection[] Templates { get; }

		/// <summary>Gets the shortcuts.</summary>
		Connection[] Shortcuts { get; }

		/// <summary>Gets the drafts.</summary>
		Connection[] Drafts { get; }

		/// <summary>Gets the groups.</summary>
		Connection[] Groups { get; }

		/// <summary>Gets the pinned.</summary>
		Connection[] Pinned { get; }

		/// <summary>Gets the archived.</summary>
		Connection[] Archived { get; }

		/// <summary>Gets the bookmarks.</summary>
		Connection[] Bookmarks { get; }

		/// <summary>Gets the contact count.</summary>
		int ContactCount { get; }

		/// <summary>Gets the credential count.</summary>
		int CredentialCount { get; }

		/// <summary>Gets the data entry count.</summary>
		int DataEntryCount { get; }

		/// <summary>Gets the document count.</summary>
		int DocumentCount { get; }

		/// <summary>Gets the group count.</summary>
		int GroupCount { get; }

		/// <summary>Gets the item count.</summary>
		int ItemCount { get; }

		/// <summary>Gets the session count.</summary>
		int SessionCount { get; }

		/// <summary>Gets the session script tool count.</summary>
		int SessionScriptToolCount { get; }

		/// <summary>Gets the sub connection count.</summary>
		int SubConnectionCount { get; }

		/// <summary>Gets or sets the current data source.</summary>
		DataSourceBase CurrentDataSource { get; set; }

		/// <summary>Gets the active settings.</summary>
		DataSourceSettings ActiveSettings { get; }

		/// <summary>Gets the data sources.</summary>
		DataSourceBase[] DataSources { get; }

		/// <summary>Gets or sets the is ready.</summary>
		bool IsReady { get; set; }

		/// <summary>Gets the is loaded.</summary>
		bool IsLoaded { get; }

		/// <summary>Reload data source.</summary>
		void ReloadDataSource(DataSourceBase dataSource);

		/// <summary>Save changes.</summary>
		void SaveChanges();

		/// <summary>Refresh all.</summary>
		void RefreshAll();

		/// <summary>Clear selection.</summary>
		void ClearSelection();

		/// <summary>Apply settings.</summary>
		void ApplySettings(DataSourceSettings settings);

		/// <summary>Can delete all.</summary>
		bool CanDeleteAll(Connection[] connections);

		/// <summary>Get quick script state.</summary>
		QuickScriptActionState GetQuickScriptState(Connection[] connections);

		/// <summary>Is locked.</summary>
		bool IsLocked(Connection[] connections);

		/// <summary>Is synchronized.</summary>
		bool IsSynchronized(Connection[] connections);

		/// <summary>Can move.</summary>
		bool CanMove(Connection[] connections);

		/// <summary>Can connect.</summary>
		bool CanConnect(Connection[] connections);

		/// <summary>Contains connection.</summary>
		bool ContainsConnection(Guid id);

		/// <summary>Matches filter.</summary>
		bool MatchesFilter(ApplicationGroup filter);

		/// <summary>Get status behavior.</summary>
		ConnectionStatusBehavior GetStatusBehavior(Connection connection);

		/// <summary>Normalize text.</summary>
		string NormalizeText(string text);

		/// <summary>Is valid name.</summary>
		bool IsValidName(string text);

		/// <summary>Compare connections.</summary>
		int CompareConnections(Connection first, Connection second);

		/// <summary>Create connection.</summary>
		Connection CreateConnection(ConnectionType connectionType = ConnectionType.RDPConfigured, bool secured = false);

		/// <summary>Create default connection.</summary>
		Connection CreateDefaultConnection(ConnectionType connectionType = ConnectionType.RDPConfigured, bool secured = false);

		/// <summary>Create named connection.</summary>
		Connection CreateNamedConnection(string name, string host, ConnectionType connectionType);

		/// <summary>Get all connections.</summary>
		Connection[] GetAllConnections();

		/// <summary>Find connection by folder and name.</summary>
		Connection FindConnectionByFolderAndName(string folder, string name);

		/// <summary>Query connection.</summary>
		Connection QueryConnection(BusyIndicator criteria);

		/// <summary>Find connection by title.</summary>
		Connection FindConnectionByTitle(string name);

		/// <summary>Find connection by name.</summary>
		Connection FindConnectionByName(string name);

		/// <summary>Get connection names.</summary>
		string[] GetConnectionNames(Connection[] connections);

		/// <summary>Find connection by optional id.</summary>
		Connection FindConnectionByOptionalId(Guid? id);

		/// <summary>Find connection by id.</summary>
		Connection FindConnectionById(Guid id);

		/// <summary>Find connection by key.</summary>
		Connection FindConnectionByKey(string id);

		/// <summary>Load connection.</summary>
		Connection LoadConnection(string path, bool includeChildren = true);

		/// <summary>Get connections by folder.</summary>
		Connection[] GetConnectionsByFolder(string path);

		/// <summary>Get parent connection.</summary>
		Connection GetParentConnection(Connection child);

		/// <summary>Get connections by group.</summary>
		Connection[] GetConnectionsByGroup(string path);

		/// <summary>Get connection links.</summary>
		LinkedConnection[] GetConnectionLinks(Connection connection);

		/// <summary>Get primary connection.</summary>
		Connection GetPrimaryConnection(Connection connection);

		/// <summary>Get child connections.</summary>
		Connection[] GetChildConnections(Connection connection);

		/// <summary>Try collect descendants.</summary>
		bool TryCollectDescendants(Connection parent, List<Connection> descendants, bool recursive = false);

		/// <summary>Resolve credentials.</summary>
		CredentialInfo ResolveCredentials(Connection connection, bool resolveVariables, bool prompt);

		/// <summary>Get user name.</summary>
		string GetUserName(Connection connection, bool resolveVariables);

		/// <summary>Get password.</summary>
		string GetPassword(Connection connection, bool resolveVariables);

		/// <summary>Get domain.</summary>
		string GetDomain(Connection connection, bool resolveVariables);

		/// <summary>Get connection password.</summary>
		string GetConnectionPassword(Connection connection, out bool found);

		/// <summary>Attach connection.</summary>
		void AttachConnection(DataSourceBase dataSource, Connection connection, bool sendNotification);

		/// <summary>Try add connection.</summary>
		bool TryAddConnection(DataSourceBase dataSource, Connection connection, ConnectionDataSourceDestination destination = default(ConnectionDataSourceDestination));

		/// <summary>Add connection.</summary>
		void AddConnection(DataSourceBase dataSource, Connection connection, Connection target = null, ConnectionDataSourceDestination destination = default(ConnectionDataSourceDestination), bool sendNotification = true);

		/// <summary>Set connections.</summary>
		void SetConnections(DataSourceBase dataSource, Connection[] connections, bool refresh = true);

		/// <summary>Export connections.</summary>
		string ExportConnections(Connection[] connections);

		/// <summary>Remove connection.</summary>
		void RemoveConnection(Connection connection);

		/// <summary>Remove connection by id.</summary>
		void RemoveConnectionById(Guid id);

		/// <summary>Open connection.</summary>
		OpenResult OpenConnection(Connection connection, OpenConnectionMode mode);

		/// <summary>Open connection with options.</summary>
		OpenResult OpenConnectionWithOptions(Connection connection, OpenConnectionParameter parameter, ConnectionOpenContext context = null);

		/// <summary>Select connections.</summary>
		Connection[] SelectConnections(Connection[] connections, bool resolveVariables, bool resolveCredentials, bool prompt, bool includeParents);

		/// <summary>Select connection.</summary>
		Connection SelectConnection(Connection connection, bool resolveVariables, bool resolveCredentials, bool prompt, bool clone = true, bool includeParents = true, CredentialResolveMode resolveMode = CredentialResolveMode.Default);

		/// <summary>Has pending changes.</summary>
		bool HasPendingChanges();

		/// <summary>Get changes.</summary>
		ConnectionChanges GetChanges(Connection connection);

		/// <summary>Get changes for.</summary>
		ConnectionChanges GetChangesFor(Connection[] connections);
	}
}
