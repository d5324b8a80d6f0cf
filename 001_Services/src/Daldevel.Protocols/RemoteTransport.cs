using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using App;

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
    /// FTP and FTPS (explicit TLS) through FluentFTP.
    /// </summary>
    internal sealed class FtpTransport : IRemoteTransport
    {
        private readonly TransportSettings settings;
        private FluentFTP.FtpClient client;

        public FtpTransport(TransportSettings settings)
        {
            this.settings = settings;
        }

        public bool IsConnected
        {
            get { return this.client != null && this.client.IsConnected; }
        }

        public void Connect()
        {
            this.Disconnect();
            int port = this.settings.Port > 0 ? this.settings.Port : 21;
            NetworkCredential credential = new NetworkCredential(string.IsNullOrEmpty(this.settings.User) ? "anonymous" : this.settings.User, AuthorizationResponse.Reveal(this.settings.Password));
            FluentFTP.FtpClient ftp;
            if (this.settings.ProxyType != ProxyType.None && !string.IsNullOrEmpty(this.settings.ProxyHost))
            {
                FluentFTP.FtpProxyProfile proxy = new FluentFTP.FtpProxyProfile
                {
                    ProxyHost = this.settings.ProxyHost,
                    ProxyPort = this.settings.ProxyPort > 0 ? this.settings.ProxyPort : 1080,
                    ProxyCredentials = string.IsNullOrEmpty(this.settings.ProxyUser) ? null : new NetworkCredential(this.settings.ProxyUser, AuthorizationResponse.Reveal(this.settings.ProxyPassword)),
                    FtpHost = this.settings.Host,
                    FtpPort = port,
                    FtpCredentials = credential
                };
                switch (this.settings.ProxyType)
                {
                    case ProxyType.Http:
                    case ProxyType.Https:
                        ftp = new FluentFTP.Proxy.SyncProxy.FtpClientHttp11Proxy(proxy);
                        break;
                    case ProxyType.Socks4:
                        ftp = new FluentFTP.Proxy.SyncProxy.FtpClientSocks4Proxy(proxy);
                        break;
                    case ProxyType.Socks4A:
                        ftp = new FluentFTP.Proxy.SyncProxy.FtpClientSocks4aProxy(proxy);
                        break;
                    case ProxyType.Socks5:
                        ftp = new FluentFTP.Proxy.SyncProxy.FtpClientSocks5Proxy(proxy);
                        break;
                    default:
                        // An SSH gateway cannot carry FTP's separate data connections; the server is reached directly.
                        this.settings.Log?.Invoke(LogType.Warning, string.Format("Proxy type {0} is not supported for FTP; connecting directly.", this.settings.ProxyType));
                        ftp = new FluentFTP.FtpClient();
                        break;
                }
            }
            else
            {
                ftp = new FluentFTP.FtpClient();
            }
            ftp.Host = this.settings.Host;
            ftp.Port = port;
            ftp.Credentials = credential;
            ftp.Config.DataConnectionType = FluentFTP.FtpDataConnectionType.AutoPassive;
            if (this.settings.UseSsl)
            {
                ftp.Config.EncryptionMode = FluentFTP.FtpEncryptionMode.Explicit;
                ftp.ValidateCertificate += this.OnValidateCertificate;
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Connecting to ftp{0}://{1}:{2}", this.settings.UseSsl ? "s" : string.Empty, this.settings.Host, port));
            ftp.Connect();
            this.client = ftp;
            this.settings.Log?.Invoke(LogType.Info, "Connected.");
        }

        private void OnValidateCertificate(FluentFTP.Client.BaseClient.BaseFtpClient control, FluentFTP.FtpSslValidationEventArgs e)
        {
            if (e.PolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                e.Accept = true;
                return;
            }
            string fingerprint = e.Certificate == null ? string.Empty : e.Certificate.GetCertHashString();
            SshServerAuthenticationResponse? answer = this.settings.AuthenticateServer?.Invoke(SshServerAuthenticationCode.FingerprintMismatch, fingerprint);
            e.Accept = answer.HasValue && (answer.Value == SshServerAuthenticationResponse.Allow || answer.Value == SshServerAuthenticationResponse.KeyAcceptedOnce);
        }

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
                }
            }
        }

        private FluentFTP.FtpClient Client
        {
            get
            {
                if (this.client == null)
                {
                    throw new InvalidOperationException("The FTP client is not connected.");
                }
                return this.client;
            }
        }

        private static RemoteFileInfo ToInfo(FluentFTP.FtpListItem item)
        {
            return new RemoteFileInfo
            {
                Name = item.Name,
                FullName = item.FullName,
                Size = item.Size,
                IsDirectory = item.Type == FluentFTP.FtpObjectType.Directory,
                Modified = item.Modified
            };
        }

        public RemoteFileInfo Stat(string path)
        {
            if (!this.Client.FileExists(path))
            {
                return null;
            }
            long size = this.Client.GetFileSize(path, -1);
            return new RemoteFileInfo { Name = Path.GetFileName(path), FullName = path, Size = size < 0 ? 0 : size, Modified = this.Client.GetModifiedTime(path) };
        }

        public RemoteFileInfo[] List(string path)
        {
            return this.Client.GetListing(path).Select(ToInfo).ToArray();
        }

        public byte[] Read(string path)
        {
            byte[] data;
            if (!this.Client.DownloadBytes(out data, path, 0, null, 0))
            {
                throw new IOException("Download of " + path + " failed.");
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Downloaded {0} ({1} bytes).", path, data.Length));
            return data;
        }

        public void Write(string path, byte[] data)
        {
            FluentFTP.FtpStatus status = this.Client.UploadBytes(data, path, FluentFTP.FtpRemoteExists.Overwrite, true, null);
            if (status == FluentFTP.FtpStatus.Failed)
            {
                throw new IOException("Upload of " + path + " failed.");
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Uploaded {0} ({1} bytes).", path, data.Length));
        }

        public void CreateDirectory(string path)
        {
            this.Client.CreateDirectory(path, true);
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }

    /// <summary>
    /// SFTP through SSH.NET.
    /// </summary>
    internal sealed class SftpTransport : IRemoteTransport
    {
        private readonly TransportSettings settings;
        private Renci.SshNet.SftpClient client;

        public SftpTransport(TransportSettings settings)
        {
            this.settings = settings;
        }

        public bool IsConnected
        {
            get { return this.client != null && this.client.IsConnected; }
        }

        public void Connect()
        {
            this.Disconnect();
            int port = this.settings.Port > 0 ? this.settings.Port : 22;
            string user = this.settings.User ?? string.Empty;
            System.Collections.Generic.List<Renci.SshNet.AuthenticationMethod> methods = new System.Collections.Generic.List<Renci.SshNet.AuthenticationMethod>();
            Renci.SshNet.PrivateKeyFile key = this.LoadKey();
            if (key != null)
            {
                methods.Add(new Renci.SshNet.PrivateKeyAuthenticationMethod(user, key));
            }
            string password = AuthorizationResponse.Reveal(this.settings.Password);
            methods.Add(new Renci.SshNet.PasswordAuthenticationMethod(user, password));
            Renci.SshNet.KeyboardInteractiveAuthenticationMethod interactive = new Renci.SshNet.KeyboardInteractiveAuthenticationMethod(user);
            interactive.AuthenticationPrompt += (sender, e) =>
            {
                foreach (Renci.SshNet.Common.AuthenticationPrompt prompt in e.Prompts)
                {
                    prompt.Response = password;
                }
            };
            methods.Add(interactive);
            Renci.SshNet.ConnectionInfo info;
            Renci.SshNet.ProxyTypes proxyType = ToProxyType(this.settings.ProxyType);
            if (proxyType != Renci.SshNet.ProxyTypes.None && !string.IsNullOrEmpty(this.settings.ProxyHost))
            {
                info = new Renci.SshNet.ConnectionInfo(this.settings.Host, port, user, proxyType, this.settings.ProxyHost, this.settings.ProxyPort, this.settings.ProxyUser ?? string.Empty, AuthorizationResponse.Reveal(this.settings.ProxyPassword), methods.ToArray());
            }
            else
            {
                info = new Renci.SshNet.ConnectionInfo(this.settings.Host, port, user, methods.ToArray());
            }
            Renci.SshNet.SftpClient sftp = new Renci.SshNet.SftpClient(info);
            sftp.HostKeyReceived += this.OnHostKeyReceived;
            this.settings.Log?.Invoke(LogType.Info, string.Format("Connecting to sftp://{0}:{1}", this.settings.Host, port));
            sftp.Connect();
            this.client = sftp;
            this.settings.Log?.Invoke(LogType.Info, "Connected.");
        }

        private Renci.SshNet.PrivateKeyFile LoadKey()
        {
            string passphrase = AuthorizationResponse.Reveal(this.settings.SshKeyPassword);
            if (!string.IsNullOrEmpty(this.settings.SshKeyData))
            {
                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(this.settings.SshKeyData));
                return string.IsNullOrEmpty(passphrase) ? new Renci.SshNet.PrivateKeyFile(stream) : new Renci.SshNet.PrivateKeyFile(stream, passphrase);
            }
            if (!string.IsNullOrEmpty(this.settings.SshKeyPath) && File.Exists(this.settings.SshKeyPath))
            {
                return string.IsNullOrEmpty(passphrase) ? new Renci.SshNet.PrivateKeyFile(this.settings.SshKeyPath) : new Renci.SshNet.PrivateKeyFile(this.settings.SshKeyPath, passphrase);
            }
            return null;
        }

        private static Renci.SshNet.ProxyTypes ToProxyType(ProxyType type)
        {
            switch (type)
            {
                case ProxyType.Http:
                case ProxyType.Https:
                    return Renci.SshNet.ProxyTypes.Http;
                case ProxyType.Socks4:
                case ProxyType.Socks4A:
                    return Renci.SshNet.ProxyTypes.Socks4;
                case ProxyType.Socks5:
                    return Renci.SshNet.ProxyTypes.Socks5;
                default:
                    return Renci.SshNet.ProxyTypes.None;
            }
        }

        private void OnHostKeyReceived(object sender, Renci.SshNet.Common.HostKeyEventArgs e)
        {
            string fingerprint = string.Join(":", e.FingerPrint.Select(b => b.ToString("x2")));
            if (this.settings.AuthenticateServer == null)
            {
                e.CanTrust = true;
                return;
            }
            SshServerAuthenticationResponse answer = this.settings.AuthenticateServer(SshServerAuthenticationCode.FingerprintNotFound, fingerprint);
            e.CanTrust = answer == SshServerAuthenticationResponse.Allow || answer == SshServerAuthenticationResponse.KeyAcceptedOnce;
        }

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
                }
            }
        }

        private Renci.SshNet.SftpClient Client
        {
            get
            {
                if (this.client == null)
                {
                    throw new InvalidOperationException("The SFTP client is not connected.");
                }
                return this.client;
            }
        }

        private static RemoteFileInfo ToInfo(Renci.SshNet.Sftp.ISftpFile file)
        {
            return new RemoteFileInfo { Name = file.Name, FullName = file.FullName, Size = file.Length, IsDirectory = file.IsDirectory, Modified = file.LastWriteTime };
        }

        public RemoteFileInfo Stat(string path)
        {
            if (!this.Client.Exists(path))
            {
                return null;
            }
            return ToInfo(this.Client.Get(path));
        }

        public RemoteFileInfo[] List(string path)
        {
            return this.Client.ListDirectory(path).Where(f => f.Name != "." && f.Name != "..").Select(ToInfo).ToArray();
        }

        public byte[] Read(string path)
        {
            byte[] data = this.Client.ReadAllBytes(path);
            this.settings.Log?.Invoke(LogType.Info, string.Format("Downloaded {0} ({1} bytes).", path, data.Length));
            return data;
        }

        public void Write(string path, byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data ?? new byte[0]))
            {
                this.Client.UploadFile(stream, path, true);
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Uploaded {0} ({1} bytes).", path, data.Length));
        }

        public void CreateDirectory(string path)
        {
            string current = path.StartsWith("/", StringComparison.Ordinal) ? "/" : string.Empty;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = current.Length == 0 || current.EndsWith("/", StringComparison.Ordinal) ? current + part : current + "/" + part;
                if (!this.Client.Exists(current))
                {
                    this.Client.CreateDirectory(current);
                }
            }
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }
}
