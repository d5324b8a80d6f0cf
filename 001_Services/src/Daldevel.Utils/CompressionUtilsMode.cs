namespace Daldevel.Utils
{
    /// <summary>
    /// How hard <see cref="CompressionUtils"/> compresses.
    /// </summary>
    public enum CompressionUtilsMode
    {
        /// <summary>Fastest compression.</summary>
        Fast,
        /// <summary>Smallest output.</summary>
        Best
    }
}
