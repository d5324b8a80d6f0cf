// Stands in for Rebex.Net.Ftp of the Rebex FTP library (paid licence, not used): an FTP/FTPS session whose work is done
// by FluentFTP; the server certificate goes to the certificate verifier of the TLS parameters.
using System;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Threading.Tasks;
using Rebex.Security.Certificates;

namespace Rebex.Net
{
    /// <summary>
    /// An FTP session: connect, log in, then transfer files.
    /// </summary>
    public class Ftp : IDisposable
    {
        private FluentFTP.FtpClient client;
        private TlsParameters tlsParameters;
        private string serverName;
        private bool secureTransfers;
        private bool authenticated;
        private FtpState state = FtpState.Disconnected;

        /// <summary>Raised when a transfer ended, with the bytes it moved.</summary>
        public event FtpTransferProgressEventHandler TransferProgress;

        /// <summary>Raised when the session state changes.</summary>
        public event FtpStateChangedEventHandler StateChanged;

        /// <summary>Raised by transfers of several files (none are made by this session).</summary>
        public event FtpBatchTransferProgressEventHandler BatchTransferProgress;

        /// <summary>Raised when a transfer of several files meets a problem (none are made by this session).</summary>
        public event FtpBatchTransferProblemDetectedEventHandler BatchTransferProblemDetected;

        /// <summary>ASCII or binary transfers.</summary>
        public FtpTransferType TransferType { get; set; }

        /// <summary>Stream or zlib-compressed transfers (compression is not offered; files are sent as they are).</summary>
        public FtpTransferMode TransferMode { get; set; }

        /// <summary>True for passive data connections (the default).</summary>
        public bool Passive { get; set; } = true;

        /// <summary>Download speed limit in KB/s (0: none).</summary>
        public int MaxDownloadSpeed { get; set; }

        /// <summary>Upload speed limit in KB/s (0: none).</summary>
        public int MaxUploadSpeed { get; set; }

        /// <summary>Session options.</summary>
        public FtpOptions Options { get; set; }

        /// <summary>Timeout of the connection and of the replies, in milliseconds.</summary>
        public int Timeout { get; set; } = 60000;

        /// <summary>The proxy the session connects through.</summary>
        public FtpProxy Proxy { get; set; }

        /// <summary>The session state.</summary>
        public FtpState State
        {
            get { return this.client != null && !this.client.IsConnected ? FtpState.Disconnected : this.state; }
        }

        /// <summary>Whether the user is logged in.</summary>
        public bool IsAuthenticated
        {
            get { return this.authenticated && this.client != null && this.client.IsConnected; }
        }

        /// <summary>True to protect the data connections with TLS (secured sessions only).</summary>
        public bool SecureTransfers
        {
            get { return this.secureTransfers; }
            set
            {
                this.secureTransfers = value;
                if (this.authenticated && this.client.IsEncrypted)
                {
                    this.ApplyDataProtection();
                }
            }
        }

        /// <summary>The state of the control connection.</summary>
        public ConnectionState GetConnectionState()
        {
            return new ConnectionState(this.client != null && this.client.IsConnected);
        }

        /// <summary>Sends a NOOP so that the server keeps the session.</summary>
        public void KeepAlive()
        {
            if (this.client != null && this.client.IsConnected)
            {
                this.client.Execute("NOOP");
            }
        }

        /// <summary>Tunnels the session through another transport (not offered: FTP opens separate data connections).</summary>
        public void SetSocketFactory(ISocketFactory factory)
        {
            throw new NotSupportedException("FTP through an SSH tunnel is not supported: FTP opens separate data connections.");
        }

