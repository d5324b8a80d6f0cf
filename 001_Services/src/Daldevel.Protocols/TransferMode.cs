namespace Daldevel.Protocols
{
    /// <summary>
    /// Whether a transfer call waits for its end.
    /// </summary>
    public enum TransferMode
    {
        /// <summary>The call returns when the transfer is done.</summary>
        Sync,
        /// <summary>The call returns at once; the end is reported by an event.</summary>
        Async
    }
}
