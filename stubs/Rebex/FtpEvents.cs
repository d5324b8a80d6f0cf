// Stands in for the event handlers and event data of Rebex.Net.Ftp of the Rebex FTP library (paid licence, not used), for
// the FTP session stand-in (Ftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>Handles <see cref="Ftp.TransferProgress"/>.</summary>
    public delegate void FtpTransferProgressEventHandler(object sender, TransferProgressEventArgs e);

    /// <summary>Handles <see cref="Ftp.StateChanged"/>.</summary>
    public delegate void FtpStateChangedEventHandler(object sender, FtpStateChangedEventArgs e);

    /// <summary>Handles <see cref="Ftp.BatchTransferProgress"/>.</summary>
    public delegate void FtpBatchTransferProgressEventHandler(object sender, EventArgs e);

    /// <summary>Handles <see cref="Ftp.BatchTransferProblemDetected"/>.</summary>
    public delegate void FtpBatchTransferProblemDetectedEventHandler(object sender, EventArgs e);

    /// <summary>A transfer that moved bytes (of an FTP or SFTP session).</summary>
    public class TransferProgressEventArgs : EventArgs
    {
        internal TransferProgressEventArgs(string remotePath, long bytesTransferred)
        {
            this.RemotePath = remotePath;
            this.BytesTransferred = bytesTransferred;
        }

        /// <summary>The remote file.</summary>
        public string RemotePath { get; private set; }

        /// <summary>Bytes moved.</summary>
        public long BytesTransferred { get; private set; }
    }

    /// <summary>A change of the session state.</summary>
    public class FtpStateChangedEventArgs : EventArgs
    {
        internal FtpStateChangedEventArgs(FtpState oldState, FtpState newState)
        {
            this.OldState = oldState;
            this.NewState = newState;
        }

        /// <summary>The state before.</summary>
        public FtpState OldState { get; private set; }

        /// <summary>The state now.</summary>
        public FtpState NewState { get; private set; }
    }
}