        /// <summary>
        /// Sets the server up, with TLS as <paramref name="security"/> says; the connection opens with the login (the FTP
        /// library logs in as it connects). Returns the server's name.
        /// </summary>
        public string Connect(string serverName, int serverPort, TlsParameters parameters, FtpSecurity security)
        {
            this.Disconnect();
            this.serverName = serverName;
            this.tlsParameters = parameters ?? new TlsParameters();
            this.client = this.CreateClient(serverName, serverPort);
            this.client.Config.ConnectTimeout = this.client.Config.ReadTimeout = this.client.Config.DataConnectionConnectTimeout = this.client.Config.DataConnectionReadTimeout = this.Timeout;
            this.client.Config.DataConnectionType = this.Passive ? FluentFTP.FtpDataConnectionType.AutoPassive : FluentFTP.FtpDataConnectionType.AutoActive;
            this.client.Config.UploadRateLimit = (uint)Math.Max(0, this.MaxUploadSpeed);
            this.client.Config.DownloadRateLimit = (uint)Math.Max(0, this.MaxDownloadSpeed);
            if (security != FtpSecurity.Unsecure)
            {
                this.client.Config.EncryptionMode = security == FtpSecurity.Implicit ? FluentFTP.FtpEncryptionMode.Implicit : FluentFTP.FtpEncryptionMode.Explicit;
                this.client.Config.SslProtocols = this.tlsParameters.GetProtocols();
                this.client.ValidateCertificate += this.OnValidateCertificate;
            }
            this.SetState(FtpState.Ready);
            return serverName;
        }

        private FluentFTP.FtpClient CreateClient(string host, int port)
        {
            if (this.Proxy == null || this.Proxy.ProxyType == FtpProxyType.None)
            {
                return new FluentFTP.FtpClient(host, port);
            }
            FluentFTP.FtpProxyProfile profile = new FluentFTP.FtpProxyProfile
            {
                ProxyHost = this.Proxy.Host,
                ProxyPort = this.Proxy.Port,
                ProxyCredentials = this.Proxy.Credentials,
                FtpHost = host,
                FtpPort = port
            };
            switch (this.Proxy.ProxyType)
            {
                case FtpProxyType.HttpConnect:
                    return new FluentFTP.Proxy.SyncProxy.FtpClientHttp11Proxy(profile);
                case FtpProxyType.Socks4:
                    return new FluentFTP.Proxy.SyncProxy.FtpClientSocks4Proxy(profile);
                case FtpProxyType.Socks4a:
                    return new FluentFTP.Proxy.SyncProxy.FtpClientSocks4aProxy(profile);
                case FtpProxyType.Socks5:
                    return new FluentFTP.Proxy.SyncProxy.FtpClientSocks5Proxy(profile);
                default:
                    throw new NotSupportedException("Proxy type " + this.Proxy.ProxyType + " is not supported.");
            }
        }

        private void OnValidateCertificate(FluentFTP.Client.BaseClient.BaseFtpClient control, FluentFTP.FtpSslValidationEventArgs e)
        {
            CertificateChain chain = CertificateChain.FromServer(e.Certificate, e.Chain);
            string commonName = this.tlsParameters.CommonName ?? this.serverName;
            e.Accept = this.tlsParameters.CertificateVerifier != null
                ? this.tlsParameters.CertificateVerifier.Verify(null, commonName, chain) == TlsCertificateAcceptance.Accept
                : chain.Validate(commonName, ValidationOptions.None).Valid;
        }

        /// <summary>
        /// Connects and logs in; throws <see cref="FtpException"/> with the server's reply when the server can't be reached
        /// or refuses the login, <see cref="TlsException"/> when its certificate is refused.
        /// </summary>
        public string Login(string userName, string password)
        {
            this.SetState(FtpState.Authenticating);
            this.client.Credentials = new NetworkCredential(userName, password);
            this.client.Config.DataConnectionEncryption = this.secureTransfers;
            try
            {
                this.client.Connect();
            }
            catch (Exception ex)
            {
                this.SetState(FtpState.Disconnected);
                throw Wrap(ex);
            }
            this.authenticated = true;
            this.SetState(FtpState.Ready);
            return this.client.ServerType.ToString();
        }

        private void ApplyDataProtection()
        {
            this.Execute("PBSZ 0");
            this.Execute(this.secureTransfers ? "PROT P" : "PROT C");
            this.client.Config.DataConnectionEncryption = this.secureTransfers;
        }

        private FluentFTP.FtpReply Execute(string command)
        {
            FluentFTP.FtpReply reply = this.client.Execute(command);
            if (!reply.Success)
            {
                throw new FtpException(reply.Code + " " + reply.Message);
            }
            return reply;
        }

        /// <summary>Changes the current folder.</summary>
        public void ChangeDirectory(string path)
        {
            this.Run(() => this.client.SetWorkingDirectory(path));
        }

        /// <summary>Turns TLS off on the control connection (not offered by this session).</summary>
        public void ClearCommandChannel()
        {
            throw new NotSupportedException("Clearing the command channel (CCC) is not supported.");
        }

