using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// Version number helpers.
    /// </summary>
    public static class VersionUtils
    {
        /// <summary>
        /// True if the text is a version number such as "1.2" or "2024.1.3.0".
        /// </summary>
        public static bool IsValid(string version)
        {
            Version parsed;
            return !string.IsNullOrEmpty(version) && Version.TryParse(version.Trim(), out parsed);
        }
    }
}
