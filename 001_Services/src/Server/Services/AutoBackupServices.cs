/*
 * Routes backups of connection lists to the backup descriptor that matches the current data
 * source's backup connection type. It falls back to the no-backup descriptor when no data source
 * is set or no type matches. Automatic backups wait in a static queue, which keeps one entry per
 * data source, and are saved on the UI thread when a ten-second timer fires. Manual backups go
 * straight to the descriptor. The enabled, supported and read-only checks cascade, so each one
 * only counts when the one before it holds. Restore methods load connections from the current
 * descriptor and save them into the current data source, into a newly created SQLite data source,
 * or into a password-protected export file the user chooses.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System.Security;
using System.IO;
using System.Linq;
using System.Timers;
using System.Globalization;

namespace App
{
    public static class BackupService
    {
        /// <summary>
        /// Searched in insertion order by CurrentDescriptor and GetDescriptor, and the first
        /// descriptor whose BackupConnectionType matches wins.
        /// </summary>
        private static readonly List<BackupDescriptor> _knownBackupConnectionTypeDescriptors;
        /// <summary>
        /// Holds only automatic backups waiting for the timer; QueueManualBackup never adds to it.
        /// </summary>
        private static readonly List<PendingBackup> _manualBackupsInfos;
        /// <summary>
        /// Starts disabled. QueueBackup starts it and the Elapsed handler disables it again, so it
        /// fires once per batch of queued backups instead of repeating.
        /// </summary>
        private static readonly Timer _manualBackupQueueCheckTimer;
        private static FileExportDescriptor _fileExportBackupDescriptor;
        private static HtmlExportDescriptor _htmlExportBackupDescriptor;
        private static NullDescriptor _noBackupDescriptor;
        private static OnlineDescriptor _onlineBackupDescriptor;

        static BackupService()
        {
            _knownBackupConnectionTypeDescriptors = new List<BackupDescriptor>();
            _manualBackupsInfos = new List<PendingBackup>();
            _manualBackupQueueCheckTimer = new Timer();

            OnlineBackupDescriptor = new OnlineDescriptor();
            FileExportBackupDescriptor = new FileExportDescriptor();
            NoBackupDescriptor = new NullDescriptor();
            HtmlExportBackupDescriptor = new HtmlExportDescriptor();

            // The list holds the same instances the properties were just given, so lookups through
            // the list and through the properties return identical objects.
            _knownBackupConnectionTypeDescriptors.Add(OnlineBackupDescriptor);
            _knownBackupConnectionTypeDescriptors.Add(FileExportBackupDescriptor);
            _knownBackupConnectionTypeDescriptors.Add(NoBackupDescriptor);
            _knownBackupConnectionTypeDescriptors.Add(HtmlExportBackupDescriptor);

            _manualBackupQueueCheckTimer.Enabled = false;
            _manualBackupQueueCheckTimer.Elapsed += ManualBackupQueueCheckTimer_Elapsed;
            _manualBackupQueueCheckTimer.Interval = 10000d;
        }

        /// <summary>
        /// Snapshot of one backup request: connections already serialized to XML, and the data
        /// source's ID instead of the object, so the data source is looked up again when the backup
        /// is saved.
        /// </summary>
        private sealed class PendingBackup
        {
            public PendingBackup(string connections, DataSourceBase dataSource, int entryCount, int itemCount, bool manualBackup)
            {
                Connections = connections; 
                DataSourceID = dataSource.ID;
                ManualBackup = manualBackup;
                EntryCount = entryCount;
                ItemCount = itemCount;
            }

            public string Connections { get; set; }
            public Guid DataSourceID { get; private set; }
            public int EntryCount { get; set; }
            public int ItemCount { get; set; }
            public bool ManualBackup { get; private set; }
        }

        /// <summary>
        /// Resolved again on every read from DataSourceManager.CurrentDataSource and never null: a
        /// data source whose type matches none of the four registered descriptors gets
        /// NoBackupDescriptor.
        /// </summary>
        public static BackupDescriptor CurrentDescriptor
        {
            get
            {
                if (DataSourceManager.CurrentDataSource == null)
                {
                    return NoBackupDescriptor;
                }
                else
                {
                    foreach (var descriptor in _knownBackupConnectionTypeDescriptors)
                    {
                        if (DataSourceManager.CurrentDataSource.BackupConnectionType == descriptor.BackupConnectionType)
                        {
                            return descriptor;
                        }
                    }
                    return NoBackupDescriptor;
                }
            }
        }
        
        /// <summary>
        /// Returns an empty string while backups are disabled, even if the descriptor itself
        /// reports a location.
        /// </summary>
        public static string CurrentLocation
        {
            get
            {
                if (!IsBackupEnabled)
                    return string.Empty;

                return CurrentDescriptor.CurrentLocation;
            }
        }

        /// <summary>
        /// The setter is public, but the registry list keeps the instance added in the static
        /// constructor, so assigning here does not change what CurrentDescriptor or GetDescriptor
        /// return.
        /// </summary>
        public static FileExportDescriptor FileExportBackupDescriptor
        {
            get
            {
                return _fileExportBackupDescriptor;
            }
            set
            {
                _fileExportBackupDescriptor = value;
            }
        }
        /// <summary>
        /// True only while automatic backups are waiting for the timer.
        /// </summary>
        public static bool HasPendingBackups
        {
            get
            {
                return _manualBackupsInfos.Count > 0;
            }
        }

        public static HtmlExportDescriptor HtmlExportBackupDescriptor
        {
            get
            {
                return _htmlExportBackupDescriptor;
            }
            private set
            {
                _htmlExportBackupDescriptor = value;
            }
        }

        public static bool IsBackupEnabled
        {
            get
            {
                if (HasDataSource)
                    return CurrentDescriptor.IsBackupEnabled;

                return false;
            }
        }

        public static bool IsBackupSupported
        {
            get
            {
                if (IsBackupEnabled)
                {
                    return CurrentDescriptor.IsBackupSupported;
                }

                return false;
            }
        }

        /// <summary>
        /// Reports read-only only when backups are supported; otherwise it is false, so
        /// IsAllowedToBackup is then decided by IsBackupEnabled alone.
        /// </summary>
        public static bool IsReadOnly
        {
            get
            {
                if (IsBackupSupported)
                {
                    return CurrentDescriptor.IsReadOnly;
                }

                return false;
            }
        }

        /// <summary>
        /// Delegates to the descriptor; with no current data source that is NoBackupDescriptor, so
        /// the answer comes from whatever it reports.
        /// </summary>
        public static bool HasDataSource
        {
            get
            {
                return CurrentDescriptor.HasDataSource;
            }
        }

        /// <summary>
        /// Gets the no backup descriptor.
        /// </summary>
        /// <value>
        /// The no backup descriptor.
        /// </value>
        public static NullDescriptor NoBackupDescriptor
        {
            get
            {
                return _noBackupDescriptor;
            }
            private set
            {
                _noBackupDescriptor = value;
            }
        }

        /// <summary>
        /// Gets the online backup descriptor.
        /// </summary>
        /// <value>
        /// The online backup descriptor.
        /// </value>
        public static OnlineDescriptor OnlineBackupDescriptor
        {
            get
            {
                return _onlineBackupDescriptor;
            }
            private set
            {
                _onlineBackupDescriptor = value;
            }
        }

        /// <summary>
        /// Merges automatic backups per data source: a queued automatic entry with the same ID is
        /// overwritten with the newest XML and counts, so only the latest connection set is saved
        /// when the timer fires. Nothing is queued when backups are disabled or the array is null
        /// or empty.
        /// </summary>
        public static void QueueBackup(DataSourceBase dataSource, Connection[] connections, int entryCount)
        {
            if (!IsBackupEnabled || ArrayUtils.IsNullOrEmpty(connections))
                return;

            // Keeps shortcut roots and non-shortcut connections and drops the other shortcuts;
            // ItemCount is counted after this filter, so 5 connections including 2 plain shortcuts
            // give ItemCount 3.
            connections = connections.Where(c => c.IsShortcutRoot || !c.IsShortcut).ToArray();

            var connectionsXml = ObjectSerializer.SerializeToXml(connections);
            bool found = false;
            foreach (PendingBackup info in _manualBackupsInfos)
            {
                // Only automatic entries are merged; the ManualBackup check leaves any manual
                // entry untouched.
                if (info.DataSourceID == dataSource.ID && !info.ManualBackup)
                {
                    found = true;
                    info.Connections = connectionsXml;
                    info.EntryCount = entryCount;
                    info.ItemCount = connections.Length;
                    break;
                }
            }

            if (!found)
            {
                _manualBackupsInfos.Add(new PendingBackup(connectionsXml, dataSource, entryCount, connections.Length, false));
            }

            _manualBackupQueueCheckTimer.Start();
        }

        /// <summary>
        /// Manual backups skip the queue and the timer and are handed to the descriptor
        /// immediately, so they are never merged with pending automatic ones.
        /// </summary>
        public static void QueueManualBackup(DataSourceBase dataSource, Connection[] connections, int entryCount)
        {
            if (!IsBackupEnabled || ArrayUtils.IsNullOrEmpty(connections))
                return;

            connections = connections.Where(c => c.IsShortcutRoot || !c.IsShortcut).ToArray();

            SavePendingBackup(new PendingBackup(ObjectSerializer.SerializeToXml(connections), dataSource, entryCount, connections.Length, true));
        }

        public static bool CanBackup()
        {
            return CurrentDescriptor.CanBackup();
        }

        /// <summary>
        /// Unlike CurrentDescriptor, an unknown type yields null here rather than
        /// NoBackupDescriptor.
        /// </summary>
        public static BackupDescriptor GetDescriptor(BackupConnectionType type)
        {
            foreach (var descriptor in _knownBackupConnectionTypeDescriptors)
            {
                if (descriptor.BackupConnectionType == type)
                {
                    return descriptor;
                }
            }

            return null;
        } 

        /// <summary>
        /// Saves every queued entry synchronously on the calling thread, in queue order, then
        /// empties the queue. The timer is left running, so a later tick finds nothing to save.
        /// </summary>
        public static void ProcessPendingBackups()
        {
            foreach (var info in _manualBackupsInfos)
            {
                SavePendingBackup(info);
            }
            _manualBackupsInfos.Clear();
        }

        /// <summary>
        /// Restores into the current data source and passes null as the connection type; returns
        /// false when not allowed or when the descriptor loads nothing.
        /// </summary>
        public static bool TryLoadConnections(string connectionID)
        {
            if (!IsAllowedToBackup())
                return false;

            Connection[] connections = CurrentDescriptor.TryLoadConnections(connectionID, null);
            if (connections == null)
                return false;

            ConnectionService2.SaveConnections(connections);
            return true;
        }

        /// <summary>
        /// Loads the connections first, so nothing is created when loading fails. It then creates a
        /// SQLite file in the default support directory, registers it in the options, makes it
        /// current and saves the connections into it.
        /// </summary>
        public static bool TryCreateDataSource(string connectionType, string connectionID, string dataSourceName)
        {
            if (!IsAllowedToBackup())
                return false;

            Connection[] connections = CurrentDescriptor.TryLoadConnections(connectionID, connectionType);
            if (connections == null)
                return false;

            SQLiteConnectionDataSource dataSource = new SQLiteConnectionDataSource()
            {
                Name = dataSourceName,
                Database = Path.Combine(AppDirectories.DefaultSupportDirectory, dataSourceName + StringTable.DecodeString(904532))
            };

            // On a name clash, the name is rebuilt from the data source name, the connection ID
            // left-padded with zeros to at least five characters ("42" becomes "00042") and the
            // same decoded suffix.
            if (File.Exists(dataSource.DatabasePathExpanded))
            {
                dataSourceName = string.Format(StringTable.DecodeString(941291), dataSourceName, connectionID.ToString(CultureInfo.InvariantCulture).PadLeft(5, '0'), StringTable.DecodeString(904532));

                dataSource.Database = Path.Combine(AppDirectories.DefaultSupportDirectory, dataSourceName);
            }

            // Falls back to GUID-based file names until one does not exist yet.
            while (File.Exists(dataSource.DatabasePathExpanded))
            {
                dataSource.Database = Path.Combine(AppDirectories.DefaultSupportDirectory, string.Format(StringTable.DecodeString(877492), Guid.NewGuid(), StringTable.DecodeString(904532)));
            }

            // Initialized before it is added to the option list and the options are saved.
            dataSource.Initialize();
            OptionManager.CurrentOption.DataSourceList.Add(dataSource);
            OptionManager.SaveOptions(false);

            Diagnostics2.Dialogs.RefreshTree();

            // Looked up again by ID in ConnectionService2.DataSources. If it is missing, false is
            // returned although the data source was already added and the options saved.
            DataSourceBase testBackupDataSource = ConnectionService2.DataSources.FirstOrDefault(d => d.ID == dataSource.ID);
            if (testBackupDataSource == null)
                return false;

            ConnectionService2.CurrentDataSource = testBackupDataSource;

            ConnectionService2.SaveConnections(connections);
            return true;
        }

        /// <summary>
        /// Does not call IsAllowedToBackup, unlike the other restore methods; it exports the loaded
        /// connections with the given password to a file the user picks.
        /// </summary>
        public static bool TryImportSecured(string connectionType, string connectionID, SecureString password)
        {
            Connection[] connections = CurrentDescriptor.TryLoadConnections(connectionID, connectionType);
            
            if (connections == null)
                return false;

            // The suggested file name is built from the zero-padded connection ID and the
            // application's file extension, then sanitized.
            string newStringEntry = string.Format(StringTable.DecodeString(941312), connectionID.ToString(CultureInfo.InvariantCulture).PadLeft(5, '0'), AppEnvironment.AppInfo.FileExtension);

            newStringEntry = AppDirectories.SanitizeFileName(newStringEntry);

            bool wasSuccessfull = false;
            // The result is read right after the dialog call returns, so true requires the
            // callback to have run with a non-empty path by then.
            Diagnostics2.Dialogs.ShowSaveFileDialog(AppEnvironment.AppInfo.ExportDialogTitle, newStringEntry, false, true, s =>
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        ConnectionFileIO.SaveConnectionsFile(s, connections, true, false, false, password, false);
                        wasSuccessfull = true;
                    }
                }, false);

            return wasSuccessfull;
        }

        private static bool IsAllowedToBackup()
        {
            if (!IsBackupEnabled)
                return false;

            if (IsReadOnly)
                return false;

            return true;
        }

        /// <summary>
        /// Re-resolves the data source by ID text at save time and uses whichever descriptor is
        /// current then. A failed save is only logged; the entry is not queued again.
        /// </summary>
        private static void SavePendingBackup(PendingBackup info)
        {
            if (!CurrentDescriptor.QueueBackup(DataSourceManager.FindDataSourceByIdText(info.DataSourceID.ToString()), info.Connections, info.EntryCount, info.ItemCount, info.ManualBackup))
                Diagnostics2.Dialogs.LogError(Messages.BackupFailed, false);
        }

        /// <summary>
        /// Disables the timer, then copies and clears the queue before dispatching, so entries
        /// queued after the copy wait for the next Start. The saves themselves run on the UI
        /// thread.
        /// </summary>
        private static void ManualBackupQueueCheckTimer_Elapsed(object sender, EventArgs e)
        {
            _manualBackupQueueCheckTimer.Enabled = false;

            PendingBackup[] manualBackupInfos = _manualBackupsInfos.ToArray();
            _manualBackupsInfos.Clear();

            Dispatcher.RunOnUiThread(() =>
            {
                foreach (var info in manualBackupInfos)
                {
                    SavePendingBackup(info);
                }
            }, false);
        }
    }
}
