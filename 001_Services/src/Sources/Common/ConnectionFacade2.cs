/*
 * Exposes the connection catalog through the IConnectionCatalog and IConnectionType interfaces by
 * forwarding members to static members of ConnectionService2, ConnectionRestrictions or
 * StringTable. Each member is a single forwarding call. None adds checks, caching or copying of
 * its own. The class has no fields, so all the state it reports lives in those static members and
 * is shared by every instance and by any code that calls the service directly. This state includes
 * the current data source, the ready flag, the counts and the connection collections. Any order of
 * calls the catalog needs is therefore the order the service itself needs.
 */
using System;
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

using RemoteDesktopManager.AddOn;

namespace App
{
    /// <summary>
    /// Sealed and stateless, so creating several instances is the same as using one. A change made
    /// through any instance, such as assigning CurrentDataSource, is seen through all of them.
    /// </summary>
    public sealed class ConnectionFacade2 : IConnectionCatalog, IConnectionType
    {
        #region Collections

        /// <summary>
        /// Each collection property goes back to the service on every read, and the facade keeps no
        /// array of its own. Code that needs a stable view across several steps should read the
        /// property once into a local rather than reading it repeatedly.
        /// </summary>
        public Connection[] Contacts
        {
            get { return ConnectionService2.AllConnections; }
        }

        public Connection[] Credentials
        {
            get { return ConnectionService2.AllConnections2; }
        }

        public Connection[] Favorites
        {
            get { return ConnectionService2.AllConnections3; }
        }

        public Connection[] Templates
        {
            get { return ConnectionService2.CredentialConnections; }
        }

        public Connection[] Shortcuts
        {
            get { return ConnectionService2.DisplayConnections; }
        }

        public Connection[] Drafts
        {
            get { return ConnectionService2.LinkedVpnConnections; }
        }

        public Connection[] Groups
        {
            get { return ConnectionService2.Credentials; }
        }

        public Connection[] Pinned
        {
            get { return ConnectionService2.SafeStoredConnections; }
        }

        public Connection[] Archived
        {
            get { return ConnectionService2.ReadyConnections; }
        }

        public Connection[] Bookmarks
        {
            get { return ConnectionService2.ChildStoredConnections; }
        }

        #endregion

        #region Counts

        /// <summary>
        /// Counts are also read live from the service on each access. A count and a collection read
        /// separately are two independent reads of shared state, so they need not describe the same
        /// moment if the catalog changes in between.
        /// </summary>
        public int ContactCount
        {
            get { return ConnectionService2.ContactCount; }
        }

        public int CredentialCount
        {
            get { return ConnectionService2.CredentialCount; }
        }

        public int DataEntryCount
        {
            get { return ConnectionService2.DataEntryCount; }
        }

        public int DocumentCount
        {
            get { return ConnectionService2.DocumentCount; }
        }

        public int GroupCount
        {
            get { return ConnectionService2.GroupCount; }
        }

        public int ItemCount
        {
            get { return ConnectionService2.ItemCount; }
        }

        public int SessionCount
        {
            get { return ConnectionService2.SessionCount; }
        }

        public int SessionScriptToolCount
        {
            get { return ConnectionService2.SessionScriptToolCount; }
        }

        public int SubConnectionCount
        {
            get { return ConnectionService2.SubConnectionCount; }
        }

        #endregion

        #region Data source

        /// <summary>
        /// The setter writes the service's shared value. Assigning it here changes the active data
        /// source for every other caller as well, not just for this facade instance.
        /// </summary>
        public DataSourceBase CurrentDataSource
        {
            get { return ConnectionService2.CurrentDataSource; }
            set { ConnectionService2.CurrentDataSource = value; }
        }

        public DataSourceSettings ActiveSettings
        {
            get { return ConnectionService2.Settings; }
        }

        public DataSourceBase[] DataSources
        {
            get { return ConnectionService2.DataSources; }
        }

        /// <summary>
        /// IsReady is read-write, while IsLoaded is read-only and reports the service's
        /// IsAvailable. The two flags are separate values, and setting IsReady does not change
        /// IsLoaded through this class.
        /// </summary>
        public bool IsReady
        {
            get { return ConnectionService2.IsReady; }
            set { ConnectionService2.IsReady = value; }
        }

