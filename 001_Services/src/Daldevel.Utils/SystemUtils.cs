using System;
using System.IO;
using Microsoft.Win32;

namespace Daldevel.Utils
{
    /// <summary>
    /// Facts about the operating system the program runs on.
    /// </summary>
    public static class SystemUtils
    {
        /// <summary>
        /// True when the program runs in a remote (terminal services) session.
        /// </summary>
        public static bool IsRunningInTerminalServices
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    string sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
                    return !string.IsNullOrEmpty(sessionName) && sessionName.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
                }
                return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SSH_CONNECTION"))
                    || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SSH_TTY"));
            }
        }

        /// <summary>
        /// True when the operating system is a server edition.
        /// </summary>
        public static bool IsServer
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ProductOptions"))
                    {
                        string productType = key == null ? null : key.GetValue("ProductType") as string;
                        return productType != null && !productType.Equals("WinNT", StringComparison.OrdinalIgnoreCase);
                    }
                }
                // A Unix machine without a graphical session is taken as a server.
                return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))
                    && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WAYLAND_DISPLAY"))
                    && !Directory.Exists("/System/Library/CoreServices");
            }
        }

        /// <summary>
        /// True when the process runs as 32-bit x86 code.
        /// </summary>
        public static bool RunningInX86
        {
            get { return IntPtr.Size == 4; }
        }
    }
}
