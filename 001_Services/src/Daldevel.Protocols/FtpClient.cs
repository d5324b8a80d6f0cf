using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// FTP client working in the background: calls return at once and their end is reported by
    /// <see cref="OnLoginSucessful"/> (read it with <see cref="ReadResult"/>).
    /// </summary>
    public class FtpClient : RemoteFileClient, IDisposable
    {
        /// <summary>Creates a disconnected client.</summary>
        public FtpClient()
            : base("FtpClient", s => new FtpTransport(s))
        {
            this.Core.Connected = () => this.OnConnectionCompleted?.Invoke(this, EventArgs.Empty);
            this.Core.ResultSink = r => this.OnLoginSucessful?.Invoke(this, EventArgs.Empty);
            this.Core.Settings.AuthenticateServer = (c, f) => this.OnAuthenticateServerCallback != null ? this.OnAuthenticateServerCallback(this, c, f) : SshServerAuthenticationResponse.Reject;
        }

        /// <summary>Raised once connected and logged in.</summary>
        public event EventHandler OnConnectionCompleted;

        /// <summary>Raised when an operation ended; see <see cref="ReadResult"/>.</summary>
        public event EventHandler OnLoginSucessful;

        /// <summary>Asked when the server's certificate or key is not trusted.</summary>
        public event ServerAuthenticationEventHandler OnAuthenticateServerCallback;

        /// <summary>True to raise <see cref="OnLog"/> for commands and replies.</summary>
        public bool IsCommandReplyLogEnabled { set { this.Core.LogEnabled = value; } }

        /// <summary>Log detail (0: normal, more: debug lines too).</summary>
        public short VerboseLevel { set { this.Core.VerboseLevel = value; } }

        /// <summary>Looks up a file in the background; the result (Download) lists it when it exists.</summary>
        public CompletionCode Download(string path)
        {
            return this.Core.PostStat(path, ResultType.Download);
        }

        /// <summary>Downloads a file into <paramref name="buffer"/> now; a List result follows.</summary>
        public CompletionCode DownloadData(string path, byte[] buffer)
        {
            return this.Core.ReadInto(path, buffer, ResultType.List);
        }

        /// <summary>Uploads bytes in the background (replacing the file); an Upload result follows.</summary>
        public CompletionCode UploadData(byte[] data, string path)
        {
            return this.Core.PostWrite(data, path, ResultType.Upload);
        }

        /// <summary>The result of the operation that just ended (first item).</summary>
        public FtpClientResult[] ReadResult()
        {
            return new[] { new FtpClientResult(this.Core.LastResult) };
        }

        /// <summary>Disconnects and stops the background thread.</summary>
        public void Dispose()
        {
            this.Core.Dispose();
        }
    }
}
