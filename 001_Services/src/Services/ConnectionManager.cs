/*
 * Helpers inside a static partial service that opens, expands, counts, sorts and logs connection
 * entries held in a shared cache. Jump connections are opened through an SSH shell host, and the
 * open parameter is switched to tunnel mode; a session already tracked as open is reused unless a
 * new session is forced. Entries in several groups are expanded into one copy per group, and older
 * duplicates with the same ID and group are pruned so the newest remains. Cache changes only flag
 * the store as unsorted, and sorting recomputes the per-type counters from the cache. Offline
 * edits are saved, expanded into the cache and flagged for re-sorting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public static partial class ConnectionService2
    {
        /// <summary>
        /// Returns false when jump support is disabled, the edition is not commercial, the
        /// connection is not a jump, or the resolved host is missing or is not an SSH shell. These
        /// checks run before anything is changed. Otherwise it returns true with connectionResult
        /// set, unless a VPN access check fails.
        /// </summary>
        private static bool TryOpenJumpConnection(Connection connection, OpenConnectionParameter joc, out OpenResult connectionResult)
        {
            connectionResult = null;
            if (DataSourceManager.CurrentSettings.DisableRdmAgentAndJump)
            {
                return false;
            }
            if (!LicenseManager.IsCommercialEdition)
            {
                return false;
            }
            if (!connection.IsJump)
            {
                return false;
            }
            var jumpConnection = ResolveJumpHost(connection);
            if (jumpConnection == null || jumpConnection.ConnectionType != ConnectionType.SSHShell)
            {
                return false;
            }

            // Work continues on the object returned by Clone rather than on the resolved host.
            // Both that object and the original connection have their jump type set to None.
            connection.Jump.JumpType = JumpType.None;
            jumpConnection = jumpConnection.Clone(true, false);
            jumpConnection.Jump.JumpType = JumpType.None;

            // The open parameter carries the original connection in tunnel mode, while the host is
            // what gets opened below. The original's JumpCommand is linked to the host object and
            // to the current data source.
            joc.Mode = OpenConnectionMode.SshTunnel;
            joc.Jump = connection;

            connection.JumpCommand.ParentConnection = jumpConnection;
            connection.JumpCommand.DataSourceID = DataSourceManager.CurrentDataSourceId;

            // For the Azure VPN client with an existing session ID, that session's prepared VPN
            // settings replace this connection's settings. It keeps this connection's auto-close,
            // close mode and group name. An empty ID or an unknown session leaves the connection's
            // own VPN settings in place.
            if (connection.VPN.Application == VPNApplication.AzureVpnClient)
            {
                var vpnSessionID = connection.VPN.ExistingSessionID;
                if (!string.IsNullOrEmpty(vpnSessionID))
                {
                    var vpnSourceConnection = FindConnection(vpnSessionID);
                    if (vpnSourceConnection != null)
                    {
                        vpnSourceConnection = PrepareConnection(vpnSourceConnection, true, false, true, true, true, CredentialResolveMode.None);
                        vpnSourceConnection.VPN.Enabled = true;
                        vpnSourceConnection.VPN.AutoClose = connection.VPN.AutoClose;
                        vpnSourceConnection.VPN.CloseMode = connection.VPN.CloseMode;
                        vpnSourceConnection.VPN.VPNGroupName = connection.VPN.VPNGroupName;
                        connection.VPN = vpnSourceConnection.VPN;
                    }
                }
            }

            // When the host forces a new session, multiple connections are allowed on the host
            // object and it is opened fresh. Otherwise an open session already tracked for the
            // host's ID is reused, and its result is returned without opening again.
            if (jumpConnection.MetaInformation.JumpForceNewSession)
            {
                jumpConnection.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;

                // The session-path VPN application must pass CheckVpnAccess first. A failure
                // returns false after the connection and the parameter have already been altered
                // above.
                if (connection.VPN.Application == VPNApplication.MySessionPath)
                {
                    if (!CheckVpnAccess(connection))
                        return false;

                    connectionResult = OpenConnection(jumpConnection, joc, null);
                    return true;
                }
                else
                {
                    connectionResult = OpenConnection(jumpConnection, joc, null);
                    return true;
                }
            }
            else
            {
                var logInfo = OpenedConnectionTracker.FindEntryById(jumpConnection.ID);
                if (logInfo != null)
                {
                    connectionResult = logInfo.ConnectionResult;
                    return true;
                }
                else if (connection.VPN.Application == VPNApplication.MySessionPath)
                {
                    if (!CheckVpnAccess(connection))
                        return false;

                    connectionResult = OpenConnection(jumpConnection, joc, null);
                    return true;
                }
                else
                {
                    connectionResult = OpenConnection(jumpConnection, joc, null);
                    return true;
                }
            }
        }

        private static Connection[] SelectConnections(Connection[] connections)
        {
            return null;
        }

        /// <summary>
        /// Applies a private key only when a registered handler exists for the connection and
        /// reports private-key support; otherwise the connection is left unchanged.
        /// </summary>
        private static void ApplyPrivateKey(Connection connection)
        {
            var handler = ConnectionHandlerRegistry.FindHandler(connection);
            if (handler == null || !handler.SupportPrivateKey)
            {
                return;
            }
            handler.ApplyPrivateKey(connection);
        }

        /// <summary>
        /// Rewrites HostUserName together with the host domain according to UserNameFormat. A
        /// Default format or an empty user name leaves it untouched.
        /// </summary>
        private static void FormatHostUserName(Connection connection)
        {
            if (connection.UserNameFormat == ConnectionUserNameFormat.Default)
            {
                return;
            }
            var hostUserName = connection.HostUserName;
            if (string.IsNullOrEmpty(hostUserName))
            {
                return;
            }
            connection.HostUserName = StringHelper.FormatUserName(hostUserName, connection.HostDomain, connection.UserNameFormat);
        }

        /// <summary>
        /// Returns null for null input, and null items are dropped. Non-template entries in more
        /// than one group become one copy per accepted group name, and later duplicates are pruned.
        /// </summary>
        private static Connection[] ExpandGroupedConnections(IEnumerable<Connection> connections)
        {
            if (connections == null)
                return null;

            var addConnection = connections.ToArray();

            var duplicateConnections = new List<Connection>();

            var connectionGroups = addConnection.Where(c => c.ConnectionType == ConnectionType.Group).ToList();

            foreach (var c in addConnection)
            {
                if (c != null)
                {
                    // A group name yields a copy only if IsNameAvailable accepts it against the
                    // group entries found in the input. The copy has its group name reset and
                    // GroupMain set to that name. Entries with one group or none, and shared
                    // templates, pass through as they are.
                    if (c.Groups.Length > 1 && !c.SharedTemplate)
                    {
                        var searchPeameters = new ConnectionMergeOptions(){ResetGroupName=true};
                        foreach (var s in c.Groups)
                        {
                            if (IsNameAvailable(s, connectionGroups))
                            {
                                var dupliConnection = c.CloneWithoutGroups(searchPeameters);
                                dupliConnection.GroupMain = s;
                                duplicateConnections.Add(dupliConnection);
                            }
                        }
                    }
                    else
                    {
                        duplicateConnections.Add(c);
                    }
                }
            }

            // Items are keyed by ID concatenated with Group. Example: two items with the same key,
            // updated at 10:00 and 11:00, are ordered newest first and the first is skipped, so
            // the 10:00 item is selected for removal. Shared templates and group entries are never
            // selected.
            var duplicatedGroupedConnections = duplicateConnections.Where(c => !c.SharedTemplate && c.ConnectionType != ConnectionType.Group).GroupBy(c => c.ID + c.Group).Select(g => g.OrderByDescending(c => c.UpdateDateTime).Skip(1)).SelectMany(g => g.ToArray()).ToList() as List<Connection>;

            if (duplicatedGroupedConnections.Count > 0)
            {
                // Each removed item is traced only when connection debugging is enabled.
                if (OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.Connection))
                {
                    duplicatedGroupedConnections.ForEach(c => Trace.WriteLine($"ExpandGroupedConnections FINAL GroupName={c.GroupName}, ConnId={c.ID}, ConnName={c.Name}, ConnGroups={c.FullGroup}"));
                }
                // Remove drops the first matching occurrence of each selected item from the result
                // list.
                duplicatedGroupedConnections.ForEach(c => duplicateConnections.Remove(c));
            }

            return duplicateConnections.ToArray();
        }

        /// <summary>
        /// None returns at once, with no data-source update and no backup. Saved only updates
        /// last-connected information. Conflict results save the password, plus permissions if they
        /// changed. Duplicate results save the whole connection.
        /// </summary>
        private static void SaveConnectionLog(SaveConnectionLogResult saveConnectionLogResult, Connection connection)
        {
            switch (saveConnectionLogResult)
            {
                case SaveConnectionLogResult.None:
                    return;
                case SaveConnectionLogResult.Saved:
                    Logger.UpdateLastConnectedInformation(connection);
                    break;
                case SaveConnectionLogResult.PossibleConflict:
                    Logger.SavePassword(connection);
                    if (connection.PermissionChanged)
                    {
                        Logger.SavePermissions(connection);
                    }
                    break;
                case SaveConnectionLogResult.Duplicated:
                    Logger.SaveConnection(connection);
                    break;
                case SaveConnectionLogResult.DuplicatedAndPossibleConflictResolvedInDatasource:
                    Logger.SavePassword(connection);
                    Logger.SaveConnection(connection);
                    if (connection.PermissionChanged)
                    {
                        Logger.SavePermissions(connection);
                    }
                    break;
            }

            // Modified information is written to the data source unless the result is Saved and
            // the connection has a creation source. A backup is then queued for every result that
            // got this far.
            if (string.IsNullOrEmpty(connection.CreationSource) ||
                (saveConnectionLogResult != SaveConnectionLogResult.Saved))
            {
                ConnectionCleaner.SaveModifiedInformationToDataSource(connection);
            }

            BackupService.QueueBackup(CurrentDataSource, AllConnections, ConnectionCount);
        }

        /// <summary>
        /// While the data source is locked the timer is left running, so the check repeats on the
        /// next tick. Otherwise the timer is disabled until StartAutoRefresh restarts it, and
        /// cached secured group data is closed if a notifier exists.
        /// </summary>
        static void OnRefreshTimerElapsed(object sender, EventArgs e)
        {
            if (CurrentDataSource.IsLocked)
            {
                return;
            }
            refreshTimer.Enabled = false;

            if (Diagnostics2.Dialogs.ConnectionNotifier == null)
                return;

            ((BusyIndicator)Diagnostics2.Dialogs.ConnectionNotifier).CloseCachedSecuredGroupData(false);
        }

        /// <summary>
        /// The store is flagged unsorted only when RemoveGroupChildren reports a change, so sorting
        /// happens lazily.
        /// </summary>
        private static void RefreshChildren(Connection c, ConnectionStore store, bool materialize = false)
        {
            if (RemoveGroupChildren(c, store.Items, materialize))
            {
                store.MarkUnsorted();
            }
        }

        /// <summary>
        /// Does nothing while the data source is loading or when the cache is already flagged for
        /// sorting.
        /// </summary>
        private static void RefreshConnectionStore()
        {
            if (CurrentDataSource.IsLoading || connectionCache2.NeedsSorting)
            {
                return;
            }
            connectionCache2.MarkUnsorted();
        }

        /// <summary>
        /// Acts only in restricted runtime mode while offline; in every other case it returns
        /// without saving anything.
        /// </summary>
        private static void ProcessOfflineConnection(DataSourceBase dataSource, Connection connection, bool refreshView)
        {
            if (!AppRuntime.IsRestricted)
            {
                return;
            }
            if (AppRuntime.IsOffline)
            {
                // Entries added offline keep their Added action. Other entries are stamped with
                // the current user and time and marked Updated.
                if (connection.OfflineAction != OfflineAction.Added)
                {
                    connection.UpdatedBy = CurrentUser2.UserName2;
                    connection.UpdateDateTime = DateTime.Now;
                    connection.OfflineAction = OfflineAction.Updated;
                }
                AppRuntime.SaveOfflineConnection(connection, dataSource);
                OpenedConnectionTracker.UpdateEntryGroup(connection);

                // If the entry belongs to several groups, every cached item with its ID is removed
                // and disposed, then replaced by the expanded copies. A single result leaves the
                // cache unchanged.
                var expandedConnections = ExpandGroupedConnections(new[] { connection });
                if (expandedConnections != null && expandedConnections.Length > 1)
                {
                    var existingConnections = connectionCache2.Items.Where(c => c.ID == connection.ID).ToArray();
                    connectionCache2.RemoveWhere(c => c.ID == connection.ID);
                    ExtensionUtils.ForEach(existingConnections, c => c.Dispose());
                    connectionCache2.AddRange(expandedConnections);
                }

                RefreshConnectionStore();

                // A Deleted action triggers a forced offline reload of the current data source.
                if (connection.OfflineAction == OfflineAction.Deleted)
                {
                    TryLoadOffline(DataSourceManager.CurrentDataSource, true);
                }

                AppRuntime.SaveOfflineState();

                if (refreshView)
                {
                    Diagnostics2.Dialogs.ConnectionNotifier.RefreshView(true);
                }
            }
        }

        /// <summary>
        /// A null dictionary is ignored. Under a lock on the dictionary, any existing entry for the
        /// key is replaced by a new weak reference, which does not keep the connection alive.
        /// </summary>
        private static void RegisterWeakReference(Dictionary<string, WeakReference> references, string key, Connection connection)
        {
            if (references == null)
            {
                return;
            }

            lock (references)
            {
                if (references.ContainsKey(key))
                {
                    references.Remove(key);
                }
                references.Add(key, new WeakReference(connection));
            }
        }

        /// <summary>
        /// All counters are zeroed, then recounted from an array snapshot of the cache.
        /// </summary>
        private static void ResetConnectionCounters()
        {
            SessionCount = 0;
            GroupCount = 0;
            CredentialCount = 0;
            DataEntryCount = 0;
            DocumentCount = 0;
            ContactCount  = 0;
            SessionScriptToolCount = 0;
            SubConnectionCount = 0;
            ItemCount = 0;

            try
            {
                var connections = connectionCache2.ToArray();
                foreach (var connection in connections)
                {
                    if (connection != null)
                    {
                        // Children are added for every non-null entry, web entries included. Web
                        // entries are skipped for all other counters.
                        SubConnectionCount += connection.Children.Length;

                        if (connection.ConnectionType == ConnectionType.Web)
                            continue;

                        // ItemCount excludes shared templates, but the type counters below do not.
                        // The first matching type wins, in this order: group, credential, data
                        // entry, session, script tool, document, contact.
                        if (!connection.SharedTemplate)
                        {
                            ItemCount++;
                        }

                        if (AuditConstants.IsGroup(connection, true))
                        {
                            GroupCount++;
                        }
                        else if (AuditConstants.IsCredential(connection, true))
                        {
                            CredentialCount++;
                        }
                        else if (AuditConstants.IsDataEntry(connection, true))
                        {
                            DataEntryCount++;
                        }
                        else if (AuditConstants.IsRemoteSession(connection, true))
                        {
                            SessionCount++;
                        }
                        else if (AuditConstants.IsSessionScriptTool(connection, true))
                        {
                            SessionScriptToolCount++;
                        }
                        else if (AuditConstants.IsDocument(connection, true))
                        {
                            DocumentCount++;
                        }
                        else if (AuditConstants.IsContact(connection, true))
                        {
                            ContactCount++;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure midway leaves the counters at the partial totals reached so far.
                Logger.HandleError(exception);
            }
        }

        /// <summary>
        /// Uses DefaultSort when it is set, else CompareConnections. Counters are recalculated only
        /// after a successful sort, and any exception is logged instead of thrown.
        /// </summary>
        private static void SortConnections(List<Connection> connections)
        {
            var sort = DefaultSort ?? CompareConnections;
            try
            {
                connections.Sort(sort);
                ResetConnectionCounters();
            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
            }
        }

        /// <summary>
        /// The interval is in seconds with a floor of 30. For example, 10 becomes 30 and then 30000
        /// ms. The timer is restarted on the UI thread, so the new interval replaces any running
        /// countdown.
        /// </summary>
        private static void StartAutoRefresh()
        {
            if (!CurrentDataSource.IsAutoRefreshSupported)
                return;

            var autoRefreshInterval = CurrentDataSource.AutoRefreshInterval;
            if (autoRefreshInterval < 30)
                autoRefreshInterval = 30;

            Dispatcher.RunOnUiThread(() =>
            {
                refreshTimer.Stop();
                refreshTimer.Interval = autoRefreshInterval * 1000;
                refreshTimer.Start();
            }, false);
        }

        /// <summary>
        /// Returns None for null input or an entry excluded from opened sessions. Embedded results
        /// that do not end with their process take the handler's close mode.
        /// </summary>
        private static ConnectionLogCloseMode GetConnectionLogCloseMode(Connection connection, OpenResult process)
        {
            if (connection == null || process == null || connection.ExludeFromOpenedSession)
                return ConnectionLogCloseMode.None;

            if (process is EmbeddedConnection)
            {
                if (!process.TerminateConnectionWhenProcessTerminate)
                {
                    return ConnectionHandlerRegistry.GetConnectionLogCloseMode(connection.ConnectionType, connection.ConnectionSubType);
                }
            }

            // A live process other than this application's own gives the partial close mode. No
            // process, a terminated process, this process, or an exception gives None.
            try
            {
                if (process.Process != null)
                {
                    if (!PathJoiner.IsWin32ProcessTerminated(process.Process))
                    {
                        if (process.Process.Id != AppInfo.CurrentProcess.Id)
                        {
                            return ConnectionHandlerRegistry.GetConnectionLogClosePartialMode(connection.ConnectionType, connection.ConnectionSubType);
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                Logger.HandleError(exception);
            }

            return ConnectionLogCloseMode.None;
        }
    }
}
