/*
 * Keeps a process-wide, lazily loaded store of private-vault connections for the current data
 * source and answers lookups, filters and counts over it. The static constructor hooks data-source
 * events so that a source switch empties the store and clears the loaded flag. The next read of
 * AvailableConnections, or a lookup by ID or name, then calls LoadConnections again.
 * LoadConnections logs into the cached private-vault source, filters the entries, marks them
 * private, fills the shared store and recomputes the counters. Most other members read the store
 * through LoadedConnections and never trigger a load. The password helpers resolve and cache the
 * private-vault password in ways that depend on restricted and offline modes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace App
{
    /// <summary>
    /// All state is static and shared, so every caller sees the same store, data-source cache,
    /// flags and counters.
    /// </summary>
    public static class ConnectionRegistry
    {
        public static string LastError;
        /// <summary>
        /// Holds only top-level entries; children are reached through each entry's Children array.
        /// </summary>
        private static readonly ConnectionService2.ConnectionStore connectionStore;
        /// <summary>
        /// Maps a data source ID to the private-vault source created from it, so each source is
        /// built once until ClearDataSourceCache runs.
        /// </summary>
        private static readonly System.Collections.Hashtable dataSourceCache;
        /// <summary>
        /// Runs once, before first use, so the event handlers are attached before any connection is
        /// read.
        /// </summary>
        static ConnectionRegistry()
        {
            connectionStore = new ConnectionService2.ConnectionStore();
            dataSourceCache = new System.Collections.Hashtable();
            // A data source switch makes the stored entries stale, so OnDataSourceChanged drops
            // them and forces a reload.
            DataSourceManager.DataSourceChanged += new System.EventHandler(OnDataSourceChanged);
            AppRuntime.DataSourceUpdated += new AppRuntime.SettingsChangedHandler(OnDataSourceUpdated);
        }

        public static Connection[] AvailableConnections
        {
            get
            {
                // Returns an empty array rather than null when the vault is unavailable, so
                // callers can enumerate the result without checks.
                if (!IsVaultAvailable)
                {
                    return new Connection[0];
                }

                // The first read loads lazily, and so does the first read after
                // InvalidateConnections resets the loaded flag.
                if (!IsLoaded)
                {
                    LoadConnections();
                }

                // Sorts the shared store in place on every read, so later reads of
                // LoadedConnections also see this order.
                connectionStore.Sort(false);

                return connectionStore.ToArray();
            }
        }

        /// <summary>
        /// Gives a snapshot without loading or sorting, so it is empty until something has
        /// triggered LoadConnections.
        /// </summary>
        public static Connection[] LoadedConnections
        {
            get
            {
                return connectionStore.ToArray();
            }
        }

        /// <summary>
        /// An entry that belongs to more than one group is expanded by ConnectionService2 into
        /// several connections. Every other entry is copied as is.
        /// </summary>
        public static Connection[] FlattenedConnections
        {
            get
            {
                var connections = new List<Connection>();
                foreach (var connection in AvailableConnections)
                {
                    if (connection.Groups.Length > 1)
                    {
                        var conn2 = ConnectionService2.ToConnectionArray(new[] { connection });
                        connections.AddRange(conn2);
                    }
                    else
                    {
                        connections.Add(connection);
                    }
                }
                return connections.ToArray();
            }
        }

        /// <summary>
        /// Adds one level of children after the top-level entries; grandchildren are not included,
        /// and no load is triggered.
        /// </summary>
        public static Connection[] ConnectionsWithChildren
        {
            get
            {
                var subConnections = new List<Connection>();
                var connections = LoadedConnections;
                subConnections.AddRange(connections);

                var subSub = connections.Where(d => d.Children.Length > 0);

                foreach (Connection connection in subSub)
                {
                    subConnections.AddRange(connection.Children);
                }
                return subConnections.ToArray();
            }
        }

        public static int ContactCount { get; private set; }

        public static int CredentialCount { get; private set; }

        public static Connection[] DataEntryConnections
        {
            get
            {
                if (!IsVaultAvailable)
                {
                    return new Connection[0];
                }

                // Keeps plain data entries, plus those credential entries whose data entry is
                // itself of the credential kind.
                return ConnectionsWithChildren.Where(connection => connection.ConnectionType == ConnectionType.DataEntry
                    || (connection.ConnectionType == ConnectionType.Credential && connection.DataEntry.IsConnectionType(DataEntryConnectionType.Credential))).ToArray();
            }
        }

        public static int DataEntryCount { get; private set; }

        public static int DocumentCount { get; private set; }

        public static int TotalItemCount
        {
            // Counts children through SubConnectionCount but leaves out GroupCount and
            // SessionScriptToolCount. For example, one group with three children plus one session
            // gives 1 + 3 = 4.
            get { return SessionCount + DataEntryCount + CredentialCount + SubConnectionCount + DocumentCount + ContactCount; }
        }

        public static int GroupCount { get; private set; }

        public static bool IsPrivateVaultMode
        {
            get
            {
                // Missing settings, or a disabled private vault, rule out private mode whatever
                // the view mode is.
                if (DataSourceManager.CurrentSettings == null || DataSourceManager.CurrentSettings.DisablePrivateVault)
                {
                    return false;
                }

                if (Diagnostics2.Dialogs.CurrentViewMode == ViewMode.Private)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool IsLoaded { get; private set; }

        public static bool IsSourceReadOnly
        {
            get 
            {
                // With no private-vault source there is nothing to write to, so it is reported as
                // read-only.
                if (CurrentDataSource == null)
                {
                    return true;
                }

                return CurrentDataSource.IsReadOnly;
            }
        }

        public static bool IsDataSourceLogged
        {
            get
            {
                if (CurrentDataSource == null)
                {
                    return false;
                }
                // The service must be ready before any login state is trusted.
                if (!ConnectionService2.IsReady)
                {
                    return false;
                }

                // Only the online-drive source type has its own login state; any other source type
                // counts as logged once the checks above pass.
                DaldevelOnlineDriveConnectionDataSource onlineSource = CurrentDataSource as DaldevelOnlineDriveConnectionDataSource;
                if (onlineSource != null)
                {
                    // When the manager's current source is an RDMOConnectionDataSource, its login
                    // state takes precedence over that of the cached private-vault source.
                    if (DataSourceManager.CurrentDataSource is RDMOConnectionDataSource)
                    {
                        return DataSourceManager.CurrentDataSource.IsLogged;
                    }

                    return onlineSource.IsLogged;
                }

                return true;
            }
        }

        public static bool IsVaultAvailable
        {
            get 
            {
                if (DataSourceManager.CurrentDataSource == null)
                {
                    return false;
                }

                // Assumes CurrentSettings is set whenever a current data source exists.
                if (DataSourceManager.CurrentSettings.DisablePrivateVault)
                {
                    return false;
                }                

                return DataSourceManager.CurrentDataSource.Security.IsPrivateVaultAllowed; 
            }
        }

        public static int ItemCount { get; private set; }

        public static DataSourceBase CurrentDataSource
        {
            get
            {
                if (DataSourceManager.CurrentDataSource == null)
                {
                    return null;
                }

                // Builds the private-vault source lazily on first access for each source ID and
                // reuses it after that.
                if (!dataSourceCache.Contains(DataSourceManager.CurrentDataSourceId))
                {
                    dataSourceCache[DataSourceManager.CurrentDataSourceId] = DataSourceManager.CurrentDataSource.CreatePrivateVaultDataSource();
                }
                return dataSourceCache[DataSourceManager.CurrentDataSourceId] as DataSourceBase;
            }
        }

        public static int SessionCount { get; private set; }

        public static int SessionScriptToolCount { get; private set; }

        public static Connection[] PersonalTemplateConnections
        {
            get
            {
                if (!IsVaultAvailable)
                {
                    return new Connection[0];
                }

                // Keeps only templates that are not shared, that is, the user's own.
                return AvailableConnections.Where(connection => connection.ConnectionType == ConnectionType.Template && !connection.SharedTemplate).ToArray();
            }
        }

        public static int SubConnectionCount { get; private set; }

        /// <summary>
        /// Makes CurrentDataSource build a fresh private-vault source on its next access.
        /// </summary>
        public static void ClearDataSourceCache()
        {
            dataSourceCache.Clear();
        }

        public static Connection[] GetGroupPathConnections()
        {
            var conns = new List<Connection>();
            // Keeps ungrouped entries, and those whose group, with the same decoded string
            // appended to both sides, starts with their GroupMain.
            conns.AddRange(AvailableConnections.Where(connection => string.IsNullOrEmpty(connection.Group)
                || (connection.Group + StringTable.DecodeString(9755)).StartsWith(connection.GroupMain + StringTable.DecodeString(9755))));
            return conns.ToArray();
        }

        public static Connection FindConnectionById(string id)
        {
            if (!IsVaultAvailable)
            {
                return null;
            }

            // Parse errors from an invalid GUID, and any exception thrown during the search, both
            // end in null.
            try
            {
                return FindConnectionById(new Guid(id));
            }
            catch
            {
                return null;
            }
        }

        public static Connection FindConnectionById(Guid id, string groupMain = null)
        {
            if (!IsVaultAvailable)
            {
                return null;
            }

            if (!IsLoaded)
            {
                LoadConnections();
            }

            foreach (var connection in LoadedConnections)
            {
                if (connection.ID == id)
                {
                    // The groupMain filter applies only to top-level entries. A child with a
                    // matching ID is returned whatever its group.
                    if (groupMain == null || connection.GroupMain == groupMain)
                    {
                        return connection;
                    }
                }
                foreach (var subConnection in connection.Children)
                {
                    if (subConnection.ID == id)
                    {
                        return subConnection;
                    }
                }
            }

            return null;
        }

        public static Connection FindGroupConnection(string groupName, bool strict = true)
        {
            if (!IsVaultAvailable)
            {
                return null;
            }

            // Reads the store without loading, so nothing is found until the connections have been
            // loaded.
            if (ArrayUtils.IsNullOrEmpty(LoadedConnections))
            {
                return null;
            }

            foreach (var entry in LoadedConnections)
            {
                if (entry != null)
                {
                    if (entry.ConnectionType == ConnectionType.Group)
                    {
                        if (entry.GroupMain == groupName)
                        {
                            return entry;
                        }
                    }
                }
            }

            if (strict)
            {
                return null;
            }

            // In non-strict mode a missing group is replaced by a virtual group built from the
            // name instead of null.
            return ConnectionService2.CreateVirtualGroup(groupName);
        }

        public static Connection[] GetGroupConnections(string groupName)
        {
            if (!IsVaultAvailable)
            {
                // Returns null when the vault is unavailable, but an empty array when nothing is
                // loaded or nothing matches.
                return null;
            }

            Connection[] entries = LoadedConnections;
            if (ArrayUtils.IsNullOrEmpty(entries))
            {
                return new Connection[0];
            }

            var list = new List<Connection>();
            foreach (var entry in entries)
            {
                if (entry != null)
                {
                    if (entry.ConnectionType == ConnectionType.Group)
                    {
                        if (entry.GroupMain == groupName)
                        {
                            list.Add(entry);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        public static string GetConnectionIdByName(string name, bool privateVaultOnly)
        {
            if (!IsVaultAvailable)
            {
                return null;
            }

            if (!IsLoaded)
            {
                LoadConnections();
            }

            // A null name becomes empty, so it only matches connections with an empty name.
            if (name == null)
            {
                name = string.Empty;
            }

            foreach (var connection in LoadedConnections)
            {
                // Names are compared case-insensitively through invariant lower-casing.
                if (connection.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    // An entry qualifies if the filter is off, if it is marked available in the
                    // private vault, or if it uses the default and the global option makes it
                    // available. A top-level match that fails this test still lets its children be
                    // searched.
                    if (!privateVaultOnly 
                        || connection.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.AvailableInPrivateVault 
                        || (connection.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.Default && OptionManager.CurrentOption.PrivateVaultGlobalAvailability == PrivateVaultGlobalAvailability.AvailableInPrivateVault))
                    {
                        return connection.ID.ToString();
                    }
                }
                foreach (var subConnectoin in connection.Children)
                {
                    if (subConnectoin.Name.ToLowerInvariant() == name.ToLowerInvariant())
                    {
                        if (privateVaultOnly)
                        {
                            // Applies the same availability rule as for top-level entries; a child
                            // that fails it is skipped, and the search goes on.
                            if (subConnectoin.PrivateVaultGlobalAvailability != PrivateVaultGlobalAvailability.AvailableInPrivateVault )
                            {
                                if (subConnectoin.PrivateVaultGlobalAvailability != PrivateVaultGlobalAvailability.Default || OptionManager.CurrentOption.PrivateVaultGlobalAvailability != PrivateVaultGlobalAvailability.AvailableInPrivateVault)
                                {
                                    continue;
                                }
                            }
                        }

                        return subConnectoin.ID.ToString();
                    }
                }
            }

            // Not finding the name gives the empty-GUID string, while an unavailable vault gives
            // null, so callers can tell the two apart.
            return System.Guid.Empty.ToString();
        }

        public static Connection[] GetConnectionsUnderGroup(string groupName)
        {
            string groupMain = groupName;

            Connection[] arrayOfConnections = LoadedConnections;
            if (ArrayUtils.IsNullOrEmpty(arrayOfConnections))
            {
                return new Connection[0];
            }

            if (string.IsNullOrEmpty(groupMain))
            {
                // An empty group name means no filter, so the whole store is returned.
                return arrayOfConnections;
            }

            // Matches the group itself and its descendants. For example, "A" matches "A" and "A\B"
            // but not "AB", because the prefix test requires a backslash after the name.
            return arrayOfConnections.Where(connection => connection.GroupMain != null && (connection.GroupMain == groupMain || connection.GroupMain.StartsWith(groupMain + @"\"))).ToArray();
        }

        public static string GetCurrentUserKey()
        {
            // Restricted mode uses the offline key and does not touch the data source.
            if (AppRuntime.IsRestricted)
            {
                return AppRuntime.OfflineUserKey;
            }

            // Requires a current data source; nothing here checks it for null.
            return DataSourceManager.CurrentDataSource.Security.GetCurrentUserKey();
        }

        public static DataSourceBase FindCachedDataSource(string dataSourceId)
        {
            // Only looks up the cache and never creates a source, unlike CurrentDataSource.
            if (!dataSourceCache.Contains(dataSourceId))
            {
                return null;
            }

            return dataSourceCache[dataSourceId] as DataSourceBase;
        }

        public static bool ContainsConnection(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Compares IDs against top-level entries only, without loading.
            foreach (var loadedConnection in LoadedConnections)
            {
                if (loadedConnection.ID == connection.ID)
                {
                    return true;
                }
            }
            return false;
        }

        public static string ResolveUserKey(string userKey, bool returnNullIfCached = false)
        {
            // Restricted mode always answers from the in-memory cached password.
            if (AppRuntime.IsRestricted)
            {
                return AppRuntime.CachedPassword;
            }

            // Without restricted offline support, the password is fetched from the data source on
            // every call and never cached.
            if (!AppRuntime.SupportsOfflineMode(OfflineMode.RestrictedOffline))
            {
                return DataSourceManager.CurrentDataSource.Security.GetPrivateVaultPassword();
            }

            string dataSourceID = AppRuntime.OfflineUserKey;

            // The cache is checked by user key together with the offline user key. With
            // returnNullIfCached set, a hit returns null, so the call only serves to fill a
            // missing cache.
            if (AppRuntime.HasCachedPassword(userKey, dataSourceID))
            {
                if (returnNullIfCached)
                {
                    return null;
                }
                return AppRuntime.CachedPassword;
            }

            // On a cache miss the password is fetched once and cached, so later calls can be
            // answered from the cache.
            string decryptedPassword = DataSourceManager.CurrentDataSource.Security.GetPrivateVaultPassword();
            AppRuntime.CachePassword(decryptedPassword, userKey);
            return decryptedPassword;
        }

        public static void LoadConnections()
        {
            // The store is cleared but the loaded flag is left unset, so later reads try to load
            // again.
            if (!IsVaultAvailable || !ConnectionService2.IsReady)
            {
                connectionStore.Clear2();
                UpdateCounts();
                return;
            }
            using (Profiler.Begin("FreeLock", true, ProfilerLevel.Advanced))
            {
                try
                {
                    // This return runs before the store is cleared, so existing entries stay; the
                    // finally block still marks the store loaded.
                    if (CurrentDataSource == null || !CurrentDataSource.HasPrivateVault())
                    {
                        return;
                    }

                    connectionStore.Clear2();

                    try
                    {
                        // Tries one login; if the source is still not logged in, it gives up and
                        // leaves the store empty.
                        if (!CurrentDataSource.IsLogged)
                        {
                            CurrentDataSource.Login();
                            if (!CurrentDataSource.IsLogged)
                            {
                                return;
                            }
                        }

                        var entries = CurrentDataSource.LoadConnections();
                        if (ArrayUtils.IsNullOrEmpty(entries))
                        {
                            return;
                        }

                        // Entries are filtered before they are marked and stored, so dropped
                        // entries never reach the store or the counts.
                        entries = FilterConnections(entries);

                        foreach (Connection connection in entries)
                        {
                            // Marks each top-level entry and its direct children as private-vault
                            // items.
                            connection.IsPrivate = true;
                            if (connection.Children != null)
                            {
                                foreach (Connection subConnection in connection.Children)
                                {
                                    subConnection.IsPrivate = true;
                                }
                            }
                        }
                        connectionStore.AddRange(entries);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.HandleError(ex);
                        // A data-source failure marks the source as logged out, so the next load
                        // attempts a fresh login.
                        if (ex is DataSourceException)
                        {
                            CurrentDataSource.IsLogged = false;
                        }
                    }

                    // Skipped by any early return inside the inner try, so icons are cached only
                    // after a load that ran to the end or failed.
                    ConnectionIconCache.CacheConnectionImages(connectionStore.ToArray());

                }
                finally
                {
                    // Runs on every path past the first check, including early returns and
                    // failures, so a failed load does not retry until InvalidateConnections.
                    IsLoaded = true;
                    UpdateCounts();
                }
            }
        }

        public static void InvalidateConnections()
        {
            connectionStore.Clear2();       
            if (CurrentDataSource != null)
            {
                // Clears the source's cache token so the next load does not reuse cached data.
                CurrentDataSource.CacheToken = string.Empty;
            }
            // Resetting the flag makes the next AvailableConnections read or lookup reload.
            IsLoaded = false;            
            UpdateCounts();
        }

        public static void SaveUserKey(string password)
        {
            if (!IsVaultAvailable)
            {
                return;
            }

            // Restricted mode skips persisting through the data source, but the password is still
            // cached in memory.
            if (!AppRuntime.IsRestricted)
            {
                bool result = DataSourceManager.CurrentDataSource.Security.SavePrivateVaultPassword(password);
            }
            AppRuntime.CachePassword(password, GetCurrentUserKey());
        }

        private static void OnDataSourceChanged(object sender, System.EventArgs e)
        {
            InvalidateConnections();
        }

        private static Connection[] FilterConnections(Connection[] connections)
        {
            // When this user-scope flag is set, null entries and entries not available in the
            // password vault are dropped; otherwise the input is returned unchanged.
            if (Diagnostics2.CurrentUserScope.ShowExpiredCredentials)
            {
                connections = connections.Where(connection => connection != null && connection.IsAvailableInPasswordVault).ToArray();
            }

            return connections;
        }

        private static void OnDataSourceUpdated(DataSourceBase dataSource)
        {
            using (Profiler.Begin("UpdateEntriesCredentialHelper", true, ProfilerLevel.Advanced))
            {
                if (!IsVaultAvailable)
                {
                    return;
                }

                if (AppRuntime.IsRestricted)
                {
                    return;
                }

                // Passing true makes ResolveUserKey fetch and cache the password only when it is
                // not cached yet.
                string userDataSourcePassword = ResolveUserKey(GetCurrentUserKey(), true);                
            }
        }

        private static void UpdateCounts()
        {
            SessionCount = 0;
            GroupCount = 0;
            CredentialCount = 0;
            DataEntryCount = 0;
            DocumentCount = 0;
            ContactCount = 0;
            SessionScriptToolCount = 0;
            SubConnectionCount = 0;
            ItemCount = 0;

            // Each top-level entry adds to ItemCount and to at most one category, chosen by the
            // first predicate that matches in this order. Its children add only to
            // SubConnectionCount.
            foreach (Connection connection in connectionStore.Items)
            {
                if (connection != null)
                {
                    SubConnectionCount += connection.Children.Length;
                    ItemCount++;

                    if (connection.IsGroup(true))
                    {
                        GroupCount++;
                    }
                    else if (connection.IsInternalCredential(true))
                    {
                        CredentialCount++;
                    }
                    else if (connection.IsDataEntry(true))
                    {
                        DataEntryCount++;
                    }
                    else if (connection.IsSession(true))
                    {
                        SessionCount++;
                    }
                    else if (connection.IsSessionScriptTool(true))
                    {
                        SessionScriptToolCount++;
                    }
                    else if (connection.IsDocument(true))
                    {
                        DocumentCount++;
                    }
                    else if (connection.IsContact(true))
                    {
                        ContactCount++;
                    }
                }
            }
        }
    }
}
