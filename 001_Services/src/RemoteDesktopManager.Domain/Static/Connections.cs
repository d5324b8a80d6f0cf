/*
 * Gathers creation, saving, removal, lookup and data-extraction helpers for Connection objects,
 * all sharing the class's readiness flag and caches. New connections come from
 * FindOrCreateConnection, which picks a template clone or a fresh connection, fills an empty group
 * and resets template identity. SaveConnection and RemoveConnection keep connectionCache2 in step
 * with the data source and dispose the connection once it is written. The Get* accessors share one
 * pattern: null input gives null, optional resolution goes through GetConnectionForOpen, and
 * ConnectionHandlerRegistry supplies the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

// ReSharper disable once CheckNamespace
namespace App
{
    public static partial class ConnectionService2
    {
        #region Connections

        /// <summary>
        /// Template choice: an empty templateName builds a fresh connection of defaultType, a
        /// non-null name clones that template by id, and a null name builds a fresh connection only
        /// when no templates are configured. A null name with templates configured leaves result
        /// null and falls to the default template below.
        /// </summary>
        public static Connection FindOrCreateConnection(string connectionURL, string templateName, ConnectionType defaultType)
        {
            // A restricted runtime may proceed even when IsReady is false; otherwise an unready
            // service returns null.
            if (!IsReady)
            {
                if (!AppRuntime.IsRestricted)
                    return null;
            }

            Connection result = null;

            // Try to get the template
            if (templateName == string.Empty)
                result = CreateConnection(defaultType, true);
            else if (templateName != null)
                result = TemplateManager.CloneConnectionById(templateName, true);
            else if (OptionManager.CurrentOption.Templates.Count == 0)
                result = CreateConnection(defaultType, true);

            // Reached when cloning returned null or when a null name met configured templates; if
            // even the default template is null the method gives up with null.
            if (result == null)
            {
                result = TemplateManager.CreateDefaultTemplate();
                if (result == null)
                    return null;
            }

            // Set the group
            if (string.IsNullOrEmpty(result.Group))
            {
                // Only an empty group is filled, so a group inherited from the template is kept.
                result.Group = connectionURL;
            }

            // Runs on every returned connection, whether cloned or newly created.
            TemplateManager.ResetTemplateIdentity(result);

            return result;
        }

        public static Connection CreateConnection(string connectionURL)
        {
            // The empty template name selects the fresh-connection branch, so the result is a new
            // Group-type connection grouped under connectionURL.
            return FindOrCreateConnection(connectionURL, string.Empty, ConnectionType.Group);
        }

        /// <summary>
        /// For each connection in array order, appends its update time, else its creation time,
        /// else its ID, with no separator. Example: one entry with an update time and one with
        /// neither time yield the update-time text directly followed by the second entry's ID text.
        /// A null or empty array yields an empty string.
        /// </summary>
        public static string BuildChangeStamp(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections)) return string.Empty;

            var result = new StringBuilder();

            foreach (var entry in connections)
            {
                if (entry.UpdateDateTime != null)
                    result.Append(entry.UpdateDateTime);
                else if (entry.CreationDateTime != null)
                    result.Append(entry.CreationDateTime);
                else
                    result.Append(entry.ID);
            }

            return result.ToString();
        }

        public static Connection CreateVirtualGroup(string group)
        {
            // A null result from CreateGroupConnection is passed straight back to the caller.
            Connection result = CreateGroupConnection(group);

            if (result == null)
                return null;

            // The display name is the final segment of the group path, while Group keeps the full
            // path.
            result.Name = AppDirectories.GetLastPathSegment(group);
            result.Group = group;
            result.GroupDetails.IsVirtual = true;
            return result;
        }

        /// <summary>
        /// Insert/Update a session in DataSource.
        /// </summary>
        /// <returns>False if insert failed.</returns>
        public static bool SaveConnection(DataSourceBase db, Connection connection, ConnectionDataSourceDestination connectionDataSourceDestination = ConnectionDataSourceDestination.Auto)
        {
            // Restricted mode allows saves only for web-access users. The connection is stamped
            // with user, time and an Update offline action, then posted through AppRuntime instead
            // of db. It is removed from the cache and disposed, and true is returned without
            // checking the post.
            if (AppRuntime.IsRestricted)
            {
                if (!AppRuntime.IsWebAccessUser)
                    return false;

                connection.UpdatedBy = CurrentUser2.UserName2;
                connection.UpdateDateTime = DateTime.Now;
                connection.OfflineAction = OfflineAction.Update;
                AppRuntime.PostConnection(connection, db);

                connectionCache2.Remove(connection);
                Logger.OnConnectionSaved(connection);

                connection.Dispose();

                Diagnostics2.Dialogs.ConnectionNotifier.UpdateConnectionTreeView(true);

                return true;
            }

            // Outside restricted mode nothing is saved until the service is ready.
            if (!IsReady)
                return false;

            // Removed before the write, so a failed save leaves the connection out of the cache.
            connectionCache2.Remove(connection);
            // Auto redirects to the registry's current data source only in private vault mode;
            // Global always redirects; any other value keeps the db argument.
            switch (connectionDataSourceDestination)
            {
                case ConnectionDataSourceDestination.Auto:
                    {
                        if (ConnectionRegistry.IsPrivateVaultMode)
                            db = ConnectionRegistry.CurrentDataSource;
                        break;
                    }
                case ConnectionDataSourceDestination.Global:
                    db = ConnectionRegistry.CurrentDataSource;
                    break;
            }

            // A null return from the data source counts as failure; the connection is then
            // returned false without being disposed.
            if (db.SaveConnection(connection) == null)
                return false;

            // Only saves to the current data source put the connection back into the cache.
            if (db == CurrentDataSource)
                connectionCache2.Add(connection);

            Logger.OnConnectionSaved(connection);

            // On success the connection is disposed here, so callers should not keep using the
            // instance afterwards.
            connection.Dispose();

            // Counters are reset when the target data source reports it is not connected.
            if (!db.IsConnected())
            {
                ResetConnectionCounters();
            }

            // Every successful non-restricted save queues a backup of the current data source.
            BackupService.QueueBackup(CurrentDataSource, AllConnections, ConnectionCount);

            return true;
        }

        public static bool RemoveConnection(DataSourceBase db, Connection connection)
        {
            if (!IsReady)
            {
                // Proceeds when the service is ready, or when it is not but the runtime is
                // restricted and the user is a web-access user.
                if (!AppRuntime.IsRestricted || !AppRuntime.IsWebAccessUser)
                    return false;
            }

            // Cache, log and group membership are updated before the write, so they change even if
            // the five-argument save fails.
            connectionCache2.Remove(connection);
            Logger.OnConnectionDeleted(connection);
            ConnectionTracker.RemoveFromGroup(connection, connection.GroupMain);
            // The write goes through the five-argument SaveConnection overload; its result is
            // ignored and the method still returns true.
            SaveConnection(db, connection, null, ConnectionDataSourceDestination.Auto, true);

            connection.Dispose();

            return true;
        }

        /// <summary>
        /// Returns each distinct GroupMain value, skipping null entries. Example: groups A, B, A
        /// give A and B.
        /// </summary>
        public static string[] GetDistinctGroups(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return new string[0];

            return connections.Where(c => c != null).Select(c => c.GroupMain).Distinct().ToArray();
        }

        /// <summary>
        /// Scans only top-level entries of AllConnections, not their children, unlike
        /// FindConnection.
        /// </summary>
        public static bool ContainsConnectionId(Guid id)
        {
            if (ArrayUtils.IsNullOrEmpty(AllConnections))
                return false;

            foreach (Connection connection in AllConnections)
            {
                if (connection.ID == id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Transform connection value into valid value for data exchange.
        /// </summary>
        public static string GetConnectionString(Connection connection, bool resolveDynamicConnection)
        {
            DataConnectionString result = GetDataConnectionString(connection, resolveDynamicConnection);

            // A null DataConnectionString becomes a null string rather than an exception.
            return result == null ? null : result.ConnectionString;
        }

        /// <summary>
        ///	    Extracts the credential from connection.
        /// </summary>
        public static CredentialInfo GetCredentialInfo(Connection connection, bool resolveDynamicConnection, bool maximumRedirection)
        {
            // A null connection gives an empty CredentialInfo instead of null.
            if (connection == null)
                return new CredentialInfo();

            // When password variables are allowed, the flag is cleared on the result of
            // CloneWithPersistingChildId, and that object is used for the rest of the lookup.
            if (connection.AllowPasswordVariable)
            {
                connection = (Connection)connection.CloneWithPersistingChildId(true, true);
                connection.AllowPasswordVariable = false;
            }

            if (resolveDynamicConnection)
            {
                // Resolution failing to produce a connection also yields an empty CredentialInfo.
                connection = GetConnectionForOpen(connection, false, true);

                if (connection == null)
                    return new CredentialInfo();
            }

            return ConnectionHandlerRegistry.GetCredentialInfo(connection, resolveDynamicConnection);
        }

        public static DataConnectionString GetDataConnectionString(Connection connection, bool resolveDynamicConnection)
        {
            if (connection == null)
                return null;

            // Same resolve-then-delegate pattern as the other accessors; a failed resolution
            // returns null.
            if (resolveDynamicConnection)
            {
                connection = GetConnectionForOpen(connection, false, true);

                if (connection == null)
                    return null;
            }

            return ConnectionHandlerRegistry.GetConnectionString(connection, resolveDynamicConnection);
        }

        public static DataPrivateKey GetDataPrivateKey(Connection connection, bool resolveDynamicConnection)
        {
            if (connection == null)
                return null;

            if (resolveDynamicConnection)
            {
                connection = GetConnectionForOpen(connection, false, true);

                if (connection == null)
                    return null;
            }

            return ConnectionHandlerRegistry.GetPrivateKey(connection, resolveDynamicConnection);
        }

        public static string GetDataPassword(Connection connection, bool resolveDynamicConnection)
        {
            if (connection == null)
                return null;

            if (resolveDynamicConnection)
            {
                connection = GetConnectionForOpen(connection, false, true);

                if (connection == null)
                    return null;
            }

            return ConnectionHandlerRegistry.GetPassword(connection, resolveDynamicConnection);
        }

        public static string GetDataSummary(Connection connection, bool resolveDynamicConnection)
        {
            if (connection == null)
                return null;

            if (resolveDynamicConnection)
            {
                connection = GetConnectionForOpen(connection, false, true);

                if (connection == null)
                    return null;
            }

            // The host name from the handler has its variables replaced in the context of the
            // (possibly resolved) connection.
            return PathNormalizer.ReplaceVariables(ConnectionHandlerRegistry.GetHostName2(connection), false, connection, 0);
        }

        public static string GetDataDomain(Connection connection, bool resolveDynamicConnection)
        {
            if (connection == null)
                return null;

            // Like GetCredentialInfo, the domain is read from a clone with password variables
            // disallowed.
            if (connection.AllowPasswordVariable)
            {
                connection = (Connection)connection.CloneWithPersistingChildId(true, true);
                connection.AllowPasswordVariable = false;
            }

            if (resolveDynamicConnection)
            {
                connection = GetConnectionForOpen(connection, false, true);

                if (connection == null)
                    return null;
            }

            return ConnectionHandlerRegistry.GetDomain(connection, resolveDynamicConnection);
        }

        public static string GetSoftwareSerial(Connection connection)
        {
            if (connection == null)
                return null;

            // An empty or null line from FirstNonEmptyLine is normalized to null, so callers see
            // only null or a non-empty serial.
            string result = FirstNonEmptyLine(connection.Name, connection.DataEntry.SoftwareSerials);
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            return result;
        }

        public static string GetDataUser(Connection connection, bool resolveDynamicConnection)
        {
            if (connection == null)
                return null;

            if (resolveDynamicConnection)
            {
                // Unlike the other accessors, the third argument to GetConnectionForOpen is false
                // here.
                connection = GetConnectionForOpen(connection, false, false);

                if (connection == null)
                    return null;
            }

            return ConnectionHandlerRegistry.GetUserName(connection);
        }

        public static string GetDataServer(Connection connection, bool resolveDynamicConnection)
        {
            if (connection == null)
                return null;

            if (resolveDynamicConnection)
            {
                connection = GetConnectionForOpen(connection, false, true);

                if (connection == null)
                    return null;
            }

            // The resolve flag is not passed on to the handler for the host address.
            return ConnectionHandlerRegistry.GetHostAddress(connection);
        }

        #endregion

        public static Connection FindConnection(Guid? id)
        {
            // A missing id returns null without searching.
            if (!id.HasValue)
                return null;

            return FindConnection(id.Value);
        }

        public static Connection FindConnection(string id)
        {
            Guid result;

            // An unparsable string returns null instead of throwing.
            if (!Guid.TryParse(id, out result))
            {
                return null;
            }

            return FindConnection(result);
        }

        /// <summary>
        /// Search order: loaded connections and their direct children, then the vault when
        /// available, then QuickConnect linked connections and their children. searchGroup filters
        /// only top-level matches in the first pass and is passed to the vault; children and linked
        /// connections match on ID alone. A NullReferenceException anywhere is logged and gives
        /// null.
        /// </summary>
        public static Connection FindConnection(Guid id, string searchGroup = null)
        {
            try
            {
                foreach (Connection item in AllConnections2)
                {
                    if (item == null) continue;
                    if (item.ID == id)
                    {
                        if (searchGroup == null || item.GroupMain == searchGroup)
                            return item;
                    }

                    // Children are checked even when the parent matched the ID but failed the
                    // group filter.
                    foreach (Connection child in item.Children)
                    {
                        if (child == null) continue;
                        if (child.ID == id)
                            return child;
                    }
                }

                if (ConnectionRegistry.IsVaultAvailable)
                {
                    Connection result = ConnectionRegistry.FindConnectionById(id, searchGroup);
                    if (result != null)
                        return result;
                }

                Connection[] linkedConnections = QuickConnect.LinkedConnections;
                if (linkedConnections != null)
                {
                    foreach (Connection linkedConnection in linkedConnections)
                    {
                        if (linkedConnection == null)
                            continue;

                        if (linkedConnection.ID == id)
                            return linkedConnection;

                        foreach (Connection child in linkedConnection.Children)
                        {
                            if (child == null)
                                continue;

                            if (child.ID == id)
                                return child;
                        }
                    }
                }
                return null;
            }
            catch (NullReferenceException ex)
            {
                Logger.HandleError(ex);
                return null;
            }
        }

        public static Connection GetConnectionByName(string url, bool nullIfNotFound = true)
        {
            try
            {
                // A null url returns null, or with nullIfNotFound false a single virtual group
                // created on first use and reused through cachedConnection.
                if (url == null)
                {
                    if (nullIfNotFound)
                    {
                        return null;
                    }

                    if (cachedConnection == null)
                    {
                        cachedConnection = CreateVirtualGroup(null);
                    }

                    return cachedConnection;
                }

                Connection connection = TryGetCachedConnection(connectionCache, url);
                if (connection != null)
                {
                    return connection;
                }

                // Lookup order: the weak-reference cache, then the name dictionary; a hit from the
                // dictionary is registered in the cache so the next call returns early.
                Dictionary<string, Connection> openEntriesId;
                try
                {
                    openEntriesId = ConnectionsByName;
                }
                catch (Exception ex)
                {
                    Logger.IsRetryable(ex);
                    return null;
                }

                if (openEntriesId.ContainsKey(url))
                {
                    connection = openEntriesId[url];
                }

                if (connection != null)
                {
                    RegisterWeakReference(connectionCache, url, connection);
                    return connection;
                }

                if (nullIfNotFound)
                {
                    return null;
                }

                // With nullIfNotFound false, a miss falls back to GetCachedConnection for the url.
                return GetCachedConnection(url);
            }
            catch (NullReferenceException ex)
            {
                Logger.HandleError(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns top-level connections of type MacOSApp whose GroupMain equals appName; no match,
        /// no connections or a NullReferenceException give an empty array.
        /// </summary>
        public static Connection[] GetGroupConnections(string appName)
        {
            try
            {
                Connection[] localConnections = AllConnections2;
                if (ArrayUtils.IsNullOrEmpty(localConnections))
                {
                    return new Connection[0];
                }

                var targetConnections = new List<Connection>();
                foreach (Connection connection in localConnections)
                {
                    if (connection == null) continue;
                    if (connection.ConnectionType != ConnectionType.MacOSApp) continue;
                    if (connection.GroupMain != appName) continue;
                    targetConnections.Add(connection);
                }

                return targetConnections.ToArray();
            }
            catch (NullReferenceException ex)
            {
                Logger.HandleError(ex);
                return new Connection[0];
            }
        }

        /// <summary>
        /// Finds the top-level connection whose direct children include an entry with the same ID;
        /// deeper nesting is not searched. Private connections are looked up in the registry's
        /// loaded connections instead of AllConnections2, and no match gives null.
        /// </summary>
        public static Connection FindParentConnection2(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            Connection[] rawConnections = AllConnections2;
            if (connection.IsPrivate)
            {
                rawConnections = ConnectionRegistry.LoadedConnections;
            }

            if (rawConnections == null)
            {
                return null;
            }

            foreach (Connection @group in rawConnections)
            {
                if (@group == null)
                {
                    continue;
                }

                foreach (Connection session in @group.Children)
                {
                    if (session == null)
                    {
                        continue;
                    }
                    if (session.ID == connection.ID)
                    {
                        return @group;
                    }
                }
            }
            return null;
        }
    }
}
