/*
 * Prepares connection entries for use, opens them as sessions, and refreshes the in-memory
 * connection list from the current data source. PrepareConnection builds a working entry by
 * inheriting VPN settings, applying overrides, resolving credentials, alternate hosts and
 * variables. OpenConnection depends on it once its gating checks pass, then handles VPN,
 * wake-on-LAN and the opener, and logs and tracks the session. OpenConnections calls
 * OpenConnection per entry with a cloned parameter. RefreshSource syncs CurrentDataSource and the
 * caches, and RefreshConnections and RefreshConnection map the caller's entries onto the refreshed
 * instances.
 */
namespace App
{
    public static partial class ConnectionService2
    {
        /// <summary>
        /// Prepares each entry in order through PrepareConnection, always duplicating it and
        /// resolving every credential kind. A null entry, or one whose alternate hosts fail to
        /// resolve, gives null in its slot. The result therefore has the input's length and order
        /// but may hold nulls. A null array throws when the foreach starts.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Connection[] PrepareConnections(Daldevel.RemoteDesktopManager.Business.Connection[] connections, bool resolveCredentials, bool resolveAlternateHosts, bool inheritVpn, bool applyOverrides)
        {
            global::System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Connection> list = new global::System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Connection>();
            foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in connections)
            {
                Daldevel.RemoteDesktopManager.Business.Connection value = ConnectionService2.PrepareConnection(connection, resolveCredentials, resolveAlternateHosts, inheritVpn, true, applyOverrides, Daldevel.RemoteDesktopManager.CredentialResolveMode.All);
                list.Add(value);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns null for a null entry or when alternate host resolution fails, so callers must
        /// treat null as "do not use". With duplicate true, every later step works on the object
        /// that Duplicate returns. VPN inheritance runs first so that the overrides and the VPN
        /// credential lookup read the inherited VPN settings.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.Connection PrepareConnection(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolveCredentials, bool resolveAlternateHosts, bool inheritVpn, bool duplicate = true, bool applyOverrides = true, Daldevel.RemoteDesktopManager.CredentialResolveMode credentialResolveMode = Daldevel.RemoteDesktopManager.CredentialResolveMode.All)
        {
            if (connection == null)
            {
                return null;
            }
            if (duplicate)
            {
                connection = connection.Duplicate(null);
            }
            if (inheritVpn)
            {
                if (connection.VPN.Mode == Daldevel.RemoteDesktopManager.VPNMode.Inherited)
                {
                    VpnManager.InheritVpnSettings(connection);
                }
            }
            // This call runs every time. applyOverrides is passed in as an argument, so
            // ApplyOverride decides whether overrides actually take effect.
            ConnectionOverrideManager.ApplyOverride(connection, Daldevel.RemoteDesktopManager.OverrideMode.WithoutAddingItem, applyOverrides);
            if (resolveCredentials)
            {
                // Only the main credential uses the caller's resolve mode. The VPN, gateway, data
                // entry and PuTTY proxy lookups always use All. The boolean results are not
                // checked.
                bool flag = CredentialHelper.ResolveCredential(connection, connection.CredentialConnectionID, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.Local, null, credentialResolveMode);
                // VPN credentials are not resolved for the CheckPointVPN and NetExpress VPN
                // applications.
                if (connection.VPN.Application != Daldevel.RemoteDesktopManager.VPNApplication.CheckPointVPN && connection.VPN.Application != Daldevel.RemoteDesktopManager.VPNApplication.NetExpress)
                {
                    bool flag2 = CredentialHelper.ResolveCredential(connection, connection.VPN.VPNCredentialConnectionID, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.VPN, connection.VPN.PrivateVaultSearchString, Daldevel.RemoteDesktopManager.CredentialResolveMode.All);
                }
                bool flag3 = CredentialHelper.ResolveCredential(connection, connection.RDP.GatewayCredentialConnectionID, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.RDPGateway, connection.RDP.GatewayPrivateVaultSearchString, Daldevel.RemoteDesktopManager.CredentialResolveMode.All);
                bool flag4 = CredentialHelper.ResolveCredential(connection, connection.DataEntry.CredentialConnectionID, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.DataEntryUsername, null, Daldevel.RemoteDesktopManager.CredentialResolveMode.All);
                bool flag5 = CredentialHelper.ResolveCredential(connection, connection.DataEntry.SendKeyCredentialConnectionID, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.DataEntrySendKey, null, Daldevel.RemoteDesktopManager.CredentialResolveMode.All);
                bool flag6 = CredentialHelper.ResolveCredential(connection, connection.Putty.ProxyCredentialConnectionID, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination.PuttyProxy, null, Daldevel.RemoteDesktopManager.CredentialResolveMode.All);
            }
            if (resolveAlternateHosts)
            {
                // A failed alternate host lookup discards the whole prepared entry.
                if (!ConnectionService2.ResolveAlternateHosts(connection))
                {
                    return null;
                }
            }
            ConnectionService2.ApplyRdpDisplaySettings(connection);
            ConnectionService2.ApplyPrivateKey(connection);
            ConnectionService2.ResolveHostDomain(connection);
            ConnectionService2.FormatHostUserName(connection);
            // The typing macro is saved before variable resolution and restored on the result
            // afterwards. This keeps the macro's text unresolved while every other field gets its
            // variables replaced.
            string afterConnectionTypingMacro = connection.Events.AfterConnectionTypingMacro;
            // ResolveVariables may return a different object. That returned object, not
            // connection, is what the method returns.
            Daldevel.RemoteDesktopManager.Business.Connection resolved = PathNormalizer.ResolveVariables(false, false, connection, 0);
            resolved.Events.AfterConnectionTypingMacro = afterConnectionTypingMacro;
            return resolved;
        }

        /// <summary>
        /// In the log-off state it resets the connections and reports true without syncing.
        /// Otherwise it syncs the data source. If a pending fix is applied successfully, it syncs
        /// again, and that second result replaces the first. Icon lists are rebuilt only when
        /// something changed, and data source IDs are stamped in every case. The method returns
        /// true if a sync reported changes or the runtime is syncing changes.
        /// </summary>
        public static bool RefreshSource()
        {
            if (ConnectionService2.IsInLogOffState)
            {
                ConnectionService2.ResetConnections(true);
                return true;
            }
            bool flag = ConnectionService2.SyncDataSource(ConnectionService2.CurrentDataSource);
            if (ConnectionService.HasPendingFix)
            {
                if (ConnectionMaintenance.ApplyFixes(DataSourceManager.CurrentDataSource, ConnectionService.PendingFixConnection, ConnectionService2.AllConnections))
                {
                    flag = ConnectionService2.SyncDataSource(ConnectionService2.CurrentDataSource);
                }
            }
            if (flag)
            {
                ConnectionIconCache.RebuildImageLists(ConnectionService2.connectionCache2.ToArray());
                if (ConnectionRegistry.IsLoaded)
                {
                    ConnectionIconCache.CacheConnectionImages(ConnectionRegistry.AvailableConnections);
                }
            }
            ConnectionService2.AssignDataSourceIds();
            return flag || AppRuntime.IsSyncingChanges;
        }

        /// <summary>
        /// Non-virtual entries are replaced by the refreshed instance found by ID and GroupMain.
        /// Entries that can no longer be found are dropped, so the array can come back shorter.
        /// Virtual groups pass through unchanged. Example: [A, virtual group G, deleted B] gives
        /// [refreshed A, G].
        /// </summary>
        public static ConnectionChanges RefreshConnections(Daldevel.RemoteDesktopManager.Business.Connection[] connections)
        {
            bool hasRefreshed = ConnectionService2.RefreshSource();
            global::System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Connection> list = new global::System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Connection>();
            foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in connections)
            {
                if (connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.Group || !connection.GroupDetails.IsVirtual)
                {
                    Daldevel.RemoteDesktopManager.Business.Connection connection2 = ConnectionService2.FindConnection(connection.ID, connection.GroupMain);
                    if (connection2 != null)
                    {
                        list.Add(connection2);
                    }
                }
                else
                {
                    list.Add(connection);
                }
            }
            return new ConnectionChanges(hasRefreshed, list.ToArray());
        }

