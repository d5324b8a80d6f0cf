/*
 * Coordinates synchronizer runs for sync-type connections and applies their results to the current
 * data source. A run starts either from SynchronizeConnection, for one forced connection, or from
 * SynchronizeAll, which the one-second timer and TickRefreshCounter also call and which runs each
 * stored sync connection that has automatic sync on. Every run goes through RunSynchronizer, which
 * picks a registered synchronizer by type and subtype, records the start time and lets it fill a
 * SyncContext. StartSyncJob then applies that context's deleted, mismatched and added connections
 * on the UI thread. All state is static and shared: the synchronizer registry, the sync connection
 * list set by SetSyncConnections, last run times and the refresh counters.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace App
{
    public static class SyncManager
    {
        /// <summary>
        /// Registry searched by both FindSynchronizer overloads; only Initialize adds to it, and
        /// the first entry whose type and subtype match wins.
        /// </summary>
        static readonly List<Synchronizer> SynchronizerList = new List<Synchronizer>();
        /// <summary>
        /// Holds at most one entry per connection ID, because HitSynchronizerExecution removes an
        /// existing pair before adding the new one; lookups are linear scans.
        /// </summary>
        static readonly List<KeyValuePair<Guid, DateTime>> LastExecutionDates = new List<KeyValuePair<Guid, DateTime>>();

        /// <summary>
        /// Counts one-second timer ticks toward the automatic refresh interval; OnTimerTick resets
        /// it whenever the refresh option is off or the interval is reached.
        /// </summary>
        static private int TimerInvokeCount = 0;
        /// <summary>
        /// Set to true by TickRefreshCounter before it calls SynchronizeAll, and set back to false
        /// only by ResetRefreshFlag; while it is true, TickRefreshCounter starts no new run.
        /// </summary>
        static private bool AutoImportInProgress = false;
        /// <summary>
        /// Counts calls to TickRefreshCounter, which resets it to zero every 31st call.
        /// </summary>
        static private int AutoImportRefreshCount = 0;

        static SyncManager()
        {
            // The list is created before the timer starts because a tick can reach SynchronizeAll,
            // which reads SyncConnections.
            SyncConnections = new List<Connection>();

            TimerForceRefresh = new System.Timers.Timer();
            // With 1000 ms between ticks, each tick is one second of the count that OnTimerTick
            // compares against the refresh setting.
            TimerForceRefresh.Interval = 1000;
            TimerForceRefresh.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerTick);
            TimerForceRefresh.Start();

            Initialize();
        }

        /// <summary>
        /// Returns an array of all available synchronizers.
        /// </summary>
        public static Synchronizer[] Synchronizers
        {
            get { return SynchronizerList.ToArray(); }
        }


        /// <summary>
        /// Gets or sets the running synchronizer count.
        /// </summary>
        /// <value>The running synchronizer count.</value>
        public static int RunningSynchronizerCount { get; set; }
        /// <summary>
        /// All connections that have been used to create synchronized hosts.
        /// </summary>
        public static List<Connection> SyncConnections { get; private set; }
        /// <summary>
        /// The timer that will be used to trigger the automatic refresh of data sources.
        /// </summary>
        public static System.Timers.Timer TimerForceRefresh { get; set; }

        /// <summary>
        /// Gets the relevant synchronizer from a connection.
        /// </summary>
        /// <param name="p_oConnection">The connection.</param>
        /// <returns></returns>
        public static Synchronizer FindSynchronizer(Connection p_oConnection)
        {
            if (p_oConnection == null || p_oConnection.ConnectionType != ConnectionType.BuiltIn_Sync)
            {
                return null;
            }

            // Each registered synchronizer must implement ISubTypedDocumentHandler, or the cast
            // below throws. The subtype is taken from the connection's Document here, whereas the
            // other overload gets it from the caller.
            foreach (Synchronizer syncer in SynchronizerList)
            {
                if (syncer.SynchronizationType == p_oConnection.Sync.SyncType)
                {
                    // Subtypes compare case-insensitively, and null equals empty: a synchronizer
                    // with a null subtype matches a connection whose subtype is "".
                    if (StringUtils.NullToEmpty(((ISubTypedDocumentHandler)syncer).SubType).ToUpper() == StringUtils.NullToEmpty(p_oConnection.Document.ConnectionSubType).ToUpper())
                    {
                        return syncer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the relevant synchronizer based off a connection type and a sub type
        /// </summary>
        /// <param name="p_oConnectionType">The connection type.</param>
        /// <param name="p_oConnectionSubType">The connection sub type.</param>
        /// <returns></returns>
        public static Synchronizer FindSynchronizer(SyncConnectionType p_oConnectionType, string p_oConnectionSubType)
        {
            foreach (Synchronizer syncer in SynchronizerList)
            {
                if (syncer.SynchronizationType == p_oConnectionType)
                {
                    // Same matching rule as the overload above: upper-cased, with null treated as
                    // empty, so "abc" and "ABC" select the same synchronizer.
                    if (StringUtils.NullToEmpty(((ISubTypedDocumentHandler)syncer).SubType).ToUpper() == StringUtils.NullToEmpty(p_oConnectionSubType).ToUpper())
                    {
                        return syncer;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the last refresh of the connection that has the given ID.
        /// </summary>
        /// <param name="p_oConnectionID">The connection ID (no Guid.Empty).</param>
        /// <returns>The last update of the connection. No DateTime if the connection ID wasn't synchronized during this session.</returns>
        public static DateTime? GetLastSyncTime(Guid p_oConnectionID)
        {
            foreach (KeyValuePair<Guid, DateTime> current in LastExecutionDates)
            {
                // A time is recorded only by HitSynchronizerExecution, and only for IDs found in
                // SyncConnections, so other connections return null even after they have run.
                if (current.Key == p_oConnectionID)
                {
                    return current.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the change key used to declare a change when synchronizer configuration is available.
        /// </summary>
        /// <param name="p_oConnectionType">The synchronizer type.</param>
        /// <param name="p_oConnectionSubType">The subtype used to make sure synchronizer is unique.</param>
        /// <returns>The change key.</returns>
        public static string BuildSyncKey(SyncConnectionType p_oConnectionType, string p_oConnectionSubType)
        {
            // The subtype is appended directly after the type's text, with no separator. For
            // example, subtype "X" gives "SYNC" + type + "X", while a null or empty subtype gives
            // just "SYNC" + type.
            if (String.IsNullOrEmpty(p_oConnectionSubType))
            {
                return "SYNC" + p_oConnectionType;
            }
            else
            {
                return "SYNC" + p_oConnectionType + p_oConnectionSubType;
            }
        }

        /// <summary>
        /// Applies the results gathered in the given context to the current data source.
        /// </summary>
        /// <param name="p_oContext">The synchronization context.</param>
        /// <returns>The log of the applied changes, or null if the context is not ready.</returns>
        public static SyncLog StartSyncJob(SyncContext p_oContext)
        {
            // The results are applied only when every task in the context has completed, at least
            // one source was gathered, and the data source captured when the context was created
            // is still the current one. This keeps results from being written into a data source
            // the user switched to in the meantime.
            if (p_oContext.TaskCount != p_oContext.CompletedTaskCount
                || p_oContext.Sources.Length == 0
                || !ConnectionIdentity.IsCurrentDataSource(p_oContext.DataSourceId, p_oContext.DataSourcesFileName))
            {
                return null;
            }

            SyncLog oLog = new SyncLog();

            // All changes to the data source happen inside this UI-thread delegate, between
            // BeginUpdate and EndUpdate.
            Dispatcher.RunOnUiThread(delegate ()
            {
                DataSourceManager.CurrentDataSource.BeginUpdate();
                try
                {
                    // For each source, deletions are applied first, then moves of mismatched
                    // entries, then additions, and each change is logged both to the source's sync
                    // log and to the returned SyncLog.
                    foreach (SyncSource source in p_oContext.Sources)
                    {
                        foreach (Connection deleted in source.DeletedConnections)
                        {
                            // A top-level connection is deleted from the data source. A child
                            // entry is removed from its parent instead, and the parent is saved,
                            // because the child is stored inside it.
                            if (deleted.Parent == null)
                            {
                                ConnectionService2.CurrentDataSource.DeleteConnection(deleted);
                            }
                            else
                            {
                                Connection parent = deleted.Parent;
                                parent.RemoveChild(deleted);
                                ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, parent, null, ConnectionDataSourceDestination.Default, true);
                            }
                            string deletedMessage = string.Format(ApplicationLabels.LogMessage_SyncDeletedConnectionX, deleted.NameExpanded);
                            Logger.LogSyncMessage(source.Source, deletedMessage, true);
                            oLog.Append(deletedMessage);
                        }

                        foreach (Connection moved in source.MismatchedConnections)
                        {
                            Connection parent = moved.Parent;
                            if (parent != null)
                            {
                                // Open sessions of the entry are closed before it is detached from
                                // its parent and the parent is saved.
                                Diagnostics2.SessionRecorder.CloseSessions(ExtensionUtils.ToSingleArray<Connection>(moved));
                                parent.RemoveChild(moved);
                                ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, parent, null, ConnectionDataSourceDestination.Default, true);
                            }
                            // The entry is moved to the configured mismatch group. Its
                            // CreationSource is cleared before it is saved as a standalone
                            // connection.
                            moved.Group = source.Source.Sync.EntryMismatchDestinationGroup;
                            moved.CreationSource = string.Empty;
                            ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, moved, null, ConnectionDataSourceDestination.Default, true);
                            string movedMessage = string.Format(string.Format(ApplicationLabels.LogMessage_SyncMovedConnectionXToY, moved.NameExpanded, source.Source.Sync.EntryMismatchDestinationGroup), moved.NameExpanded);
                            Logger.LogSyncMessage(source.Source, movedMessage, true);
                            oLog.Append(movedMessage);
                        }

                        foreach (Connection added in source.AddedConnections)
                        {
                            ConnectionService2.SaveConnection(DataSourceManager.CurrentDataSource, added, false);
                            string addedMessage = string.Format(ApplicationLabels.LogMessage_SyncAddedConnectionX, added.NameExpanded);
                            Logger.LogSyncMessage(source.Source, addedMessage, true);
                            oLog.Append(addedMessage);
                        }
                    }
                }
                finally
                {
                    // EndUpdate is in the finally block so the data source leaves update mode even
                    // if a delete or save throws; the dialog refresh runs only when no exception
                    // occurred.
                    DataSourceManager.CurrentDataSource.EndUpdate();
                }
                Diagnostics2.Dialogs.Refresh(false);
            }, false);

            return oLog;
        }

        /// <summary>
        /// Execute the synchronization using the given connection.
        /// </summary>
        public static void SynchronizeConnection(Connection p_oConnection)
        {
            // Checks run in this order: paid edition, administrator or the non-administrator
            // setting, then a non-empty sync connection list on a non-Mac runtime.
            if (!LicenseManager.IsPaidEdition)
            {
                LicenseManager.ShowMessage(Messages.SynchronizationIsOnlySupportedInTheEnterpriseEdition);
                return;
            }

            if (!CurrentUser2.IsAdministrator)
            {
                if (!ConnectionService2.Settings.EnableSynchronizationByNonAdministrators)
                {
                    Diagnostics2.Dialogs.LogError(Messages.SynchronizationCanOnlyBeStartedByAnAdministrator, false);
                    return;
                }
            }

            if (SyncConnections.Count == 0 || AppRuntime.IsMacApp)
            {
                return;
            }

            // The context expects exactly one task, matching the single connection run here.
            SyncContext oContext = new SyncContext(1, DataSourceManager.CurrentDataSourceId, ConnectionIdentity.DataSourcesFileName);

            Task t = new Task(delegate ()
            {
                // The synchronizer runs forced, so the connection's AutomaticSync flag is ignored.
                // The run takes place inside the wait-progress dialog on a background task.
                Diagnostics2.Dialogs.ShowWaitProgress(Messages.Synchronizing, delegate ()
                {
                    RunSynchronizer(oContext, p_oConnection, true);

                });
            });

            // The continuation is attached before t.Start below. Because ContinueWith is called
            // without options, it runs whether the synchronizer task finished normally or faulted.
            Task t2 = t.ContinueWith((r) =>
            {
                SyncLog oLog = StartSyncJob(oContext);

                // This quit check happens before the null-log test, so it applies even when
                // StartSyncJob declined to apply results.
                if (QuickConnect.CloseOnDisconnnect)
                {
                    if (Diagnostics2.SessionManager.WaitingCount == 0)
                    {
                        Diagnostics2.Dialogs.QuitApplication();
                    }
                }

                if (oLog == null)
                {
                    return;
                }

                // An empty execution log means no connection was deleted, moved or added. Unless
                // the connection is silent, the user sees the no-new-computer message instead of
                // the change list.
                if (String.IsNullOrEmpty(oLog.LogExecution))
                {
                    if (p_oConnection.Sync.IsSilent == false)
                    {
                        Diagnostics2.Dialogs.ShowMessage(Messages.NoNewComputerFound);
                    }
                }
                else
                {
                    if (!p_oConnection.Sync.IsSilent)
                    {
                        Diagnostics2.Dialogs.ShowMessage(oLog.LogExecution);
                    }
                }
            }
            );
            t.Start();
        }

        /// <summary>
        /// Resets the force refresh semaphore.
        /// </summary>
        public static void ResetRefreshFlag()
        {
            AutoImportInProgress = false;
        }

        /// <summary>
        /// Sets the list of connections used by the synchronizers.
        /// </summary>
        /// <param name="p_oSynchronizerConnections">The synchronizer connections.</param>
        public static void SetSyncConnections(List<Connection> p_oSynchronizerConnections)
        {
            // The list is cleared first, so passing null leaves it empty rather than unchanged.
            SyncConnections.Clear();
            if (p_oSynchronizerConnections == null)
            {
                return;
            }


            try
            {
                // Only BuiltIn_Sync connections are kept. Any exception during filtering goes to
                // Logger.HandleError and is not rethrown.
                SyncConnections.AddRange(p_oSynchronizerConnections.Where(c => c.ConnectionType == ConnectionType.BuiltIn_Sync));
            }
            catch (Exception e)
            {
                Logger.HandleError(e);
            }

        }

        /// <summary>
        /// Runs each stored sync connection in turn on a background task, without forcing, so only
        /// connections with AutomaticSync on actually execute. It returns at once if the user is
        /// not an administrator, the edition is not paid, the runtime is the Mac app, or there are
        /// no sync connections.
        /// </summary>
        public static void SynchronizeAll()
        {
            if (CurrentUser2.IsAdministrator == false)
            {
                return;
            }

            if (LicenseManager.IsPaidEdition == false)
            {
                return;
            }

            if (AppRuntime.IsMacApp)
            {
                return;
            }
            // The list is copied and each connection cloned before the task starts, so a later
            // SetSyncConnections call does not change what this run iterates over.
            Connection[] syncConnections = SyncConnections.ToArray();
            if (syncConnections.Length == 0)
            {
                return;
            }

            Connection[] connections = new Connection[syncConnections.Length];
            for (int i = 0; i < connections.Length; i++)
            {
                connections[i] = syncConnections[i].Clone(false);
            }

            Task t = Task.Factory.StartNew(() =>
            {
                // The data source ID and file name are read once, before the loop. Every context
                // in this run therefore compares against the same data source in StartSyncJob.
                string dataSourceId = DataSourceManager.CurrentDataSourceId;
                string dataSourcesFileName = ConnectionIdentity.DataSourcesFileName;
                foreach (Connection cnx in connections)
                {
                    SyncContext oContext = new SyncContext(1, dataSourceId, dataSourcesFileName);
                    RunSynchronizer(oContext, cnx, false);
                    SyncLog oLog = StartSyncJob(oContext);
                }
            });


        }

        /// <summary>
        /// Updates the count of refreshes and proceeds with the refresh of the data sources if necessary.
        /// </summary>
        public static void TickRefreshCounter()
        {
            AutoImportRefreshCount++;

            // The check is greater than 30, so the run happens on the 31st call: the count goes 1
            // to 31, resets to 0, and SynchronizeAll runs if no earlier run is flagged as in
            // progress.
            if (AutoImportRefreshCount > 30)
            {
                AutoImportRefreshCount = 0;
                if (AutoImportInProgress == false)
                {
                    AutoImportInProgress = true;
                    SynchronizeAll();
                }
            }
        }

        /// <summary>
        /// Shared by both entry points. p_bForce is true from SynchronizeConnection, which bypasses
        /// the AutomaticSync check, and false from SynchronizeAll.
        /// </summary>
        private static void RunSynchronizer(SyncContext p_oContext, Connection p_oConnection, bool p_bForce)
        {
            if (p_oConnection == null)
            {
                return;
            }

            // The global option disables every run, forced or not.
            if (OptionManager.CurrentOption.SynchronizerEnableExecution == false)
            {
                return;
            }

            if (p_bForce == false)
            {
                if (p_oConnection.Sync.AutomaticSync == false)
                {
                    return;
                }
            }


            Synchronizer sync = FindSynchronizer(p_oConnection.Sync.SyncType, p_oConnection.Sync.ConnectionSubType);

            if (sync == null)
            {
                return;
            }
            // The count is decremented in the finally block, so it stays balanced even when
            // Execute throws.
            RunningSynchronizerCount++;

            try
            {
                // The time is recorded before Execute, so it marks when the run started and is
                // kept even if the run fails.
                HitSynchronizerExecution(p_oConnection);
                bool retVal = sync.Execute(p_oContext, p_oConnection);
            }
            finally
            {
                RunningSynchronizerCount--;
            }
        }

        /// <summary>
        /// Initializes all available synchronizers.
        /// </summary>
        private static void Initialize()
        {
            SynchronizerList.Add(new DefaultSynchronizer());
        }

        /// <summary>
        /// Logs the execution of a synchronizer.
        /// </summary>
        /// <param name="p_oConnectionData">The connection data used for the synchronizer.</param>
        private static void HitSynchronizerExecution(Connection p_oConnectionData)
        {
            foreach (Connection syncConnection in SyncConnections)
            {
                // The pair is replaced rather than updated because KeyValuePair is immutable. With
                // duplicate IDs in SyncConnections, each match removes the previous pair, so one
                // entry still remains.
                if (syncConnection.ID == p_oConnectionData.ID)
                {
                    if (LastExecutionDates.Any(k => k.Key == p_oConnectionData.ID))
                    {
                        LastExecutionDates.Remove(LastExecutionDates.FirstOrDefault(k => k.Key == p_oConnectionData.ID));
                    }

                    LastExecutionDates.Add(new KeyValuePair<Guid, DateTime>(p_oConnectionData.ID, DateTime.Now));
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so SynchronizeAll starts
        /// from that thread here.
        /// </summary>
        static void OnTimerTick(object sender, EventArgs e)
        {
            // Resetting while the option is off means the interval is counted from zero once it is
            // turned back on.
            if (OptionManager.CurrentOption.SynchronizerForceAutomaticRefresh == false)
            {
                TimerInvokeCount = 0;
                return;
            }

            TimerInvokeCount++;
            // The setting is multiplied by 60 one-second ticks; for example, a value of 5 triggers
            // a run after 300 ticks.
            if (TimerInvokeCount >= OptionManager.CurrentOption.SynchronizerAutomaticRefreshTimer * 60)
            {
                TimerInvokeCount = 0;
                SynchronizeAll();
            }

        }

    }
}
