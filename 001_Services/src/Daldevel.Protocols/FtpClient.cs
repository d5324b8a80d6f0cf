using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// FTP client working in the background: calls return at once and their end is reported by
    /// <see cref="OnLoginSucessful"/> (read it with <see cref="ReadResult"/>).
    /// </summary>
    public class FtpClient : IDisposable
    {
        private readonly ClientCore core;

        /// <summary>Creates a disconnected client.</summary>
        public FtpClient()
        {
            this.core = new ClientCore("FtpClient", s => new FtpTransport(s));
            this.core.Connected = () => this.OnConnectionCompleted?.Invoke(this, EventArgs.Empty);
            this.core.ResultSink = r => this.OnLoginSucessful?.Invoke(this, EventArgs.Empty);
            this.core.LogSink = (t, m) => this.OnLog?.Invoke(this, t, m);
            this.core.Settings.AuthenticateServer = (c, f) => this.OnAuthenticateServerCallback != null ? this.OnAuthenticateServerCallback(this, c, f) : SshServerAuthenticationResponse.KeyAcceptedOnce;
        }

        /// <summary>Raised once connected and logged in.</summary>
        public event EventHandler OnConnectionCompleted;

        /// <summary>Raised when an operation ended; see <see cref="ReadResult"/>.</summary>
        public event EventHandler OnLoginSucessful;

        /// <summary>Raised for each line of the command/reply log.</summary>
        public event ProtocolLogEventHandler OnLog;

        /// <summary>Asked when the server's certificate or key is not trusted.</summary>
        public event ServerAuthenticationEventHandler OnAuthenticateServerCallback;

        /// <summary>Server host.</summary>
        public string Host { set { this.core.Settings.Host = value; } }

        /// <summary>Server port (21 when 0).</summary>
        public int Port { set { this.core.Settings.Port = value; } }

        /// <summary>User name.</summary>
        public string User { set { this.core.Settings.User = value; } }

        /// <summary>Password.</summary>
        public AuthorizationResponse Password { set { this.core.Settings.Password = value; } }

        /// <summary>Proxy host.</summary>
        public string ProxyHost { set { this.core.Settings.ProxyHost = value; } }

        /// <summary>Proxy port.</summary>
        public int ProxyPort { set { this.core.Settings.ProxyPort = value; } }

        /// <summary>Proxy user.</summary>
        public string ProxyUser { set { this.core.Settings.ProxyUser = value; } }

        /// <summary>Proxy password.</summary>
        public AuthorizationResponse ProxyPassword { set { this.core.Settings.ProxyPassword = value; } }

        /// <summary>Proxy kind (HTTP proxies are supported for FTP).</summary>
        public ProxyType ProxyType { set { this.core.Settings.ProxyType = value; } }

        /// <summary>Private key text for an SSH proxy.</summary>
        public string SshKeyData { set { this.core.Settings.SshKeyData = value; } }

        /// <summary>Private key file for an SSH proxy.</summary>
        public string SshKeyPath { set { this.core.Settings.SshKeyPath = value; } }

        /// <summary>Passphrase of the private key.</summary>
        public AuthorizationResponse SshKeyPassword { set { this.core.Settings.SshKeyPassword = value; } }

        /// <summary>True to raise <see cref="OnLog"/> for commands and replies.</summary>
        public bool IsCommandReplyLogEnabled { set { this.core.LogEnabled = value; } }

        /// <summary>Log detail (0: normal, more: debug lines too).</summary>
        public short VerboseLevel { set { this.core.VerboseLevel = value; } }

        /// <summary>Whether the client is connected.</summary>
        public ConnectionState ConnectionState
        {
            get { return this.core.State; }
        }

        /// <summary>Connects in the background; <see cref="OnConnectionCompleted"/> tells the success.</summary>
        public CompletionCode ConnectAsync()
        {
            return this.core.ConnectAsync();
        }

        /// <summary>Looks up a file in the background; the result (Download) lists it when it exists.</summary>
        public CompletionCode Download(string path)
        {
            return this.core.PostStat(path, ResultType.Download);
        }

        /// <summary>Downloads a file into <paramref name="buffer"/> now; a List result follows.</summary>
        public CompletionCode DownloadData(string path, byte[] buffer)
        {
            return this.core.ReadInto(path, buffer, ResultType.List);
        }

        /// <summary>Uploads bytes in the background (replacing the file); an Upload result follows.</summary>
        public CompletionCode UploadData(byte[] data, string path)
        {
            return this.core.PostWrite(data, path, ResultType.Upload);
        }

        /// <summary>The result of the operation that just ended (first item).</summary>
        public FtpClientResult[] ReadResult()
        {
            return new[] { new FtpClientResult(this.core.LastResult) };
        }

        /// <summary>Disconnects and stops the background thread.</summary>
        public void Dispose()
        {
            this.core.Dispose();
        }
    }
}
