/*
 * Tracks connection results that are open, in one static list shared by every caller, together
 * with a map from result ID to connection ID and a five-second timer that sweeps finished entries.
 * AddOpenedEntry registers a result, keeps a clone as the last opened connection, sends an open
 * notification, restarts the timer and saves the open connections. Each tick passes
 * CloseEndedEntries through InvokeIfRequired. That sweep drops closed results, logs each close
 * with an optional comment prompt, may disconnect the linked VPN and sends a close notification.
 * It keeps the timer running only while entries remain. The lookup methods scan the same list by
 * connection ID, and some also match on type or GroupMain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Timer = System.Timers.Timer;

namespace App
{
    public static class OpenedConnectionTracker
    {
        /// <summary>
        /// Entries stay in the order they were added, and AddOpenedEntry does not check for
        /// duplicates, so the lookups that stop early return the first match.
        /// </summary>
        private static readonly List<ConnectionCloseArgs> ms_listOpenedConnection;
        /// <summary>
        /// Maps a result ID string to its connection ID string; it is written by AddOpenedEntry and
        /// read by GetStoredId.
        /// </summary>
        private static readonly Hashtable ms_dicID;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so its handler does not run
        /// the sweep directly.
        /// </summary>
        private static readonly Timer ms_timer;
        
        /// <summary>
        /// Holds a clone owned by this class until DisposeLastOpenConnection releases it.
        /// </summary>
        private static Connection ms_lastOpenConnection;

        static OpenedConnectionTracker()
        {
            ms_listOpenedConnection = new List<ConnectionCloseArgs>();

            ms_dicID = new Hashtable();
            // The timer starts enabled even with an empty list; the first sweep turns it off again
            // because the list has no entries.
            ms_timer = new Timer();
            ms_timer.Elapsed += ms_timer_Elapsed;
            ms_timer.Interval = 5000;
            ms_timer.Enabled = true;

        }

        private static void ms_timer_Elapsed(object sender, EventArgs e)
        {
            // The sweep shows message boxes and changes the shared list, so it goes through
            // InvokeIfRequired instead of running on the timer thread.
            AppHost.Dialogs.InvokeIfRequired(() => CloseEndedEntries());
        }
        public static bool HasOpenConnections
        {
            // Closed entries that the timer has not swept yet still count as open here.
            get { return ms_listOpenedConnection.Count > 0;  }
        }

        public static Connection LastOpenConnection
        {
            get { return ms_lastOpenConnection; }
            private set { ms_lastOpenConnection = value; }
        }

        /// <summary>
        /// Built from the session manager, not from the tracked list: a session counts only if it
        /// has a connection, is attached and is opened, and each one is reported as
        /// OpenedMode.Single.
        /// </summary>
        public static SessionInfo[] ActiveSessions
        {
            get
            {
                var list = new List<SessionInfo>();

                foreach (var session in AppHost.SessionManager.Sessions)
                {
                    var connection = session.Connection;

                    if (connection == null) continue;
                    if (!session.IsAttached) continue;
                    if (!session.IsOpened) continue;


                    var result = new ActiveSessionInfo(connection.ID, connection.ConnectionType, connection.ConnectionSubType, session.ID, OpenedMode.Single, session.DataSourceID);
                    list.Add(result);
                }

                return list.ToArray();
            }
        }

        public static void AddOpenedEntry(ConnectionCloseArgs connectionResult)
        {
            // A null argument is ignored, but a non-null argument must carry a ConnectionResult
            // with a Connection.
            if (connectionResult == null) return;
            var connection = connectionResult.ConnectionResult.Connection;
            // A clone is kept instead of the live connection, so later edits to the live object do
            // not reach it.
            LastOpenConnection = connection.Clone(true, false);
            // Registering the same result ID again overwrites the stored connection ID.
            ms_dicID[connectionResult.ConnectionResult.ID.ToString()] = connection.ID.ToString();
            ms_listOpenedConnection.Add(connectionResult);

            if (AppHost.Dialogs.ConnectionNotifier != null)
            {
                AppHost.Dialogs.ConnectionNotifier.NotifyOpened(connection.ID, connection.GroupMain, connection.RDP.RemoteApplicationProgram);
            }

            // The sweep disables the timer when the list empties, so each new entry has to restart
            // it.
            ms_timer.Enabled = true;
            // Saved after the list update so the saved state includes this entry.
            PlayListService.SaveOpenConnections();
        }
        public static void DisposeLastOpenConnection()
        {
            var lastOpenConnection = LastOpenConnection;
            // The property is cleared before Dispose, so it never returns a disposed object.
            LastOpenConnection = null;

            if (lastOpenConnection != null)
            {
                lastOpenConnection.Dispose();
            }
        }
        /// <summary>
        /// Despite the name, this closes: it stops recording, checks the entry back in, and either
        /// disconnects a VPN or calls Close on every tracked result with this ID; the timer sweep
        /// removes those results later, once IsClosed reports true.
        /// </summary>
        public static void OpenById(Guid connectionID)
        {
            var connection = ConnectionService2.FindConnection(connectionID, null);

            // An unknown ID does nothing, and recording and check-out are left alone.
            if (connection == null) return;

            AppHost.SessionRecorder.StopRecording(connection);

            if (CheckOutPolicy.IsCheckedOut(connection))
            {
                CheckOutPolicy.CheckIn();
            }

            if (connection.ConnectionType == ConnectionType.VPN)
            {
                // A VPN is disconnected through a prepared copy whose credentials are resolved
                // first, and then the method returns without touching the tracked list.
                connection = ConnectionService2.PrepareConnection(connection, false, false, false, true, true, CredentialResolveMode.First);

                VpnManager.Disconnect(connection, true);
                return;
            }

            foreach (var connectionResult in ms_listOpenedConnection.Where(entry => entry.ConnectionResult.Connection.ID == connectionID))
            {
                connectionResult.ConnectionResult.Close();
            }
        }

        /// <summary>
        /// A null process counts as success. A live process with no main window is killed, and
        /// otherwise it only receives CloseMainWindow, which may leave it running. The method
        /// returns false only when an exception is thrown and logged.
        /// </summary>
        public static bool TryCloseProcess(Process process)
        {
            try
            {
                if (process == null)
                {
                    return true;
                }
                else
                {
                    // Refresh updates the cached HasExited and MainWindowHandle values before they
                    // are tested.
                    process.Refresh();
                    if (!process.HasExited)
                    {
                        if (process.MainWindowHandle == IntPtr.Zero)
                        {
                            process.Kill();
                        }
                        else
                        {
                            process.CloseMainWindow();
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Matches on connection ID alone and returns null when nothing matches.
        /// </summary>
        public static ConnectionCloseArgs FindEntryById(Guid id)
        {
            foreach (var connectionResult in ms_listOpenedConnection)
            {
                if (connectionResult.ConnectionResult.Connection.ID == id) return connectionResult;
            }
            return null;
        }
        /// <summary>
        /// Despite the name, this only brings the first result that matches ID, type and GroupMain
        /// to the foreground, and returns true; nothing is closed.
        /// </summary>
        public static bool TryCloseMatchingEntry(Guid id, ConnectionType type, string group)
        {
            foreach (var connectionResult in ms_listOpenedConnection)
            {
                if (connectionResult.ConnectionResult.Connection.ID != id) continue;
                if (connectionResult.ConnectionResult.Connection.ConnectionType != type) continue;
                if (connectionResult.ConnectionResult.Connection.GroupMain != group) continue;

                connectionResult.ConnectionResult.SetForegroundWindow();
                return true;
            }

            return false;
        }
        public static string GetStoredId(string id)
        {
            // Returns null for unknown IDs, and the as cast also yields null if a stored value is
            // not a string.
            if (!ms_dicID.ContainsKey(id)) return null;

            return ms_dicID[id] as string;
        }
        /// <summary>
        /// Results come out in the order of the connections array, then in list order. For example,
        /// given [A, A] and one tracked RDP result for A, an RDP query returns that result twice.
        /// </summary>
        public static ConnectionCloseArgs[] FindEntriesFor(Connection[] connections, ConnectionType type)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return new ConnectionCloseArgs[0];
            }

            var list = new List<ConnectionCloseArgs>();

            foreach (var connection in connections)
            {
                foreach (var connectionResult in ms_listOpenedConnection)
                {
                    var currentConnection = connectionResult.ConnectionResult.Connection;

                    if (currentConnection.ConnectionType != type) continue;
                    if (currentConnection.ID != connection.ID) continue;

                    list.Add(connectionResult);
                }
            }

            return list.ToArray();
        }
        /// <summary>
        /// When the option is on and the app is quitting, this answers true even if nothing is
        /// open. When the app is not quitting it follows HasOpenConnections, and with the option
        /// off it is always false.
        /// </summary>
        public static bool HasOpenEntriesOnClose()
        {
            if (OptionManager.CurrentOption.CheckOpenedConnectionOnClose)
            {
                if (!AppHost.SessionManager.IsQuitting())
                {
                    return HasOpenConnections;
                }

                return true;
            }

            return false;
        }
        public static bool ChildrenAreOpen(Connection credential)
        {
            // The argument must not be null; a connection with no children is never reported as
            // open.
            if (credential.Children.Length == 0) return false;

            foreach (var entry in credential.Children)
            {
                if (IsConnectionOpen(entry))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// VPN state comes from VpnManager. For other types, the first tracked result with the same
        /// ID and GroupMain decides, through HasCredentialEntry with this RemoteAppName, and later
        /// matches are not consulted.
        /// </summary>
        public static bool IsConnectionOpen(Connection credential)
        {
            if (credential == null) return false;
            if (credential.ConnectionType == ConnectionType.VPN)
            {
                return VpnManager.CanDisconnect(credential);
            }

            foreach (var connection in ms_listOpenedConnection)
            {
                if (connection.ConnectionResult.Connection.ID != credential.ID) continue;
                if (connection.ConnectionResult.Connection.GroupMain != credential.GroupMain) continue;
                return connection.ConnectionResult.Connection.HasCredentialEntry(credential.RemoteAppName);
            }

            return false;
        }
        /// <summary>
        /// Returns true when the first result with the same ID and GroupMain is an
        /// EmbeddedConnection, and false when nothing matches.
        /// </summary>
        public static bool IsExternalEntry(Connection credential)
        {
            if (credential == null) return false;
            
            foreach (var connection in ms_listOpenedConnection)
            {
                if (connection.ConnectionResult.Connection.ID != credential.ID) continue;
                if (connection.ConnectionResult.Connection.GroupMain != credential.GroupMain) continue;
                return connection.ConnectionResult is EmbeddedConnection;
            }

            return false;
        }
        public static void CloseAllEntries()
        {
            // Stopping the timer keeps a tick from starting a second sweep, although
            // CloseEndedEntries turns it back on at its end if entries remain.
            ms_timer.Enabled = false;

            CloseEndedEntries();

            // Entries still open after the sweep are logged, with a comment prompt, but are left
            // in the list.
            foreach (var connection in ms_listOpenedConnection)
            {
                string comment = null;

                if (connection.ConnectionResult != null)
                {
                    if (connection.ConnectionResult.Connection != null)
                    {
                        comment = GetOpenedCommentPrompt(connection.ConnectionResult.Connection, connection.StartDate);
                    }
                }

                LogFailedConnection(connection, comment);
            }
            
        }
        /// <summary>
        /// Only the first entry equal by AreConnectionsEqual is updated, by copying Group,
        /// GroupMain and Name onto its tracked connection.
        /// </summary>
        public static void UpdateEntryGroup(Connection changedConnection)
        {
            foreach (var connectionResult in ms_listOpenedConnection)
            {
                if (!ConnectionService2.AreConnectionsEqual(connectionResult.ConnectionResult.Connection, changedConnection)) continue;
                
                connectionResult.ConnectionResult.Connection.Group = changedConnection.Group;
                connectionResult.ConnectionResult.Connection.GroupMain = changedConnection.GroupMain;
                connectionResult.ConnectionResult.Connection.Name = changedConnection.Name;
                break;
            }
        }
        public static void CloseEndedEntries()
        {
            // Stopped for the length of the sweep, because the prompts below can block for a long
            // time while ticks keep arriving.
            ms_timer.Enabled = false;
            // Work on a copy because during the execution it is possible that the list is modified
            var arrayConnection = ms_listOpenedConnection.ToArray();

            // Walking the snapshot from the end visits the newest entries first.
            for (var i = arrayConnection.Length - 1; i >= 0; i--)
            {
                if (arrayConnection.Length < i) break;

                var connectionResult = arrayConnection[i];

                if (connectionResult == null)
                {
                    // Null entries are removed from the live list and never logged.
                    ms_listOpenedConnection.Remove(null);
                    continue;
                }

                // Results that are still running stay in the list for a later tick.
                if (!connectionResult.ConnectionResult.IsClosed) continue;

                // The live list may have changed during an earlier prompt, so the entry is removed
                // only if it is still there.
                if (ms_listOpenedConnection.Contains(connectionResult))
                {
                    ms_listOpenedConnection.Remove(connectionResult);
                }

                // The comment prompt comes before any VPN handling, and the comment is null unless
                // the connection asks for one.
                var comment = GetOpenedCommentPrompt(connectionResult.ConnectionResult.Connection, connectionResult.StartDate);

                LogFailedConnection(connectionResult, comment);

                if (connectionResult.ConnectionResult != null)
                {
                    if (connectionResult.VpnResult != null)
                    {
                        if (connectionResult.VpnResult.Opened)
                        {
                            // These verbose diagnostics are written only when DebugLevel is above
                            // zero.
                            if (OptionManager.CurrentOption.DebugLevel > 0)
                            {
                                ErrorLogger.LogError("Try kill: " + connectionResult.ConnectionResult.GetType().Name, DebugLevel.Verbose, false);
                                ErrorLogger.LogError("Process ID: " + connectionResult.ConnectionResult.IsClosed, DebugLevel.Verbose, false);
                                if (connectionResult.ConnectionResult.Process == null)
                                {
                                    ErrorLogger.LogError("Process:(null)", DebugLevel.Verbose, false);
                                    ErrorLogger.LogError("Process exited: (none)", DebugLevel.Verbose, false);
                                }
                                else
                                {
                                    ErrorLogger.LogError("Process:(not null)", DebugLevel.Verbose, false);
                                    try
                                    {
                                        // HasExited can throw for a process that cannot be
                                        // queried, and the empty catch keeps diagnostics from
                                        // stopping the sweep.
                                        ErrorLogger.LogError("Process exited: " + connectionResult.ConnectionResult.Process.HasExited, DebugLevel.Verbose, false);
                                    }
                                    catch
                                    {
                                    }
                                }

                                ErrorLogger.LogError("Stack Trace:" + new StackTrace(), DebugLevel.Verbose, false);
                            }

                            // The VPN is disconnected unless its close mode is Ask and the user
                            // declines the confirmation.
                            var killVpn = true;
                            if (connectionResult.VpnResult.CloseMode == VPNCloseMode.Ask)
                            {
                                killVpn = AppHost.Dialogs.MessageBoxConfirm(string.Format(Messages.ConfirmCloseVPN, connectionResult.VpnResult.Name), false, MessageBoxIcon.Warning);
                            }

                            if (killVpn)
                            {
                                VpnManager.Disconnect(connectionResult.VpnResult);
                            }
                        }
                    }
                }



                if (connectionResult.ConnectionResult == null) continue;
                if (AppHost.Dialogs.ConnectionNotifier == null) continue;

                // The close notification is sent only when no other tracked result still keeps
                // this ID and GroupMain open; Save still runs either way.
                if (!IsConnectionOpen(connectionResult.ConnectionResult.Connection))
                {
                    AppHost.Dialogs.ConnectionNotifier.NotifyClosed(connectionResult.ConnectionResult.Connection.ID, connectionResult.ConnectionResult.Connection.GroupMain, connectionResult.ConnectionResult.Connection.RemoteAppName);
                }

                AppHost.Dialogs.ConnectionNotifier.Save();
            }


            // The timer keeps running only while entries remain; AddOpenedEntry restarts it.
            ms_timer.Enabled = ms_listOpenedConnection.Count > 0;
        }
        /// <summary>
        /// Logs every close passed in, not only failures: the registry gives a log mode for the
        /// embedded or external variant of the type and subtype, and only Enable writes a
        /// ConnectionLogEntry.
        /// </summary>
        private static void LogFailedConnection(ConnectionCloseArgs connectionResult, string comment)
        {
            if (connectionResult == null) return;
            if (connectionResult.ConnectionResult == null) return;
            var connection = connectionResult.ConnectionResult.Connection;

            RemoteDesktopManager.AddOn.ConnectionLogCloseMode connectionLogCloseMode;

            if (connectionResult.ConnectionResult is EmbeddedConnection)
            {
                connectionLogCloseMode = ConnectionHandlerRegistry.GetEmbeddedLogCloseMode(connectionResult.ConnectionResult.ConnectionType, connectionResult.ConnectionResult.ConnectionSubType);
            }
            else
            {
                connectionLogCloseMode = ConnectionHandlerRegistry.GetExternalLogCloseMode(connectionResult.ConnectionResult.ConnectionType, connectionResult.ConnectionResult.ConnectionSubType);
            }

            // Log if specified
            if (connectionLogCloseMode == RemoteDesktopManager.AddOn.ConnectionLogCloseMode.Enable)
            {
                var connectionLogEventArgs = new ConnectionLogEntry(
                    connectionResult.ConnectionResult.ID.ToString(),
                    connectionResult.ConnectionResult.DataSourceID.ToString(),
                    connection.RepositoryID,
                    connection,
                    comment,
                        connectionResult.ConnectionResult.HasSessionRecording,
                        connectionResult.ConnectionResult.ActiveTime);

                ErrorLogger.LogConnectionClosed(connectionLogEventArgs, false);
            }
        }
        /// <summary>
        /// Returns null when there is no connection or its CloseCommentPrompt event is off;
        /// otherwise the prompt is shown with the start date.
        /// </summary>
        private static string GetOpenedCommentPrompt(Connection c, DateTime dt)
        {
            if (c != null)
            {
                if (c.Events.CloseCommentPrompt)
                {
                    return AppHost.Dialogs.MessageBoxPrompt(c, dt);
                }
            }

            return null;
        }
    }
}
