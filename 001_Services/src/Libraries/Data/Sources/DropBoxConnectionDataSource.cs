/*
 * Keeps a list of connections in one file, either in a local folder (Local mode) or in the user's
 * Dropbox account (any other mode), and uses the base class's string serialization to read and
 * write it. GetConnections reads the file. In online mode it compares the server's modification
 * time with the last download and fetches the file into an entry cache folder only when the server
 * copy is newer. AddConnection, AddConnections and FlushBatch merge connections into the freshly
 * read list and hand the whole list to Save, which writes locally or writes a local copy and
 * uploads it. A failed upload parks the list in buffer until FlushBuffer, called from ResetState,
 * tries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;

using App;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Dropbox.Api;
    using Dropbox.Api.Files;

    /// <summary>
    /// XmlSerializerAssemblyAttribute points XmlSerializer at a pre-generated serializer assembly
    /// for this type.
    /// </summary>
    [XmlSerializerAssemblyAttribute("Services.XmlSerializers")]
    [Serializable]
    public class DropBoxConnectionDataSource : DataSourceBase3
    {
        /// <summary>
        /// String settings start empty rather than null, because path building and the
        /// IsNullOrEmpty checks below read them directly; the UserToken and UserSecret setters turn
        /// the empty input into empty Safe* fields.
        /// </summary>
        public DropBoxConnectionDataSource()
        {
            this.BatchConnections = new List<Connection>();
            this.Email = String.Empty;
            this.FileName = String.Empty;
            this.Directory = String.Empty;
            this.LocalPath = String.Empty;
            this.UserToken = String.Empty;
            this.UserSecret = String.Empty;
            AutoRefreshInterval = 300;
            UseCurrentDropBoxSession = true;
            ManualAuthentication = false;
            UseExpect100Continue = false;
            ForceSsl3 = false;
        }

        //This manage multiple upcasting
        public override void CopyTo(DataSourceBase data)
        {
            // The base copy runs first for shared fields; the Dropbox-specific fields are copied
            // only when the target is also a DropBoxConnectionDataSource. Password, UserSecret and
            // UserToken pass through the decrypting getters and re-encrypting setters.
            base.CopyTo(data);

            DropBoxConnectionDataSource source = data as DropBoxConnectionDataSource;

            if (source == null)
            {
                return;
            }

            source.FileName = this.FileName;
            source.Email = this.Email;
            source.AlwaysAskForPassword = this.AlwaysAskForPassword;
            source.AllowRetry = this.AllowRetry;
            source.Password = this.Password;
            source.Directory = this.Directory;
            source.UserSecret = this.UserSecret;
            source.UserToken = this.UserToken;
            source.UseCurrentDropBoxSession = this.UseCurrentDropBoxSession;
            source.Mode = this.Mode;
            source.LocalPath = this.LocalPath;
        }

        #region Services
        /// <summary>
        /// Requests a token with the app key held by DropboxHelper; an empty result counts as
        /// failure in RetriveUserTokenIfNeeded.
        /// </summary>
        public static string RequestUserToken()
        {
            return RequestAccessToken(DropboxHelper.AppKeyValue);
        }

        public static string RequestAccessToken(string appKey)
        {
            return Diagnostics2.Dialogs.RequestAccessToken(appKey);
        }

        /// <summary>
        /// Blocks on the async account lookup through .Result, so errors arrive wrapped in
        /// AggregateException. An empty token, a null account or any other error gives false. A
        /// WebException anywhere in the flattened chain rethrows instead, so a network failure does
        /// not read as an invalid token and prompt for a new one.
        /// </summary>
        public static bool IsTokenValid(string dropboxUserToken)
        {
            try
            {
                if (string.IsNullOrEmpty(dropboxUserToken))
                {
                    return false;
                }

                var account = DropboxHelper.CreateClient(dropboxUserToken).Users.GetCurrentAccountAsync().Result;

                if (account == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                List<Exception> exs = new List<Exception>();
                AggregateException aggregateException = e as AggregateException;

                if (aggregateException != null)
                {
                    // Flatten lifts nested aggregate exceptions so the WebException test below
                    // sees every inner exception.
                    exs.AddRange(aggregateException.Flatten().InnerExceptions);
                }
                else
                {
                    exs.Add(e);
                }

                foreach (var ex in exs)
                {
                    if (ex is System.Net.WebException)
                    {
                        bool isRetryable = Logger.IsRetryable(ex);
                        // A bare throw rethrows the caught exception e (the outer aggregate, when
                        // there is one) with its stack trace intact.
                        throw;
                    }
                }
                return false;
            }
        }

        #endregion


        /// <summary>
        /// Holds the last list whose upload failed; SaveBufferedToDropbox sets it and FlushBuffer
        /// consumes and clears it.
        /// </summary>
        private Connection[] buffer;

        /// <summary>
        /// Locking is allowed whenever a master key is set; without one, it is allowed only when
        /// UnlockString is non-empty.
        /// </summary>
        public override bool AllowLock
        {
            get
            {
                if (StringUtils.IsNullOrEmpty(this.MasterKey))
                {
                    return !StringUtils.IsNullOrEmpty(this.UnlockString);
                }

                return true;
            }
        }

        /// <summary>
        /// Show to display the user to be allowed to retry to enter his Dropbox id
        /// </summary>
        [DefaultValue(false)]
        public Boolean AllowRetry { get; set; }

        [DefaultValue("")]
        public String Directory { get; set; }

        [DefaultValue("")]
        public String Email { get; set; }

        [DefaultValue("")]
        public String FileName { get; set; }

        [DefaultValue(false)]
        public bool ForceSsl3 { get; set; }

        [DefaultValue("")]
        public String LocalPath { get; set; }

        [DefaultValue(DropboxMode.Online)]
        public DropboxMode Mode { get; set; }

        /// <summary>
        /// Not serialized; the value lives encrypted in SafePassword with the key from
        /// GetScramblePass. Empty maps to empty in both directions, so the cipher never runs on an
        /// empty value.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (String.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                else
                {
                    return StringCipher.Decrypt(SafePassword, GetScramblePass());
                }
            }

            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = StringCipher.Encrypt(value, GetScramblePass());
                }
            }
        }

        /// <summary>
        /// One key serves all three secret properties, so changing it leaves stored Safe* values
        /// undecryptable.
        /// </summary>
        private static string GetScramblePass()
        {
            return StringTable.DecodeString(33148);
        }

        /// <summary>
        /// The serialized, encrypted counterpart of Password.
        /// </summary>
        public string SafePassword { get; set; }

        /// <summary>
        /// Same pattern as Password, backed by SafeUserSecret.
        /// </summary>
        [XmlIgnore]
        public string UserSecret
        {
            get {

                if (String.IsNullOrEmpty(SafeUserSecret))
                {
                    return string.Empty;
                }

                return StringCipher.Decrypt(this.SafeUserSecret, GetScramblePass());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafeUserSecret = string.Empty;
                }
                else
                {
                    this.SafeUserSecret = StringCipher.Encrypt(value, GetScramblePass());
                }
            }
        }

        [DefaultValue("")]
        public String SafeUserSecret { get; set; }

        [DefaultValue("")]
        public String SafeUserToken { get; set; }

        /// <summary>
        /// Same pattern, backed by SafeUserToken; RetriveUserTokenIfNeeded writes a new token here
        /// and persists it through the options.
        /// </summary>
        [XmlIgnore]
        public string UserToken
        {
            get
            {

                if (String.IsNullOrEmpty(SafeUserToken))
                {
                    return String.Empty;
                }

                return StringCipher.Decrypt(this.SafeUserToken, GetScramblePass());

            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafeUserToken = string.Empty;
                }
                else
                {
                    this.SafeUserToken = StringCipher.Encrypt(value, GetScramblePass());
                }
            }
        }

        public override bool SupportMasterKey
        {
            get { return true; }
        }

        public override bool SupportOfflineMode
        {
            get { return true; }
        }

        public override string TypeName
        {
            get { return StringTable.DecodeString(33029); }
        }

        /// <summary>
        /// true if the datasource is using the current Dropbox login session
        /// </summary>
        [DefaultValue(true)]
        public Boolean UseCurrentDropBoxSession { get; set; }


        [DefaultValue(false)]
        public bool UseExpect100Continue { get; set; }

        public override DataSourceType DataSourceType
        {
            get
            {
                return DataSourceType.DropBox;
            }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get
            {
                return DataSourceUsage.File;
            }
        }

        public override Boolean IsUpgradeRequired
        {
            get { return false; }
        }

        public override ImageResource DashboardImageLarge
        {
            get { return DataSourceImages.DropboxDashboardLarge; }
        }

        public override ImageResource ImageLarge
        {
            get { return DataSourceImages.DropboxLarge; }
        }

        public override ImageResource ImageSmall
        {
            get { return DataSourceImages.DropboxSmall; }
        }

        /// <summary>
        /// Outside batching, LoadConnections refills this with the file's current content; inside
        /// batching, AddConnection appends to it until FlushBatch.
        /// </summary>
        private List<Connection> BatchConnections { get; set; }
        /// <summary>
        /// Outside batching mode, the stored file is read first so BatchConnections matches the
        /// file before the base load runs.
        /// </summary>
        public override Connection[] LoadConnections()
        {
            if (!this.IsBatchingMode)
            {
                Connection[] connectionList = this.GetConnections();
                this.BatchConnections.Clear();
                this.BatchConnections.AddRange(connectionList);
            }

            return base.LoadConnections();
        }

        /// <summary>
        /// The base clear runs first; emptying Password and Email afterwards makes the next access
        /// ask for them again.
        /// </summary>
        public override void ClearCredentials()
        {
            base.ClearCredentials();

            // force to reload user name and password
            Password = string.Empty;
            Email = string.Empty;
        }

        [DefaultValue(false)]
        public Boolean ManualAuthentication { get; set; }

        /// <summary>
        /// Membership uses RemoveConnection's matching rule: a match is removed from a copy and the
        /// counts are compared. For example, a copy of 3 items that holds a match drops to 2, and 2
        /// &lt; 3 gives true. Working on a copy leaves BatchConnections untouched.
        /// </summary>
        public override bool ContainsConnection(Connection connection)
        {
            List<Connection> connList;
            if (this.IsBatchingMode)
            {
                connList = this.BatchConnections;
            }
            else
            {
                connList = new List<Connection>();
                Connection[] currentConnectionList = this.GetConnections();
                if (!ArrayUtils.IsNullOrEmpty(currentConnectionList))
                {
                    connList.AddRange(currentConnectionList);
                }
            }

            List<Connection> probeList = new List<Connection>(connList);
            int countBefore = probeList.Count;
            DataSourceBase.RemoveConnection(probeList, connection);
            return probeList.Count < countBefore;
        }

        /// <summary>
        /// Once the base batch has ended and batching mode is off, AddConnections merges
        /// BatchConnections into the stored file, re-reading it first.
        /// </summary>
        public override void FlushBatch()
        {
            base.FlushBatch();

            if (!IsBatchingMode)
            {
                this.AddConnections(this.BatchConnections);
            }
        }

        /// <summary>
        /// Name and file name come from the string table after the base defaults.
        /// </summary>
        public override void SetDefaults()
        {
            base.SetDefaults();
            this.Name = StringTable.DecodeString(33029);
            this.FileName = StringTable.DecodeString(33117);
        }

        /// <summary>
        /// Resetting state also retries any upload still held in buffer.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            this.FlushBuffer();
        }

        /// <summary>
        /// Local mode path: LocalPath, then Directory with leading backslashes trimmed so Combine
        /// does not treat it as rooted, then FileName, with macros expanded. A missing file yields
        /// an empty array.
        /// </summary>
        public override Connection[] GetConnections()
        {
            if (Mode == DropboxMode.Local)
            {
                string filePath = FileUtils.Combine(this.LocalPath, this.Directory.TrimStart('\\'));
                filePath = FileUtils.Combine(filePath, this.FileName);
                filePath = PathNormalizer.ReplaceMacros(filePath);
                if (!File.Exists(filePath))
                {
                    return new Connection[0];
                }

                string data = FileUtils.ReadAllText(filePath);
                try
                {
                    return this.ParseConnections(data);
                }
                catch (Exception e)
                {
                    // Parse failures are logged; a deserialization failure also shows the raw
                    // content, then the exception propagates.
                    Logger.HandleError(e);

                    if (e is DeserializeConnectionFileException)
                    {
                        Diagnostics2.Dialogs.ShowError(Messages.UnableToDeserializeTheDropboxContentCrLfX + data, false);
                    }

                    throw;
                }
            }
            else
            {

                // Online mode needs internet access and fails fast without it.
                if (!Diagnostics2.CurrentUserScope.IsInternetAvailable)
                {
                    throw new Exception(Messages.InternetIsNotAvailable);
                }

                try
                {
                    // Makes sure the token is valid before creating the client; this may prompt
                    // the user and save options.
                    this.RetriveUserTokenIfNeeded();
                    DropboxClient client = DropboxHelper.CreateClient(UserToken);
                    // Builds a rooted Dropbox path with forward slashes, for example Directory
                    // "Backups\Team" and FileName "a.rdm" become "/Backups/Team/a.rdm"; an empty
                    // Directory gives "/a.rdm".
                    string filePathDropbox = Path.Combine(this.Directory, FileName).Replace("\\", "/");
                    if (!filePathDropbox.StartsWith("/"))
                    {
                        filePathDropbox = "/" + filePathDropbox;
                    }

                    // When the server copy is not newer than the last download, the cached copy is
                    // parsed without downloading.
                    DateTime? serverModifiedDate = this.GetLastServerModifiedDate(client, filePathDropbox);
                    if (!this.IsUserTokenDirty(serverModifiedDate))
                    {
                        return this.ReadCachedConnections(FileUtils.Combine(AppDirectories.GetEntryCacheFolder(this), this.FileName));
                    }

                    // Downloads the file, overwrites the cached copy and records the server time,
                    // so the next read can skip the download.
                    byte[] bytes = client.Files.DownloadAsync(filePathDropbox).Result.GetContentAsByteArrayAsync().Result;
                    File.WriteAllBytes(FileUtils.Combine(AppDirectories.GetEntryCacheFolder(this), this.FileName), bytes);

                    lastServerModifiedDate = serverModifiedDate;

                    return this.ReadCachedConnections(FileUtils.Combine(AppDirectories.GetEntryCacheFolder(this), this.FileName));
                }
                catch (Exception e)
                {
                    // An ApiException<GetMetadataError>, the error type of the metadata call,
                    // anywhere in the flattened chain yields an empty list, so a missing remote
                    // file reads as an empty data source. Any other error is logged and surfaces
                    // as MaintenanceException.
                    List<Exception> exceptions = new List<Exception>();
                    AggregateException aggregateException = e as AggregateException;

                    if (aggregateException != null)
                    {
                        exceptions.AddRange(aggregateException.Flatten().InnerExceptions);
                    }
                    else
                    {
                        exceptions.Add(e);
                    }

                    foreach (Exception exception in exceptions)
                    {
                        if (exception is ApiException<GetMetadataError>)
                        {
                            return new Connection[0];
                        }
                    }

                    Logger.HandleError(e);
                    throw new MaintenanceException();
                }
            }
        }

        /// <summary>
        /// Reads only the local copy that Save writes under CurrentEntryFolder; Dropbox is not
        /// contacted. The array is built inside the profiler scope, so the timing covers the read.
        /// </summary>
        public override IEnumerable<Connection> EnumerateConnections()
        {
            using (var profiler = Profiler.Begin("GetConnectionListAsync", true, ProfilerLevel.Verbose))
            {
                return ReadConnectionsFromFile();
            }
        }

        protected Connection[] ReadConnectionsFromFile()
        {
            var distantFile = FileUtils.ReadAllText(FileUtils.Combine(AppDirectories.CurrentEntryFolder, this.FileName));

            return base.GetConnectionList(distantFile);
        }

        /// <summary>
        /// The extension picks the reader. .rdm, .rdz and .json use their dedicated readers and
        /// mark the data source read-only; any other extension goes to the base parser and leaves
        /// IsReadOnly as it was.
        /// </summary>
        protected Connection[] ParseConnections(string data)
        {
            String ext = FileUtils.GetExtension(this.FileName);
            switch (ext)
            {
                case ".rdm":
                    {
                        this.IsReadOnly = true;
                        return ConnectionFileReaderXml.GetConnectionList(data);
                    }
                case ".rdz":
                    {
                        this.IsReadOnly = true;
                        return ConnectionFileReaderCsv.GetConnectionList(data);
                    }
                case ".json":
                    {
                        this.IsReadOnly = true;
                        return ConnectionFileReaderJson.GetConnectionList(data);
                    }
                default:
                    {
                        return base.GetConnectionList(data);
                    }
            }
        }

        /// <summary>
        /// Saving is the same as adding: any matching entry is replaced and the connection is
        /// appended.
        /// </summary>
        public override Boolean? SaveConnection(Connection conn)
        {
            return this.AddConnection(conn);
        }

        /// <summary>
        /// In batching mode the connection is only appended, so duplicates are resolved later when
        /// AddConnections runs at flush. Otherwise the current file is read, a matching entry
        /// removed, conn appended and the whole list saved. A null conn rewrites the list
        /// unchanged.
        /// </summary>
        public override Boolean? AddConnection(Connection conn)
        {

            if (this.IsBatchingMode)
            {
                this.BatchConnections.Add(conn);
                return true;
            }
            else
            {
                List<Connection> connList = new List<Connection>();
                Connection[] currentConnectionList = GetConnections();
                if (!ArrayUtils.IsNullOrEmpty(currentConnectionList))
                {
                    connList.AddRange(currentConnectionList);
                }

                if (conn != null)
                {
                    DataSourceBase.RemoveConnection(connList, conn);
                    connList.Add(conn);
                }

                return Save(connList, true);
            }
        }
        /// <summary>
        /// Merges a list into the file's current content in order, so a later entry replaces an
        /// earlier match. An empty list still re-saves the current content.
        /// </summary>
        public Boolean? AddConnections(List<Connection> connList)
        {
            List<Connection> connectionList = new List<Connection>();
            Connection[] currentConnectionList = this.GetConnections();
            if (!ArrayUtils.IsNullOrEmpty(currentConnectionList))
            {
                connectionList.AddRange(currentConnectionList);
            }

            if (connList.Count > 0)
            {
                foreach (Connection conn in connList)
                {
                    DataSourceBase.RemoveConnection(connectionList, conn);
                    connectionList.Add(conn);
                }
            }

            return Save(connectionList, true);
        }
        /// <summary>
        /// buffer is cleared before Save so a failing upload can buffer the list again through
        /// SaveBufferedToDropbox.
        /// </summary>
        public void FlushBuffer()
        {
            if (buffer == null)
            {
                return;
            }

            var cacheConnectionList = buffer.ToList();
            buffer = null;

            Save(cacheConnectionList, true);
        }

        /// <summary>
        /// Local mode uses the same path as GetConnections. The target directory must already
        /// exist, and an empty serialization returns false. Writing is tried up to five times with
        /// a 250 pause after each failure, then gives false.
        /// </summary>
        bool Save(List<Connection> connetionList, bool dirty)
        {
            if (this.Mode == DropboxMode.Local)
            {
                string filePath = FileUtils.Combine(this.LocalPath, this.Directory.TrimStart('\\'));
                filePath = FileUtils.Combine(filePath, this.FileName);
                filePath = PathNormalizer.ReplaceMacros(filePath);

                string dir = Path.GetDirectoryName(filePath);

                if (!String.IsNullOrEmpty(dir))
                {
                    if (!System.IO.Directory.Exists(dir))
                    {
                        Diagnostics2.Dialogs.LogError(Messages.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + dir, false);
                        return false;
                    }
                }

                string data = base.SaveToString(connetionList.ToArray());

                if (string.IsNullOrEmpty(data))
                {
                    return false;
                }


                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        File.WriteAllText(filePath, data);
                        return true;
                    }
                    catch (Exception)
                    {
                        Diagnostics2.Dialogs.Sleep(250);
                        continue;
                    }
                }
                return false;

            }
            else
            {
                try
                {
                    DataSourceBase.RemoveConnection(connetionList, null);
                    String connectionString = base.SaveToString(connetionList.ToArray());

                    if (string.IsNullOrEmpty(connectionString))
                    {
                        return false;
                    }
                    // The serialized list goes to a local copy first; that file is then streamed
                    // as the upload body, overwriting the remote file and stamped with the local
                    // time.
                    System.IO.File.WriteAllText(FileUtils.Combine(AppDirectories.CurrentEntryFolder, this.FileName), connectionString);

                    try
                    {
                        string filePathDropbox = Path.Combine(this.Directory, FileName).Replace("\\", "/");
                        if (!filePathDropbox.StartsWith("/"))
                        {
                            filePathDropbox = "/" + filePathDropbox;
                        }
                        using (var body = new FileStream(FileUtils.Combine(AppDirectories.CurrentEntryFolder, this.FileName), FileMode.Open))
                        {
                            DropboxHelper.CreateClient(UserToken).Files.UploadAsync(filePathDropbox, WriteMode.Overwrite.Instance, body: body, clientModified: DateTime.Now).Wait();
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger.IsRetryable(ex);
                    }

                    return this.SaveBufferedToDropbox(connetionList, true);
                }
                catch (Exception ex)
                {
                    Logger.IsRetryable(ex);

                    return this.SaveBufferedToDropbox(connetionList, dirty);
                }
            }
        }

        #region Private
        /// <summary>
        /// Blocks on the metadata call. It returns null when there is no metadata or the path is
        /// not a file, otherwise the server modification time. A missing path throws instead, which
        /// GetConnections handles.
        /// </summary>
        private DateTime? GetLastServerModifiedDate(DropboxClient client, String path)
        {
            Metadata metaData = client.Files.GetMetadataAsync(path, false, false, false).Result;
            if (metaData == null)
            {
                return null;
            }

            FileMetadata fileMetadata = metaData.AsFile;
            if (fileMetadata == null)
            {
                return null;
            }

            return fileMetadata.ServerModified;
        }

        /// <summary>
        /// A file whose extension matches the string table entry is parsed as text by the base
        /// parser. Other files are refused in a secondary application type; otherwise the data
        /// source becomes read-only and a file reader is chosen by extension, with an unknown
        /// extension giving an empty array.
        /// </summary>
        private Connection[] ReadCachedConnections(string path)
        {
            if (Path.GetExtension(this.FileName) == StringTable.DecodeString(33225))
            {
                return base.GetConnectionList(File.ReadAllText(path));
            }

            if (AppEnvironment.IsSecondaryApplicationType)
            {
                throw new Exception(StringTable.DecodeString(33234));
            }

            this.IsReadOnly = true;
            String ext = Path.GetExtension(this.FileName);
            switch (ext)
            {
                case ".rdm":
                    return ConnectionFileReaderXml.GetConnectionListFromFile(path);
                case ".rdz":
                    return ConnectionFileReaderCsv.GetConnectionListFromFile(path);
                case ".json":
                    return ConnectionFileReaderJson.GetConnectionListFromFile(path);
                default:
                    return new Connection[0];
            }
        }

        /// <summary>
        /// Decides whether to download: with no earlier download it returns true; with no server
        /// time it returns false and the cache is used; otherwise it returns true only when the
        /// server is newer. For example, last 10:00 and server 10:05 give true, while equal times
        /// give false.
        /// </summary>
        private bool IsUserTokenDirty(DateTime? b)
        {
            this.RetriveUserTokenIfNeeded();

            if (!this.lastServerModifiedDate.HasValue)
            {
                return true;
            }

            if (!b.HasValue)
            {
                return false;
            }

            return lastServerModifiedDate.Value < b.Value;
        }

        /// <summary>
        /// When dirty, keeps a copy for FlushBuffer; it returns dirty as the save result.
        /// </summary>
        private bool SaveBufferedToDropbox(List<Connection> connetionList, bool dirty)
        {
            if (dirty)
            {
                buffer = connetionList.ToArray();
            }
            return dirty;
        }

        /// <summary>
        /// Replaces the options entry with the same ID by this instance and saves the options, so a
        /// new token persists through SafeUserToken.
        /// </summary>
        private void UpdateDataSourceInOptions()
        {
            DataSourceBase current = OptionManager.CurrentOption.DataSourceList.FirstOrDefault(dataSource => dataSource.ID == this.ID);
            OptionManager.CurrentOption.DataSourceList.Remove(current);
            OptionManager.CurrentOption.DataSourceList.Add(this);
            OptionManager.SaveOptions(false);
        }

        /// <summary>
        /// Each call checks the token with a network request, and a WebException there propagates.
        /// An invalid token prompts for a new one; an empty answer throws DataSourceException.
        /// </summary>
        private void RetriveUserTokenIfNeeded()
        {
            if (IsTokenValid(this.UserToken))
            {
                return;
            }

            this.UserToken = RequestUserToken();
            if (string.IsNullOrEmpty(this.UserToken))
            {
                throw new DataSourceException();
            }

            this.UpdateDataSourceInOptions();
        }

        /// <summary>
        /// Private, so XmlSerializer does not persist it; each new instance downloads on its first
        /// online read.
        /// </summary>
        private DateTime? lastServerModifiedDate;
        #endregion
    }
}
