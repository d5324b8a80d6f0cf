using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;

namespace App
{
    /// <summary>
    /// Network state and the programs that open links.
    /// </summary>
    public static class NetworkHelper
    {
        /// <summary>
        /// True when a network interface other than the loopback is up.
        /// </summary>
        public static bool IsNetworkAvailable
        {
            get
            {
                try
                {
                    foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (item.OperationalStatus == OperationalStatus.Up && item.NetworkInterfaceType != NetworkInterfaceType.Loopback && item.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                        {
                            return true;
                        }
                    }
                    return NetworkInterface.GetIsNetworkAvailable();
                }
                catch (NetworkInformationException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Identifier of the program registered for a URL scheme ("http", "ssh"...); empty when none is known.
        /// </summary>
        public static string GetHandlerBundleId(string scheme)
        {
            if (string.IsNullOrEmpty(scheme))
            {
                return string.Empty;
            }
            string output = Run("xdg-mime", "query default x-scheme-handler/" + scheme.TrimEnd(':', '/').ToLowerInvariant());
            return Path.GetFileNameWithoutExtension(output.Trim());
        }

        /// <summary>
        /// Identifier of the default web browser; empty when none is known.
        /// </summary>
        public static string GetDefaultBrowserBundleId()
        {
            string output = Run("xdg-settings", "get default-web-browser").Trim();
            return output.Length > 0 ? Path.GetFileNameWithoutExtension(output) : GetHandlerBundleId("http");
        }

        /// <summary>
        /// Description of the default web browser (its identifier); empty when none is known.
        /// </summary>
        public static string GetDefaultBrowserInfo()
        {
            return GetDefaultBrowserBundleId();
        }

        private static string Run(string fileName, string arguments)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(fileName, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using (Process process = Process.Start(info))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit(5000);
                    return process.ExitCode == 0 ? output : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