        public bool IsLoaded
        {
            get { return ConnectionService2.IsAvailable; }
        }

        /// <summary>
        /// Looked up from StringTable by a numeric key on every read instead of being held as a
        /// literal. The result is whatever the table returns at that moment.
        /// </summary>
        public string DisplayName
        {
            get { return StringTable.DecodeString(950024); }
        }

        public void ReloadDataSource(DataSourceBase dataSource)
        {
            ConnectionService2.SetActiveSession(dataSource);
        }

        public void SaveChanges()
        {
            ConnectionService2.LogOff();
        }

        public void RefreshAll()
        {
            ConnectionService2.PersistSource();
        }

        public void ClearSelection()
        {
            ConnectionService2.ResetState();
        }

        public void ApplySettings(DataSourceSettings settings)
        {
            ConnectionService2.ApplySettings(settings);
        }

        #endregion

        #region Connection checks

        /// <summary>
        /// The connection checks hand the caller's array through untouched. None of them tests for
        /// a null or empty array here, so behaviour on those inputs is decided entirely by the
        /// service.
        /// </summary>
        public bool CanDeleteAll(Connection[] connections)
        {
            return ConnectionService2.NeedsPrompt(connections);
        }

        public QuickScriptActionState GetQuickScriptState(Connection[] connections)
        {
            return ConnectionService2.GetQuickScriptState(connections);
        }

        public bool IsLocked(Connection[] connections)
        {
            return ConnectionService2.HasLinkedConnection(connections);
        }

        public bool IsSynchronized(Connection[] connections)
        {
            return ConnectionService2.HasSecondaryConnection(connections);
        }

        public bool CanMove(Connection[] connections)
        {
            return ConnectionService2.IsSingleNonTypeConnection(connections);
        }

        public bool CanConnect(Connection[] connections)
        {
            return ConnectionService2.HasAnyVisibleConnection(connections);
        }

        public bool ContainsConnection(Guid id)
        {
            return ConnectionService2.ContainsConnectionId(id);
        }

        public bool MatchesFilter(ApplicationGroup filter)
        {
            return ConnectionService2.IsRestrictedConnection(filter);
        }

        public ConnectionStatusBehavior GetStatusBehavior(Connection connection)
        {
            return ConnectionRestrictions.GetStatusBehavior(connection);
        }

        /// <summary>
        /// Normalizing and validating are separate calls. A caller that wants a name that is both
        /// normalized and valid must call both itself, in the order its own rules need.
        /// </summary>
        public string NormalizeText(string text)
        {
            return ConnectionRestrictions.NormalizeText(text);
        }

        public bool IsValidName(string text)
        {
            return ConnectionRestrictions.IsValidName(text);
        }

        /// <summary>
        /// The signature fits Comparison&lt;Connection&gt;, so this method can be passed as a
        /// method group to List&lt;Connection&gt;.Sort or Array.Sort without an adapter.
        /// </summary>
        public int CompareConnections(Connection first, Connection second)
        {
            return ConnectionService2.CompareConnections(first, second);
        }

        #endregion

        #region Creation

        /// <summary>
        /// Optional parameter defaults are compiled into each call site. Changing RDPConfigured or
        /// false here affects existing callers only after they are rebuilt.
        /// </summary>
        public Connection CreateConnection(ConnectionType connectionType = ConnectionType.RDPConfigured, bool secured = false)
        {
            return ConnectionService2.CreateSecuredConnection(connectionType, secured);
        }

        public Connection CreateDefaultConnection(ConnectionType connectionType = ConnectionType.RDPConfigured, bool secured = false)
        {
            return ConnectionService2.CreateConnection(connectionType, false);
        }

        /// <summary>
        /// Unlike the two creation members above, this one has no defaults, so the name, the host
        /// and the type must all be supplied.
        /// </summary>
        public Connection CreateNamedConnection(string name, string host, ConnectionType connectionType)
        {
            return ConnectionService2.FindOrCreateConnection(name, host, connectionType);
        }

        #endregion

        #region Lookup

