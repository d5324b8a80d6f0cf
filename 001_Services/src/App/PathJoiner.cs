using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Joins and splits addresses and paths, and runs external commands.
    /// </summary>
    public static class PathJoiner
    {
        #region Addresses

        /// <summary>
        /// "address:port" (the address alone when the port is not positive).
        /// </summary>
        public static string Join(string address, int port)
        {
            address = StringUtils.NullToEmpty(address).Trim();
            if (port <= 0)
            {
                return address;
            }
            IPAddress ip;
            if (IPAddress.TryParse(address, out ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                address = "[" + address + "]";
            }
            return address + ":" + port.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The address of a web server with its port put in (the address as given when the port is not positive).
        /// </summary>
        public static string BuildUrl(string url, int port)
        {
            url = StringUtils.NullToEmpty(url).Trim();
            Uri uri;
            if (port <= 0 || !Uri.TryCreate(url.Contains("://") ? url : "https://" + url, UriKind.Absolute, out uri))
            {
                return url;
            }
            return new UriBuilder(uri) { Port = port }.Uri.ToString();
        }

        /// <summary>
        /// Joins two path parts with one separator between them; when the second part is a port number, gives
        /// "address:port" as <see cref="Join(string, int)"/> does.
        /// </summary>
        public static string Join(string path1, string path2)
        {
            int port;
            if (!string.IsNullOrEmpty(path2) && int.TryParse(path2.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                return Join(path1, port);
            }
            if (string.IsNullOrEmpty(path1))
            {
                return StringUtils.NullToEmpty(path2);
            }
            if (string.IsNullOrEmpty(path2))
            {
                return path1;
            }
            return path1.TrimEnd('/', '\\') + Path.DirectorySeparatorChar + path2.TrimStart('/', '\\');
        }

        /// <summary>
        /// The host part of "host", "host:port" or "[ipv6]:port".
        /// </summary>
        public static string GetIPConnectionHost(string host)
        {
            string value = StringUtils.NullToEmpty(host).Trim();
            if (value.StartsWith("[", StringComparison.Ordinal))
            {
                int end = value.IndexOf(']');
                return end > 0 ? value.Substring(1, end - 1) : value.TrimStart('[');
            }
            int colon = value.IndexOf(':');
            if (colon > 0 && colon == value.LastIndexOf(':'))
            {
                return value.Substring(0, colon);
            }
            return value;
        }

        /// <summary>
        /// The port of "host:port" or "[ipv6]:port"; <paramref name="defaultPort"/> when there is none.
        /// </summary>
        public static int GetIPConnectionHostPort(string host, int defaultPort)
        {
            string value = StringUtils.NullToEmpty(host).Trim();
            string portText = null;
            if (value.StartsWith("[", StringComparison.Ordinal))
            {
                int end = value.IndexOf("]:", StringComparison.Ordinal);
                if (end > 0)
                {
                    portText = value.Substring(end + 2);
                }
            }
            else
            {
                int colon = value.IndexOf(':');
                if (colon > 0 && colon == value.LastIndexOf(':'))
                {
                    portText = value.Substring(colon + 1);
                }
            }
            int port;
            if (portText != null && int.TryParse(portText, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) && port > 0 && port <= 65535)
            {
                return port;
            }
            return defaultPort;
        }

        /// <summary>
        /// The value written after "full address:s:" in an .rdp file for an address or URL (its scheme removed).
        /// </summary>
        public static string ToFullAddress(string url)
        {
            string value = StringUtils.NullToEmpty(url).Trim();
            int scheme = value.IndexOf("://", StringComparison.Ordinal);
            if (scheme > 0)
            {
                value = value.Substring(scheme + 3);
            }
            return value.TrimEnd('/');
        }

        /// <summary>
        /// The address read from the value of "full address:s:" in an .rdp file.
        /// </summary>
        public static string FromFullAddress(string value)
        {
            return StringUtils.NullToEmpty(value).Trim().Trim('"');
        }

        /// <summary>
        /// The value as shown to the user (see <see cref="PathNormalizer.GetClearValue"/>).
        /// </summary>
        public static string GetClearValue(string value)
        {
            return PathNormalizer.GetClearValue(value);
        }

        #endregion

        #region Paths

        /// <summary>
        /// A path with forward slashes and no doubled separators (as used in file URLs).
        /// </summary>
        public static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path ?? string.Empty;
            }
            string result = path.Replace('\\', '/');
            while (result.Contains("//"))
            {
                result = result.Replace("//", "/");
            }
            return result;
        }

        #endregion

        #region Processes

        /// <summary>
        /// Memory used by this process (working set), in megabytes.
        /// </summary>
        public static long MemoryUsageInMegabytes
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    return process.WorkingSet64 / (1024 * 1024);
                }
            }
        }

        /// <summary>
        /// True if the process has ended (or cannot be queried any more).
        /// </summary>
        public static bool IsWin32ProcessTerminated(Process process)
        {
            if (process == null)
            {
                return true;
            }
            try
            {
                return process.HasExited;
            }
            catch (InvalidOperationException)
            {
                return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Runs a command line (program and arguments) or a script file.
        /// </summary>
        /// <param name="commandLine">The command line or script path.</param>
        /// <param name="useDefaultWorkingDirectory">Run in the program's folder rather than the command's own.</param>
        /// <param name="workingDirectory">Folder to run in (null: chosen by <paramref name="useDefaultWorkingDirectory"/>).</param>
        /// <param name="waitForExit">Wait until the command ends.</param>
        /// <param name="timeout">Longest wait in seconds (0 or less: no limit).</param>
        /// <param name="hidden">Run without a window.</param>
        /// <param name="pause">Wait for a key press on the console once the command ended.</param>
        /// <returns>The exit code when waited for and ended, else null.</returns>
        public static int? ExecuteExternal(string commandLine, bool useDefaultWorkingDirectory, string workingDirectory, bool waitForExit, int timeout, bool hidden, bool pause)
        {
            if (string.IsNullOrWhiteSpace(commandLine))
            {
                return null;
            }
            string fileName;
            string arguments;
            SplitCommandLine(commandLine.Trim(), out fileName, out arguments);
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = hidden
            };
            if (!string.IsNullOrEmpty(workingDirectory))
            {
                info.WorkingDirectory = workingDirectory;
            }
            else if (useDefaultWorkingDirectory)
            {
                info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (Directory.Exists(folder))
                {
                    info.WorkingDirectory = folder;
                }
            }
            using (Process process = Process.Start(info))
            {
                if (process == null || !waitForExit)
                {
                    return null;
                }
                bool ended = timeout > 0 ? process.WaitForExit(timeout * 1000) : process.WaitForExit(int.MaxValue);
                if (pause && !Console.IsInputRedirected)
                {
                    Console.WriteLine("Press a key to continue...");
                    Console.ReadKey(true);
                }
                return ended ? process.ExitCode : (int?)null;
            }
        }

        private static void SplitCommandLine(string commandLine, out string fileName, out string arguments)
        {
            if (File.Exists(commandLine))
            {
                fileName = commandLine;
                arguments = string.Empty;
                return;
            }
            if (commandLine.StartsWith("\"", StringComparison.Ordinal))
            {
                int end = commandLine.IndexOf('"', 1);
                if (end > 0)
                {
                    fileName = commandLine.Substring(1, end - 1);
                    arguments = commandLine.Substring(end + 1).Trim();
                    return;
                }
            }
            int space = commandLine.IndexOf(' ');
            fileName = space > 0 ? commandLine.Substring(0, space) : commandLine;
            arguments = space > 0 ? commandLine.Substring(space + 1).Trim() : string.Empty;
        }

        #endregion
    }
}
