/*
 * Runs the registered connection fixers, either as numbered upgrade steps over a whole data source
 * or over one connection and its direct children. A fixer's index in the list doubles as a data
 * version step. ApplyFixes runs the steps after the stored version and records each one on the
 * root connection. FixConnectionTree runs every fixer, clears the children's groups and saves once
 * if anything changed.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public static class ConnectionMaintenance
    {
        private static readonly List<ConnectionFix> _fixers = new List<ConnectionFix>

        {
            new ConnectionFix(),

            new LegacyDataFixer()
        };

        public static ConnectionFix[] Fixers
        {
            get { return _fixers.ToArray(); }
        }

        public static bool ApplyFixes(DataSourceBase dataSource, Connection connection, Connection[] connections)
        {
            if (!CurrentUser2.IsAdministrator)
            {
                return false;
            }

            if (!ConnectionService2.IsReady || AppRuntime.IsRestricted || dataSource.IsReadOnly)
            {
                return false;
            }

            // With two fixers, a current version of 0 proceeds because 1 < 2, while a version of 1
            // returns false because no later step exists.
            if (DataSourceManager.CurrentDataVersion + 1 >= _fixers.Count)
            {
                return false;
            }

            bool changed = false;

            int startIndex = 1;
            if (connection != null)
            {
                startIndex = connection.Root.DataVersion + 1;
            }

            Diagnostics2.Dialogs.ShowWaitProgress(string.Empty, delegate
            {
                for (int i = startIndex; i < _fixers.Count; i++)
                {
                    Diagnostics2.StatusBar.SetStatus(string.Empty, StringTable.DecodeString(975483) + i, null);

                    dataSource.BeginUpdate();
                    try
                    {
                        // Uses the array overload, and |= keeps the flag true once any step
                        // reports a change.
                        changed |= _fixers[i].Fix(connections);

                        if (connection != null)
                        {
                            // The version is stored after each step, so if a later step throws,
                            // the steps already done stay recorded.
                            connection.Root.DataVersion = i;
                            ConnectionService.Save(connection);
                        }
                    }
                    finally
                    {
                        dataSource.EndUpdate();
                    }
                }
            }, null);

            return changed;
        }

        public static void FixConnectionTree(DataSourceBase dataSource, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!Diagnostics2.SessionRecorder.CanEdit(connection))
            {
                return;
            }

            bool changed = ApplyFixers(connection);
            connection.Children.ForEach(delegate(Connection child)
            {
                // The non-short-circuit | makes both calls run for every child even once changed
                // is true; the root's own group is left alone.
                changed = ApplyFixers(child) | changed;
                changed = ClearGroup(child) | changed;
            });

            if (changed && dataSource != null)
            {
                AppRuntime.MarkModified(connection, dataSource);
                ConnectionService2.SaveConnection(dataSource, connection, null, ConnectionDataSourceDestination.Recent, true);
            }
        }

        private static bool ApplyFixers(Connection connection)
        {
            var result = false;

            foreach (var fixer in _fixers)
            {
                if (fixer.Fix(connection))
                {
                    result |= true;
                }
            }

            return result;
        }

        private static bool ClearGroup(Connection child)

        {
            if (child != null)
            {
                // A null group also differs from string.Empty, so it is set to empty and counted
                // as a change.
                if (child.Group != string.Empty)
                {
                    child.Group = string.Empty;
                    return true;
                }
            }

            return false;
        }
    }
}
