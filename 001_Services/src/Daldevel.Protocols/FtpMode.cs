namespace Daldevel.Protocols
{
    /// <summary>
    /// FTP data connection mode.
    /// </summary>
    public enum FtpMode
    {
        /// <summary>The client opens the data connection (PASV).</summary>
        Passive,
        /// <summary>The server opens the data connection (PORT).</summary>
        Active
    }
}