        /// <summary>
        /// A null entry only refreshes the source. A child entry refreshes its parent and then
        /// looks the child up again, and that lookup can give null if the child is gone. Any other
        /// entry refreshes just itself.
        /// </summary>
        public static ConnectionChanges RefreshConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (connection == null)
            {
                return new ConnectionChanges(ConnectionService2.RefreshSource());
            }
            if (connection.Parent != null)
            {
                return new ConnectionChanges(ConnectionService2.RefreshConnections(new Daldevel.RemoteDesktopManager.Business.Connection[]
                {
                    connection.Parent
                }).HasRefreshed, ConnectionService2.FindConnection(connection.ID, connection.GroupMain));
            }
            return ConnectionService2.RefreshConnections(new Daldevel.RemoteDesktopManager.Business.Connection[]
            {
                connection
            });
        }

        public static void Initialize()
        {
            ConnectionService2.ResetConnectionCounters();
        }

        /// <summary>
        /// Sets DataSourceID on every cached entry to the current data source's ID, so it must run
        /// after a sync has filled the cache.
        /// </summary>
        public static void AssignDataSourceIds()
        {
            foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in ConnectionService2.AllConnections2)
            {
                connection.DataSourceID = ConnectionService2.CurrentDataSource.ID;
            }
        }

        /// <summary>
        /// Runs its steps in this order: bring the data source online, set up its security
        /// provider, then apply the startup policies.
        /// </summary>
        public static void PersistSource()
        {
            ConnectionService2.EnsureDataSourceOnline(ConnectionService2.CurrentDataSource);
            ConnectionService2.InitializeSecurityProvider(ConnectionService2.CurrentDataSource);
            DataSourceManager.ApplyStartupPolicies();
        }

        /// <summary>
        /// Clears the cached user key and resets the data source, the permission cache and the
        /// settings cache together.
        /// </summary>
        public static void ResetState()
        {
            ConnectionService2.currentUserKey = null;
            ConnectionService2.CurrentDataSource.Reset();
            UserPermissionCache.ResetState();
            UserSettingsCache.ResetState();
        }

        /// <summary>
        /// Returns null whenever no session results. That covers null arguments, failed checks and
        /// user cancellations. It also covers entry types handled elsewhere, such as credentials,
        /// documents, groups, fork panels and attached macros.
        /// </summary>
        public static OpenResult OpenConnection(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenConnectionParameter parameter, ConnectionOpenContext context = null)
        {
            if (connection == null || parameter == null)
            {
                return null;
            }
            // All later steps change the object returned by Clone, not the caller's argument.
            connection = connection.Clone(true, true);
            Daldevel.RemoteDesktopManager.OpenConnectionMode mode = parameter.Mode;
            // PrepareOpenMode can change the mode through ref. The new mode is written back into
            // parameter, so the caller's parameter object changes too.
            if (!ConnectionService2.PrepareOpenMode(connection, ref mode))
            {
                return null;
            }
            parameter.Mode = mode;
            if (!ConnectionGuard.IsConnectionAllowed(connection, true))
            {
                return null;
            }
            // The filter is cleared only when the option is on and a navigation view exists.
            // Selecting the entry also depends on the auto-focus option.
            if (OptionManager.CurrentOption.ClearFilterOnOpenConnection && Diagnostics2.Dialogs.NavigationView != null)
            {
                Diagnostics2.Dialogs.NavigationView.Filter = global::System.String.Empty;
                Diagnostics2.Dialogs.NavigationView.ApplyFilter();
                if (OptionManager.CurrentOption.AutoFocusTabOnItemSelect)
                {
                    Diagnostics2.Dialogs.NavigationView.SelectConnections(new Daldevel.RemoteDesktopManager.Business.Connection[]
                    {
                        connection
                    });
                }
            }
            FilterSettings.Apply(FilterSettings.Filter);
            // These entry types are handed to OpenEntry instead of a handler, and no session is
            // returned.
            if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Credential || connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Document || connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group || connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.ForkPanel)
            {
                Diagnostics2.EntryActions.OpenEntry(connection, parameter.Mode);
                return null;
            }
            // A macro with a parent, or one that is a jump, runs as a macro from the run button. A
            // macro with neither continues down the normal handler path.
            if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Macro && (connection.Parent != null || connection.JumpCommand.IsJump))
            {
                Diagnostics2.EntryActions.ExecuteMacro(connection.Parent, connection, Daldevel.RemoteDesktopManager.ExecuteMacroScriptMode.FromRunButton);
                return null;
            }
            connection = ConnectionService2.ResolveConnection(connection);
            ConnectionHandler handler = ConnectionHandlerRegistry.FindHandler(connection.ConnectionType, connection.ConnectionSubType);
            if (handler == null)
            {
                return null;
            }
            if (!ConnectionService2.ConfirmAlreadyOpened(connection))
            {
                return null;
            }
            // duplicate is false, so the object from ResolveConnection is prepared in place.
            // Alternate hosts are resolved here unless AlternalteHostVPNBefore is set, in which
            // case they are resolved after the VPN step below. Overrides are skipped in special
            // open modes.
            connection = ConnectionService2.PrepareConnection(connection, true, !connection.AlternalteHostVPNBefore, true, false, !ConnectionService2.IsSpecialOpenMode(parameter.Mode), Daldevel.RemoteDesktopManager.CredentialResolveMode.All);
            if (connection == null)
            {
                return null;
            }
            OpenResult session;
            // When this returns true, the session comes from the jump path. A null opener is then
            // accepted, and the prompt, VPN and opener steps are skipped.
            bool flag = ConnectionService2.TryOpenJumpConnection(connection, parameter, out session);
            ConnectionOpener opener = handler.CreateOpener(connection, parameter.Mode);
            if (opener == null && !flag)
            {
                return null;
            }
            // If this check returns false, opening stops with null.
            if (!ConnectionEventRunner.HasBeforeConnectionPrompt(connection))
            {
                return null;
            }
            string prompt = null;
            if (!flag)
            {
                bool flag2;
                // The prompt text is collected only for non-jump opens. flag2 signals
                // cancellation.
                prompt = ConnectionService2.GetOpenCommentText(connection, out flag2);
                if (flag2)
                {
                    return null;
                }
            }
            OpenResult2 vpnConnection = null;
            // The VPN is attempted only when the mode is not QuickConnectOnly, the open is not a
            // jump, and CheckVpn agrees. Any value CheckVpn sets through ref is replaced by
            // Connect's result.
            if (parameter.Mode != Daldevel.RemoteDesktopManager.OpenConnectionMode.QuickConnectOnly && !flag && ConnectionService2.CheckVpn(connection, ref vpnConnection))
            {
                Logger.Log(StringTable.DecodeString(877505), Daldevel.RemoteDesktopManager.DebugLevel.Information, false);
                vpnConnection = VpnManager.Connect(connection);
                Logger.Log(StringTable.DecodeString(877560), Daldevel.RemoteDesktopManager.DebugLevel.Information, false);
                // The host is replaced when ForceLocalhost is True, or when it is Auto and the
                // global ForceLocalhostWithDynamicPort option is True.
                if (vpnConnection != null && (vpnConnection.ForceLocalhost == Daldevel.RemoteDesktopManager.DefaultBoolean.True || (vpnConnection.ForceLocalhost == Daldevel.RemoteDesktopManager.DefaultBoolean.Auto && OptionManager.CurrentOption.ForceLocalhostWithDynamicPort == Daldevel.RemoteDesktopManager.DefaultBoolean.True)))
                {
                    // The port is read before the host changes and written back afterwards, so it
                    // keeps its earlier value whatever the Host setter does.
                    int hostPort = connection.HostPort;
                    connection.Host = StringTable.DecodeString(31131);
                    connection.HostPort = hostPort;
                }
                // Normalization runs after the possible host change, so it sees the new host.
                connection = PathNormalizer.Normalize(connection);
                if (connection.AlternalteHostVPNBefore)
                {
                    if (!ConnectionService2.ResolveAlternateHosts(connection))
                    {
                        return null;
                    }
                }
                // A VPN that failed or did not open asks the user whether to continue. Answering
                // No cancels, and any other answer proceeds without the VPN.
                if (vpnConnection == null || !vpnConnection.Opened)
                {
                    Logger.Log(StringTable.DecodeString(877613), Daldevel.RemoteDesktopManager.DebugLevel.Information, false);
                    string message = Messages.UnableToOpenVPNContinue;
                    // NetExpress, Anyconnect and FortiClientIPSec get the communication-session
                    // wording. Every other VPN application keeps the VPN wording.
                    if (connection.VPN.Application == Daldevel.RemoteDesktopManager.VPNApplication.NetExpress || connection.VPN.Application == Daldevel.RemoteDesktopManager.VPNApplication.Anyconnect)
                    {
                        message = Messages.UnableToOpenCommunicationSessionContinue;
                    }
                    if (connection.VPN.Application == Daldevel.RemoteDesktopManager.VPNApplication.NetExpress || connection.VPN.Application == Daldevel.RemoteDesktopManager.VPNApplication.FortiClientIPSec)
                    {
                        message = Messages.UnableToOpenCommunicationSessionContinue;
                    }
                    if (Diagnostics2.Dialogs.ShowQuestion(message) == System.Windows.Forms.DialogResult.No)
                    {
                        return null;
                    }
                }
            }
            ConnectionService2.PrepareGatewayAndVpn(connection);
            // Runs wake-on-LAN and the port check. A false result cancels the open.
            if (!ConnectionEventRunner.ConnectWithWakeOnLanAndPortCheck(connection))
            {
                return null;
            }
            // Only non-jump opens go through the opener. A null session skips logging and tracking
            // but still reaches the cleanup and activation steps below.
            if (!flag)
            {
                opener.PrepareOpenMode(connection, parameter.Mode);
                session = opener.Open(connection, parameter.Mode, context);
                if (session != null)
                {
                    string text = ApplicationLabels.ConnectionDefaultMessage_OpenSession;
                    if (connection.IsQuickConnect)
                    {
                        text += ApplicationLabels.ConnectionDefaultMessage_OpenSessionQuickConnect;
                    }
                    ConnectionResultEntry resultEntry = new ConnectionResultEntry(connection, DataSourceManager.CurrentDataSourceId, connection.RepositoryID, text, connection.HostUserName, new System.Nullable<global::System.Guid>(session.ID), "");
                    ((ExtendedLogEntry)resultEntry).Prompt = prompt;
                    resultEntry.OpenConnectionMode = parameter.Mode;
                    // Closing is supported whenever the log close mode is anything other than
                    // zero.
                    resultEntry.SupportClose = ConnectionService2.GetConnectionLogCloseMode(connection, session) != 0;
                    // && binds tighter than ||. So the session is embedded when the entry opens
                    // embedded and the mode is not ExternalOnly, or whenever the mode is
                    // EmbeddedOnly.
                    if (connection.OpenEmbedded && parameter.Mode != Daldevel.RemoteDesktopManager.OpenConnectionMode.ExternalOnly || parameter.Mode == Daldevel.RemoteDesktopManager.OpenConnectionMode.EmbeddedOnly)
                    {
                        resultEntry.IsEmbedded = true;
                    }
                    // Going offline happens only after a session has been created.
                    if (connection.GoOfflineOnConnect)
                    {
                        Logger.Log(StringTable.DecodeString(877710), Daldevel.RemoteDesktopManager.DebugLevel.Information, false);
                        AppRuntime.GoOffline(ConnectionService2.CurrentDataSource, true);
                    }
                    Logger.LogConnectionEntry(resultEntry, false);
                    // Only sessions with a process, or process-backed ones, are tracked. For VPNs
                    // that close with the parent connection, or for CheckPointVPN, the tracker
                    // receives no VPN connection.
                    if (session.Process != null || session is ProcessBackedConnection)
                    {
                        if (connection.VPN.CloseMode == Daldevel.RemoteDesktopManager.VPNCloseMode.WhenParentConnectionCloses || connection.VPN.Application == Daldevel.RemoteDesktopManager.VPNApplication.CheckPointVPN)
                        {
                            vpnConnection = null;
                        }
                        OpenedConnectionTracker.AddOpenedEntry(new ConnectionCloseArgs(session, vpnConnection));
                    }
                }
            }
            // The entry is added to the cleaner and the view is refreshed even when no session was
            // created.
            ConnectionService2.ConnectionCleaner.Add(connection);
            if (Diagnostics2.Dialogs.NavigationView != null)
            {
                Diagnostics2.Dialogs.NavigationView.UpdateView();
            }
            // Before-connection events run after the session attempt, and their result is not
            // used.
            bool isInOpenConnectionToFirstTab = ConnectionEventRunner.RunBeforeConnectionEvents(connection);
            if (flag)
            {
                // Jump sessions receive the open parameters here, because they skipped the opener.
                ConnectionService2.ApplyOpenParameters(parameter, session);
            }
            if (session != null)
            {
                session.Activate();
            }
            return session;
        }

        /// <summary>
        /// Returns null for a null or empty array and when the user declines the multi-open
        /// warning. The warning appears only when the count exceeds the configured threshold.
        /// </summary>
        public static OpenResult OpenConnections(Daldevel.RemoteDesktopManager.Business.Connection[] connections, Daldevel.RemoteDesktopManager.Business.OpenConnectionParameter parameter)
        {
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(connections))
            {
                return null;
            }
            if (parameter.WarnOnMultipleOpen && OptionManager.CurrentOption.MultiOpenConnectionWarning && connections.Length > OptionManager.CurrentOption.MultiOpenConnectionWarningCount && !Diagnostics2.Dialogs.Confirm(string.Format(Messages.ConfirmOpenMultiSessions, connections.Length), false, System.Windows.Forms.MessageBoxIcon.Question))
            {
                return null;
            }
            // Chained mode replaces the list with the one SelectConnections returns, or aborts if
            // that is null. It then opens the new list in Default mode.
            if (parameter.Mode == Daldevel.RemoteDesktopManager.OpenConnectionMode.Chained)
            {
                Daldevel.RemoteDesktopManager.Business.Connection[] connectionHierarchy = ConnectionService2.SelectConnections(connections);
                if (connectionHierarchy == null)
                {
                    return null;
                }
                parameter.Mode = Daldevel.RemoteDesktopManager.OpenConnectionMode.Default;
                connections = connectionHierarchy;
            }
            OpenResult result = null;
            foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in connections)
            {
                // Each entry gets its own clone because OpenConnection writes a changed mode back
                // into its parameter. Cloning keeps that change from reaching the next entry.
                Daldevel.RemoteDesktopManager.Business.OpenConnectionParameter connectionParameter = parameter.Clone();
                result = ConnectionService2.OpenConnection(connection, connectionParameter, null);
                if (connections.Length > 1)
                {
                    // The interval is in seconds and converted to milliseconds, with zero meaning
                    // 500 ms. Example: an interval of 2 gives 2000 ms. The pause also runs after
                    // the last entry.
                    int num = OptionManager.CurrentOption.BatchOpenWaitInterval * 1000;
                    if (num == 0)
                    {
                        num = 500;
                    }
                    Diagnostics2.Dialogs.Wait(num);
                }
                ProductInfo.Reset2();
            }
            // Only the last entry's result is returned. If the last open gave null, the result is
            // null even when earlier sessions opened.
            return result;
        }
    }
}
