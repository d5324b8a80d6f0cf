/*
 * Keeps a set of connections as one serialized file on a WebDAV server, through a single
 * FileDownloader session held in a field. Connect configures that session from the stored
 * settings, resolves the password (prompting when AlwaysAskForPassword is set) and starts the
 * download. LoadConnections waits for that download and deserializes its UTF-8 bytes.
 * SaveConnection and RemoveConnection each reload the list, change it in memory, serialize the
 * whole list and upload it through the same session, so they depend on the state Connect set up.
 * CopySettingsTo copies the connection settings onto another instance of this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Security;

using App;
using Daldevel.Protocols;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssembly("Services.XmlSerializers")]
    public class WebDavConnectionDataSource : App.DataSourceBase3
    {
        /// <summary>
        /// Holds the last list LoadConnections read. When a download fails it is returned
        /// unchanged, so it can be stale or null.
        /// </summary>
        Connection[] connections;
        WebDavConnectionDataSource webDavConnectionDataSource;

        /// <summary>
        /// One session shared by Connect (download), LoadConnections (wait and read) and the save
        /// and remove paths (upload). Being readonly, it lasts as long as the data source does.
        /// </summary>
        readonly App.FileDownloader webDavSession = new App.FileDownloader();
        
        public bool CommandReplyLogEnabled
        {
            get;
            set;
        }

        public override App.ImageResource DashboardImageLarge
        {
            get { return ImageLoader.LoadImage(ImageKey.SessionWebDavLarge); }
        }

        /// <summary>
        /// The version is fixed at 0 and the setter discards any value. XmlIgnore keeps it out of
        /// the serialized settings.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get { return 0; }
            set { }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.OnlineDrive; }
        }

        public override DataSourceCategoryDetail DataSourceCategoryDetail
        {
            get { return DataSourceCategoryDetail.None; }
        }

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.WebDav; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.Offline; }
        }

        public string Directory
        {
            get;
            set;
        }

        /// <summary>
        /// Resolved to the current user's desktop folder on every read and never stored.
        /// </summary>
        public string DownloadPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }
        }

        public string FileName
        {
            get;
            set;
        }

        public string Host
        {
            get;
            set;
        }

        public override App.ImageResource ImageLarge
        {
            get { return ImageLoader.LoadImage(ImageKey.SessionWebDavLarge); }
        }

        public override App.ImageResource ImageSmall
        {
            get { return ImageLoader.LoadImage(ImageKey.SessionWebDavSmall); }
        }

        public override bool IsUpgradeRequired
        {
            get { return false; }
        }

        public string KeyName
        {
            get;
            set;
        }

        public string LogPath
        {
            get;
            set;
        }

        public override OfflineMode OfflineMode
        {
            get { return OfflineMode.None; }
        }

        public string Password
        {
            get;
            set;
        }

        public int Port
        {
            get;
            set;
        }

        public override string TypeName
        {
            get { return StringTable.DecodeString(871680); }
        }

        public string Username
        {
            get;
            set;
        }

        public bool UseSsl
        {
            get;
            set;
        }

        public int VerboseLevel
        {
            get;
            set;
        }

        /// <summary>
        /// After the base copy, nothing more happens unless the target is also a
        /// WebDavConnectionDataSource.
        /// </summary>
        public override void CopySettingsTo(App.DataSourceBase dataSource)
        {
            base.CopySettingsTo(dataSource);

            webDavConnectionDataSource = dataSource as WebDavConnectionDataSource;
            if (webDavConnectionDataSource == null)
            {
                return;
            }

            webDavConnectionDataSource.Name = Name;
            webDavConnectionDataSource.Host = Host;
            webDavConnectionDataSource.UseSsl = UseSsl;
            webDavConnectionDataSource.Username = Username;
            // Only the target gets the default port: Port 0 is written as 80, and Port 8443 stays
            // 8443. This instance keeps its own 0.
            webDavConnectionDataSource.Port = Port == 0 ? 80 :Port;
            webDavConnectionDataSource.Password = Password;
            // The target's MasterKey is built from the plain Password, not from this instance's
            // MasterKey.
            webDavConnectionDataSource.MasterKey = (Password).ToSecureString();
            webDavConnectionDataSource.Directory = Directory;
            webDavConnectionDataSource.FileName = FileName;
            webDavConnectionDataSource.AlwaysAskForPassword = AlwaysAskForPassword;
            webDavConnectionDataSource.CommandReplyLogEnabled = CommandReplyLogEnabled;
            webDavConnectionDataSource.VerboseLevel = VerboseLevel;
            webDavConnectionDataSource.LogPath = LogPath;
        }

        /// <summary>
        /// Reloads from the server first, so the removal applies to the current remote list rather
        /// than a cached one. For each entry whose ID matches, it records the position returned by
        /// IndexOf.
        /// </summary>
        public override bool RemoveConnection(Connection connection)
        {
            connections = LoadConnections();
            var indexFind = new List<int>();

            var c = connections.ToList();
            foreach (var currentConnection in c)
            {
                var index = -1;
                if (connection.ID == currentConnection.ID)
                {
                    index = c.IndexOf(currentConnection);
                }
                if (index != -1)
                {
                    indexFind.Add(index);
                }
            }

            // Removes from the highest recorded index down, so each removal leaves the positions
            // still to be removed unchanged. For example, with matches at 1 and 3, index 3 goes
            // first and then index 1.
            for (var j = indexFind.Count - 1; j >= 0; j--)
            {
                c.RemoveAt(indexFind[j]);
            }

            // The remaining list is serialized in full and uploaded, replacing the remote file.
            // The result is the upload's success flag.
            var json = base.SerializeConnections(c.ToArray());
            var rawData = Encoding.UTF8.GetBytes(json);

            if (webDavSession.Upload(rawData))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Waits for the download started by Connect. On success the bytes are decoded as UTF-8 and
        /// deserialized into the connections field. On failure it logs an error, marks
        /// ConnectionService2 as not ready and returns whatever the field held before.
        /// </summary>
        public override Connection[] LoadConnections()
        {
            if (webDavSession.WaitForCompletion())
            {
                var content = Encoding.UTF8.GetString(webDavSession.DownloadedItem);
                connections = base.DeserializeConnections(content);
            }
            else
            {
                Diagnostics2.Dialogs.LogError(StringTable.DecodeString(859636), false);
                ConnectionService2.IsReady = false;
            }
            return connections;
        }

        public override bool Connect()
        {
            webDavSession.FileName = FileName;
            // The remote path is Directory joined with FileName.
            webDavSession.RemoteDirectory = FileUtils.Combine(Directory, FileName);
            webDavSession.CommandReplyLogEnabled = CommandReplyLogEnabled;
            webDavSession.VerboseLevel = VerboseLevel;
            webDavSession.LogPath = LogPath;
            SecureString password = null;
            // When the user is prompted, the typed text also overwrites Password, so a later
            // CopySettingsTo passes it on.
            if (AlwaysAskForPassword)
            {
                var txt = Diagnostics2.Dialogs.PromptForPassword(StringTable.DecodeString(871693), null);
                Password = txt;
                password = txt.ToSecureString();
            }
            else
            {
                password = Password.ToSecureString();
            }
            // MasterKey receives the same secure string that is passed to Download.
            MasterKey = password;
            var code = webDavSession.Download(Host, Port, Username, password, UseSsl);
            // Any completion code other than Success counts as a failed connect.
            if (code == CompletionCode.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null loaded list becomes an empty one. A null connection uploads the list unchanged.
        /// The method returns true or false and never null.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            connections = LoadConnections();
            var listConnection = connections == null ? new List<Connection>() : connections.ToList();

            if (connection != null)
            {
                ReplaceConnection(listConnection, connection);
            }

            var json = base.SerializeConnections(listConnection.ToArray());
            var rawData = Encoding.UTF8.GetBytes(json);

            if (webDavSession.Upload(rawData))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes out the entry equal to connection. For web browser connections it then takes out a
        /// remaining web browser entry with the same ID, and after that any remaining entry with
        /// the same ID. Each pass removes at most one entry, the last match found. Finally it
        /// appends connection, so the saved or updated connection always ends up last in the list.
        /// </summary>
        private void ReplaceConnection(List<Connection> connectionList, Connection connection)
        {
            var webBrowserIndex = -1;
            var existingIndex = -1;
            connectionList.Remove(connection);
            if (connection.ConnectionType == ConnectionType.WebBrowser)
            {
                foreach (var current in connectionList)
                {
                    if (current.ConnectionType == ConnectionType.WebBrowser && current.ID == connection.ID)
                    {
                        webBrowserIndex = connectionList.IndexOf(current);
                    }
                }
            }
            if (webBrowserIndex != -1)
            {
                connectionList.RemoveAt(webBrowserIndex);
            }
            foreach (var current2 in connectionList)
            {
                if (current2.ID == connection.ID)
                {
                    existingIndex = connectionList.IndexOf(current2);
                }
            }
            if (existingIndex != -1)
            {
                connectionList.RemoveAt(existingIndex);
            }
            connectionList.Add(connection);
        }
    }
}
