// Stands in for Rebex.Net.Sftp of the Rebex SFTP library (paid licence, not used): an SFTP session whose work is done by
// SSH.NET; the server's host key is read when connecting and the state change hands it on before the login.
using System;
using System.IO;
using System.Linq;
using Rebex.Security.Cryptography;

namespace Rebex.Net
{
    /// <summary>
    /// An SFTP session: connect, log in, then transfer files.
    /// </summary>
    public class Sftp : IDisposable
    {
        private readonly SshConnector connector = new SshConnector();
        private Renci.SshNet.SftpClient client;
        private SftpState state = SftpState.Disconnected;

        /// <summary>Raised when a transfer ended, with the bytes it moved.</summary>
        public event SftpTransferProgressEventHandler TransferProgress;

        /// <summary>Raised when the session state changes (Connected: the server's key is known).</summary>
        public event SftpStateChangedEventHandler StateChanged;

        /// <summary>Raised by transfers of several files (none are made by this session).</summary>
        public event SftpBatchTransferProgressEventHandler BatchTransferProgress;

        /// <summary>Raised when a transfer of several files meets a problem (none are made by this session).</summary>
        public event SftpBatchTransferProblemDetectedEventHandler BatchTransferProblemDetected;

        /// <summary>Raised for the questions of a keyboard-interactive login.</summary>
        public event SshAuthenticationRequestEventHandler AuthenticationRequest;

        /// <summary>ASCII or binary transfers (files are sent as they are).</summary>
        public SftpTransferType TransferType { get; set; }

        /// <summary>Download speed limit in KB/s (not applied).</summary>
        public int MaxDownloadSpeed { get; set; }

        /// <summary>Upload speed limit in KB/s (not applied).</summary>
        public int MaxUploadSpeed { get; set; }

        /// <summary>Session options.</summary>
        public SftpOptions Options { get; set; }

        /// <summary>Timeout of the connection and of the replies, in milliseconds.</summary>
        public int Timeout { get; set; } = 60000;

        /// <summary>The proxy the session connects through.</summary>
        public Proxy Proxy { get; set; }

        /// <summary>The server's host key, known once connected.</summary>
        public SshFingerprint Fingerprint
        {
            get { return this.connector.Fingerprint; }
        }

        /// <summary>The session state.</summary>
        public SftpState State
        {
            get { return this.state == SftpState.Ready && !this.IsAuthenticated ? SftpState.Disconnected : this.state; }
        }

        /// <summary>Whether the user is logged in.</summary>
        public bool IsAuthenticated
        {
            get { return this.client != null && this.client.IsConnected; }
        }

        /// <summary>The state of the connection.</summary>
        public ConnectionState GetConnectionState()
        {
            return new ConnectionState(this.State != SftpState.Disconnected);
        }

        /// <summary>Connects to a server and reads its host key; throws <see cref="SftpException"/> when it can't be reached.</summary>
        public void Connect(string serverName, int serverPort)
        {
            this.Disconnect();
            this.connector.Connect(serverName, serverPort, this.Proxy, this.Timeout, (m, e) => new SftpException(m, e));
            this.SetState(SftpState.Connected);
        }

        /// <summary>Logs in with a password.</summary>
        public void Login(string userName, string password)
        {
            this.Login(userName, password, null);
        }

        /// <summary>Logs in with a private key, and a password when one is given.</summary>
        public void Login(string userName, string password, SshPrivateKey privateKey)
        {
            if (this.state != SftpState.Connected)
            {
                throw new SftpException("Not connected.", null);
            }
            Renci.SshNet.SftpClient sftp = new Renci.SshNet.SftpClient(this.connector.Info(userName, this.Proxy, this.Timeout, this.connector.Methods(this, userName, password, privateKey, this.AuthenticationRequest)));
            this.connector.Login(sftp, (m, e) => new SftpException(m, e));
            this.client = sftp;
            this.SetState(SftpState.Ready);
        }

        /// <summary>Changes the current folder.</summary>
        public void ChangeDirectory(string path)
        {
            this.Run(() => this.client.ChangeDirectory(path));
        }

        /// <summary>Whether a file exists.</summary>
        public bool FileExists(string path)
        {
            return this.Run(() => this.client.Exists(path) && !this.client.Get(path).IsDirectory);
        }

        /// <summary>Size of a file in bytes.</summary>
        public long GetFileLength(string path)
        {
            return this.Run(() => this.client.Get(path).Length);
        }

        /// <summary>Last change of a file.</summary>
        public DateTime GetFileDateTime(string path)
        {
            return this.Run(() => this.client.GetLastWriteTime(path));
        }

        /// <summary>The items of a folder.</summary>
        public Renci.SshNet.Sftp.ISftpFile[] GetList(string path)
        {
            return this.Run(() => this.client.ListDirectory(path).Where(f => f.Name != "." && f.Name != "..").ToArray());
        }

        /// <summary>Creates a folder.</summary>
        public void CreateDirectory(string path)
        {
            this.Run(() => this.client.CreateDirectory(path));
        }

        /// <summary>Downloads a file; returns a stream of its content.</summary>
        public Stream GetDownloadStream(string remotePath)
        {
            byte[] data = this.Run(() => this.client.ReadAllBytes(remotePath));
            this.TransferProgress?.Invoke(this, new TransferProgressEventArgs(remotePath, data.Length));
            return new MemoryStream(data);
        }

        /// <summary>Uploads the rest of a stream to a file (replacing it); returns the bytes sent.</summary>
        public long PutFile(Stream sourceStream, string remotePath)
        {
            long length = sourceStream.Length - sourceStream.Position;
            this.Run(() => this.client.UploadFile(sourceStream, remotePath, true));
            this.TransferProgress?.Invoke(this, new TransferProgressEventArgs(remotePath, length));
            return length;
        }

        private T Run<T>(Func<T> operation)
        {
            if (!this.IsAuthenticated)
            {
                throw new SftpException("Not logged in.", null);
            }
            try
            {
                return operation();
            }
            catch (Exception ex) when (ex is Renci.SshNet.Common.SshException || ex is IOException)
            {
                throw new SftpException(ex.Message, ex);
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

        private void SetState(SftpState newState)
        {
            SftpState old = this.state;
            this.state = newState;
            if (old != newState)
            {
                this.StateChanged?.Invoke(this, new SftpStateChangedEventArgs(old, newState));
            }
        }

        /// <summary>Closes the session.</summary>
        public void Disconnect()
        {
            if (this.client != null)
            {
                this.client.Dispose();
                this.client = null;
            }
            this.SetState(SftpState.Disconnected);
        }

        /// <summary>Closes the session.</summary>
        public void Dispose()
        {
            this.Disconnect();
        }
    }
}
