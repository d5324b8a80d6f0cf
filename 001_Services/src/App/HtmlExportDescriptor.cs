using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Local backup of the entries as an HTML page (readable without the program), written to a time-stamped
    /// file in the data source's folder under the backup folder; the newest files are kept.
    /// </summary>
    public class HtmlExportDescriptor : BackupDescriptor
    {
        /// <summary>Number of pages kept per data source.</summary>
        private const int KeptBackups = 10;

        /// <summary>
        /// Creates the descriptor with the default page options (no passwords).
        /// </summary>
        public HtmlExportDescriptor()
        {
            this.Options = new HtmlExportOptions();
        }

        /// <summary>Options of the page.</summary>
        public HtmlExportOptions Options { get; set; }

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
        /// Writes the entries to a new HTML page and removes the oldest ones past the kept number.
        /// </summary>
        public override bool QueueBackup(DataSourceBase dataSource, string connectionsXml, int entryCount, int itemCount, bool manualBackup)
        {
            Connection[] connections = connectionsXml == null ? null : ObjectSerializer.Deserialize<Connection[]>(connectionsXml);
            if (dataSource == null || connections == null)
            {
                return false;
            }
            return WriteBackupFile(dataSource, string.Empty, ".html", HtmlExporter.BuildHtmlDocument(connections.ToList(), dataSource.Name, this.Options), KeptBackups);
        }
    }
}
