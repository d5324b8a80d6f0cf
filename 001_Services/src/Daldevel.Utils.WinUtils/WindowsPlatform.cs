using System;

namespace Daldevel.Utils.WinUtils
{
    /// <summary>
    /// Windows-only helpers of the utility library; on other systems they report that Windows is absent.
    /// </summary>
    internal static class WindowsPlatform
    {
        /// <summary>True when running on Windows.</summary>
        internal static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }
}
