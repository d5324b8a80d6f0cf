namespace Daldevel.Protocols
{
    /// <summary>
    /// IP version a connection uses.
    /// </summary>
    public enum InternetProtocol
    {
        /// <summary>Whichever the host name resolves to.</summary>
        Auto,
        /// <summary>IPv4 only.</summary>
        IPv4,
        /// <summary>IPv6 only.</summary>
        IPv6
    }
}
