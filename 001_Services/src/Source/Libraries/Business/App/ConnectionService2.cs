/*
 * Synchronizes the in-memory connection cache with a chosen data source and keeps the shared sync
 * state consistent. SyncDataSource is the entry point. It compares the source with the remembered
 * key and type through MatchesCachedDataSource. It then takes one of four paths: offline loading,
 * a blocked exit, or an online load whose callback state can abort the sync, followed by security
 * overrides. Its finally block runs on every exit path: it records currentUserKey and
 * lastDataSourceType, re-filters connectionCache2, saves session entries and restarts monitoring
 * when IsReady. SaveConnections clears IsReady and currentUserKey when saving fails, which makes
 * the next sync treat the source as changed.
 */
namespace App {
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using System.Windows.Forms;
    using System.Linq;

    public static partial class ConnectionService2
    {
        /// <summary>
        /// Persists session entries to the offline store, doing nothing for a null list or while
        /// IsReady is false. A DataSourceException resets the connections, marks the service not
        /// ready and nulls currentUserKey, so the next MatchesCachedDataSource call returns false
        /// and forces a full reload.
        /// </summary>
        private static void SaveConnections(System.Collections.Generic.List<IConnectionEntry> connections)
        {
            if (connections != null) {
                if (IsReady) {
                    try {
                        AppRuntime.SaveOfflineConnections(connections, true);
                    }
                    catch (DataSourceException) {
                        ResetConnections(true);
                        IsReady = false;
                        currentUserKey = null;
                    }
                }
            }
        }
        /// <summary>
        /// Looks up a handler by both ConnectionType and ConnectionSubType; when none is registered
        /// the same connection object is returned unchanged.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.Connection ResolveConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            ConnectionHandler handler = ConnectionHandlerRegistry.FindHandler(connection.ConnectionType, connection.ConnectionSubType);
            if (handler == null) {
                return connection;
            }
            return handler.Resolve(connection);
        }
        private static bool CanUseCache()
        {
            return true;
        }
        /// <summary>
        /// Returns false for any source that is not an RDMOConnectionDataSource. In a non-paid
        /// edition, an Enterprise or Pro subscription shows a message naming the enterprise edition
        /// and returns false; every other case returns true.
        /// </summary>
        private static bool ValidateSubscription(DataSourceBase dataSource)
        {
            Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource onlineDataSource = dataSource as Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource;
            if (onlineDataSource == null) {
                return false;
            }
            if (!LicenseManager.IsPaidEdition) {
                if (onlineDataSource.SubscriptionType == Daldevel.RemoteDesktopManager.RDMOSubscriptionType.Enterprise || onlineDataSource.SubscriptionType == Daldevel.RemoteDesktopManager.RDMOSubscriptionType.Pro) {
                    LicenseManager.ShowMessage(string.Format(Messages.EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition, LicenseManager.EnterpriseEditionName));
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Empty strings make MatchesCachedDataSource return false, so the next sync runs as if the
        /// data source had changed.
        /// </summary>
        public static void ResetCacheState()
        {
            currentUserKey = string.Empty;
            lastDataSourceType = string.Empty;
        }
        /// <summary>
        /// Returns true when the caller should treat the source as changed or loaded, and false
        /// when nothing new was loaded or the load was stopped. The finally block below runs after
        /// every return, including the early ones.
        /// </summary>
        public static bool SyncDataSource(DataSourceBase dataSource)
        {
            ConnectionService2.DataSourceContext context = new ConnectionService2.DataSourceContext();
            context.Item = dataSource;
            using (Profiler.Begin(string.Format(StringTable.DecodeString(878494), context.Item, context.Item.TypeName, GetSessionTag()), true, Daldevel.RemoteDesktopManager.ProfilerLevel.Normal)) {
                // Auto-refresh is paused for the whole sync; the finally block calls
                // StartAutoRefresh again only if IsReady ends up true.
                refreshTimer.Enabled = false;
                System.Collections.Generic.List<IConnectionEntry> sessionEntries = null;
                bool dataSourceChanged = false;
                try {
                    // A different ID or type from the last recorded sync clears the cached
                    // security provider name, the current connection and dataSourceSettings.
                    dataSourceChanged = !MatchesCachedDataSource(context.Item);
                    if (dataSourceChanged) {
                        SecurityProviderRegistry.ResetCachedProviderName();
                        DataSourceManager.CurrentDataSource.ClearConnection();
                        dataSourceSettings = null;
                    }
                    if (TryOfflineMode(context.Item)) {
                        TryLoadOffline(context.Item, true);
                        return dataSourceChanged;
                    }
                    if (AppRuntime.IsOffline) {
                        // The single & binds tighter than ||, so this reads (!autoRefreshEnabled &
                        // dataSourceChanged) || cache null || cache empty. For example, with an
                        // empty cache an offline reload happens even if the source is unchanged.
                        if (!autoRefreshEnabled & dataSourceChanged || connectionCache2 == null || connectionCache2.Count == 0) {
                            ResetConnections(true);
                            ResetCacheState();
                            return TryLoadOffline(context.Item, true);
                        }
                        return false;
                    }
                    ShowStartupDelay();
                    // A full reset happens when the source changed, when it cannot cache
                    // intelligently, or when it advertises the full-reload feature.
                    if (dataSourceChanged || (!context.Item.SupportIntelligentCaching || context.Item.SupportsFeature(DataSourceBase.FullReloadFeature))) {
                        ResetConnections(true);
                        TemplateManager.LocalConnections.Clear();
                        SyncManager.SyncConnections.Clear();
                        ConnectionService.ResetCache();
                    }
                    // A SQL Server source using integrated security is not loaded. The user may
                    // open a details page, and the method then returns true with IsReady false and
                    // UserCancelled set.
                    if (context.Item is Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource) {
                        if (((Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource)context.Item).IntegratedSecurity) {
                            if (Diagnostics2.Dialogs.ShowChoice(null, StringTable.DecodeString(878555), LabelSource.butContinue, LabelSource.butDetails, null) == System.Windows.Forms.DialogResult.No) {
                                Diagnostics2.Browser.Open(StringTable.DecodeString(878660));
                            }
                            IsReady = false;
                            CurrentDataSource.UserCancelled = true;
                            return true;
                        }
                    }
                    bool result = true;
                    bool hasEntries = false;

                    // With result true, this early exit always returns true after clearing the
                    // connections.
                    if (context.Item.RequiresPaidEdition) {
                        if (!LicenseManager.IsPaidEdition) {
                            ResetConnections(true);
                            return result | hasEntries;
                        }
                    }
                    ConnectionService2.LoadState loadState = new ConnectionService2.LoadState();
                    loadState.Holder = context;
                    // IsDone records whether the source was just marked online; IsChanged is also
                    // true when the session reports busy, and either one triggers a load below.
                    loadState.IsDone = TryMarkOnline(loadState.Holder.Item);
                    loadState.IsChanged = loadState.IsDone || IsSessionBusySafe(loadState.Holder.Item);
                    Logger.HandleError(string.Format(StringTable.DecodeString(878896), dataSourceChanged, loadState.IsDone, loadState.IsChanged), Daldevel.RemoteDesktopManager.DebugLevel.Memory, false);

                    if (dataSourceChanged || loadState.IsChanged) {
                        ConnectionService2.LoadCallbackState callbackState = new ConnectionService2.LoadCallbackState();
                        callbackState.State = loadState;
                        sessionEntries = GetSessionEntries(callbackState.State.Holder.Item);
                        hasEntries = !Daldevel.Utils.ArrayUtils.IsNullOrEmpty(sessionEntries);

                        // A source that has just come online and is advanced also resets the
                        // current user and invalidates the runtime cache before loading.
                        if (callbackState.State.IsDone) {
                            if (callbackState.State.Holder.Item.IsAdvancedDataSource) {
                                CurrentUser2.Reset();
                                AppRuntime.InvalidateCache(callbackState.State.Holder.Item);
                                ResetConnections(true);
                            }
                        }
                        // Stop is cleared before the load; Synchronize may set it, and in that
                        // case the method returns false without applying security.
                        callbackState.Stop = false;

                        System.Action loadAction = new System.Action(callbackState.Synchronize);

                        // autoRefreshEnabled decides whether the load runs inside a wait-progress
                        // dialog or directly on the calling thread.
                        if (autoRefreshEnabled) {
                            Diagnostics2.Dialogs.ShowWaitProgress(string.Format(Messages.LoadingSessionsFromDataSourceX, CurrentDataSource.Name), loadAction, null);
                        } else {
                            loadAction.Invoke();
                        }

                        if (callbackState.Stop) {
                            return false;
                        }
                    } else {
                        // With no change and no new online state, only the security step below can
                        // make the result true.
                        result = false;
                    }
                    if (ApplySecurityToConnections(loadState.Holder.Item)) {
                        result = true;
                    }
                    return result | hasEntries;
                }
                catch (System.Exception ex) {
                    if (!ExceptionHelper.HandleException(ex)) {
                        Logger.LogException(ex);
                        return false;
                    }
                    // The conditional has the lowest precedence. A handled exception on an
                    // unchanged, ready source returns the offline flag; any other handled
                    // exception returns true.
                    return !dataSourceChanged && IsReady ? AppRuntime.IsOffline : true;
                }
                finally {
                    // The key and lowercased type are recorded even after failures, and they are
                    // compared case-insensitively on the next sync.
                    currentUserKey = context.Item.ID.ToString();
                    lastDataSourceType = context.Item.TypeKey.ToLowerInvariant();
                    ConnectionIdentity.SetRepository(null);
                    if (connectionCache2 != null) {
                        // Connections are copied out, filtered by offline access, rights and
                        // FilterConnections, and then added back after ResetConnections(false).
                        // The cache ends up holding only the filtered set, or nothing if every
                        // connection was removed.
                        Daldevel.RemoteDesktopManager.Business.Connection[] connections = GetAccessibleConnections(connectionCache2.ToArray(), AppRuntime.IsOffline);
                        connections = RightsService.GetAccessibleConnections(connections);
                        connections = FilterConnections(connections);
                        ResetConnections(false);
                        if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty(connections)) {
                            connectionCache2.AddRange(connections);
                        }
                        SyncManager.SetSyncConnections(connectionCache2.Items);
                    }
                    SaveConnections(sessionEntries);
                    DataSourceTracker.Register(context.Item);
                    RefreshConnectionStore();
                    CurrentUser2.Refresh();
                    // Clearing this flag means later syncs run the load directly unless something
                    // enables auto-refresh again.
                    autoRefreshEnabled = false;
                    ConnectionNotifications.RefreshConnectionItems();
                    if (IsReady) {
                        AppRuntime.StartMonitoring();
                        StartAutoRefresh();
                    }
                }
            }
        }
        /// <summary>
        /// Matches only when a key is stored and both the ID and the TypeKey equal the stored
        /// values, ignoring case; a null source or an empty key never matches.
        /// </summary>
        private static bool MatchesCachedDataSource(DataSourceBase dataSource)
        {
            if (dataSource == null) {
                return false;
            }
            if (string.IsNullOrEmpty(currentUserKey)) {
                return false;
            }
            if (!string.Equals(currentUserKey, dataSource.ID.ToString(), System.StringComparison.InvariantCultureIgnoreCase)) {
                return false;
            }
            if (!string.Equals(lastDataSourceType, dataSource.TypeKey, System.StringComparison.InvariantCultureIgnoreCase)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns normally only when the source has online support and TryOfflineMode is false;
        /// every other case throws DataSourceException. An offline source with a cache can switch
        /// to offline mode, automatically or after a yes answer, and marks IsReady if that
        /// succeeds, but it still throws.
        /// </summary>
        private static void EnsureDataSourceOnline(DataSourceBase dataSource)
        {
            if (dataSource == null) {
                return;
            }
            if (!DataSourceManager.CheckOnlineSupport(dataSource)) {
                if (AppRuntime.HasOfflineCache(dataSource) && (dataSource.AutoGoOffline || Diagnostics2.Dialogs.AskYesNo(Messages.TheDataSourceIsOfflineDoYouWantToConnectInOfflineMode) == System.Windows.Forms.DialogResult.Yes)) {
                    dataSource.HasVerifiedPromptForOfflineMode = true;

                    AppRuntime.SetOfflineMode(dataSource, true);

                    if (AppRuntime.IsOffline) {
                        IsReady = true;
                    }
                } else {
                    Diagnostics2.Dialogs.LogError(Messages.TheDataSourceIsOffline, false);
                }
                throw new DataSourceException();
            }
            if (TryOfflineMode(dataSource)) {
                throw new DataSourceException();
            }
        }
        /// <summary>
        /// Applies only to a connected source: it builds session overrides from the source's
        /// security and releases every cached connection through a delegate created once and
        /// reused. It returns false without touching the cache otherwise.
        /// </summary>
        private static bool ApplySecurityToConnections(DataSourceBase dataSource)
        {
            if (IsConnectedSafe(dataSource)) {
                using (Profiler.Begin(StringTable.DecodeString(878999), true, Daldevel.RemoteDesktopManager.ProfilerLevel.Normal)) {
                    ConnectionOverrideManager.SessionOverrides = dataSource.Security.BuildOverrides();

                    connectionCache2.Items.ForEach(ConnectionService2.PredicateCache.CloseEntryAction ?? (ConnectionService2.PredicateCache.CloseEntryAction = new System.Action<Daldevel.RemoteDesktopManager.Business.Connection>(ConnectionService2.PredicateCache.Instance.ReleaseConnection)));
                    return true;
                }
            } else {
                return false;
            }
        }
    }
}
