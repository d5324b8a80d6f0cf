using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// SFTP client working in the background: calls return at once and their end is reported by
    /// <see cref="OnTransfer"/> (read it with <see cref="PrintResult"/>).
    /// </summary>
    public class SftpClient : RemoteFileClient
    {
        /// <summary>Creates a disconnected client.</summary>
        public SftpClient()
            : base("SftpClient", s => new SftpTransport(s))
        {
            this.Core.Connected = () => this.OnConnect?.Invoke(this, EventArgs.Empty);
            this.Core.ResultSink = r => this.OnTransfer?.Invoke(this, EventArgs.Empty);
            this.Core.Settings.AuthenticateServer = (c, f) => this.OnAuthenticationRequested != null ? this.OnAuthenticationRequested(this, c, f) : SshServerAuthenticationResponse.Reject;
        }

        /// <summary>Raised once connected and authenticated.</summary>
        public event EventHandler OnConnect;

        /// <summary>Raised when an operation ended; see <see cref="PrintResult"/>.</summary>
        public event EventHandler OnTransfer;

        /// <summary>Asked whether the server's host key may be trusted.</summary>
        public event ServerAuthenticationEventHandler OnAuthenticationRequested;

        /// <summary>Log detail; a value above 0 enables <see cref="OnLog"/>.</summary>
        public short VerboseLevel
        {
            set
            {
                this.Core.VerboseLevel = value;
                this.Core.LogEnabled = true;
            }
        }

        /// <summary>Disconnects.</summary>
        public void Disconnect()
        {
            this.Core.DisconnectNow();
        }

        /// <summary>Looks up a file in the background; the result (Download) lists it when it exists.</summary>
        public CompletionCode ExistsItem(string path)
        {
            return this.Core.PostStat(path, ResultType.Download);
        }

        /// <summary>Downloads a file into <paramref name="buffer"/> now; a Directory result follows.</summary>
        public CompletionCode GetItem(string path, byte[] buffer)
        {
            return this.Core.ReadInto(path, buffer, ResultType.Directory);
        }

        /// <summary>Uploads bytes in the background (replacing the file); an Upload result follows.</summary>
        public CompletionCode PutItem(byte[] data, string path)
        {
            return this.Core.PostWrite(data, path, ResultType.Upload);
        }

        /// <summary>The result of the operation that just ended (first item).</summary>
        public SftpClientResult[] PrintResult()
        {
            return new[] { new SftpClientResult(this.Core.LastResult) };
        }
    }
}
