using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;
using App;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.TransferData;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Xml data source
    /// </summary>
    [Serializable]
    public class XmlConnectionDataSource : DataSourceBase3
    {
        /// <summary>
        /// Size and write time recorded after the last XML parse, compared by IsCacheStale against
        /// the file on disk.
        /// </summary>
        private DateTime cacheFileLastWriteTime;
        private long cacheFileSize;
        private string fullFileName;
        /// <summary>
        /// Only armed when AutoRefresh is set. WriteConnections suspends it around this instance's
        /// own writes.
        /// </summary>
        private readonly FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
        private List<Connection> batchConnections = new List<Connection>();

        /// <summary>
        /// Overrides the default image for the sessions of the datasource
        /// </summary>
        public override bool AllowCustomImageDefaultValue => false;

        /// <summary>
        /// Indicates if the data source can lock its content with a master key
        /// </summary>
        public override bool AllowLock
        {
            get
            {
                // Locking is offered once either a master key or an unlock string is present.
                if (StringUtils.IsNullOrEmpty(MasterKey) == false)
                {
                    return true;
                }
                return StringUtils.IsNullOrEmpty(UnlockString) == false;
            }
        }

        /// <summary>
        /// Indicates whether the data source should automatically update itself if the underlying file is changed
        /// </summary>
        public bool AutoRefresh { get; set; }

        /// <summary>
        /// Gets the datasource type
        /// </summary>
        public override DataSourceType DataSourceType => DataSourceType.XML;

        /// <summary>
        /// Gets the usage of this data source
        /// </summary>
        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Connection;

        /// <summary>
        /// Gets if the datasource should go through the settings page
        /// </summary>
        [XmlIgnore]
        public override bool DefaultSettingsRequired => String.IsNullOrWhiteSpace(this.FileName);


        /// <summary>
        /// Gets or sets the filename (including the path) of the XML file used to store the session information
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the expanded path of the <see cref="FileName"/>.
        /// </summary>
        public string FullFileName
        {
            get
            {
                // Re-expanded on every read while FileName is set. With an empty FileName, the
                // last expanded path is returned, or null if none was ever computed.
                if (!String.IsNullOrEmpty(this.FileName))
                {
                    this.fullFileName = AppDirectories.GetFullPathSafe(this.FileName);
                }
                return this.fullFileName;
            }
        }

        /// <summary>
        /// Gets DashboardImageLarge
        /// </summary>
        public override ImageResource DashboardImageLarge => DataSourceImages.IconXmlWebpage128;

        /// <summary>
        /// Gets ImageLarge
        /// </summary>
        public override ImageResource ImageLarge => DataSourceImages.IconXmlWebpage;

        /// <summary>
        /// Gets ImageSmall
        /// </summary>
        public override ImageResource ImageSmall => DataSourceImages.IconXmlWebpage16;

        /// <summary>
        /// Gets if the database is up to date and compatible with the software
        /// </summary>
        public override bool IsUpgradeRequired => false;

        /// <summary>
        /// Gets the current offline mode.
        /// </summary>
        public override OfflineMode OfflineMode => OfflineMode.Online;

        /// <summary>
        /// Gets if the data source supports backup
        /// </summary>
        public override bool SupportBackup => true;

        /// <summary>
        /// Indicates if the data source implements the MasterKey property
        /// </summary>
        public override bool SupportMasterKey => true;

        /// <summary>
        /// Gets if the data source supports the Offline mode.
        /// </summary>
        public override bool SupportOfflineMode => false;

        /// <summary>
        /// Gets the name of the data source. This will be used when adding a new connection.
        /// </summary>
        public override string TypeName => "XML File";

        /// <summary>
        /// Gets or sets the connections kept while batch processing is activated.
        /// </summary>
        protected List<Connection> BatchConnections
        {
            get
            {
                return this.batchConnections;
            }
            set
            {
                this.batchConnections = value;
            }
        }

        /// <summary>
        /// Copy the property of this instance to another instance.
        /// </summary>
        /// <param name="datasourceBase">the other instance.</param>
        public override void CopyTo(DataSourceBase datasourceBase)
        {
            base.CopyTo(datasourceBase);
            var datasource = datasourceBase as XmlConnectionDataSource;
            if (datasource == null)
            {
                return;
            }

            datasource.FileName = this.FileName;
            datasource.AutoRefresh = this.AutoRefresh;
        }

        /// <summary>
        /// Signal that batch process of connection is started
        /// </summary>
        public override void LoadBatchConnections()
        {
            // The file is snapshotted only when batch mode is entered. A repeated call while
            // already batching keeps the pending edits.
            if (this.InBatchMode == false)
            {
                Connection[] conns = GetConnections();
                this.BatchConnections.Clear();
                this.BatchConnections.AddRange(conns);
            }

            base.LoadBatchConnections();
        }

        /// <summary>
        /// Deletes a connection from the datasource.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public override bool DeleteConnection(Connection connection)
        {
            List<Connection> conns;
            // In batch mode the edit stays in memory and WriteConnections returns true without
            // touching the file. Otherwise the file is read, changed and rewritten whole.
            if (this.InBatchMode)
            {
                conns = this.BatchConnections;
            }
            else
            {
                conns = new List<Connection>();
                Connection[] connections = GetConnections();
                if (ArrayUtils.IsNullOrEmpty(connections) == false)
                {
                    conns.AddRange(connections);
                }
            }

            DataSourceBase.RemoveConnection(conns, connection);
            return this.WriteConnections(conns);
        }

        /// <summary>
        /// Signal that batch process of connection is ended
        /// </summary>
        public override void FlushBatch()
        {
            // The base call runs first so InBatchMode reflects the batch ending. Only then does
            // WriteConnections actually write the accumulated list.
            base.FlushBatch();
            if (this.InBatchMode == false)
            {
                bool ret = this.WriteConnections(this.BatchConnections);
            }
        }

        #region Connection handling

        /// <summary>
        /// Gets all connections configured in the Datasource.
        /// </summary>
        /// <returns>
        /// Array of all connections configured in the Datasource.
        /// </returns>
        /// <collision>
        /// You can't call this method if a connection is in batch mode.
        /// </collision>
        public override Connection[] GetConnections()
        {
            using (Profiler.Begin("[XmlConnectionDataSource::GetConnections]", true, ProfilerLevel.Verbose))
            {
                // A missing file gives an empty result and starts no file monitoring.
                if (File.Exists(this.FullFileName) == false)
                {
                    return new Connection[0];
                }

                // Start Monitoring
                this.InitMonitoring(this.FullFileName);

                return ReadConnections();
            }
        }

        /// <summary>
        /// Gets the path of the file behind the data source.
        /// </summary>
        /// <returns></returns>
        public override string GetSourcePath()
        {
            return this.FullFileName;
        }

        /// <summary>
        /// Gets the settings with the XML datasource specific settings.
        /// </summary>
        /// <returns>Modified settings.</returns>
        public override DataSourceSettings GetSettings()
        {
            DataSourceSettings tmp = base.GetSettings();

            // Lower-cased so this comparison ignores case. A null path gives a null extension,
            // which leaves showCsv true.
            string extension = Path.GetExtension(this.FullFileName?.ToLower());
            // These three extensions are the imported, read-only formats. For them, local specific
            // settings are turned off and local favorites are disabled.
            bool showCsv = (extension == ".ps_daldevel_csv" ||
                            extension == ".ps_remotedesktopmanager_csv" ||
                            extension == ".ps_remotedesktopmanager") == false;

            tmp.AllowLocalSpecificSettings = showCsv;
            tmp.DisableLocalFavorites = showCsv == false;
            return tmp;
        }

        /// <summary>
        /// Creates the operation that copies the file of the datasource.
        /// </summary>
        /// <returns></returns>
        public override DataSourceBase.DataSourceCopyOperation CreateCopyOperation()
        {
            return new XmlFileCopyOperation(this);
        }

        /// <summary>
        /// Indicates if the datasource needs to be refreshed because a change occurred in the underlying source.
        /// </summary>
        /// <returns><b>True</b> if a refresh is required. <b>False</b> otherwise.</returns>
        public override bool IsCacheStale()
        {
            // A missing file or an unrecorded size counts as stale. Otherwise the cache is stale
            // when the size differs, or when the size matches but the write time differs. For
            // example, a cached 2048-byte file that is still 2048 bytes with a later timestamp is
            // stale. A zero-byte file is always stale, because 0 also means unset.
            if (File.Exists(this.FullFileName) == false)
            {
                return true;
            }

            if (this.cacheFileSize == 0)
            {
                // The cacheFileSize wasn't defined
                return true;
            }

            long size = FileUtils.GetFileSize(this.FullFileName);
            DateTime lastWriteTime = File.GetLastWriteTime(this.FullFileName);
            if (size == this.cacheFileSize)
            {
                return lastWriteTime != this.cacheFileLastWriteTime;
            }

            return true;
        }

        /// <summary>
        /// Creates the file of the data source if it doesn't exist.
        /// </summary>
        /// <returns><b>True</b> if the data source can be used. <b>False</b> otherwise.</returns>
        public override bool InitializeNewFile()
        {
            bool ret = base.InitializeNewFile();

            // A new file starts unlocked, with no master key and no prompt, and holds an empty
            // connection list.
            if (File.Exists(this.FullFileName) == false)
            {
                // If the file doesn't exists, there is no reason to show any message
                // If we are in powershell, we don't display the message

                bool dummy = PowerShellHost.IsPowerShell;
                this.PromptForMasterKeyPassword = false;
                this.MasterKey = StringUtils.EmptySecureString;

                bool dummyInt = WriteConnections(new List<Connection>());
                return true;
            }

            return ret;
        }

        /// <summary>
        /// Copy the datasource file to the application data folder.
        /// </summary>
        /// <returns><b>True</b> if the copy is done successfully else <b>False</b>.</returns>
        public override bool ImportFile()
        {
            // The copy goes to DataDirectory under the same file name. FileName switches to the
            // copy only after File.Copy succeeds. That call does not overwrite, so an existing
            // destination ends in false.
            string sourceFileFullName = Path.GetFullPath(PathNormalizer.Expand(this.FileName));
            string destFileFullName =
                Path.GetFullPath(
                    PathNormalizer.Expand(FileUtils.Combine(AppDirectories.DataDirectory, Path.GetFileName(sourceFileFullName))));

            if (DataSourceBase.IsDifferentPath(sourceFileFullName, destFileFullName) == false)
            {
                // Nothing to do, the directory are the sames.
                return false;
            }

            try
            {
                File.Copy(sourceFileFullName, destFileFullName);
                this.FileName = destFileFullName;
                return true;
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                return false;
            }
        }

        #region Connection handling specifics

        /// <summary>
        /// Saves multiple connections.
        /// </summary>
        /// <param name="connections">The connections.</param>
        /// <collision>
        /// You can't call this method if a connection is in batch mode.
        /// </collision>
        public override bool? SaveConnections(Connection[] connections)
        {
            // The file is replaced by exactly this set of connections. A null array throws from
            // the List constructor.
            var conns = new List<Connection>(connections);

            return WriteConnections(conns);
        }

        /// <summary>
        /// Saves a connection in the datasource.
        /// </summary>
        /// <param name="connection">The connection to save.</param>
        /// <collision>
        /// You can't call this method if a connection is in batch mode.
        /// </collision>
        public override bool? SaveConnection(Connection connection)
        {
            using (Profiler.Begin("[XmlConnectionDataSource::ConnectionSave]", true, ProfilerLevel.Verbose))
            {
                try
                {
                    return ConnectionSaveInternalDoWork(connection);
                }
                catch (IOException)
                {
                    // Only IOException, for example a file locked by another process, gets a
                    // prompt. Yes waits one second and retries once, and a second failure
                    // propagates. No rethrows the original exception.
                    if (Diagnostics2.Dialogs.AskYesNo(Messages.UnableToSaveLockedByAnotherProcess) == DialogResult.Yes)
                    {
                        Diagnostics2.Dialogs.Sleep(1000);
                        return ConnectionSaveInternalDoWork(connection);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Sets the default file name of the data source.
        /// </summary>
        public override void SetDefaultFileName()
        {
            base.SetDefaultFileName();

            this.FileName = Path.Combine(AppDirectories.DefaultSupportDirectory, "Sessions.xml");
        }

        /// <summary>
        /// Resets the offline mode.
        /// </summary>
        public override void ResetOfflineMode()
        {
            base.ResetOfflineMode();
            if (this.OfflineMode != OfflineMode.Online)
            {
                this.OfflineMode = OfflineMode.Online;
            }
        }

        /// <summary>
        /// Gets all connections configured the xml source.
        /// </summary>
        /// <returns>
        /// Array of all connections configured in the source.
        /// </returns>
        protected virtual Connection[] ReadConnections()
        {
            // The extension match here is case-sensitive. Only the XML branch records the cache
            // size and time, so the imported formats always look stale to IsCacheStale.
            string ext = Path.GetExtension(this.FullFileName);
            switch (ext)
            {
                case ".ps_daldevel_csv":
                case ".ps_remotedesktopmanager_csv":
                case ".ps_remotedesktopmanager":
                    return ReadCsvFile();

                default:
                    string xmlContent = FileUtils.ReadAllText(this.FullFileName);
                    return ParseConnections(xmlContent);
            }
        }

        /// <summary>
        /// Internal helper to save multiple connections
        /// </summary>
        /// <param name="connections">List of connections to save</param>
        /// <returns>true if save successfull</returns>
        protected virtual bool WriteConnections(List<Connection> connections)
        {
            if (this.InBatchMode)
            {
                // In batch mode, the file is written when the batch ends.
                return true;
            }

            // An empty list is not written while nothing has been loaded, so an absent or failed
            // load can't overwrite the file with nothing. Once loaded, an empty list is written
            // and clears the file.
            if (connections.Count == 0)
            {
                if (this.Loaded == false)
                {
                    // We are here becouse nothing is loaded
                    // We don't save a blank list
                    return false;
                }
            }

            // Check that the folder exists.
            string directoryName = Path.GetDirectoryName(this.FullFileName);
            // A bare file name has no directory part and skips the existence check.
            if (String.IsNullOrEmpty(directoryName) == false)
            {
                if (!Directory.Exists(directoryName))
                {
                    Diagnostics2.Dialogs.LogError(Messages.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + directoryName, false);
                    return false;
                }
            }

            string xmlToFile = CreateXmlContent(connections.ToArray());

            // Empty serialized content returns false and leaves the file untouched.
            if (string.IsNullOrEmpty(xmlToFile))
            {
                return false;
            }

            // The watcher is paused so this instance's own write doesn't trigger a refresh. The
            // finally block re-arms it even if the write throws.
            bool restartMonitoring = this.fileSystemWatcher.EnableRaisingEvents;
            if (restartMonitoring)
            {
                this.fileSystemWatcher.EnableRaisingEvents = false;
            }

            try
            {
                File.WriteAllText(this.FullFileName, xmlToFile);
            }
            finally
            {
                if (restartMonitoring)
                {
                    this.fileSystemWatcher.EnableRaisingEvents = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs on the UI thread. It casts the main window to BusyIndicator.
        /// </summary>
        private static void FileSystemWatcherOnChangedDelaiedImpl()
        {
            ((BusyIndicator)Diagnostics2.Dialogs.MainWindow).RefreshConnections(true);
        }

        /// <summary>
        /// Returns true when an existing connection was replaced, false when a new one was added,
        /// and null when the write failed. A null connection is only removed, never added.
        /// </summary>
        private bool? ConnectionSaveInternalDoWork(Connection connection)
        {
            List<Connection> conns;
            bool alreadyExists;
            bool ret;

            if (this.InBatchMode)
            {
                conns = this.BatchConnections;
            }
            else
            {
                conns = new List<Connection>();
                Connection[] connections = GetConnections();
                if (ArrayUtils.IsNullOrEmpty(connections) == false)
                {
                    conns.AddRange(connections);
                }
            }

            alreadyExists = DataSourceBase.RemoveConnection(conns, connection);
            if (connection != null)
            {
                conns.Add(connection);
            }

            ret = this.WriteConnections(conns);
            if (alreadyExists == false && ret)
            {
                return false;
            }

            if (alreadyExists && ret)
            {
                return true;
            }

            return null;
        }

        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs eventArgs)
        {
            // A watcher on a data source that is no longer current is switched off. It stays off
            // until InitMonitoring arms it again.
            if (ConnectionService2.CurrentDataSource != this)
            {
                this.fileSystemWatcher.EnableRaisingEvents = false;
                return;
            }

            // Watcher events arrive off the UI thread, so the refresh is marshalled to it.
            Dispatcher.RunOnUiThread(new Action(FileSystemWatcherOnChangedDelaiedImpl), false);
        }

        private Connection[] ReadCsvFile()
        {
            // The imported formats are always opened read-only.
            this.IsReadOnly = true;

            string ext = Path.GetExtension(this.FullFileName);
            switch (ext)
            {
                case ".ps_daldevel_csv":
                    return ConnectionFileReaderXml.Read(this.FullFileName);

                case ".ps_remotedesktopmanager_csv":
                    return ConnectionFileReaderCsv.Read(this.FullFileName);

                case ".ps_remotedesktopmanager":
                    return ConnectionFileReaderJson.Read(this.FullFileName);

                default:
                    return new Connection[0];
            }
        }

        private Connection[] ParseConnections(string xmlContent)
        {
            Connection[] result = this.GetConnectionsInternalFromContent(xmlContent);
            // Recorded right after parsing, from the file's state at that moment.
            this.cacheFileSize = FileUtils.GetFileSize(this.FullFileName);
            this.cacheFileLastWriteTime = File.GetLastWriteTime(this.FullFileName);
            return result;
        }

        private void InitMonitoring(string fileName)
        {
            // Start Monitoring if wanted.
            if (this.AutoRefresh && this.fileSystemWatcher.EnableRaisingEvents == false)
            {
                // initialize the file monitoring
                this.fileSystemWatcher.Filter = Path.GetFileName(fileName);
                this.fileSystemWatcher.Path = Path.GetDirectoryName(fileName);
                this.fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
                // Unsubscribing first keeps repeated setups from attaching the handler twice.
                this.fileSystemWatcher.Changed -= this.FileSystemWatcherOnChanged;
                this.fileSystemWatcher.Changed += this.FileSystemWatcherOnChanged;
                if (this.fileSystemWatcher.Path != null)
                {
                    // Events are enabled only when the watched directory exists.
                    this.fileSystemWatcher.EnableRaisingEvents = Directory.Exists(this.fileSystemWatcher.Path);
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Copy operation for the file of the <see cref="XmlConnectionDataSource"/>.
        /// </summary>
        public sealed class XmlFileCopyOperation : DataSourceBase.DataSourceCopyOperation
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="XmlFileCopyOperation"/> class.
            /// </summary>
            /// <param name="datasource">The source.</param>
            public XmlFileCopyOperation(DataSourceBase datasource)
                : base(datasource)
            {
                XmlConnectionDataSource xmlDatasource = Datasource as XmlConnectionDataSource;
                if (xmlDatasource == null)
                {
                    return;
                }

                // The destination is the directory part of CacheDirectory plus the data source's
                // file name. If either part is empty, Source and Destination stay unset and
                // Execute does nothing.
                string path = Path.GetDirectoryName(AppDirectories.CacheDirectory);
                string filename = Path.GetFileName(xmlDatasource.FileName);
                if (String.IsNullOrEmpty(path) || String.IsNullOrEmpty(filename))
                {
                    return;
                }

                this.Destination = Path.Combine(path, filename);

                this.Source = xmlDatasource.FileName;
            }

            /// <summary>
            /// Copies the file to its destination.
            /// </summary>
            public override void Execute()
            {
                base.Execute();

                if (this.Datasource == null)
                {
                    return;
                }

                if (String.IsNullOrEmpty(this.Source) || String.IsNullOrEmpty(this.Destination))
                {
                    return;
                }

                // The comparison is ordinal, so paths differing only in case are still copied.
                if (this.Source == this.Destination)
                {
                    return;
                }

                // When ConfirmOverwrite is set, choosing skip leaves both the file and FileName
                // unchanged. Without it, File.Copy does not overwrite and throws if the
                // destination exists.
                bool overwrite = false;
                if (ConfirmOverwrite)
                {
                    string message = String.Format(Messages.TheFileXAlreadyExistsInTheDestinationFolderWhatWillYouDoWithIt, Path.GetFileName(this.Source));

                    if (Diagnostics2.Dialogs.AskQuestion(null, message, Messages.OverwriteTheFile, Messages.SkipTheFile) == DialogResult.Yes)
                    {
                        overwrite = true;
                    }
                }

                if (!ConfirmOverwrite || overwrite)
                {
                    File.Copy(this.Source, this.Destination, overwrite);

                    XmlConnectionDataSource xmlDatasource = this.Datasource as XmlConnectionDataSource;
                    if (xmlDatasource == null)
                    {
                        return;
                    }

                    // After a successful copy, the data source points at the copied file.
                    xmlDatasource.FileName = this.Destination;
                }
            }
        }
    }
}
