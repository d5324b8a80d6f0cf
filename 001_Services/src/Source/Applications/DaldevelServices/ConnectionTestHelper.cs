/*
 * Network helpers for remote connections: they decide whether availability checks apply, probe
 * hosts by ICMP, by an external ping process or by TCP connect, resolve names and addresses, look
 * up MAC addresses and send Wake-on-LAN packets. A background worker walks a snapshot of queued
 * ConnectionCheck items. For each one it runs either a TCP scan or a ping, depending on the item's
 * method, and reports the item as progress. SetAvailableStatus stores results by connection ID in
 * a locked table, and GetConnectionAvailability reads that table, returning Unknown until a result
 * exists. Ping paths resolve a host once and cache the address on the PingConnection, so callers
 * that switch hosts must clear ResolvedHostIP first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using SystemConfiguration;
using System.Threading;
using Daldevel.RemoteDesktopManager;

namespace App
{
    public static class ConnectionChecker
    {
        /// <summary>
        /// Global option used by IsPingEnabled when a connection leaves its own ping mode at
        /// neither Enable nor Disable.
        /// </summary>
        public static bool IsServerAvailable
        {
            get { return OptionManager.CurrentOption.CheckForServerAvailability; }
        }

        /// <summary>
        /// Worker whose DoWork handler is m_ConnectionIsAvailableSimpleCheckBW_DoWork;
        /// CancelPingWorker does nothing while this is null.
        /// </summary>
        static BackgroundWorker m_ConnectionIsAvailableSimpleCheckBW;

        /// <summary>
        /// Lazily filled cache for LocalHostName; an empty value causes another DNS lookup on the
        /// next read.
        /// </summary>
        static string m_localhostName;

        /// <summary>
        /// Zero-length payload used by the two-argument PingWithStatus overload.
        /// </summary>
        static readonly byte[] DefaultBuffer = new byte[0];

        /// <summary>
        /// Maps connection ID to the last ConnectionIsAvailable result; every read and write locks
        /// on this table itself.
        /// </summary>
        static readonly Hashtable m_ConnectionisAvailableLookupTable = new Hashtable();

        public static string LocalHostName
        {
            get
            {
                // Caches the machine's host name after the first successful lookup.
                if (string.IsNullOrEmpty(m_localhostName))
                {
                    m_localhostName = System.Net.Dns.GetHostName();
                }
                return m_localhostName;
            }
        }

        public static string LocalIPAddress
        {
            get
            {

                // Returns the first IPv4 (InterNetwork) address that DNS lists for the local host
                // name, or an empty string if it lists only other families.
                IPAddress[] hostIPs = Dns.GetHostEntry(LocalHostName).AddressList;

                foreach (IPAddress addr in hostIPs)
                {
                    if (addr.AddressFamily.ToString() == "InterNetwork")
                    {
                        return addr.ToString();
                    }
                }
                return string.Empty;
            }
        }

        static string m_outsideIP;

        public static string PublicIPAddress
        {
            get
            {

                // Any earlier result is reused, including the empty string stored after a failure,
                // so a failed lookup is not retried for the life of the process.
                if (m_outsideIP != null)
                {
                    return m_outsideIP;
                }
                try
                {
                    string html;
                    using (var response = WebRequest.Create("https://checkip.example/ip.php").GetResponse())
                    {
                        var stream = response.GetResponseStream();
                        // This early return stores nothing in the cache, so the next read tries
                        // again.
                        if (stream == null)
                        {
                            return string.Empty;
                        }
                        using (var sr = new StreamReader(stream))
                        {
                            html = sr.ReadToEnd();
                        }
                    }

                    // The address is taken as the text from a fixed offset past the first "IP:"
                    // marker up to the last "</b>"; if either marker is missing, Substring throws
                    // and the catch caches an empty string.
                    int startIndex = html.IndexOf("IP:") + 9;
                    int lastIndex = html.LastIndexOf("</b>", StringComparison.Ordinal);

                    m_outsideIP = html.Substring(startIndex, lastIndex - startIndex);
                }
                catch (Exception exception)
                {
                    Logger.HandleError(exception);
                    m_outsideIP = string.Empty;
                }
                return m_outsideIP;
            }
        }

        /// <summary>
        /// A null connection is never pinged; an explicit Enable or Disable on the connection
        /// overrides the global option.
        /// </summary>
        public static bool IsPingEnabled(Connection connection)
        {
            if (connection == null) return false;
            if (connection.PingConnectionMode == PingConnectionMode.Enable) return true;
            if (connection.PingConnectionMode == PingConnectionMode.Disable) return false;

            return IsServerAvailable;
        }

        public static void CancelPingWorker()
        {
            // Cancellation is cooperative: the DoWork loop checks CancellationPending only before
            // each item, so the item in progress still finishes.
            if (m_ConnectionIsAvailableSimpleCheckBW == null) return;
            m_ConnectionIsAvailableSimpleCheckBW.CancelAsync();
        }

        /// <summary>
        /// Succeeds only if all count pings succeed; the first null or non-success reply stops the
        /// loop with false, and a count of zero returns true.
        /// </summary>
        public static bool PingAddressRepeatedly(IPAddress address, int timeout, int count)
        {
            int waitTime = OptionManager.CurrentOption.PingContinuousWaitTime;
            try
            {
                PingOptions options = new PingOptions(128, false);
                Ping ping = new Ping();
                byte[] buffer = new byte[32];
                for (int i = 0; i < count; i++)
                {
                    PingReply reply = ping.Send(address, timeout, buffer, options);
                    if (reply == null)
                    {
                        return false;
                    }

                    if (reply.Status != IPStatus.Success)
                    {
                        return false;
                    }

                    // Each successful ping is followed by the configured wait plus 250 ms, so
                    // count 3 with a wait of 500 ms sleeps at least 2250 ms in total.
                    Thread.Sleep(waitTime);
                    Thread.Sleep(250);
                }
            }
            catch (Exception e)
            {
                // Exceptions are passed to the logger's retry check, and the result is always
                // false.
                Logger.IsRetryable(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts an asynchronous connect and waits at most timeoutSeconds; a timeout closes the
        /// client and returns false.
        /// </summary>
        public static bool TryTcpConnect(string host, int port, int timeoutSeconds)
        {
            using (TcpClient client = new TcpClient())
            {
                IAsyncResult asyncResult = client.BeginConnect(host, port, null, null);
                WaitHandle waitHandle = asyncResult.AsyncWaitHandle;
                try
                {
                    if (!asyncResult.AsyncWaitHandle.WaitOne(new TimeSpan(0, 0, timeoutSeconds), false))
                    {
                        client.Close();
                        return false;
                    }
                    // EndConnect rethrows a refused or failed connect, which the catch turns into
                    // false.
                    client.EndConnect(asyncResult);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    // The wait handle is closed on every path, including the timeout and failure
                    // returns.
                    waitHandle.Close();
                }
                return true;
            }
        }

        /// <summary>
        /// Uses a fixed 10000 timeout; only SocketException becomes false, and other exceptions
        /// reach the caller, which ScanHostPort relies on for its fallback.
        /// </summary>
        public static bool IsTcpPortOpen(string host, int port)
        {
            try
            {
                TcpClient client = new TimedTcpConnector(host, port, 10000).Connect();
                client.GetStream().Close();
                client.Close();
            }
            catch (SocketException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Never returns null; a failed lookup yields an empty array, and it shows an error only
        /// when showError is set.
        /// </summary>
        public static IPAddress[] ResolveHostAddresses(string host, bool showError)
        {
            try
            {
                return Dns.GetHostAddresses(host);
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
                if (showError)
                {
                    Diagnostics2.Dialogs.LogError(Messages.UnableToResolveHostName + host, false);
                }
                return new IPAddress[0];
            }
        }

        /// <summary>
        /// Only a literal IP address is reverse-resolved to a host name; any other input is
        /// returned unchanged.
        /// </summary>
        public static string ResolveHostName(string host, bool showError)
        {
            try
            {
                IPAddress address;
                if (IPAddress.TryParse(host, out address))
                {
                    host = Dns.GetHostEntry(address.ToString()).HostName;
                }
                return host;
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
                // On failure, a quiet call returns the original input, while a call that shows the
                // error returns null, so callers must handle both.
                if (!showError)
                {
                    return host;
                }
                Diagnostics2.Dialogs.LogError(Messages.UnableToResolveHostName + host, false);
                return null;
            }
        }

        public static bool IsNetworkReachable()
        {
            try
            {
                NetworkReachabilityFlags flags;
                // Queries reachability for the any-address, which stands for the default route;
                // the network counts as reachable only if it is reachable and needs no connection
                // to be established first.
                new NetworkReachability(IPAddress.Any).TryGetFlags(out flags);
                bool isReachable = (flags & NetworkReachabilityFlags.Reachable) != 0;
                bool connectionRequired = (flags & NetworkReachabilityFlags.ConnectionRequired) != 0;
                return isReachable && !connectionRequired;
            }
            catch (Exception e)
            {
                Logger.HandleError(e);
                return false;
            }
        }

        /// <summary>
        /// Works on a copy of the run list, so changes to the list while the worker runs do not
        /// affect this pass.
        /// </summary>
        static void m_ConnectionIsAvailableSimpleCheckBW_DoWork(object sender, DoWorkEventArgs e)
        {
            var items = m_ConnectionIsAvailableSimpleCheckBWRun.ToArray();
            foreach (ConnectionCheck t in items)
            {
                if (m_ConnectionIsAvailableSimpleCheckBW.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                var qcparam = t.Parameters;

                // The Scan method tests a TCP port; every other method uses the ping path.
                if (qcparam.PingConnectionMethod == PingConnectionMethod.Scan)
                {
                    t.ConnectionIsAvailable = PingConnectionHost(qcparam);
                }
                else
                {
                    t.ConnectionIsAvailable = Ping(qcparam);
                }

                // Each checked item is sent back through progress as it finishes, not all together
                // at the end.
                m_ConnectionIsAvailableSimpleCheckBW.ReportProgress(0, (object)t);
            }
        }

        /// <summary>
        /// Queue of checks that the worker processes; DoWork reads it through a snapshot.
        /// </summary>
        static readonly List<ConnectionCheck> m_ConnectionIsAvailableSimpleCheckBWRun = new List<ConnectionCheck>();

        //
        // Checks if a connection is available. If the connection type is not supported for the IsAvailable index, it'll return Unknown.
        //
        // <param name="connection">The connection to check if available.</param>
        // <returns>The result of the check.</returns>
        public static ConnectionIsAvailable GetConnectionAvailability(Connection connection)
        {
            // None means checking is off for this connection; Unknown means it is on but the
            // connection type is unsupported or no result has been stored yet.
            if (connection == null || !ConnectionChecker.IsPingEnabled(connection))
            {
                return ConnectionIsAvailable.None;
            }

            if (!ConnectionHandlerRegistry.IsSupported(connection.ConnectionType, connection.ConnectionSubType))
            {
                return ConnectionIsAvailable.Unknown;
            }

            lock (m_ConnectionisAvailableLookupTable)
            {
                if (!m_ConnectionisAvailableLookupTable.ContainsKey(connection.ID))
                {
                    return ConnectionIsAvailable.Unknown;
                }

                return (ConnectionIsAvailable)m_ConnectionisAvailableLookupTable[connection.ID];
            }
        }

        /// <summary>
        /// Returns an empty string for an empty host or any failure, which is logged.
        /// </summary>
        public static string GetMacAddress(string host)
        {
            if (string.IsNullOrEmpty(host)) return string.Empty;
            try
            {
                string ip = NSHost.FromName(host).Address.ToString();
                // An all-zero or empty resolved address makes this return the local interface's
                // MAC instead of a remote one.
                if (ip == "0.0.0.0" || ip == "") // loopback, return local address
                {
                    return Daldevel.NativeHelper.NativeHelper.GetMACAddressFromNetworkInterface(NetworkHelper.GetDefaultBrowserInfo());
                }

                // The host is pinged before its MAC is looked up, and the MAC text is then
                // normalised to two-digit lowercase hex groups.
                ConnectionChecker.PingByMethod(new PingConnection(ip));
                return ConnectionChecker.ConvertIPAddressToMACAddress(Daldevel.NativeHelper.NativeHelper.GetMACAddressFromIP(ip));
            }
            catch (Exception e)
            {
                Logger.HandleError(e);
                return string.Empty;
            }
        }

        public static bool PingByMethod(PingConnection ipRange)
        {
            // Ping and IcmpHighPacket take the same path here; any method not listed returns
            // false.
            switch (ipRange.PingConnectionMethod)
            {
                case PingConnectionMethod.Ping:
                    return PingUntilReply(ipRange);
                case PingConnectionMethod.IcmpHighPacket:
                    return PingUntilReply(ipRange);
                case PingConnectionMethod.Scan:
                    return ScanHostPort(ipRange);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tries each host in order and returns the first one that answers by the chosen method, or
        /// null if none do; one PingConnection object is reused for every host.
        /// </summary>
        public static string PingFirstAvailableHost(Connection myConnection, IEnumerable<string> connectionHostArray, PingConnectionMethod pingType)
        {
            PingConnection range = myConnection.ToPingConnection();
            range.PingConnectionMethod = pingType;
            
            foreach (string host in connectionHostArray)
            {
                // Each candidate is expanded against the connection before use, and the expanded
                // name is what is shown, probed and returned.
                string hostName = PathNormalizer.ResolveHost(host, false, myConnection, 0);
                string msg = Messages.PingingHostSpace + hostName;
                if (range.PingConnectionMethod == PingConnectionMethod.Scan)
                {
                    msg = Messages.ScanningPortSpace + hostName;
                }

                string validHost = null;
                Diagnostics2.Dialogs.ShowWaitProgress(msg, () =>
                {
                    ProductInfo.Reset2();
                    Diagnostics2.Dialogs.SetWaitProgressDelay(300);
                    range.Host = hostName;

                    // Clears the cached address so Ping resolves this host rather than reusing the
                    // previous candidate's IP.
                    range.ResolvedHostIP = null;
                    if (ConnectionChecker.PingByMethod(range))
                    {
                        validHost = hostName;
                    }
                }, null);
                // validHost is set inside the callback; the check after ShowWaitProgress assumes
                // the callback has run by the time it returns.
                if (!String.IsNullOrEmpty(validHost))
                {
                    return validHost;
                }
            }
                                                                         
            return null;
        }

        public static bool IsUrlReachable(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Waits at most 2000 ms; only an HTTP 200 counts as reachable, and errors or other
                // statuses that throw return false.
                request.Timeout = 2000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsValidIpAddress(string ipValue)
        {
            try
            {
                // IPAddress.Parse throws for null or malformed text, and the catch turns that into
                // false.
                return !string.IsNullOrEmpty(IPAddress.Parse(ipValue).ToString());
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for an empty host or a failed lookup instead of throwing.
        /// </summary>
        public static IPAddress ResolveIPAddress(String host, bool askUserIfCantResolve = true)
        {
            if (String.IsNullOrEmpty(host))
            {
                return null;
            }

            using (Profiler.Begin(string.Format("ResolveHost [{0}]", host), true, ProfilerLevel.Normal))
            {
                try
                {
                    IPAddress ipAdr;
                    // A literal address is returned as-is without any DNS lookup.
                    if (IPAddress.TryParse(host, out ipAdr))
                    {
                        return ipAdr;
                    }
                }
                catch
                {
                }
                try
                {
                    IPHostEntry entry = Dns.GetHostEntry(ApplicationHost.Instance.GetIPConnectionHost(host));
                    // Prefers the first IPv4 entry; if there is none, it falls back to the first
                    // address of any family, and an empty list throws into the catch and returns
                    // null.
                    foreach (IPAddress address in entry.AddressList)
                    {
                        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            return address;
                        }
                    }
                    return entry.AddressList[0];
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Fallback chain: the connection's broadcast text as a literal IP, then that text resolved
        /// by DNS, then the global option as a literal, then the global option resolved, and
        /// finally 255.255.255.255.
        /// </summary>
        public static IPAddress GetBroadcastAddress(Connection connection)
        {
            IPAddress IPAddressvalue;

            bool _hasResolvedHostIPSuccessfully =
                IPAddress.TryParse(connection.WakeOnLANBroadcastIPAddress, out IPAddressvalue);



            if (!_hasResolvedHostIPSuccessfully)
            {
                // Obtain DNS information from host server
                IPAddress[] results =
                    ConnectionChecker.ResolveHostAddresses(
                        connection.WakeOnLANBroadcastIPAddress, true);


                // The first resolved address goes through string form and TryParse; an empty
                // result parses "" and fails, so the next fallback runs.
                _hasResolvedHostIPSuccessfully =
                    IPAddress.TryParse(results == null || !results.Any()
                                           ? string.Empty
                                           : results[0].ToString(),
                                       out IPAddressvalue);
            }

            // The connection-level failures mean the global Wake-on-LAN broadcast setting is tried
            // next.
            if (!_hasResolvedHostIPSuccessfully)
            {
                _hasResolvedHostIPSuccessfully =
                    IPAddress.TryParse(OptionManager.CurrentOption.WakeOnLANBroadcastIPAddress, out IPAddressvalue);
            }
            if (!_hasResolvedHostIPSuccessfully)
            {
                // Obtain DNS information from host server
                IPAddress[] results =
                    ConnectionChecker.ResolveHostAddresses(
                        OptionManager.CurrentOption.WakeOnLANBroadcastIPAddress, true);


                _hasResolvedHostIPSuccessfully =
                    IPAddress.TryParse(results == null || !results.Any()
                                           ? string.Empty
                                           : results[0].ToString(),
                                       out IPAddressvalue);
            }

            // With nothing else usable, the limited broadcast address is returned, so this method
            // always returns a value.
            if (!_hasResolvedHostIPSuccessfully)
            {
                IPAddressvalue = IPAddress.Broadcast;
            }

            return IPAddressvalue;
        }

        // Send an ICMP echo request and wait for a response.
        public static IPStatus PingWithStatus(IPAddress hostNameOrAddress, int timeout)
        {
            // Uses an empty payload and default PingOptions (TTL 128, fragmentation allowed).
            return PingWithStatus(hostNameOrAddress, timeout, DefaultBuffer);
        }

        // Send an ICMP echo request and wait for a response.
        public static IPStatus PingWithStatus(IPAddress hostNameOrAddress, int timeout, byte[] buffer)
        {
            return PingWithStatus(hostNameOrAddress, timeout, buffer, new PingOptions());
        }

        // Send an ICMP echo request and wait for a response.
        public static IPStatus PingWithStatus(string hostNameOrAddress, int timeout, byte[] buffer,
            PingOptions options)
        {
            // Only the first address DNS returns is pinged; a name with no addresses throws before
            // any ping is sent.
            return PingWithStatus(Dns.GetHostAddresses(hostNameOrAddress)[0], timeout, buffer, options);
        }

        // Send an ICMP echo request and wait for a response.
        public static IPStatus PingWithStatus(IPAddress hostNameOrAddress, int timeout, byte[] buffer,
            PingOptions options)
        {
            // Argument checks run before any process starts; a payload over 65500 bytes is
            // rejected.
            if (hostNameOrAddress == null)
            {
                throw new ArgumentNullException("hostNameOrAddress");
            }
            if (timeout < 0)
            {
                throw new ArgumentOutOfRangeException("timeout", "The timeout value must be non-negative.");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (buffer.Length > 65500)
            {
                throw new ArgumentException("buffer");
            }


            return InternalSend(hostNameOrAddress, timeout, buffer, options);
        }

        public static bool SendWakeOnLan(Connection connection)
        {
            // A connection without a stored MAC returns false without logging anything.
            string mac = connection.MetaInformation.MAC;
            if (string.IsNullOrEmpty(mac))
            {
                return false;
            }

            byte[] macBytes;
            // A MAC that cannot be converted to bytes is logged with the bad value and returns
            // false.
            if (!MACAddressUtils.TryConvertToByteArray(mac, out macBytes))
            {
                Diagnostics2.Dialogs.LogError(string.Format(Messages.MACAddressMustContain6BytesSeparatedByColonX, mac), false);
                return false;
            }

            IPAddress broadcastAddress = GetBroadcastAddress(connection);
            // A port of zero or less on the connection means the global Wake-on-LAN port is used.
            int port = connection.WakeOnLANPort > 0 ? connection.WakeOnLANPort : OptionManager.CurrentOption.WakeOnLanPort;
            try
            {
                // Sending goes through the connection action runner, and any exception from it
                // becomes a warning log and false.
                ConnectionActionRunner.Execute<object, SendMagicPacketParameters>(connection, ConnectionActions.SendMagicPacket, null, new SendMagicPacketParameters
                {
                    MacAddress = macBytes,
                    BroadcastIPAddress = broadcastAddress,
                    Port = port
                });
                return true;
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
                Logger.HandleError("" + mac + "", DebugLevel.Warning, false);
                return false;
            }
        }

        static string BuildCommandLine(IPAddress target, int timeout, PingOptions pingOptions)
        {
            var argsBuilder = new StringBuilder();
            var invariantCulture = CultureInfo.InvariantCulture;
            uint timeoutInMilliseconds = Convert.ToUInt32(timeout);
            argsBuilder.AppendFormat(invariantCulture, " -n {0} -w {1} -i {2}", 1, timeoutInMilliseconds, pingOptions.Ttl);

            if (pingOptions.DontFragment)
            {
                argsBuilder.Append(" -f");
            }

            argsBuilder.Append(" " + target.ToString());

            return argsBuilder.ToString();
        }

        /// <summary>
        /// Runs the external ping process hidden with redirected output and maps its result to an
        /// IPStatus instead of using the Ping class.
        /// </summary>
        static IPStatus InternalSend(IPAddress target, int timeout, byte[] buffer, PingOptions options)
        {
            var process = new Process();

            string args = BuildCommandLine(target, timeout, options);
            process.StartInfo.FileName = "ping.exe";
            process.StartInfo.Arguments = args;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;

            bool started = false;
            try
            {
                started = process.Start();
                // Both redirected streams are read to the end before waiting, so the child cannot
                // block on a full output pipe.
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();

                // Not exiting within the timeout, or exit code 2, gives TimedOut; exit code 1
                // gives TtlExpired; any other code gives Success, and an exception gives Unknown.
                if (!process.WaitForExit(timeout)
                    || (process.HasExited && process.ExitCode == 2))
                {
                    return IPStatus.TimedOut;
                }

                if (process.ExitCode == 1) return IPStatus.TtlExpired;
                return IPStatus.Success;
            }
            catch (Exception)
            {
                return IPStatus.Unknown;
            }
            finally
            {
                if (process != null)
                {
                    // A process that was started and is still running is killed before disposal,
                    // so a timed-out ping does not outlive this call.
                    if (started && !process.HasExited)
                    {
                        process.Kill();
                    }
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Unknown if the host part is empty; otherwise it resolves the host once and caches the IP
        /// on qcparams for later attempts.
        /// </summary>
        private static ConnectionIsAvailable Ping(PingConnection qcparams)
        {
            string host = PathJoiner.GetIPConnectionHost(qcparams.Host);
            if (string.IsNullOrEmpty(host))
            {
                return ConnectionIsAvailable.Unknown;
            }

            IPAddress hostIP;
            try
            {
                if (qcparams.ResolvedHostIP == null)
                {
                    qcparams.ResolvedHostIP = ConnectionChecker.ResolveIPAddress(host, true);
                }

                hostIP = qcparams.ResolvedHostIP;
            }
            catch (Exception)
            {
                // ResolveIPAddress returns null rather than throwing, so a failed lookup usually
                // passes this point and fails in the ping below.
                return ConnectionIsAvailable.False;
            }

            try
            {
                // Two probes run: a null reply from the Ping class gives Unknown, and otherwise
                // only the external process status decides True or False.
                PingReply reply = new Ping().Send(hostIP, qcparams.PingTimeout);
                IPStatus status = ConnectionChecker.PingWithStatus(hostIP, qcparams.PingTimeout);

                if (reply == null)
                    return ConnectionIsAvailable.Unknown;

                if (status == IPStatus.Success)
                    return ConnectionIsAvailable.True;

                return ConnectionIsAvailable.False;
            }
            catch (Exception)
            {
                return ConnectionIsAvailable.False;
            }
        }

        /// <summary>
        /// Checks the raw host against the connection's port through the string overload of
        /// IsTcpPortOpen.
        /// </summary>
        private static ConnectionIsAvailable PingConnectionHost(PingConnection qcparams)
        {
            if (string.IsNullOrEmpty(qcparams.Host))
            {
                return ConnectionIsAvailable.Unknown;
            }

            if (IsTcpPortOpen(qcparams.Host, qcparams.Port))
            {
                return ConnectionIsAvailable.True;
            }

            return ConnectionIsAvailable.False;
        }

        /// <summary>
        /// Waits up to 10 seconds for the connect to start; GetStream throws a
        /// SocketException-derived error or another exception when the socket is not connected.
        /// </summary>
        private static bool IsTcpPortOpen(IPAddress hostIP, int port)
        {
            TcpClient client = new TcpClient();

            try
            {
                IAsyncResult asyncResult = client.BeginConnect(hostIP, port, null, null);
                bool success = asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10));

                client.GetStream().Close();

                client.Close();

                if (!success)
                {
                    return false;
                }
            }
            catch (SocketException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rewrites colon-separated hex groups as two-digit lowercase hex, for example "0:1B:a"
        /// becomes "00:1b:0a"; the last Substring drops the trailing colon.
        /// </summary>
        private static string ConvertIPAddressToMACAddress(string ip)
        {
            string[] hexStrings = ip.Split(':');
            string result = string.Empty;
            hexStrings.ForEach(c => result += string.Format("{0:x2}:", Convert.ToInt32(c, 16)));
            return result.Substring(0, result.Length - 1);
        }

        /// <summary>
        /// Tries up to PacketCount times and stops at the first True; a PacketCount of zero returns
        /// false without pinging.
        /// </summary>
        static bool PingUntilReply(PingConnection qcparams)
        {
            for (int i = 0; i < qcparams.PacketCount; i++)
            {
                if (Ping(qcparams) == ConnectionIsAvailable.True)
                {
                    return true;
                }
            }
            return false;
        }

        static bool ScanHostPort(PingConnection qcparams)
        {
            // A port embedded in the host string wins, for example "server:3389" gives 3389;
            // otherwise qcparams.Port is used, and a port below 1 means false.
            int port = PathJoiner.GetIPConnectionHostPort(qcparams.Host, -1);
            if (port < 1) port = qcparams.Port;
            if (port < 1) return false;

            string host = PathJoiner.GetIPConnectionHost(qcparams.Host);
            try
            {
                // The host name is tried first; only an exception that this attempt does not
                // handle falls through to a retry against the resolved IP.
                return IsTcpPortOpen(host, port);
            }
            catch (Exception e)
            {
                Logger.HandleError(e);
            }

            try
            {
                // The fallback uses the IPAddress overload, and a null resolution there throws
                // into the catch and returns false.
                return IsTcpPortOpen(ResolveIPAddress(host, true), port);
            }
            catch (Exception e)
            {
                Logger.HandleError(e);
                return false;
            }
        }

        /// <summary>
        /// Stores an item's result under its ID in the shared table, overwriting any earlier
        /// result; null items are ignored.
        /// </summary>
        static void SetAvailableStatus(ConnectionCheck itemToUpdate)
        {
            if (itemToUpdate == null)
            {
                return;
            }

            lock (m_ConnectionisAvailableLookupTable)
            {
                m_ConnectionisAvailableLookupTable[itemToUpdate.ID] = itemToUpdate.ConnectionIsAvailable;
            }
        }
    }
}
