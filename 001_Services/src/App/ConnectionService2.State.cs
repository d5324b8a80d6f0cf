/*
 * Holds the static state of the partial ConnectionService2 class: the current data source and its
 * settings, per-kind counters, caches, flags, and read-only views over the shared connection
 * store. Most array properties run connectionCache2.Items through one PredicateCache predicate and
 * copy the matches into a new array, so each read builds a fresh result. CurrentDataSource falls
 * back to the first configured data source when none is chosen. Setting it closes the old source,
 * opens the new one, resets identity and notifier state, and refreshes, then raises
 * DataSourceManager.OnDataSourceChanged. Counters have private setters, and ConnectionCount adds
 * them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public static partial class ConnectionService2
    {
        /// <summary>
        /// Stays null until the CurrentDataSource getter fills it with DataSources[0] or the setter
        /// assigns it.
        /// </summary>
        private static DataSourceBase currentDataSource;
        /// <summary>
        /// While null, Settings returns the shared defaultSettings instance instead.
        /// </summary>
        private static DataSourceSettings dataSourceSettings;
        private static Connection cachedConnection;
        private static int contactCount;
        private static int credentialCount;
        private static int dataEntryCount;
        private static Comparison<Connection> defaultSortComparer;
        private static int documentCount;
        private static int groupCount;
        private static bool logOffInProgress;
        private static bool readyFlag;
        private static int itemCount;
        private static int sessionCount;
        private static int sessionScriptToolCount;
        private static int pendingItemCount;
        private static string currentUserKey;
        private static string lastDataSourceType;
        /// <summary>
        /// The single store that every connection view in this file reads from; it is readonly, so
        /// the instance is never replaced, only its contents.
        /// </summary>
        private static readonly ConnectionStore connectionCache2 = new ConnectionStore();
        private static readonly DataSourceSettings defaultSettings = new DataSourceSettings();
        private static readonly Dictionary<string, WeakReference> connectionCache = new Dictionary<string, WeakReference>();
        /// <summary>
        /// The CurrentDataSource setter disables this timer before doing anything else.
        /// </summary>
        private static readonly System.Timers.Timer refreshTimer = new System.Timers.Timer();
        private static readonly Dictionary<string, WeakReference> connectionCache3 = new Dictionary<string, WeakReference>();
        private static bool autoRefreshEnabled = true;

        public static event Action StateChanged;
        internal static readonly ConnectionCleaner ConnectionCleaner = new ConnectionCleaner();

        public static Connection[] VisibleConnections
        {
            get
            {
                return connectionCache2.Items.Where(PredicateCache.Instance.IsRootVisible).ToArray();
            }
        }

        public static Connection[] ReadOnlyConnections
        {
            get
            {
                return connectionCache2.Items.Where(PredicateCache.Instance.IsNonSharedTypeThirtyFive).ToArray();
            }
        }

        public static Connection[] AllConnections
        {
            get
            {
                // Sorts the store in place before copying, unless the current source reports its
                // data as already ordered; with no data source at all it always sorts.
                if (CurrentDataSource == null || !CurrentDataSource.IsPreSorted)
                {
                    connectionCache2.Sort(false);
                }
                return connectionCache2.ToArray();
            }
        }

        public static Connection[] AllConnections2
        {
            get
            {
                // On failure the error is logged and the copy is tried once more; if the second
                // attempt also throws, the exception reaches the caller.
                try
                {
                    return connectionCache2.ToArray();
                }
                catch (Exception ex)
                {
                    Logger.HandleError(ex);
                    return connectionCache2.ToArray();
                }
            }
        }

        public static Connection[] Documents
        {
            get
            {
                return connectionCache2.Items.Where(PredicateCache.Instance.IsCredentialTemplate).ToArray();
            }
        }

        public static Connection[] AllConnections3
        {
            get
            {
                List<Connection> result = new List<Connection>();
                // Flattens exactly one level: the unsorted top-level array plus the direct
                // Children of entries with children. For example, two roots where one has three
                // children give five items, and grandchildren are not added.
                Connection[] connections = AllConnections2;
                result.AddRange(connections);
                foreach (Connection connection in connections.Where(PredicateCache.Instance.HasChildren))
                {
                    result.AddRange(connection.Children);
                }
                return result.ToArray();
            }
        }

        public static int ContactCount
        {
            get { return contactCount; }
            private set { contactCount = value; }
        }

        public static Connection[] Scripts
        {
            get
            {
                return connectionCache2.Items.Where(PredicateCache.Instance.IsStandaloneVisible).ToArray();
            }
        }

        public static int CredentialCount
        {
            get { return credentialCount; }
            private set { credentialCount = value; }
        }

        public static Connection[] CredentialConnections
        {
            get
            {
                return connectionCache2.Items.Where(PredicateCache.Instance.IsPasswordVisible).ToArray();
            }
        }

        public static Connection[] DisplayConnections
        {
            get
            {
                List<Connection> result = new List<Connection>();
                // Keeps every group and every data entry of Credential type, and drops shared
                // templates of any kind. A non-shared group is kept, a non-shared session is
                // skipped, and a credential data entry that is a shared template is also skipped.
                foreach (Connection connection in AllConnections3)
                {
                    if (connection.SharedTemplate)
                    {
                        continue;
                    }
                    if (connection.ConnectionType != ConnectionType.Group)
                    {
                        if (connection.ConnectionType != ConnectionType.DataEntry)
                        {
                            continue;
                        }
                        if (!connection.DataEntry.IsType(DataEntryConnectionType.Credential))
                        {
                            continue;
                        }
                    }
                    result.Add(connection);
                }
                return result.ToArray();
            }
        }

        public static Connection[] DataEntryConnections
        {
            get
            {
                return connectionCache2.Items.Where(PredicateCache.Instance.IsAdapterVisible).ToArray();
            }
        }

        public static int DataEntryCount
        {
            get { return dataEntryCount; }
            private set { dataEntryCount = value; }
        }

        public static DataSourceBase CurrentDataSource
        {
            get
            {
                // Returns null whenever no data sources are configured, even if the backing field
                // still holds an earlier source.
                if (DataSources.Length == 0)
                {
                    return null;
                }
                if (currentDataSource == null)
                {
                    currentDataSource = DataSources[0];
                }
                return currentDataSource;
            }
            set
            {
                // Runs before the null and same-value checks, so assigning null or the current
                // source still stops the timer.
                refreshTimer.Enabled = false;
                if (value == null || value == currentDataSource)
                {
                    return;
                }
                if (value.RequiresLicense)
                {
                    bool isPaidEdition = LicenseManager.IsPaidEdition;
                }
                try
                {
                    // Without a notifier, the source is swapped without closing the old one or
                    // opening the new one. The outer finally still raises the change event.
                    if (Diagnostics2.Dialogs.ConnectionNotifier == null)
                    {
                        currentDataSource = value;
                        return;
                    }
                    // The outgoing source is closed and its cache cleared before the field is
                    // overwritten, so the old reference is released only after cleanup.
                    if (currentDataSource != null)
                    {
                        currentDataSource.Close();
                        currentDataSource.ClearCache();
                    }
                    currentDataSource = value;
                    // Paired with EndUpdate in the inner finally, so the option update batch is
                    // always ended even if Open or the refresh throws.
                    OptionManager.CurrentOptionExtension.BeginUpdate();
                    try
                    {
                        // Clears any cancel flag left from an earlier attempt before Open runs.
                        currentDataSource.UserCancelled = false;
                        currentDataSource.Open();
                        ConnectionIdentity.ResetState();
                        Diagnostics2.Dialogs.ConnectionNotifier.Clear();
                        // The refresh is skipped when no view mode is active.
                        if (Diagnostics2.Dialogs.CurrentViewMode != ViewMode.None)
                        {
                            RefreshSource();
                        }
                        if (Diagnostics2.Dialogs.SupportsBusyIndicator)
                        {
                            ((BusyIndicator)Diagnostics2.Dialogs.ConnectionNotifier).SetBusy(true);
                        }
                    }
                    finally
                    {
                        OptionManager.CurrentOptionExtension.EndUpdate();
                    }
                }
                finally
                {
                    // Fires on every path that gets past the null and same-value check, including
                    // early return and exceptions, so listeners see the switch even when opening
                    // fails.
                    DataSourceManager.OnDataSourceChanged(currentDataSource, EventArgs.Empty);
                }
            }
        }

        public static DataSourceBase[] DataSources
        {
            get { return OptionManager.CurrentOption.DataSources; }
        }

        public static DataSourceSettings Settings
        {
            get
            {
                // Callers never receive null; while no settings have been assigned they share one
                // default object.
                if (dataSourceSettings == null)
                {
                    return defaultSettings;
                }
                return dataSourceSettings;
            }
            private set
            {
                // The new settings are stored first so that CurrentUser2.Refresh sees them.
                dataSourceSettings = value;
                CurrentUser2.Refresh();
            }
        }

        public static Comparison<Connection> DefaultSort
        {
            get { return defaultSortComparer; }
            set { defaultSortComparer = value; }
        }

        public static int DocumentCount
        {
            get { return documentCount; }
            private set { documentCount = value; }
        }

        public static Connection[] DocumentConnections
        {
            get
            {
                return connectionCache2.Items.Where(PredicateCache.Instance.IsTreeVisible).ToArray();
            }
        }

        public static int ConnectionCount
        {
            get
            {
                // The total is recomputed from the separate counters on every read; groups and
                // items are not part of it.
                return SessionCount + DataEntryCount + CredentialCount + SubConnectionCount + DocumentCount + ContactCount;
            }
        }

        public static Connection[] LinkedVpnConnections
        {
            get
            {
                List<Connection> result = new List<Connection>();
                foreach (Connection connection in connectionCache2.Items)
                {
                    // Only non-VPN, non-shared connections that use a VPN mode other than None and
                    // name an existing session are considered. Each named session is resolved by
                    // ID.
                    if (connection.SharedTemplate
                        || connection.ConnectionType == ConnectionType.VPN
                        || connection.VPN.Mode == VPNMode.None
                        || string.IsNullOrEmpty(connection.VPN.ExistingSessionID))
                    {
                        continue;
                    }
                    Connection linked = FindConnection(connection.VPN.ExistingSessionID);
                    // Unresolved IDs are skipped, and IndexOf removes duplicates. For example,
                    // three sessions that all point to the same VPN session add it only once. The
                    // check is a linear scan per candidate.
                    if (linked != null && result.IndexOf(linked) < 0)
                    {
                        result.Add(linked);
                    }
                }
                return result.ToArray();
            }
        }

        public static int GroupCount
        {
            get { return groupCount; }
            private set { groupCount = value; }
        }

        public static Connection[] Credentials
        {
            get
            {
                // Built from AllConnections, so reading it can trigger the in-place sort described
                // there.
                return AllConnections.Where(PredicateCache.Instance.IsSearchVisible).ToArray();
            }
        }

        public static Dictionary<string, Connection> ConnectionsByName
        {
            get { return connectionCache2.GroupedConnections; }
        }

        public static bool IsInLogOffState
        {
            get { return logOffInProgress; }
            private set { logOffInProgress = value; }
        }

        public static bool IsReady
        {
            get { return readyFlag; }
            set { readyFlag = value; }
        }

        public static bool IsAvailable
        {
            get
            {
                // An unlicensed state always makes the service unavailable. When licensing passes
                // but the service is not ready, the answer falls to AppRuntime.IsRestricted. Only
                // a licensed and ready state returns true directly.
                if (!LicenseManager.IsFreeOrLicensed)
                {
                    return false;
                }
                if (!IsReady)
                {
                    return AppRuntime.IsRestricted;
                }
                return true;
            }
        }

        public static int ItemCount
        {
            get { return itemCount; }
            private set { itemCount = value; }
        }

        public static Connection[] ItemConnections
        {
            get
            {
                // The two filters are chained, so a connection must be non-shared and also pass
                // FilterPredicates.IsAllowed to appear.
                return connectionCache2.Items
                    .Where(PredicateCache.Instance.IsNotShared)
                    .Where(FilterPredicates.IsAllowed)
                    .ToArray();
            }
        }
    }
}
