/*
 * Private helper classes of ConnectionService2, each holding state in public fields that the
 * caller fills in before calling its one or two methods. Some serve as predicates for list
 * searches by ID or security group. Others ping a connection before opening a group session,
 * restart the shared static refresh timer, run a data source's load sequence, or change a data
 * source's selected ID and save options.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace App {
    public static partial class ConnectionService2 {
        private sealed partial class AccessFilter {
            internal bool IsInSecurityGroup(Connection connection) {
                // The cast only passes GroupIds as an IEnumerable<Guid>; the result is true when
                // the connection's security group matches any of those IDs.
                return UserSession.ContainsAnyGroup(connection.SecurityGroup, (IEnumerable<Guid>)GroupIds);
            }
        }

        private sealed class ConnectionIdMatch {
            public Connection Target;
            public bool IncludeMatch;

            internal bool Matches(Connection connection) {
                // A null connection never matches, and when IncludeMatch is false every item is
                // rejected even if its ID is equal.
                return (connection != null && connection.ID == Target.ID) && IncludeMatch;
            }
        }

        private sealed class PageLoader {
            public Connection Target;
            public bool IsValid;
            public OpenResult2 Page;

            /// <summary>
            /// Page is assigned only when the ping succeeds, so callers should read IsValid before
            /// Page.
            /// </summary>
            internal void Load() {
                ProductInfo.Reset2();
                PingConnection pingConnection = VpnManager.CreatePingConnection(Target);
                // The profiler scope covers both the ping and the session acquisition, labelled
                // with the pinged host.
                using (Profiler.Begin(StringTable.DecodeString(968549) + pingConnection.Host, true, ProfilerLevel.Verbose)) {
                    IsValid = ConnectionChecker.PingByMethod(pingConnection);
                    if (IsValid) {
                        Page = VpnManager.AcquireGroupSession(Target);
                    }
                }
            }
        }

        private sealed class ConnectionBuffer {
            public List<Connection> Items;

            internal void Remove(Connection connection) {
                // List.Remove drops only the first equal element and does nothing when the item is
                // absent.
                Items.Remove(connection);
            }
        }

        private sealed class IdMatcher {
            public Connection Target;

            internal bool MatchesId(Connection connection) {
                return connection.ID == Target.ID;
            }

            internal bool MatchesTargetId(Connection connection) {
                return connection.ID == Target.ID;
            }
        }

        private sealed class AutoRefreshState {
            public int IntervalSeconds;

            internal void RestartTimer() {
                try {
                    ConnectionService2.refreshTimer.Enabled = false;
                    // Interval is in milliseconds, so IntervalSeconds 30 gives 30000; zero or a
                    // negative value makes the setter throw, and the catch logs it.
                    ConnectionService2.refreshTimer.Interval = IntervalSeconds * 1000;
                    // Removing before adding keeps exactly one handler attached however often the
                    // timer is restarted.
                    ConnectionService2.refreshTimer.Elapsed -= new ElapsedEventHandler(ConnectionService2.OnRefreshTimerElapsed);
                    ConnectionService2.refreshTimer.Elapsed += new ElapsedEventHandler(ConnectionService2.OnRefreshTimerElapsed);
                    ConnectionService2.refreshTimer.Enabled = true;
                } catch (Exception ex) {
                    Logger.HandleError(ex);
                }
            }
        }

        private sealed class DataSourceContext {
            public DataSourceBase Item;
        }

        private sealed class LoadState {
            /// <summary>
            /// IsDone skips validation and the offline attempt; IsChanged is passed on to Load.
            /// </summary>
            public bool IsDone;
            public bool IsChanged;
            public DataSourceContext Holder;
        }

        private sealed class LoadCallbackState {
            public bool Stop;
            public LoadState State;

            internal void Synchronize() {
                DataSourceBase dataSource = State.Holder.Item;
                if (!State.IsDone) {
                    if (AppRuntime.RequiresConnection(dataSource)) {
                        // A failed validation marks the service not ready, sets Stop and returns
                        // before anything is logged or loaded.
                        if (!ConnectionService2.ValidateDataSource(dataSource)) {
                            ConnectionService2.IsReady = false;
                            Stop = true;
                            return;
                        }
                    }
                    // If the offline load fails, the cache and session are cleared and IsChanged
                    // is set, so Load treats the source as changed.
                    if (!ConnectionService2.TryLoadOffline(dataSource, false)) {
                        State.IsChanged = true;
                        dataSource.ClearCache();
                        UserSession.Invalidate();
                        AppRuntime.RegisterLoadFailure(dataSource);
                    }
                }
                ConnectionService2.LogCacheDetails(dataSource);
                ConnectionService2.Load(dataSource, State.IsChanged);
            }
        }

        private sealed class ItemUpdater {
            public Guid TargetId;
            public Guid NewValue;

            internal void Apply() {
                ItemList<DataSourceBase> dataSources = OptionManager.CurrentOption.DataSourceList;
                // With no data source matching TargetId, nothing is saved or refreshed.
                DataSourceBase dataSource = dataSources.FirstOrDefault(MatchesItem);
                if (dataSource == null) {
                    return;
                }
                dataSource.SelectedID = NewValue.ToString();
                OptionManager.SaveOptions(true);
                ConnectionIdentity.SetCurrent(NewValue);
                Diagnostics2.Dialogs.ConnectionNotifier.Refresh();
                Diagnostics2.Dialogs.RefreshAll();
            }

            internal bool MatchesItem(DataSourceBase dataSource) {
                return dataSource.ID == TargetId;
            }
        }
    }
}
