// Stands in for the event handlers and event data of Rebex.Net.Sftp of the Rebex SFTP library (paid licence, not used), for
// the SFTP session stand-in (Sftp.cs).
using System;

namespace Rebex.Net
{
    /// <summary>Handles <see cref="Sftp.TransferProgress"/>.</summary>
    public delegate void SftpTransferProgressEventHandler(object sender, TransferProgressEventArgs e);

    /// <summary>Handles <see cref="Sftp.StateChanged"/>.</summary>
    public delegate void SftpStateChangedEventHandler(object sender, SftpStateChangedEventArgs e);

    /// <summary>Handles <see cref="Sftp.BatchTransferProgress"/>.</summary>
    public delegate void SftpBatchTransferProgressEventHandler(object sender, EventArgs e);

    /// <summary>Handles <see cref="Sftp.BatchTransferProblemDetected"/>.</summary>
    public delegate void SftpBatchTransferProblemDetectedEventHandler(object sender, EventArgs e);

    /// <summary>A change of the session state.</summary>
    public class SftpStateChangedEventArgs : EventArgs
    {
        internal SftpStateChangedEventArgs(SftpState oldState, SftpState newState)
        {
            this.OldState = oldState;
            this.NewState = newState;
        }

        /// <summary>The state before.</summary>
        public SftpState OldState { get; private set; }

        /// <summary>The state now.</summary>
        public SftpState NewState { get; private set; }
    }
}
