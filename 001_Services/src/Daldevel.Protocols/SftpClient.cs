using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// SFTP client working in the background: calls return at once and their end is reported by
    /// <see cref="OnTransfer"/> (read it with <see cref="PrintResult"/>).
    /// </summary>
    public class SftpClient
    {
        private readonly ClientCore core;

        /// <summary>Creates a disconnected client.</summary>
        public SftpClient()
        {
            this.core = new ClientCore("SftpClient", s => new SftpTransport(s));
            this.core.Connected = () => this.OnConnect?.Invoke(this, EventArgs.Empty);
            this.core.ResultSink = r => this.OnTransfer?.Invoke(this, EventArgs.Empty);
            this.core.LogSink = (t, m) => this.OnLog?.Invoke(this, t, m);
            this.core.Settings.AuthenticateServer = (c, f) => this.OnAuthenticationRequested != null ? this.OnAuthenticationRequested(this, c, f) : SshServerAuthenticationResponse.KeyAcceptedOnce;
        }

        /// <summary>Raised once connected and authenticated.</summary>
        public event EventHandler OnConnect;

        /// <summary>Raised when an operation ended; see <see cref="PrintResult"/>.</summary>
        public event EventHandler OnTransfer;

        /// <summary>Raised for each line of the log.</summary>
        public event ProtocolLogEventHandler OnLog;

        /// <summary>Asked whether the server's host key may be trusted.</summary>
        public event ServerAuthenticationEventHandler OnAuthenticationRequested;

        /// <summary>Server host.</summary>
        public string Host { set { this.core.Settings.Host = value; } }

        /// <summary>Server port (22 when 0).</summary>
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

        /// <summary>Proxy kind (HTTP, SOCKS4, SOCKS5).</summary>
        public ProxyType ProxyType { set { this.core.Settings.ProxyType = value; } }

        /// <summary>Private key text.</summary>
        public string SshKeyData { set { this.core.Settings.SshKeyData = value; } }

        /// <summary>Private key file.</summary>
        public string SshKeyPath { set { this.core.Settings.SshKeyPath = value; } }

        /// <summary>Passphrase of the private key.</summary>
        public AuthorizationResponse SshKeyPassword { set { this.core.Settings.SshKeyPassword = value; } }

        /// <summary>Log detail; a value above 0 enables <see cref="OnLog"/>.</summary>
        public short VerboseLevel
        {
            set
            {
                this.core.VerboseLevel = value;
                this.core.LogEnabled = true;
            }
        }

        /// <summary>Whether the client is connected.</summary>
        public ConnectionState ConnectionState
        {
            get { return this.core.State; }
        }

        /// <summary>Connects in the background; <see cref="OnConnect"/> tells the success.</summary>
        public CompletionCode ConnectAsync()
        {
            return this.core.ConnectAsync();
        }

        /// <summary>Disconnects.</summary>
        public void Disconnect()
        {
            this.core.DisconnectNow();
        }

        /// <summary>Looks up a file in the background; the result (Download) lists it when it exists.</summary>
        public CompletionCode ExistsItem(string path)
        {
            return this.core.PostStat(path, ResultType.Download);
        }

        /// <summary>Downloads a file into <paramref name="buffer"/> now; a Directory result follows.</summary>
        public CompletionCode GetItem(string path, byte[] buffer)
        {
            return this.core.ReadInto(path, buffer, ResultType.Directory);
        }

        /// <summary>Uploads bytes in the background (replacing the file); an Upload result follows.</summary>
        public CompletionCode PutItem(byte[] data, string path)
        {
            return this.core.PostWrite(data, path, ResultType.Upload);
        }

        /// <summary>The result of the operation that just ended (first item).</summary>
        public SftpClientResult[] PrintResult()
        {
            return new[] { new SftpClientResult(this.core.LastResult) };
        }
    }
}
