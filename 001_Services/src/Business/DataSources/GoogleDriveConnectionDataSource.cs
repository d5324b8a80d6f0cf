/*
 * Keeps a list of connections as one serialized file on Google Drive, using a GoogleDriveClient
 * whose operations run asynchronously and report back through events. Each remote call (list,
 * download, upload, create directory) is started under a lock and wrapped in a PendingAction keyed
 * by the handle the client returns. WaitForActionsCompletion then polls until client_ReplyReceived
 * attaches the matching CommandReply. Connect must run first, because it creates the client and
 * waits for the server-connected event. Load, save and delete then resolve the slash-separated
 * Filename by walking folder listings level by level. The resolved file item and its parent folder
 * are cached in fields, and the canceled, connecting and connected flags, shared with the event
 * handlers, decide whether waits go on.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography;
using App;
using Daldevel.Protocols;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Serialized to XML with the other data source settings; only public read/write properties not
    /// marked XmlIgnore take part, so the private fields below are runtime state that is rebuilt
    /// after loading.
    /// </summary>
    [Serializable]
    [XmlSerializerAssemblyAttribute("Services.XmlSerializers")]
    public class GoogleDriveConnectionDataSource : DataSourceBase3
    {
        /// <summary>
        /// Set when a wait times out, an upload or download fails, or the server disconnects; it
        /// ends WaitForActionsCompletion loops early and makes the next Connect build a fresh
        /// client.
        /// </summary>
        private bool canceled;
        /// <summary>
        /// Null until Connect runs, and the load, save and delete paths call it without a null
        /// check, so Connect must come first.
        /// </summary>
        private GoogleDriveClient client;
        /// <summary>
        /// Together with connecting, keeps WaitForActionsCompletion polling; when both are false a
        /// pending wait exits at once without a result.
        /// </summary>
        private bool connected;
        private bool connecting;
        /// <summary>
        /// Null means no server event has arrived yet; Connect polls it, and the connected and
        /// disconnected handlers set it.
        /// </summary>
        private ConnectionResult connectionResult;
        /// <summary>
        /// Used with RemoveEmptyEntries, so leading, trailing or doubled slashes yield no empty
        /// folder names.
        /// </summary>
        private static readonly char[] Separators = {'/'};
        private Connection[] connections;
        /// <summary>
        /// Cached Drive item for Filename. While it has a value, save and delete resolve the parent
        /// with GetItemParent, which never creates folders, instead of GetParentItem.
        /// </summary>
        private CommandReply.DriveItem? googleDriveItem;
        /// <summary>
        /// Filled lazily on the first save or delete after googleDriveItem is known, and reused for
        /// every later upload.
        /// </summary>
        private CommandReply.DriveItem? googleDriveItemParent;
        /// <summary>
        /// Every access that adds or removes entries takes currentActionsLock, as does
        /// client_ReplyReceived while it assigns results.
        /// </summary>
        private readonly List<PendingAction> currentActions = new List<PendingAction>(); //store in progress actions
        private readonly object currentActionsLock = new object();

        public GoogleDriveConnectionDataSource()
        {
            // A GoogleDriveConnection always exists after construction, so Connect can read
            // RefreshToken without a null check.
            OfflineMode = OfflineMode.WorkOffline;
            GoogleDriveConnection = new GoogleDriveConnection();
        }

        [XmlIgnore]
        public override int DatabaseVersion
        {
            // Always 0 and the setter discards its value, so no schema version is tracked for this
            // source.
            get { return 0; }
            set { }
        }

        public override DataSourceType DataSourceType => DataSourceType.GoogleDrive;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.File;

        public string Filename { get; set; }

        public GoogleDriveConnection GoogleDriveConnection { get; set; }

        public override bool IsUpgradeRequired => false;

        [XmlIgnore]
        public string Password
        {
            get
            {
                // An empty stored value short-circuits to an empty password without calling the
                // decryptor.
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                return ApplicationHost.CryptoHelper.Decrypt(SafePassword, PasswordKey);
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }
                // Only SafePassword is serialized; Password is marked XmlIgnore and always goes
                // through the crypto helper with the same key.
                SafePassword = ApplicationHost.CryptoHelper.Encrypt(value, PasswordKey);
            }
        }

        /// <summary>
        /// The same key is used by both the getter and the setter of Password.
        /// </summary>
        private static string PasswordKey => "<password-encryption-key>";

        public string SafePassword { get; set; }

        public override bool SupportMasterKey => true;

        public override string TypeName => "DataSource_GoogleDriveConnectionFile";

        public string Username { get; set; }

        /// <summary>
        /// Copies only the persisted settings. The client, cached Drive items and flags stay with
        /// this instance. Password goes through the getter and the target's setter, so the copy
        /// re-encrypts it.
        /// </summary>
        public override void CopyTo(DataSourceBase dataSource)
        {
            base.CopyTo(dataSource);

            var ds = dataSource as GoogleDriveConnectionDataSource;
            if (ds == null)
            {
                return;
            }

            ds.Filename = Filename;
            ds.Username = Username;
            ds.Password = Password;
            ds.GoogleDriveConnection = GoogleDriveConnection.Copy();
        }

        /// <summary>
        /// Downloads the current list, drops every entry with the connection's ID and uploads the
        /// whole list again. Returns false when serialization yields nothing or no parent folder
        /// can be resolved, and throws DataSourceException when the upload fails.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            connections = LoadConnections();

            List<int> toRemove = new List<int>();

            var listConnections = connections.ToList();

            // Collects the list positions of entries whose ID matches the one being deleted.
            foreach (Connection c in listConnections)
            {
                int indexOf = -1;
                if (connection.ID == c.ID)
                {
                    indexOf = listConnections.IndexOf(c);
                }

                if (indexOf != -1)
                {
                    toRemove.Add(indexOf);
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                listConnections.RemoveAt(toRemove[i]);
            }

            var serialized = SerializeConnections(listConnections.ToArray());
            if (string.IsNullOrEmpty(serialized))
            {
                return false;
            }


            CommandReply.DriveItem? parent = null;

            // With no cached file item, GetParentItem walks the path and creates any missing
            // folders; otherwise the cached or freshly looked-up parent is used.
            if (!googleDriveItem.HasValue)
            {
                parent = GetParentItem(Filename);
            }
            else
            {
                if (!googleDriveItemParent.HasValue)
                {
                    googleDriveItemParent = GetItemParent();
                }
                parent = googleDriveItemParent;
            }

            if (!parent.HasValue)
            {
                return false;
            }

            PendingAction fileCreationAction;

            // The action is registered under the same lock that client_ReplyReceived takes, so a
            // reply arriving right after the call waits until the action is in the list and cannot
            // be missed.
            lock (currentActionsLock)
            {
                fileCreationAction = new PendingAction(client.UploadFile(Encoding.UTF8.GetBytes(serialized), GetFileName(Filename),
                    parent.Value.Id, TransferMode.Async));
                currentActions.Add(fileCreationAction);
            }

            PendingAction t = WaitForActionsCompletion(fileCreationAction);

            if (fileCreationAction.Result == null || fileCreationAction.Result.CompletionCode != CompletionCode.Success)
            {
                canceled = true;
                throw new DataSourceException();
            }

            // Re-resolves the item after upload so later loads read the new Id and Size instead of
            // stale cached values.
            googleDriveItem = GetItem(Filename);

            return true;
        }

        /// <summary>
        /// Throws when Filename is empty and returns an empty array when the file does not exist
        /// yet, so the first save creates it. Otherwise it downloads the file into a buffer sized
        /// from the item's reported Size and deserializes it as UTF-8 text.
        /// </summary>
        public override Connection[] LoadConnections()
        {
            if (string.IsNullOrEmpty(Filename))
            {
                canceled = true;
                throw new DataSourceException();
            }

            CommandReply.DriveItem? item = null;

            if (!googleDriveItem.HasValue)
            {
                item = GetItem(Filename);
                googleDriveItem = item;
            }
            else
            {
                item = googleDriveItem;
            }

            if (!item.HasValue)
            {
                return new Connection[0];
            }

            // The buffer length comes from the cached item's Size, which is why every upload
            // refreshes googleDriveItem.
            var byteMemory = new byte[item.Value.Size];

            PendingAction getFileAction;
            lock (currentActionsLock)
            {
                getFileAction = new PendingAction(client.DownloadFile(item.Value.Id, byteMemory));
                currentActions.Add(getFileAction);
            }

            PendingAction r = WaitForActionsCompletion(getFileAction);

            // Because && binds tighter than ||, this throws when there is no result, or when the
            // code is neither Success nor -10.
            if (getFileAction.Result == null || getFileAction.Result.CompletionCode != CompletionCode.Success &&
                ((int) getFileAction.Result.CompletionCode) != -10)
            {
                canceled = true;
                throw new DataSourceException();
            }

            // A -10 completion code yields an empty list instead of parsing the buffer.
            if (((int) getFileAction.Result.CompletionCode) == -10)
            {
                return new Connection[0];
            }

            // The parsed list is also kept in the connections field.
            connections = StringDeserializeConnections(Encoding.UTF8.GetString(byteMemory));
            return connections;
        }

        /// <summary>
        /// Builds and connects a client only when none exists or a previous operation was canceled;
        /// otherwise it returns true without checking the link. The refresh token comes from the
        /// saved settings, falls back to a console prompt using Username and Password, and an empty
        /// token throws. Event handlers are attached before client.Connect so the connected event
        /// cannot be missed.
        /// </summary>
        public override bool Connect()
        {
            Initialize();
            if (client == null || canceled)
            {
                // Clearing both ensures the wait loop below sees only the result of this new
                // attempt.
                canceled = false;
                connectionResult = null;
                client = new GoogleDriveClient
                {
                    Host = @"www.googleapis.com",
                    Auth_ClientId = @"<google-client-id>",
                    Auth_ClientSecret =  @"<google-client-secret>",
                    Auth_RefreshToken = GoogleDriveConnection.RefreshToken,
                    IsCommandReplyLogEnabled = GoogleDriveConnection.CommandReplyLogEnabled
                };

                if (string.IsNullOrEmpty(client.Auth_RefreshToken))
                {
                    client.Auth_RefreshToken = Diagnostics2.GoogleDriveConfigurationConsole.GetRefreshTokenUsingConsole(Username, Password);
                }

                if (string.IsNullOrEmpty(client.Auth_RefreshToken))
                {
                    throw new DataSourceException();
                }

                client.ReplyReceived += client_ReplyReceived;
                client.ServerConnected += client_ServerConnected;
                client.ServerAuthenticationRequired += client_ServerAuthenticationRequired;
                client.GetHostFingerprintSHA256 += client_GetHostFingerprintSHA256;
                client.HostKeyFingerprintSHA256 += client_HostKeyFingerprintSHA256;
                client.ServerDisconnected += client_ServerDisconnected;
                client.IdleWarning += client_IdleWarning;

                // Set before connecting so any WaitForActionsCompletion started meanwhile keeps
                // waiting.
                connecting = true;
                if (client.Connect() != CompletionCode.Success)
                {
                    canceled = true;
                    connecting = false;
                    return false;
                }

                // Polls every 100 ms and gives up after the counter exceeds 200, about 20 seconds:
                // 201 × 100 ms ≈ 20.1 s.
                int waitForConnectionCompletion = 0;
                while (connectionResult == null)
                {
                    Task.Delay(100).Wait();

                    waitForConnectionCompletion++;
                    if (waitForConnectionCompletion > 200)
                    {
                        canceled = true;
                        connecting = false;
                        connected = false;
                        return false;
                    }
                }
                // Success is true when set by client_ServerConnected and false when set by
                // client_ServerDisconnected.
                return connectionResult.Success;
            }
            return true;
        }

        /// <summary>
        /// Replaces any entries sharing the connection's ID and appends the new version at the end,
        /// so an edited connection moves to the last position. A null connection just re-uploads
        /// the current list. Returns true or false, or throws on upload failure; it never returns
        /// null.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            connections = LoadConnections();

            var listConnections = connections.ToList();

            if (connection != null)
            {
                // RemoveAll drops every entry with this ID, so duplicates collapse into the single
                // appended copy.
                var removed = listConnections.RemoveAll(item => item.ID == connection.ID);
                listConnections.Add(connection);
            }

            var serialized = SerializeConnections(listConnections.ToArray());
            if (string.IsNullOrEmpty(serialized))
            {
                return false;
            }


            CommandReply.DriveItem? parent = null;

            if (!googleDriveItem.HasValue)
            {
                parent = GetParentItem(Filename);
            }
            else
            {
                if (!googleDriveItemParent.HasValue)
                {
                    googleDriveItemParent = GetItemParent();
                }
                parent = googleDriveItemParent;
            }

            if (!parent.HasValue)
            {
                return false;
            }

            PendingAction fileCreationAction;

            lock (currentActionsLock)
            {
                fileCreationAction = new PendingAction(client.UploadFile(Encoding.UTF8.GetBytes(serialized), GetFileName(Filename),
                    parent.Value.Id, TransferMode.Async));
                currentActions.Add(fileCreationAction);
            }

            PendingAction t = WaitForActionsCompletion(fileCreationAction);

            // A failed upload marks the source canceled, so the next Connect rebuilds the client.
            if (fileCreationAction.Result == null || fileCreationAction.Result.CompletionCode != CompletionCode.Success)
            {
                canceled = true;
                throw new DataSourceException();
            }

            googleDriveItem = GetItem(Filename);
            return true;
        }

        /// <summary>
        /// Polls every 100 ms while the action is still in the list without a result, the client is
        /// connecting or connected, and nothing has canceled. After more than 300 polls (about 30
        /// s) it sets canceled and throws. It then removes the action under the lock and returns
        /// it. If the disconnect handler has cleared the list, it returns null.
        /// </summary>
        private PendingAction WaitForActionsCompletion(PendingAction actionToWaitFor)
        {
            if (actionToWaitFor == null)
            {
                return null;
            }

            int waitFor = 0;
            while (currentActions.Any(item => item.Id == actionToWaitFor.Id && item.Result == null) && (connecting || connected) && !canceled)
            {
                Task.Delay(100).Wait();
                waitFor++;

                if (waitFor > 300)
                {
                    canceled = true;
                    throw new DataSourceException();
                }
            }

            var actionRe = currentActions.FirstOrDefault(item => item.Id == actionToWaitFor.Id);

            lock (currentActionsLock)
            {
                currentActions.Remove(actionRe);
            }
            return actionRe;
        }

        /// <summary>
        /// Returns the text after the last slash, e.g. "Shared/RDM/conns.xml" gives "conns.xml". A
        /// trailing slash gives an empty name.
        /// </summary>
        private string GetFileName(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return fullPath;
            }

            var splittedPath = fullPath.Split('/');
            if (splittedPath == null || splittedPath.Length == 0)
            {
                return fullPath;
            }
            return splittedPath[splittedPath.Length - 1];
        }

        /// <summary>
        /// Drops the last segment: "Shared/RDM/conns.xml" gives "Shared/RDM", while "conns.xml" and
        /// "/conns.xml" both give an empty string.
        /// </summary>
        private string GetParentPath(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return fullPath;
            }

            var splittedPath = fullPath.Split('/');
            if (splittedPath == null || splittedPath.Length < 2)
            {
                return string.Empty;
            }

            Array.Resize(ref splittedPath, splittedPath.Length - 1);

            if (splittedPath.Length == 0)
            {
                return fullPath;
            }

            return string.Join(@"/", splittedPath);
        }

        /// <summary>
        /// Walks the path one segment per GetList call, matching the first entry whose FileName
        /// equals the segment exactly. It returns the first non-folder match at once, even if
        /// segments remain. It returns the last folder when every segment is a folder, and null
        /// when a listing fails or a name is missing. It never creates anything.
        /// </summary>
        private CommandReply.DriveItem? GetItem(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new DataSourceException();
            }

            var splittedPath = new List<string>();
            splittedPath.AddRange(fullPath.Split(Separators, StringSplitOptions.RemoveEmptyEntries));

            // The walk starts from an empty item; its default Id is what the first GetList call
            // receives.
            CommandReply.DriveItem currentItem = new CommandReply.DriveItem();

            foreach (var file in splittedPath)
            {
                PendingAction getDirOrFileAction;

                //GETLIST
                lock (currentActionsLock)
                {
                    getDirOrFileAction = new PendingAction(client.GetList(currentItem.Id, false));

                    currentActions.Add(getDirOrFileAction);
                }

                var getFileResult = WaitForActionsCompletion(getDirOrFileAction);

                if (getFileResult == null || getFileResult.Result == null || getFileResult.Result.Items == null)
                {
                    return null;
                }

                // DriveItem is a value type, so FirstOrDefault yields a default item on no match;
                // an empty Id is how "not found" is detected.
                var currentFile = getFileResult.Result.Items.FirstOrDefault(item => item.FileName == file);
                if (string.IsNullOrEmpty(currentFile.Id))
                {
                    return null;
                }

                if (currentFile.IsDirectory)
                {
                    currentItem = currentFile;
                }
                else
                {
                    return currentFile;
                }
            }
            return currentItem;
        }

        /// <summary>
        /// Resolves the folder that will hold the file, creating each missing folder and listing
        /// again to learn its Id. An empty parent path returns a default item, whose Id the upload
        /// then uses. Only a null path logs an error and throws; an empty string passes.
        /// </summary>
        private CommandReply.DriveItem? GetParentItem(string fullPath)
        {
            if (fullPath == null)
            {
                Diagnostics2.Dialogs.LogError(Messages.UnableToConnectToTheDataSourceThePathIsInvalid, false);
                throw new DataSourceException();
            }

            var splittedPath = new List<string>();
            var parentPath = StringUtils.NullToEmpty(GetParentPath(fullPath));
            splittedPath.AddRange(parentPath.Split(Separators, StringSplitOptions.RemoveEmptyEntries));

            // A file name without folders, such as "conns.xml", ends here.
            if (splittedPath.Count < 1)
            {
                return new CommandReply.DriveItem();
            }

            CommandReply.DriveItem currentItem = new CommandReply.DriveItem();

            foreach (var folderName in splittedPath)
            {
                PendingAction getDirOrFileAction;

                //GETLIST
                lock (currentActionsLock)
                {
                    getDirOrFileAction = new PendingAction(client.GetList(currentItem.Id, false));

                    currentActions.Add(getDirOrFileAction);
                }

                var getListResult = WaitForActionsCompletion(getDirOrFileAction);

                if (getListResult == null || getListResult.Result == null || getListResult.Result.Items == null ||
                    getListResult.Result.CompletionCode != CompletionCode.Success)
                {
                    return null;
                }

                var currentFolder = getListResult.Result.Items.FirstOrDefault(item => item.FileName == folderName);
                if (string.IsNullOrEmpty(currentFolder.Id))
                {
                    //CREATEDIR
                    lock (currentActionsLock)
                    {
                        // Even with the synchronous transfer mode, the reply still arrives through
                        // ReplyReceived, so it is waited for like the other actions.
                        getDirOrFileAction = new PendingAction(client.CreateDirectory(folderName, currentItem.Id, TransferMode.Sync));

                        currentActions.Add(getDirOrFileAction);
                    }

                    var createDirAction = WaitForActionsCompletion(getDirOrFileAction);

                    if (createDirAction == null || createDirAction.Result == null || createDirAction.Result.CompletionCode != CompletionCode.Success)
                    {
                        return null;
                    }


                    //GETLIST
                    lock (currentActionsLock)
                    {
                        // The create reply is not used for the new Id; the parent is listed again
                        // and the folder is found by name.
                        getDirOrFileAction = new PendingAction(client.GetList(currentItem.Id, false));

                        currentActions.Add(getDirOrFileAction);
                    }

                    var listAfterCreationResult = WaitForActionsCompletion(getDirOrFileAction);

                    if (listAfterCreationResult == null || listAfterCreationResult.Result == null ||
                        listAfterCreationResult.Result.Items == null ||
                        listAfterCreationResult.Result.CompletionCode != CompletionCode.Success)
                    {
                        return null;
                    }

                    currentItem =
                        listAfterCreationResult.Result.Items.FirstOrDefault(item => item.FileName == folderName);
                }
                else
                {
                    currentItem = currentFolder;
                }
            }
            return currentItem;
        }

        /// <summary>
        /// Trims and re-adds one trailing slash, which GetItem ignores because of
        /// RemoveEmptyEntries. "Shared/RDM/conns.xml" resolves "Shared/RDM/", and a top-level file
        /// resolves "/", which has no segments and returns a default item.
        /// </summary>
        private CommandReply.DriveItem? GetItemParent()
        {
            return GetItem(GetParentPath(Filename).TrimEnd('/') + @"/");
        }

        /// <summary>
        /// Under the lock, copies each queued reply onto the pending action with the same Id.
        /// Replies matching no pending action are skipped, and any non-success code is logged.
        /// </summary>
        private void client_ReplyReceived(object sender, EventArgs e)
        {
            lock (currentActionsLock)
            {
                foreach (var result in client.ReplyQueue)
                {
                    foreach (var actionExecuting in currentActions)
                    {
                        if (actionExecuting.Id == result.ActionId)
                        {
                            actionExecuting.Result = result;
                        }
                    }

                    if (result.CompletionCode != CompletionCode.Success)
                    {
                        Logger.Log($@"GoogleDrivetClient error:{result.CompletionCode}");
                    }
                }
            }
        }

        /// <summary>
        /// Releases Connect's wait loop with a successful result.
        /// </summary>
        private void client_ServerConnected(object sender, EventArgs e)
        {
            connected = true;
            connecting = false;
            connectionResult = new ConnectionResult { Success = true };
        }

        /// <summary>
        /// Marks everything canceled and clears both the reply queue and the pending list, so every
        /// waiter stops polling and gets null back.
        /// </summary>
        private void client_ServerDisconnected(object sender, EventArgs e)
        {
            connected = false;
            connecting = false;
            canceled = true;
            connectionResult = new ConnectionResult { Success = false };
            client.ClearReplyQueue();
            lock (currentActionsLock)
            {
                currentActions.Clear();
            }
        }

        /// <summary>
        /// Blocks on the dialog's task with .Result until it completes, then wraps the text for the
        /// client.
        /// </summary>
        private AuthorizationResponse client_GetHostFingerprintSHA256(object sender)
        {
            return FrameworkExtensions.ToSecureText(Diagnostics2.Dialogs.GetHostFingerprintAsync().Result);
        }

        private AuthorizationResponse client_HostKeyFingerprintSHA256(object sender)
        {
            return FrameworkExtensions.ToSecureText(Diagnostics2.Dialogs.GetHostKeyFingerprintAsync().Result);
        }

        private void client_IdleWarning(object sender, LogType logType, string message)
        {
            Logger.Log(logType + @" IDLEWARNING: " + message);
        }

        /// <summary>
        /// Passes the server's authentication challenge and code straight to a dialog and returns
        /// its response.
        /// </summary>
        private SshServerAuthenticationResponse client_ServerAuthenticationRequired(object sender, SshServerAuthenticationCode result, string code)
        {
            return Diagnostics2.Dialogs.ShowServerAuthentication(result, code);
        }

        public override ImageResource DashboardImageLarge => DataSourceImages.google_drive_dashboard_32;

        public override ImageResource ImageLarge => DataSourceImages.google_drive_32;

        public override ImageResource ImageSmall => DataSourceImages.google_drive_16;

        /// <summary>
        /// Has no body; Connect calls it before building the client.
        /// </summary>
        public void Initialize() { }

        /// <summary>
        /// A null instance means no connection event yet; Success carries the outcome of the last
        /// one.
        /// </summary>
        private sealed class ConnectionResult
        {
            public bool Success { get; set; }
        }

        /// <summary>
        /// Id is the handle returned when the client call is started, and a null Result means the
        /// reply has not arrived.
        /// </summary>
        private sealed class PendingAction
        {
            public PendingAction(IntPtr id)
            {
                Id = id;
            }

            public IntPtr Id { get; private set; }

            public CommandReply Result { get; set; }
        }
    }
}