        public Connection[] GetAllConnections()
        {
            return ConnectionService2.GetAllTemplates();
        }

        public Connection FindConnectionByFolderAndName(string folder, string name)
        {
            return ConnectionService2.CreateConnectionByName(folder, name);
        }

        public Connection QueryConnection(BusyIndicator criteria)
        {
            return ConnectionService2.CreateFromHost(criteria);
        }

        public Connection FindConnectionByTitle(string name)
        {
            return ConnectionService2.CreateGroupConnection(name);
        }

        public Connection FindConnectionByName(string name)
        {
            return ConnectionService2.CreateVirtualGroup(name);
        }

        public string[] GetConnectionNames(Connection[] connections)
        {
            return ConnectionService2.GetDistinctGroups(connections);
        }

        public Connection FindConnectionByOptionalId(Guid? id)
        {
            return ConnectionService2.FindConnection(id);
        }

        /// <summary>
        /// Passing a plain Guid together with an explicit null second argument selects a different
        /// FindConnection overload than the Guid? form above.
        /// </summary>
        public Connection FindConnectionById(Guid id)
        {
            return ConnectionService2.FindConnection(id, null);
        }

        /// <summary>
        /// A string argument selects yet another FindConnection overload. Changing any of these
        /// three parameter types can therefore silently switch which overload the compiler binds
        /// to.
        /// </summary>
        public Connection FindConnectionByKey(string id)
        {
            return ConnectionService2.FindConnection(id);
        }

        /// <summary>
        /// includeChildren defaults to true, so LoadConnection(path) asks the service to include
        /// children unless the caller passes false.
        /// </summary>
        public Connection LoadConnection(string path, bool includeChildren = true)
        {
            return ConnectionService2.GetConnectionByName(path, includeChildren);
        }

        public Connection[] GetConnectionsByFolder(string path)
        {
            return ConnectionService2.GetGroupConnections(path);
        }

        public Connection GetParentConnection(Connection child)
        {
            return ConnectionService2.FindParentConnection2(child);
        }

        public Connection[] GetConnectionsByGroup(string path)
        {
            return ConnectionService2.GetConnectionsMatching(path);
        }

        public LinkedConnection[] GetConnectionLinks(Connection connection)
        {
            return ConnectionService2.GetCredentialLinks(connection);
        }

        public Connection GetPrimaryConnection(Connection connection)
        {
            return ConnectionService2.FindParentConnection(connection);
        }

        public Connection[] GetChildConnections(Connection connection)
        {
            return ConnectionService2.GetDependentConnections(connection);
        }

        /// <summary>
        /// The caller's list is handed on as the same object, not a copy. Any entries the service
        /// writes into it are visible to the caller after the call returns. recursive defaults to
        /// false.
        /// </summary>
        public bool TryCollectDescendants(Connection parent, List<Connection> descendants, bool recursive = false)
        {
            return ConnectionService2.RemoveGroupChildren(parent, descendants, recursive);
        }

        #endregion

        #region Credentials

        public CredentialInfo ResolveCredentials(Connection connection, bool resolveVariables, bool prompt)
        {
            return ConnectionService2.GetCredentialInfo(connection, resolveVariables, prompt);
        }

        public string GetUserName(Connection connection, bool resolveVariables)
        {
            return ConnectionService2.GetDataPassword(connection, resolveVariables);
        }

        public string GetPassword(Connection connection, bool resolveVariables)
        {
            return ConnectionService2.GetDataDomain(connection, resolveVariables);
        }

        public string GetDomain(Connection connection, bool resolveVariables)
        {
            return ConnectionService2.GetDataServer(connection, resolveVariables);
        }

        /// <summary>
        /// By C# rules the callee must assign found before returning normally. Callers can read it
        /// after any call that does not throw.
        /// </summary>
        public string GetConnectionPassword(Connection connection, out bool found)
        {
            return ConnectionService2.GetOpenCommentFallback(connection, out found);
        }

        #endregion

        #region Saving and removing

