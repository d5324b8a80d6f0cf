using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Local backup of the entries: each backup is the XML of the data source's entries, written to a time-stamped
    /// file in the data source's folder under the backup folder; the newest files are kept.
    /// </summary>
    public class FileExportDescriptor : BackupDescriptor
    {
        /// <summary>Number of backup files kept per data source.</summary>
        private const int KeptBackups = 10;

        /// <summary>Extension of the backup files.</summary>
        private const string Extension = ".rdm";

        /// <summary>Local backup.</summary>
        public override BackupConnectionType BackupConnectionType
        {
            get { return BackupConnectionType.Local; }
        }

        /// <summary>The backup folder.</summary>
        public override string CurrentLocation
        {
            get { return AppDirectories.CurrentEntryBackupFolder; }
        }

        /// <summary>Local backups always work.</summary>
        public override bool IsBackupSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Writes the entries to a new backup file and removes the oldest ones past the kept number.
        /// </summary>
        public override bool QueueBackup(DataSourceBase dataSource, string connectionsXml, int entryCount, int itemCount, bool manualBackup)
        {
            if (dataSource == null || connectionsXml == null)
            {
                return false;
            }
            return WriteBackupFile(dataSource, manualBackup ? "-manual" : string.Empty, Extension, connectionsXml, KeptBackups);
        }

        /// <summary>
        /// The entries of a backup file, named by <paramref name="connectionId"/> (its name, or its full path);
        /// null when it does not exist or cannot be read.
        /// </summary>
        public override Connection[] TryLoadConnections(string connectionId, string connectionType)
        {
            if (string.IsNullOrEmpty(connectionId))
            {
                return null;
            }
            string path = File.Exists(connectionId) ? connectionId : Directory.Exists(this.CurrentLocation)
                ? Directory.GetFiles(this.CurrentLocation, Path.GetFileName(connectionId), SearchOption.AllDirectories).FirstOrDefault()
                : null;
            if (!FileUtils.FileIsValid(path))
            {
                return null;
            }
            return ObjectSerializer.Deserialize(FileUtils.ReadAllText(path), typeof(Connection[]), false) as Connection[];
        }
    }
}
