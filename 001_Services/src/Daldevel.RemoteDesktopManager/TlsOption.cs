namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Transport security a MySQL account must use (REQUIRE NONE / SSL / X509).
    /// </summary>
    public enum TlsOption
    {
        /// <summary>No requirement.</summary>
        NONE,
        /// <summary>An encrypted connection.</summary>
        SSL,
        /// <summary>An encrypted connection with a client certificate.</summary>
        X509
    }
}