        /// <summary>
        /// Three members call SaveConnection, and the compiler picks the overload from the argument
        /// types. A bool third argument, as here, binds the void overload. A
        /// ConnectionDataSourceDestination third argument binds the bool-returning one used by
        /// TryAddConnection.
        /// </summary>
        public void AttachConnection(DataSourceBase dataSource, Connection connection, bool sendNotification)
        {
            ConnectionService2.SaveConnection(dataSource, connection, sendNotification);
        }

        /// <summary>
        /// When destination is omitted it is the default value of ConnectionDataSourceDestination.
        /// The bool result comes straight from the service.
        /// </summary>
        public bool TryAddConnection(DataSourceBase dataSource, Connection connection, ConnectionDataSourceDestination destination = default(ConnectionDataSourceDestination))
        {
            return ConnectionService2.SaveConnection(dataSource, connection, destination);
        }

        /// <summary>
        /// With only the data source and connection given, target is null, destination is the
        /// type's default and sendNotification is true. So AddConnection(ds, c) notifies, whereas
        /// AttachConnection makes the caller choose.
        /// </summary>
        public void AddConnection(DataSourceBase dataSource, Connection connection, Connection target = null, ConnectionDataSourceDestination destination = default(ConnectionDataSourceDestination), bool sendNotification = true)
        {
            ConnectionService2.SaveConnection(dataSource, connection, target, destination, sendNotification);
        }

        /// <summary>
        /// refresh defaults to true. Callers loading many batches must pass false explicitly to opt
        /// out of whatever refresh the service performs.
        /// </summary>
        public void SetConnections(DataSourceBase dataSource, Connection[] connections, bool refresh = true)
        {
            ConnectionService2.LoadConnections(dataSource, connections, refresh);
        }

        public string ExportConnections(Connection[] connections)
        {
            return ConnectionService2.BuildChangeStamp(connections);
        }

        /// <summary>
        /// There are two removal paths, one taking the connection object and one taking only its
        /// Guid. They call different service methods, so callers holding just an id use the second.
        /// </summary>
        public void RemoveConnection(Connection connection)
        {
            ConnectionService2.DeleteConnectionById(connection);
        }

        public void RemoveConnectionById(Guid id)
        {
            ConnectionService2.RemoveConnectionById(id);
        }

        #endregion

        #region Opening

        public OpenResult OpenConnection(Connection connection, OpenConnectionMode mode)
        {
            return ConnectionService2.OpenConnection(connection, mode);
        }

        /// <summary>
        /// This overload is told apart from OpenConnection(connection, mode) by its second
        /// parameter type. context defaults to null when not supplied.
        /// </summary>
        public OpenResult OpenConnectionWithOptions(Connection connection, OpenConnectionParameter parameter, ConnectionOpenContext context = null)
        {
            return ConnectionService2.OpenConnection(connection, parameter, context);
        }

        /// <summary>
        /// The array form has no defaults and requires all four flags. The single-connection form
        /// below defaults clone and includeParents to true and resolveMode to
        /// CredentialResolveMode.Default.
        /// </summary>
        public Connection[] SelectConnections(Connection[] connections, bool resolveVariables, bool resolveCredentials, bool prompt, bool includeParents)
        {
            return ConnectionService2.PrepareConnections(connections, resolveVariables, resolveCredentials, prompt, includeParents);
        }

        public Connection SelectConnection(Connection connection, bool resolveVariables, bool resolveCredentials, bool prompt, bool clone = true, bool includeParents = true, CredentialResolveMode resolveMode = CredentialResolveMode.Default)
        {
            return ConnectionService2.PrepareConnection(connection, resolveVariables, resolveCredentials, prompt, clone, includeParents, resolveMode);
        }

        #endregion

        #region Changes

        public bool HasPendingChanges()
        {
            return ConnectionService2.RefreshSource();
        }

        public ConnectionChanges GetChanges(Connection connection)
        {
            return ConnectionService2.RefreshConnection(connection);
        }

        /// <summary>
        /// Both change queries return a single ConnectionChanges. The array form gets one result
        /// for the whole set rather than one per connection.
        /// </summary>
        public ConnectionChanges GetChangesFor(Connection[] connections)
        {
            return ConnectionService2.RefreshConnections(connections);
        }

        #endregion
    }
}
