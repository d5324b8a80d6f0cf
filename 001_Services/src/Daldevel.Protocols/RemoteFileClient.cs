using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// Base of the file transfer clients working in the background (<see cref="FtpClient"/>,
    /// <see cref="SftpClient"/>): the server, proxy and key settings, the log, the state and the connection.
    /// </summary>
    public abstract class RemoteFileClient
    {
        /// <summary>Creates a disconnected client over the transport <paramref name="createTransport"/> makes.</summary>
        internal RemoteFileClient(string name, Func<TransportSettings, IRemoteTransport> createTransport)
        {
            this.Core = new ClientCore(name, createTransport);
            this.Core.LogSink = (t, m) => this.OnLog?.Invoke(this, t, m);
        }

        /// <summary>Raised for each line of the log.</summary>
        public event ProtocolLogEventHandler OnLog;

        /// <summary>Server host.</summary>
        public string Host { set { this.Core.Settings.Host = value; } }

        /// <summary>Server port (the protocol's default when 0: 21 for FTP, 22 for SFTP).</summary>
        public int Port { set { this.Core.Settings.Port = value; } }

        /// <summary>User name.</summary>
        public string User { set { this.Core.Settings.User = value; } }

        /// <summary>Password.</summary>
        public AuthorizationResponse Password { set { this.Core.Settings.Password = value; } }

        /// <summary>Proxy host.</summary>
        public string ProxyHost { set { this.Core.Settings.ProxyHost = value; } }

        /// <summary>Proxy port.</summary>
        public int ProxyPort { set { this.Core.Settings.ProxyPort = value; } }

        /// <summary>Proxy user.</summary>
        public string ProxyUser { set { this.Core.Settings.ProxyUser = value; } }

        /// <summary>Proxy password.</summary>
        public AuthorizationResponse ProxyPassword { set { this.Core.Settings.ProxyPassword = value; } }

        /// <summary>Proxy kind (HTTP, SOCKS4, SOCKS5; HTTP proxies are supported for FTP).</summary>
        public ProxyType ProxyType { set { this.Core.Settings.ProxyType = value; } }

        /// <summary>Private key text (of the SFTP login, or of an SSH proxy).</summary>
        public string SshKeyData { set { this.Core.Settings.SshKeyData = value; } }

        /// <summary>Private key file (of the SFTP login, or of an SSH proxy).</summary>
        public string SshKeyPath { set { this.Core.Settings.SshKeyPath = value; } }

        /// <summary>Passphrase of the private key.</summary>
        public AuthorizationResponse SshKeyPassword { set { this.Core.Settings.SshKeyPassword = value; } }

        /// <summary>Whether the client is connected.</summary>
        public ConnectionState ConnectionState
        {
            get { return this.Core.State; }
        }

        /// <summary>The background worker that talks to the server.</summary>
        internal ClientCore Core { get; private set; }

        /// <summary>Connects in the background; the client's connection event tells the success.</summary>
        public CompletionCode ConnectAsync()
        {
            return this.Core.ConnectAsync();
        }
    }
}
