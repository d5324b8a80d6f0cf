/*
 * Keeps a shared in-memory connection cache in step with a data source and saves single
 * connections or whole sets back to it. SaveConnections resets the cache, rebuilds it through
 * LoadConnections and only then writes the array to the current data source. LoadConnections sets
 * Connection.IsLoading for its whole run, opens or registers each processed entry, then refills
 * connectionCache2 with entries that pass offline access, rights and data source filters.
 * SaveConnection chooses the target data source, stamps creation or update details, logs the
 * change and attaches embedded data before refreshing the store. The remaining helpers apply
 * default settings, order connections, attach documents and prune group children or cached IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Daldevel.Crypto;
using Daldevel.Protocols.Security.Token;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.BLL.Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.ConnectionSystem;
using Daldevel.RemoteDesktopManager.DataSource;
using Daldevel.RemoteDesktopManager.DataSource.TemplateSystem;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.Utils;
using Logger = Daldevel.RemoteDesktopManager.Business.Logger;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.ApiWrapper.DVLS10;
using Daldevel.Server.ApiWrapper.DVLS20;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.Cloud.ApiWrapper.Model;
using RemoteDesktopManager.AddOn;

namespace App
{
    public static partial class ConnectionService2
    {
        public static void SaveConnections(Connection[] connections)
        {
            // Resetting and reloading first makes the in-memory cache reflect the array being
            // saved before the data source write below.
            ResetConnections(true);
            LoadConnections(CurrentDataSource, connections);

            var result = (CurrentDataSource).SaveConnections(connections);
        }

        /// <summary>
        /// A null connection returns with no effect. The refresh flag is only passed on the offline
        /// path; the online path always ends with RefreshConnectionStore.
        /// </summary>
        public static void SaveConnection(DataSourceBase dataSource, Connection connection, Connection originalConnection = null, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.Current, Boolean refresh = true)
        {
            // we need to make sure the connection is using the correct data source
            if (connection == null) { return; }

            // Current replaces the given source only in private vault mode, Personal always uses
            // the registry's current source, and any other destination keeps the caller's source.
            switch (destination)
            {
                case ConnectionDataSourceDestination.Current:
                    if (ConnectionRegistry.IsPrivateVaultMode) { dataSource = ConnectionRegistry.CurrentDataSource; }
                    break;
                case ConnectionDataSourceDestination.Personal:
                    dataSource = ConnectionRegistry.CurrentDataSource;
                    break;
            }

            // Offline saves go to ProcessOfflineConnection and skip the expiry check, the audit
            // stamps, logging and attachments below.
            if (AppRuntime.IsOffline)
            {
                ProcessOfflineConnection(dataSource, connection, refresh);
                return;
            }

            // An expired source shows the trial dialog and saves nothing, whatever the dialog
            // returns.
            if (dataSource.IsExpired)
            {
                bool shown = Diagnostics2.Dialogs.ShowTrialExpired();
                return;
            }

            // An empty creator counts as new only if no entry with this ID is found; an empty
            // creator on a known ID gets neither creation nor update stamps.
            if (String.IsNullOrEmpty(connection.CreatedBy))
            {
                if (FindConnection(connection.ID, null) == null)
                {
                    connection.CreatedBy = CurrentUser2.UserName2;
                    connection.CreationDateTime = DateTime.UtcNow;
                }
            }
            else
            {
                connection.UpdatedBy = CurrentUser2.UserName2;
                connection.UpdateDateTime = DateTime.UtcNow;
            }

            // The log receives both the new and the original state (the original may be null)
            // before attachments are stored and the opened-entry group is updated.
            SaveConnectionLog(connection, originalConnection, dataSource);
            var attached = AddAttachment(connection, connection.EmbeddedDataInfo, dataSource);
            OpenedConnectionTracker.UpdateEntryGroup(connection);

            RefreshConnectionStore();
        }

        /// <summary>
        /// Settings are applied to the current source first, then PersistSource writes them out.
        /// </summary>
        public static void ApplySettings(DataSourceSettings settings)
        {
            CurrentDataSource.ApplySettings(settings);
            PersistSource();
        }

        /// <summary>
        /// Returns the first line whose trimmed text is non-empty, untrimmed, or null when every
        /// line is blank. For "\n  \nabc \ndef" the result is "abc " with its trailing space. The
        /// caption argument is not read.
        /// </summary>
        public static String FirstNonEmptyLine(String caption, String text)
        {
            string[] strip = text.SplitLines();
            var lines = new List<string>();
            foreach (var l in strip)
            {
                if (!string.IsNullOrEmpty(l.Trim()))
                    lines.Add(l);
            }
            if (lines.Count == 0)
                return null;
            return lines[0];
        }

        /// <summary>
        /// Values from the current options are applied first, then fixed RDP, VNC and serial
        /// defaults; connection types not named below keep whatever DisplayMode they already had.
        /// </summary>
        public static void ApplyDefaultApplications(Connection connection, ConnectionType connectionType)
        {
            if (connection == null) { return; }

            connection.Ftp.Application = OptionManager.CurrentOption.DefaultFtpApplication;
            connection.LogMeIn.WebBrowserApplication = OptionManager.CurrentOption.DefaultLogMeInApplication;
            connection.VNC.VNCType = OptionManager.CurrentOption.DefaultVNCApplication;
            connection.WebBrowserApplication = OptionManager.CurrentOption.DefaultWebBrowserApplication;
            connection.OpenEmbedded = OptionManager.CurrentOption.DefaultOpenEmbedded;
            connection.UsesSerialPorts = false;
            connection.RDP.RedirectDirectX = false;
            connection.RDP.NetworkLevelAuthentication = true;
            connection.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.None;
            connection.VNC.VNCEmbeddedType = VNCEmbeddedType.EmbeddedWindow;

            if (connectionType == ConnectionType.VmwareView ||
                connectionType == ConnectionType.CitrixICA ||
                connectionType == ConnectionType.RD)
            {
                connection.DisplayMode = ConnectionDisplayMode.Embedded;
            }

            // HyperVEnhanced gets SubMode 2 and embedded display only in a paid edition; otherwise
            // both values stay as they were.
            if (connectionType == ConnectionType.HyperVEnhanced)
            {
                if (LicenseManager.IsPaidEdition)
                {
                    connection.SubMode = 2;
                    connection.DisplayMode = ConnectionDisplayMode.Embedded;
                }
            }

            connection.DesktopComposition = false;

            if (connectionType == ConnectionType.IntelAMT)
            {
                connection.Tools.IntelAMTIsSupported = true;
            }
        }

        /// <summary>
        /// Sort order: null before non-null, entries with a GroupMain before those without, then
        /// groups compared case-insensitively, then higher SortPriority first. Priorities 5 and 1
        /// give 1.CompareTo(5) = -1, so the priority-5 entry comes first. Equal ID and GroupMain
        /// return 0 early.
        /// </summary>
        public static Int32 CompareConnections(Connection first, Connection second)
        {
            if (first == second)
                return 0;
            if (first == null)
            {
                if (second == null)
                    return 0;
                else
                    return -1;
            }
            if (second == null)
                return 1;

            if (first.ID == second.ID &&
                first.GroupMain == second.GroupMain)
                return 0;

            if (!string.IsNullOrEmpty(first.GroupMain))
            {
                if (string.IsNullOrEmpty(second.GroupMain))
                    return -1;
            }

            if (!string.IsNullOrEmpty(second.GroupMain))
            {
                if (string.IsNullOrEmpty(first.GroupMain))
                    return 1;
            }

            int n = string.Compare(first.GroupMain.NullToEmpty(), second.GroupMain.NullToEmpty(), StringComparison.CurrentCultureIgnoreCase);
            if (n != 0)
                return n;
            
            // With equal priority, default sort compares formatted names only; natural sort also
            // breaks name ties by the numeric ConnectionType value.
            if (first.SortPriority == second.SortPriority)
            {
                if (OptionManager.CurrentOption.UseDefaultSort)
                {
                    n = string.Compare(first.NameFormatted.NullToEmpty(), second.NameFormatted.NullToEmpty(), StringComparison.CurrentCultureIgnoreCase);
                    return n;
                }
                else
                {
                    n = TreeViewNaturalSort.SortTreeNodes(first.NameFormatted.NullToEmpty(), second.NameFormatted.NullToEmpty());
                    if (n == 0)
                        return ((Int32)first.ConnectionType).CompareTo((Int32)second.ConnectionType);
                    return n;
                }
            }
            else
                return second.SortPriority.CompareTo(first.SortPriority);
        }

        /// <summary>
        /// An empty file name does nothing. Reference documents store the file bytes and the bare
        /// file name directly, then save; other connections go through AddAttachment.
        /// </summary>
        public static void AttachDocument(Connection connection, string fileName)
        {
            if (String.IsNullOrEmpty(fileName)) { return; }

            if (connection.Document.DocumentType == DocumentConnectionType.Reference)
            {
                connection.Document.Data = FileUtils.ReadAllBytes(fileName);
                connection.Document.Filename = Path.GetFileName(fileName);
                SaveConnection(DataSourceManager.CurrentDataSource, connection, null);
                return;
            }

            // The file is wrapped as embedded data with an empty second argument; the filename
            // update and save only happen if AddAttachment returns true.
            var embeddedData = new EmbeddedDataInfo(fileName, String.Empty);

            if (AddAttachment(connection, embeddedData, DataSourceManager.CurrentDataSource))
            {
                if (connection.ConnectionType == ConnectionType.Document)
                {
                    string filename = Path.GetFileName(fileName);
                    // No save when the stored name already equals either the bare name or the full
                    // path, so reattaching the same file causes no write. For "C:\docs\a.pdf" the
                    // bare name is "a.pdf".
                    if (connection.Document.Filename == filename || connection.Document.Filename == fileName) { return; }

                    // FullPath mode stores the full path given; every other mode stores only the
                    // bare name.
                    connection.Document.Filename = connection.Document.DocumentDataMode == DocumentDataMode.FullPath ? fileName : filename;
                    SaveConnection(DataSourceManager.CurrentDataSource, connection, null);
                }
            }
        }

        /// <summary>
        /// The IsLoading flag is cleared in finally, so it is reset on the early return for empty
        /// input and on exceptions as well.
        /// </summary>
        internal static void LoadConnections(DataSourceBase dataSource, Connection[] connections, Boolean expand = true)
        {
            try
            {
                Connection.IsLoading = true;

                using (var pf = Profiler.Begin(Language.ProfilingGetConnectionFilteredNodes, true, ProfilerLevel.Normal))
                {
                    connections = ProcessConnections(connections, true);
                }

                if (connections == null || connections.Length == 0) { return; }

                // Ordering by ID after cache action keeps entries sharing an ID next to each
                // other; the first of each ID is opened with expand and the true flag, and later
                // duplicates are reopened with both flags false.
                var orderedConnections = connections.OrderBy(f => f.IntelligentCacheAction).ThenBy(a => a.ID).ThenBy(b => b.SortPriority).ToArray();
                var loadedIds = new HashSet<Guid>();
                Connection[] connectionsArray;

                using (var pf = Profiler.Begin(Language.ProfilingGetListItemTreeNode, true, ProfilerLevel.Normal))
                using (var openTrace = Profiler.Begin(Language.ProfilingExpandHelperGet, pf, false, false, ProfilerLevel.Normal))
                using (var reopenTrace = Profiler.Begin(Language.ProfilingExpandHelperExpandIds, pf, false, false, ProfilerLevel.Normal))
                using (var registerTrace = Profiler.Begin(Language.ProfilingExpandHelperExpandTreeNode, pf, false, false, ProfilerLevel.Normal))
                using (var updateTrace = Profiler.Begin(Language.ProfilingExpandHelperExpandStatusNode, pf, false, false, ProfilerLevel.Normal))
                {
                    foreach (var connection in orderedConnections)
                    {
                        if (connection == null) { continue; }

                        // Only entries with the Add action get their tree fixed, their image
                        // cleared, an expired status check and a fallback creator label.
                        if (connection.IntelligentCacheAction == IntelligentCacheAction.Add)
                        {
                            updateTrace.Start(false);
                            ConnectionMaintenance.FixConnectionTree(dataSource, connection);
                            updateTrace.Stop();

                            connection.clearImage();

                            if (connection.MetaInformation.IsExpired)
                            {
                                if (ConnectionRestrictions.ShouldMarkDeleted(connection))
                                {
                                    connection.Status = Language.Deleted;
                                }
                            }

                            if (string.IsNullOrEmpty(connection.CreatedBy))
                            {
                                connection.CreatedBy = LabelSource.lblUnknown;
                            }
                        }

                        // Shared templates and PMTrack entries are registered with AppRuntime
                        // directly and never recorded in loadedIds, so they do not affect
                        // duplicate detection.
                        if (connection.SharedTemplate)
                        {
                            registerTrace.Start(false);
                            TemplateManager.ShareTemplate(connection, false);
                            AppRuntime.AddConnection(connection, null);
                            registerTrace.Stop();
                        }
                        else if (connection.ConnectionType == ConnectionType.PMTrack)
                        {
                            // Only an Add-action PMTrack entry becomes the tracked connection;
                            // other PMTrack entries are registered without changing it.
                            if (connection.IntelligentCacheAction == IntelligentCacheAction.Add)
                            {
                                ConnectionService.TrackConnection = connection;
                            }

                            registerTrace.Start(false);
                            AppRuntime.AddConnection(connection, null);
                            registerTrace.Stop();
                        }
                        else if (loadedIds.Contains(connection.ID))
                        {
                            reopenTrace.Start(false);
                            OpenConnection(connection, false, false);
                            reopenTrace.Stop();
                        }
                        else
                        {
                            openTrace.Start(false);

                            var added = loadedIds.Add(connection.ID);
                            OpenConnection(connection, expand, true);
                            openTrace.Stop();
                        }
                    }
                }

                // The cache is copied with ToArray before ResetConnections, then passed through
                // offline accessibility, rights and data source filters in that order; the
                // survivors are added back to the cache.
                using (var pf = Profiler.Begin(Language.ProfilingFilterConnections, true, ProfilerLevel.Normal))
                {
                    connectionsArray = GetAccessibleConnections(connectionCache2.ToArray(), AppRuntime.IsOffline);
                    connectionsArray = RightsService.GetAccessibleConnections(connectionsArray);
                    connectionsArray = FilterConnections(connectionsArray);
                }

                ResetConnections(false);
                connectionCache2.AddRange(connectionsArray);

                using (var pf = Profiler.Begin(Language.ProfilingRefreshMacros, true, ProfilerLevel.Normal))
                {
                    // Missing add-ons are checked against the final filtered cache, not the raw
                    // input array.
                    AddOnRegistry2.WarnMissingAddOns(connectionCache2.Items, false);
                }
            }
            finally
            {
                Connection.IsLoading = false;
            }
        }

        /// <summary>
        /// Guid.Empty is ignored; otherwise entries whose ID matches are removed from the cache.
        /// </summary>
        internal static void RemoveConnectionById(Guid connectionId)
        {
            if (connectionId == Guid.Empty)
                return;
            connectionCache2.RemoveWhere(c => c.ID == connectionId);
        }

        /// <summary>
        /// Returns true if at least one entry was removed; with dispose set, each removed entry is
        /// disposed too.
        /// </summary>
        internal static Boolean RemoveGroupChildren(Connection group, List<Connection> connections, Boolean dispose = false)
        {
            if (group == null || connections == null || connections.Count == 0) { return false; }

            // The trailing separator makes the prefix test match whole path segments: for group
            // "A/B" the path becomes "A/B/", so a child in "A/BC" is skipped while children in
            // "A/B" and "A/B/C" match.
            var groupPath = StringUtils.EnsureTraillingSlash(group.GroupMain);
            var removedAny = false;

            // Walking backwards means each Remove only shifts entries that have already been
            // visited.
            for (var index = connections.Count - 1; index > -1; index--)
            {
                var child = connections[index];
                // Entries already marked for deletion stay in the list.
                if (child.IntelligentCacheAction == IntelligentCacheAction.Delete) { continue; }
                if (!child.GroupMain.StartsWith(group.Group)) { continue; }
                if (!StringUtils.EnsureTraillingSlash(child.GroupMain).StartsWith(groupPath)) { continue; }

                var removed = connections.Remove(child);
                removedAny = true;
                if (dispose) { child.Dispose(); }
            }
            return removedAny;
        }

        /// <summary>
        /// Every call adds the entry to the cache; only register set to true also hands it to
        /// AppRuntime.
        /// </summary>
        private static void RegisterConnection(Connection connection, Boolean register)
        {
            connectionCache2.Add(connection);
            if (register) { AppRuntime.AddConnection(connection, null); }
        }

        /// <summary>
        /// A null or empty input, or a source without filters, returns the same array; otherwise a
        /// new array holds only entries that pass the source's filter test.
        /// </summary>
        private static Connection[] FilterConnections(Connection[] connections)
        {
            if (connections.IsNullOrEmpty()) { return connections; }
            if (!CurrentDataSource.Filters.HasFilters) { return connections; }

            return connections.Where(connection => CurrentDataSource.Filters.Test(connection)).ToArray();
        }
    }
}
