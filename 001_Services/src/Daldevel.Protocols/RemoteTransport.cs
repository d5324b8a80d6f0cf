using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.Protocols
{
    /// <summary>
    /// What a protocol client connects with.
    /// </summary>
    internal sealed class TransportSettings
    {
        public string Host;
        public int Port;
        public string User;
        public AuthorizationResponse Password;
        public bool UseSsl;
        public ProxyType ProxyType;
        public string ProxyHost;
        public int ProxyPort;
        public string ProxyUser;
        public AuthorizationResponse ProxyPassword;
        public string SshKeyData;
        public string SshKeyPath;
        public AuthorizationResponse SshKeyPassword;
        public Action<LogType, string> Log;
        public Func<SshServerAuthenticationCode, string, SshServerAuthenticationResponse> AuthenticateServer;

        /// <summary>The server settings as the program's FTP and SFTP sessions read them.</summary>
        public FtpConnection ToFtpConnection(int defaultPort)
        {
            FtpConnection connection = new FtpConnection
            {
                Host = this.Host,
                Port = this.Port > 0 ? this.Port : defaultPort,
                UserName = this.User,
                Anonymous = string.IsNullOrEmpty(this.User),
                Password = AuthorizationResponse.Reveal(this.Password),
                PrivateKeyData = this.SshKeyData,
                PrivateKeyFileName = this.SshKeyPath,
                PrivateKeyPassPhrase = AuthorizationResponse.Reveal(this.SshKeyPassword)
            };
            FtpProxyType proxyType;
            if (!string.IsNullOrEmpty(this.ProxyHost) && Enum.TryParse(this.ProxyType == ProxyType.Https ? "Http" : this.ProxyType.ToString(), out proxyType) && proxyType != FtpProxyType.None)
            {
                connection.UseProxy = true;
                connection.ProxyType = proxyType;
                connection.ProxyUrl = this.ProxyHost;
                connection.ProxyPort = this.ProxyPort;
                connection.ProxyUserName = this.ProxyUser ?? string.Empty;
                connection.ProxyPassword = AuthorizationResponse.Reveal(this.ProxyPassword) ?? string.Empty;
            }
            return connection;
        }

        /// <summary>
        /// Reports, as the program's FTP sessions do, that the server of <paramref name="connection"/> could not be reached
        /// or refused the login; returns the error to throw.
        /// </summary>
        public IOException Refused(FtpConnection connection)
        {
            string server = string.Format("{0}:{1}", connection.Host, connection.Port);
            AppHost.Dialogs.ShowWarning(Messages.UnableToConnectVerifyYourSettings + Environment.NewLine + server, false);
            return new IOException("Unable to connect or log in to " + server + ".");
        }
    }

    /// <summary>
    /// File operations on a remote server, done by the FTP or SFTP library.
    /// </summary>
    internal interface IRemoteTransport : IDisposable
    {
        bool IsConnected { get; }

        void Connect();

        void Disconnect();

        RemoteFileInfo Stat(string path);

        RemoteFileInfo[] List(string path);

        byte[] Read(string path);

        void Write(string path, byte[] data);

        void CreateDirectory(string path);
    }

    /// <summary>
    /// Runs a client's operations one after the other on a background thread, so that its calls return at once
    /// and report their end through events.
    /// </summary>
    internal sealed class OperationQueue : IDisposable
    {
        private readonly BlockingCollection<Action> operations = new BlockingCollection<Action>();
        private readonly Thread worker;
        private readonly Action<Exception> onError;

        public OperationQueue(string name, Action<Exception> onError)
        {
            this.onError = onError;
            this.worker = new Thread(this.Run) { IsBackground = true, Name = name };
            this.worker.Start();
        }

        public void Post(Action operation)
        {
            if (!this.operations.IsAddingCompleted)
            {
                this.operations.Add(operation);
            }
        }

        private void Run()
        {
            foreach (Action operation in this.operations.GetConsumingEnumerable())
            {
                try
                {
                    operation();
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    this.onError?.Invoke(ex);
                }
            }
        }

        public void Dispose()
        {
            this.operations.CompleteAdding();
        }
    }

    /// <summary>
    /// FTP and FTPS (explicit TLS, asked for when the server offers it) through the program's FTP sessions
    /// (<see cref="FtpConnector"/>), whose TLS certificate check is the program's own.
    /// </summary>
    internal sealed class FtpTransport : IRemoteTransport
    {
        private readonly TransportSettings settings;
        private Rebex.Net.Ftp ftp;

        public FtpTransport(TransportSettings settings)
        {
            this.settings = settings;
        }

        public bool IsConnected
        {
            get { return this.ftp != null && this.ftp.IsAuthenticated; }
        }

        public void Connect()
        {
            this.Disconnect();
            FtpConnection connection = this.settings.ToFtpConnection(21);
            connection.SecurityType = this.settings.UseSsl || OffersTls(connection) ? FtpSecurityType.Explicit : FtpSecurityType.None;
            this.settings.Log?.Invoke(LogType.Info, string.Format("Connecting to ftp{0}://{1}:{2}", connection.SecurityType == FtpSecurityType.None ? string.Empty : "s", connection.Host, connection.Port));
            this.ftp = FtpConnector.EnsureConnected(connection, null);
            if (!this.IsConnected)
            {
                throw this.settings.Refused(connection);
            }
            this.settings.Log?.Invoke(LogType.Info, "Connected.");
        }

        /// <summary>Whether the server lists AUTH TLS among its features (asked before logging in).</summary>
        private static bool OffersTls(FtpConnection connection)
        {
            if (connection.UseProxy)
            {
                return false;
            }
            try
            {
                using (TcpClient tcp = new TcpClient(connection.Host, connection.Port) { ReceiveTimeout = 10000 })
                using (StreamReader reader = new StreamReader(tcp.GetStream()))
                using (StreamWriter writer = new StreamWriter(tcp.GetStream()) { NewLine = "\r\n", AutoFlush = true })
                {
                    ReadReply(reader);
                    writer.WriteLine("FEAT");
                    bool tls = ReadReply(reader).Any(l => l.Trim().StartsWith("AUTH", StringComparison.OrdinalIgnoreCase) && l.IndexOf("TLS", StringComparison.OrdinalIgnoreCase) >= 0);
                    writer.WriteLine("QUIT");
                    return tls;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException)
            {
                return false;
            }
        }

        private static System.Collections.Generic.List<string> ReadReply(StreamReader reader)
        {
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            string line;
            do
            {
                line = reader.ReadLine() ?? throw new IOException("The server closed the connection.");
                lines.Add(line);
            }
            while (line.Length < 4 || line[3] != ' ' || !char.IsDigit(line[0]));
            return lines;
        }

        public void Disconnect()
        {
            if (this.ftp != null)
            {
                this.ftp.Dispose();
                this.ftp = null;
            }
        }

        public RemoteFileInfo Stat(string path)
        {
            if (!this.ftp.FileExists(path))
            {
                return null;
            }
            return new RemoteFileInfo { Name = Path.GetFileName(path), FullName = path, Size = this.ftp.GetFileLength(path), Modified = this.ftp.GetFileDateTime(path) };
        }

        public RemoteFileInfo[] List(string path)
        {
            return this.ftp.GetList(path).Select(i => new RemoteFileInfo { Name = i.Name, FullName = i.FullName, Size = i.Size, IsDirectory = i.Type == FluentFTP.FtpObjectType.Directory, Modified = i.Modified }).ToArray();
        }

        public byte[] Read(string path)
        {
            MemoryStream data = FtpConnector.DownloadFile(path, this.ftp);
            if (data == null)
            {
                throw new IOException("Download of " + path + " failed.");
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Downloaded {0} ({1} bytes).", path, data.Length));
            return data.ToArray();
        }

        public void Write(string path, byte[] data)
        {
            if (!FtpConnector.UploadFile(new MemoryStream(data ?? new byte[0]), path, this.ftp))
            {
                throw new IOException("Upload of " + path + " failed.");
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Uploaded {0} ({1} bytes).", path, data.Length));
        }

        public void CreateDirectory(string path)
        {
            this.ftp.CreateDirectory(path);
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }

    /// <summary>
    /// SFTP through the program's SFTP sessions (<see cref="SftpHelper"/>); the server's host key fingerprint goes to
    /// <see cref="TransportSettings.AuthenticateServer"/> before the login.
    /// </summary>
    internal sealed class SftpTransport : IRemoteTransport
    {
        private readonly TransportSettings settings;
        private Rebex.Net.Sftp sftp;

        public SftpTransport(TransportSettings settings)
        {
            this.settings = settings;
        }

        public bool IsConnected
        {
            get { return this.sftp != null && this.sftp.IsAuthenticated; }
        }

        public void Connect()
        {
            this.Disconnect();
            FtpConnection connection = this.settings.ToFtpConnection(22);
            this.settings.Log?.Invoke(LogType.Info, string.Format("Connecting to sftp://{0}:{1}", connection.Host, connection.Port));
            this.sftp = SftpHelper.EnsureConnected(connection, null, string.Empty, null, this.OnStateChanged, null, null);
            if (!this.IsConnected)
            {
                throw this.settings.Refused(connection);
            }
            this.settings.Log?.Invoke(LogType.Info, "Connected.");
        }

        private void OnStateChanged(object sender, Rebex.Net.SftpStateChangedEventArgs e)
        {
            Rebex.Net.Sftp session = (Rebex.Net.Sftp)sender;
            if (e.NewState != Rebex.Net.SftpState.Connected || this.settings.AuthenticateServer == null)
            {
                return;
            }
            SshServerAuthenticationResponse answer = this.settings.AuthenticateServer(SshServerAuthenticationCode.FingerprintNotFound, session.Fingerprint.ToString());
            if (answer != SshServerAuthenticationResponse.Allow && answer != SshServerAuthenticationResponse.KeyAcceptedOnce)
            {
                this.settings.Log?.Invoke(LogType.Error, "The server's host key was refused.");
                session.Disconnect();
            }
        }

        public void Disconnect()
        {
            if (this.sftp != null)
            {
                this.sftp.Dispose();
                this.sftp = null;
            }
        }

        public RemoteFileInfo Stat(string path)
        {
            if (!this.sftp.FileExists(path))
            {
                return null;
            }
            return new RemoteFileInfo { Name = Path.GetFileName(path), FullName = path, Size = this.sftp.GetFileLength(path), Modified = this.sftp.GetFileDateTime(path) };
        }

        public RemoteFileInfo[] List(string path)
        {
            return this.sftp.GetList(path).Select(f => new RemoteFileInfo { Name = f.Name, FullName = f.FullName, Size = f.Length, IsDirectory = f.IsDirectory, Modified = f.LastWriteTime }).ToArray();
        }

        public byte[] Read(string path)
        {
            MemoryStream data = SftpHelper.DownloadToMemory(path, this.sftp);
            if (data == null)
            {
                throw new IOException("Download of " + path + " failed.");
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Downloaded {0} ({1} bytes).", path, data.Length));
            return data.ToArray();
        }

        public void Write(string path, byte[] data)
        {
            if (!SftpHelper.UploadFromMemory(new MemoryStream(data ?? new byte[0]), path, this.sftp))
            {
                throw new IOException("Upload of " + path + " failed.");
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Uploaded {0} ({1} bytes).", path, data.Length));
        }

        public void CreateDirectory(string path)
        {
            this.sftp.CreateDirectory(path);
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }
}
