/*
 * Keeps the whole connection list as one serialized file on an SFTP server. Connect builds a new
 * SftpClient from the FtpConnection settings, starts an asynchronous connect and blocks until the
 * OnConnect handler signals. GetConnections, SaveConnection and DeleteConnection also block, on
 * AutoResetEvents that ClientOnOnTransfer sets when the client reports a download, directory,
 * create-directory or upload result. The event handlers and the waiting methods share state
 * through fields: the downloaded bytes, the save flag and the exists/prompt flags. Connect has to
 * run first, because it creates the client that every other call uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using App;
using Daldevel.Cloud;
using Daldevel.NativeHelper;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Resources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Public read-write properties are persisted through XML serialization, and members marked
    /// XmlIgnore are left out.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Services.XmlSerializers")]
    public class SFTPConnectionDataSource : DataSourceBase3
    {
        /// <summary>
        /// Set by ClientOnOnConnect, and Connect waits up to 60 seconds on it.
        /// </summary>
        private readonly AutoResetEvent connectionWaitHandle = new AutoResetEvent(false);
        private readonly AutoResetEvent createDirectoriesWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Set by ClientOnOnTransfer on directory results and on empty downloads, and
        /// CanOverwriteFile waits up to 5 seconds on it.
        /// </summary>
        private readonly AutoResetEvent getConnectionsWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Set when an upload result arrives, and SaveConnection and DeleteConnection reset it
        /// before uploading and then wait up to 5 seconds.
        /// </summary>
        private readonly AutoResetEvent saveConnectionsWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Becomes true only in the upload branch of ClientOnOnTransfer, and is cleared before each
        /// save so that the returned value reflects that save's upload.
        /// </summary>
        private bool canSaveConnection = false;
        private SftpClient client;

        private Connection[] connections;

        /// <summary>
        /// Filled by ClientOnOnTransfer with the remote file's bytes, and emptied again each time
        /// ConnectFTP builds a client.
        /// </summary>
        private byte[] downloadedItem;
        /// <summary>
        /// Set after the first download that returns no directory entries, and a later such
        /// download then sets prompt, which makes CanOverwriteFile return false.
        /// </summary>
        private bool exists;
        private bool isConnected;
        private bool prompt;

        public SFTPConnectionDataSource()
        {
            // FtpConnection must exist before Port is assigned, because the Port setter writes
            // through to it; swapping these two lines would throw a NullReferenceException.
            FtpConnection = new FtpConnection();
            Port = 22; //Default port SFTP
        }

        public override ImageResource DashboardImageLarge => ImageLoader.LoadImage(ImageKey.DashboardSFtpLarge);

        [XmlIgnore]
        public override int DatabaseVersion
        {
            // The version is fixed at 0, and assigned values are discarded.
            get { return 0; }
            set { }
        }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Classic;

        public override DataSourceType DataSourceType => DataSourceType.SFTP;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Savable;

        public string Filename { get; set; }

        public FtpConnection FtpConnection { get; set; }

        public override ImageResource ImageLarge => ImageLoader.LoadImage(ImageKey.DataSourceSFtpLarge);
        public override ImageResource ImageSmall => ImageLoader.LoadImage(ImageKey.DataSourceSFtpSmall);

        public override bool IsUpgradeRequired => false;

        [XmlIgnore]
        public string Password
        {
            get
            {
                // SafePassword holds the encrypted form, and reading decrypts it with the class
                // key; an empty stored value returns an empty string without calling the cipher.
                return string.IsNullOrEmpty(SafePassword) ? string.Empty : StringCipher.Decrypt(SafePassword, GetKey());
            }
            set
            {
                // Null or empty input is stored as an empty string, so the getter short-circuits
                // instead of decrypting.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }
                SafePassword = StringCipher.Encrypt(value, GetKey());
            }
        }

        public string Path { get; set; }
        /// <summary>
        /// Has no backing field of its own; it reads and writes FtpConnection.Port.
        /// </summary>
        public int Port
        {
            get { return FtpConnection.Port; }
            set { FtpConnection.Port = value; }
        }

        public string SafePassword { get; set; }

        public override bool SupportMasterKey => true;

        public override string TypeName => LabelSource.DataSource.ClassicSFTP;

        public int Verbose { get; set; }

        public override void CopyTo(DataSourceBase copy)
        {
            // The base fields are copied even when the target is not an SFTP source; the method
            // then returns before the SFTP-specific fields.
            base.CopyTo(copy);
            var ftp = copy as SFTPConnectionDataSource;
            if (ftp == null)
            {
                return;
            }

            ftp.Filename = Filename;
            ftp.Path = Path;
            // Goes through the Password property, so the copy gets a freshly encrypted
            // SafePassword under the same key.
            ftp.Password = Password;
            // Cloned so that the copy and the original do not share one FtpConnection instance.
            ftp.FtpConnection = FtpConnection.Clone();
        }

        /// <summary>
        /// Reloads the remote list, drops the entries whose ID equals the given connection's ID,
        /// then re-uploads the whole list and reports whether the upload completed.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            canSaveConnection = false;
            connections = GetConnections();

            var idsToBeRemove = new List<int>();
            var connectionsList = connections.ToList();

            foreach (var connection1 in connectionsList)
            {
                var idToBeRemove = -1;
                if (connection.ID == connection1.ID)
                {
                    idToBeRemove = connectionsList.IndexOf(connection1);
                }
                if (idToBeRemove != -1) idsToBeRemove.Add(idToBeRemove);
            }

            for (var i = 0; i < idsToBeRemove.Count; i++)
            {
                connectionsList.RemoveAt(idsToBeRemove[i]);
            }
            var ser = SerializeConnections(connectionsList.ToArray());
            var bytes = Encoding.UTF8.GetBytes(ser);

            // Reset clears any leftover signal, so the wait can only be ended by this upload's
            // result.
            saveConnectionsWaitHandle.Reset();
            var funcSave = client.PutItem(bytes, Filename);
            var wait = saveConnectionsWaitHandle.WaitOne(5000);

            // True only if the upload branch of ClientOnOnTransfer ran before this point; when the
            // 5-second wait times out, the result is normally false.
            return canSaveConnection;
        }


        /// <summary>
        /// Asks the server about Filename when the client is connected; the answer arrives through
        /// ClientOnOnTransfer, which sets getConnectionsWaitHandle. Returns true only if that
        /// signal comes within 5 seconds and prompt is not set. A thrown exception is logged and
        /// yields false.
        /// </summary>
        public bool CanOverwriteFile()
        {
            try
            {
                if (client.ConnectionState == ConnectionState.Connected)
                {
                    client.ExistsItem(Filename);
                }
            }
            catch (Exception ex)
            {
                Diagnostics2.DebugLogger.Debug("SFTP Client : " + ex, DebugLevel.Info);
                return false;
            }

            var wait = getConnectionsWaitHandle.WaitOne(5000);
            if (!prompt && wait)
            {
                return true;
            }
            return false;
        }

        public override Connection[] GetConnections()
        {
            // On success the downloaded bytes are decoded as UTF-8 and deserialized. Otherwise an
            // error is shown, the service is marked not ready, and the previously held array is
            // returned, which may be null.
            if (CanOverwriteFile())
            {
                var txt = Encoding.UTF8.GetString(downloadedItem);
                connections = DeserializeConnections(txt);
            }
            else
            {
                var dialogResult = Diagnostics2.Dialogs.LogError(LabelSource.FileAlreadyExist, false);
                ConnectionService2.IsReady = false;
            }
            return connections;
        }


        public override bool Connect()
        {
            // Cleared first so that a connect flag left from an earlier session cannot count as
            // success.
            isConnected = false;
            ConnectFTP(FtpConnection);
            var cc = client.ConnectAsync();

            // isConnected, not the wait result, decides the outcome; a failed or timed-out attempt
            // disconnects and returns false.
            var wait = connectionWaitHandle.WaitOne(60000);
            if (isConnected)
            {
                return true;
            }

            client.Disconnect();
            return false;
        }


        public override bool? SaveConnection(Connection connection)
        {
            if (connection != null)
            {
                // For FTP, SFTP and FTPS entries, the control-connection port is copied from Port
                // and passive mode is derived from Mode before the entry is stored.
                if (connection.ConnectionType == ConnectionType.FTP ||
                connection.ConnectionType == ConnectionType.SFTP ||
                connection.ConnectionType == ConnectionType.FTPS)
                {
                    connection.FTPControlConnectionPort = connection.Port;
                    connection.FTPPassiveMode = (connection.Mode == FtpMode.Passive);
                }
            }
            
            canSaveConnection = false;
            connections = GetConnections();

            // A null array from a failed load becomes an empty list, so serialization still runs.
            List<Connection> connectionsList = connections == null ? new List<Connection>() : connections.ToList();
            if (connection != null)
            {
                // With a null connection, the loaded list is written back unchanged.
                UpdateConnectionsList(connectionsList, connection);
            }

            var strConn = SerializeConnections(connectionsList.ToArray());
            var connectionsBytes = Encoding.UTF8.GetBytes(strConn);


            saveConnectionsWaitHandle.Reset();
            var funcSave = client.PutItem(connectionsBytes, Filename);
            var wait = saveConnectionsWaitHandle.WaitOne(5000);
            
            return canSaveConnection;
        }

        /// <summary>
        /// Used by the Password property for both encryption and decryption, so changing it leaves
        /// existing SafePassword values undecryptable.
        /// </summary>
        private const string Key = "prjefhja";

        private static string GetKey()
        {
            return Key;
        }

        private void ConnectFTP(FtpConnection ftp)
        {
            if (ftp == null)
            {
                return;
            }

            // Each call creates a fresh client and attaches the handlers to it, so handlers from
            // an earlier client do not receive this session's events.
            client = new SftpClient();
            downloadedItem = new byte[0];

            client.OnConnect += ClientOnOnConnect;
            client.OnTransfer += ClientOnOnTransfer;
            client.OnAuthenticationRequested += ClientOnOnAuthenticationRequested;

            // host & port
            client.Host = ftp.Host;
            client.Port = ftp.Port;

            client.User = ftp.UserName;
            // Uses the decrypted Password property, not SafePassword.
            client.Password = FrameworkExtensions.ToSecureText(Password);

            // OnLog is attached only when command/reply logging is on, and ClientOnOnLog
            // additionally requires a log path.
            if (ftp.CommandReplyLogEnabled)
            {
                client.VerboseLevel = (short)ftp.VerboseLevel;
                client.OnLog += ClientOnOnLog;
            }

            // SSH tunnelling fills the proxy fields with the SSH host, and the private key is
            // given either as content or as a file path.
            if (ftp.UseFtpOverSsh)
            {
                client.ProxyHost = ftp.FtpSshHost;
                client.ProxyUser = ftp.FtpSshUserName;

                var pass = FrameworkExtensions.ToSecureText(ftp.FtpSshPassword);
                client.ProxyPassword = pass;
                client.ProxyPort = ftp.FtpSshPort;
                client.ProxyType = ProxyType.SSH;
                var pk = ftp.GetPrivateKey();
                if (pk.PrivateKeyType == PrivateKeyType.Content)
                {
                    client.SshKeyData = pk.PrivateKeyData;
                }
                else if (pk.PrivateKeyType == PrivateKeyType.File)
                {
                    client.SshKeyPath = pk.PrivateKeyFileName;
                }

                var passphrase = pk.PrivateKeyPassPhrase;
                client.SshKeyPassword = FrameworkExtensions.ToSecureText(passphrase);

                //PROMPT PASSPHRASE IF NEEDED
                if (ftp.PrivateKeyPromptForPassPhrase)
                {
                    var result = string.Empty;
                    Diagnostics2.Dialogs.Invoke(() =>
                    {
                        result = Diagnostics2.Dialogs.ShowPasswordInput(LabelSource.FrmLoginPrivateKeyPassword_WizardTitle, null);                       
                    });
                    client.SshKeyPassword = FrameworkExtensions.ToSecureText(result);
                }
            }

            // Runs after the SSH block, so when both options are on, host, port, user and type are
            // overwritten; the password is overwritten only when the proxy password is not blank,
            // and the type only for the four listed proxy kinds.
            if (ftp.UseProxy)
            {
                client.ProxyHost = ftp.ProxyUrl;
                client.ProxyPort = ftp.ProxyPort;
                client.ProxyUser = ftp.ProxyUserName;
                if (!string.IsNullOrWhiteSpace(ftp.ProxyPassword))
                {
                    client.ProxyPassword = FrameworkExtensions.ToSecureText(ftp.ProxyPassword);
                }

                switch (ftp.ProxyType)
                {
                    case FtpProxyType.Http:
                        client.ProxyType = ProxyType.HTTP;
                        // A proxy port of 0 falls back to 80 here, and the same rule is applied to
                        // each of the SOCKS types below.
                        client.ProxyPort = ftp.ProxyPort == 0 ? 80 : ftp.ProxyPort;
                        break;
                    case FtpProxyType.Socks4:
                        client.ProxyType = ProxyType.SOCKS4;
                        client.ProxyPort = ftp.ProxyPort == 0 ? 80 : ftp.ProxyPort;
                        break;
                    case FtpProxyType.Socks4A:
                        client.ProxyType = ProxyType.SOCKS4A;
                        client.ProxyPort = ftp.ProxyPort == 0 ? 80 : ftp.ProxyPort;
                        break;
                    case FtpProxyType.Socks5:
                        client.ProxyType = ProxyType.SOCKS5;
                        client.ProxyPort = ftp.ProxyPort == 0 ? 80 : ftp.ProxyPort;
                        break;
                }
            }
        }


        /// <summary>    
        /// Always remove the item to avoid duplicate when we reinsert    
        /// </summary>    
        private void UpdateConnectionsList(List<Connection> lstConnect, Connection c)
        {
            var indexToDelete = -1;
            var indexToDeleteParent = -1;
            lstConnect.Remove(c);

            if (c.ConnectionType == ConnectionType.TempSession)
            {
                foreach (var connection1 in lstConnect)
                {
                    if (connection1.ConnectionType == ConnectionType.TempSession)
                    {
                        indexToDelete = lstConnect.IndexOf(connection1);
                    }
                }
            }
            if (indexToDelete != -1)
            {
                lstConnect.RemoveAt(indexToDelete);
            }
                 
            foreach (var connection in lstConnect)
            {
                if (connection.ID == c.ID)
                {
                	indexToDeleteParent = lstConnect.IndexOf(connection);
                }
            } 	
            	
            if (indexToDeleteParent != -1)
            {
                lstConnect.RemoveAt(indexToDeleteParent);
            }
            lstConnect.Add(c);
        }

        #region Ftp event

        private void ClientOnOnTransfer(object sender, EventArgs e)
        {
            // Only the first result returned by PrintResult is examined, and a zero handle means
            // there is nothing to handle.
            var args = client.PrintResult();

            if (args[0].ResultHandle == IntPtr.Zero) return;
            if (args[0].ResultType == ResultType.Download)
            {
                var fileItems = args[0].GetLastDirectoryInformation();
                // When the directory information has entries, the buffer is sized from the first
                // entry and the file is read into it. Otherwise a placeholder content is uploaded,
                // and the buffer stays empty.
                if (fileItems.Any())
                {
                    var size = fileItems[0].Size;
                    downloadedItem = new byte[size];
                    var func = client.GetItem(Filename, downloadedItem);
                }
                else
                {
                    downloadedItem = new byte[0];
                    var b = StringUtils.ToBytes(LabelSource.DataSource_RdcmanCast_EmptyFileContent);
                    var func = client.PutItem(b, Filename);
                    var wait = getConnectionsWaitHandle.Set();
                    // The first empty result only marks exists; any later one also sets prompt,
                    // which makes CanOverwriteFile return false.
                    if (exists)
                    {
                        prompt = true;
                        var wait2 = getConnectionsWaitHandle.Set();
                    }
                    exists = true;
                }
            }
            else if (args[0].ResultType == ResultType.CreateDirectory)
            {
                var wait = createDirectoriesWaitHandle.Set();
            }
            else if (args[0].ResultType == ResultType.Upload)
            {
                // The flag is set before the handle is released, so the waiting save sees true as
                // soon as it wakes.
                canSaveConnection = true;
                var wait = saveConnectionsWaitHandle.Set();
            }
            else if (args[0].ResultType == ResultType.Directory)
            {
                var wait = getConnectionsWaitHandle.Set();
            }
        }

        private void ClientOnOnConnect(object sender, EventArgs e)
        {
            // Set before signalling, so Connect reads true as soon as its wait ends.
            isConnected = true;
            var wait = connectionWaitHandle.Set();
        }

        private void ClientOnOnLog(object sender, LogType logType, string value)
        {
            // Nothing is written unless logging is enabled and a log path is configured.
            if (!FtpConnection.CommandReplyLogEnabled ||
                string.IsNullOrEmpty(FtpConnection.LogPath))
            {
                return;
            }

            var sb = "Date : " + DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToLongTimeString() + " : " +
                     value;
            Logger.WriteAllLine(FtpConnection.LogPath, sb);
        }

        private SshServerAuthenticationResponse ClientOnOnAuthenticationRequested(object sender,
            SshServerAuthenticationCode code, string info)
        {
            // The server is allowed only when SshHelper accepts the presented fingerprint
            // information for the configured host; otherwise the connection is rejected.
            return SshHelper.VerifySshRemoteHostFingerprint(FtpConnection.Host, info) ? SshServerAuthenticationResponse.Allow : SshServerAuthenticationResponse.Reject;
        }

        #endregion Ftp event
    }
}
