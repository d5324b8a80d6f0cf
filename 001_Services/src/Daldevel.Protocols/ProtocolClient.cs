using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// WebDAV client for file exchange: listing a folder, downloading and uploading, with the end of each
    /// operation reported by <see cref="ResultReceived"/> (read it with <see cref="GetResults"/>).
    /// </summary>
    public class ProtocolClient
    {
        private readonly ClientCore core;

        /// <summary>Creates a disconnected client.</summary>
        public ProtocolClient()
        {
            this.core = new ClientCore("ProtocolClient", s => new WebDavTransport(s));
            this.core.Connected = () => this.Connected?.Invoke(this, EventArgs.Empty);
            this.core.ResultSink = r => this.ResultReceived?.Invoke(this, EventArgs.Empty);
            this.core.LogSink = (t, m) => this.LogReceived?.Invoke(this, t, m);
        }

        /// <summary>Raised once connected.</summary>
        public event EventHandler Connected;

        /// <summary>Raised when an operation ended; see <see cref="GetResults"/>.</summary>
        public event EventHandler ResultReceived;

        /// <summary>Raised for each line of the command/reply log.</summary>
        public event ProtocolLogEventHandler LogReceived;

        /// <summary>Server host.</summary>
        public string Host { set { this.core.Settings.Host = value; } }

        /// <summary>Server port (80, or 443 with TLS, when 0).</summary>
        public int Port { set { this.core.Settings.Port = value; } }

        /// <summary>User name.</summary>
        public string User { set { this.core.Settings.User = value; } }

        /// <summary>Password.</summary>
        public AuthorizationResponse Password { set { this.core.Settings.Password = value; } }

        /// <summary>True for HTTPS.</summary>
        public bool UseSsl { set { this.core.Settings.UseSsl = value; } }

        /// <summary>True to raise <see cref="LogReceived"/> for commands and replies.</summary>
        public bool IsCommandReplyLogEnabled { set { this.core.LogEnabled = value; } }

        /// <summary>Log detail.</summary>
        public short VerboseLevel { set { this.core.VerboseLevel = value; } }

        /// <summary>Whether the client is connected.</summary>
        public ConnectionState State
        {
            get { return this.core.State; }
        }

        /// <summary>Connects now; <see cref="Connected"/> is raised on success.</summary>
        public CompletionCode Connect()
        {
            return this.core.Connect();
        }

        /// <summary>Lists a folder in the background; the result (AsyncDownload) holds its files.</summary>
        public CompletionCode ChangePath(string path)
        {
            return this.core.PostList(path, ResultType.AsyncDownload);
        }

        /// <summary>Downloads a file into <paramref name="buffer"/> now; an AsyncPath result follows.</summary>
        public CompletionCode Download(string path, byte[] buffer)
        {
            return this.core.ReadInto(path, buffer, ResultType.AsyncPath);
        }

        /// <summary>Uploads bytes in the background; an AsyncUpload result follows.</summary>
        public CompletionCode Upload(byte[] data, string path)
        {
            return this.core.PostWrite(data, path, ResultType.AsyncUpload);
        }

        /// <summary>The result of the operation that just ended (first item).</summary>
        public ProtocolClientResult[] GetResults()
        {
            return new[] { new ProtocolClientResult(this.core.LastResult) };
        }
    }
}