        /// <summary>Whether a file exists.</summary>
        public bool FileExists(string path)
        {
            return this.Run(() => this.client.FileExists(path));
        }

        /// <summary>Size of a file in bytes.</summary>
        public long GetFileLength(string path)
        {
            return this.Run(() => this.client.GetFileSize(path, -1));
        }

        /// <summary>Last change of a file.</summary>
        public DateTime GetFileDateTime(string path)
        {
            return this.Run(() => this.client.GetModifiedTime(path));
        }

        /// <summary>The items of a folder.</summary>
        public FluentFTP.FtpListItem[] GetList(string path)
        {
            return this.Run(() => this.client.GetListing(path));
        }

        /// <summary>Creates a folder (and its parents).</summary>
        public void CreateDirectory(string path)
        {
            this.Run(() => this.client.CreateDirectory(path, true));
        }

        /// <summary>Starts downloading a file from <paramref name="offset"/>; the stream comes from <see cref="EndGetDownloadStream"/>.</summary>
        public IAsyncResult BeginGetDownloadStream(string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, object state)
        {
            Task<Stream> task = Task.Run(() =>
            {
                byte[] data = this.Run(() =>
                {
                    byte[] bytes;
                    if (!this.client.DownloadBytes(out bytes, remotePath, offset, null, 0))
                    {
                        throw new FtpException("Download of " + remotePath + " failed.");
                    }
                    return bytes;
                });
                this.OnTransferred(remotePath, data.Length);
                return (Stream)new MemoryStream(data);
            });
            if (callback != null)
            {
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        /// <summary>The downloaded stream; throws what the download threw.</summary>
        public Stream EndGetDownloadStream(IAsyncResult asyncResult)
        {
            Task<Stream> task = (Task<Stream>)asyncResult;
            try
            {
                return task.Result;
            }
            catch (AggregateException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>Uploads the rest of a stream to a file (replacing it); returns the bytes sent.</summary>
        public long PutFile(Stream sourceStream, string remotePath)
        {
            long length = sourceStream.Length - sourceStream.Position;
            this.client.Config.UploadDataType = this.TransferType == FtpTransferType.Ascii ? FluentFTP.FtpDataType.ASCII : FluentFTP.FtpDataType.Binary;
            if (this.Run(() => this.client.UploadStream(sourceStream, remotePath, FluentFTP.FtpRemoteExists.Overwrite, false, null)) == FluentFTP.FtpStatus.Failed)
            {
                throw new FtpException("Upload of " + remotePath + " failed.");
            }
            this.OnTransferred(remotePath, length);
            return length;
        }

        private void OnTransferred(string path, long bytes)
        {
            this.TransferProgress?.Invoke(this, new TransferProgressEventArgs(path, bytes));
        }

        private T Run<T>(Func<T> operation)
        {
            if (!this.IsAuthenticated)
            {
                throw new FtpException("530 Not logged in.");
            }
            try
            {
                return operation();
            }
            catch (Exception ex)
            {
                throw Wrap(ex);
            }
        }

        private void Run(Action operation)
        {
            this.Run(() =>
            {
                operation();
                return true;
            });
        }

        private static Exception Wrap(Exception ex)
        {
            FluentFTP.Exceptions.FtpCommandException command = ex as FluentFTP.Exceptions.FtpCommandException;
            if (command != null)
            {
                return new FtpException(command.CompletionCode + " " + command.Message, ex);
            }
            if (ex is AuthenticationException)
            {
                return new TlsException("Server certificate was rejected by the verifier.", ex);
            }
            return ex is FtpException || ex is TlsException ? ex : new FtpException(ex.Message, ex);
        }

        private void SetState(FtpState newState)
        {
            FtpState old = this.state;
            this.state = newState;
            if (old != newState)
            {
                this.StateChanged?.Invoke(this, new FtpStateChangedEventArgs(old, newState));
            }
        }

        /// <summary>Closes the session.</summary>
        public void Disconnect()
        {
            if (this.client != null)
            {
                try
                {
                    if (this.client.IsConnected)
                    {
                        this.client.Disconnect();
                    }
                }
                finally
                {
                    this.client.Dispose();
                    this.client = null;
                    this.authenticated = false;
                    this.SetState(FtpState.Disconnected);
                }
            }
        }

        /// <summary>Closes the session.</summary>
        public void Dispose()
        {
            this.Disconnect();
        }
    }
}
