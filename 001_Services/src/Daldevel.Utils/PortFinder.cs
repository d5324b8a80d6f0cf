using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Daldevel.Utils
{
    /// <summary>
    /// Finds free local ports.
    /// </summary>
    public static class PortFinder
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// A local port between <paramref name="minPort"/> and <paramref name="maxPort"/> that nothing listens on or uses; -1 when none is free.
        /// </summary>
        /// <param name="minPort">Lowest port.</param>
        /// <param name="maxPort">Highest port.</param>
        /// <param name="randomStart">Start the search at a random port of the range rather than at its start.</param>
        /// <param name="checkTcp">Skip ports used by TCP listeners and connections.</param>
        /// <param name="checkUdp">Skip ports used by UDP listeners.</param>
        /// <param name="excludedPorts">More ports to skip (may be null).</param>
        public static int FindAvailablePort(int minPort, int maxPort, bool randomStart, bool checkTcp, bool checkUdp, IEnumerable<int> excludedPorts)
        {
            if (minPort < 1)
            {
                minPort = 1;
            }
            if (maxPort > 65535)
            {
                maxPort = 65535;
            }
            if (maxPort < minPort)
            {
                return -1;
            }
            HashSet<int> used = new HashSet<int>(excludedPorts ?? Enumerable.Empty<int>());
            try
            {
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                if (checkTcp)
                {
                    foreach (IPEndPoint endPoint in properties.GetActiveTcpListeners())
                    {
                        used.Add(endPoint.Port);
                    }
                    foreach (TcpConnectionInformation connection in properties.GetActiveTcpConnections())
                    {
                        used.Add(connection.LocalEndPoint.Port);
                    }
                }
                if (checkUdp)
                {
                    foreach (IPEndPoint endPoint in properties.GetActiveUdpListeners())
                    {
                        used.Add(endPoint.Port);
                    }
                }
            }
            catch (NetworkInformationException)
            {
            }
            catch (NotImplementedException)
            {
            }
            int count = maxPort - minPort + 1;
            int start;
            lock (random)
            {
                start = randomStart ? random.Next(count) : 0;
            }
            for (int i = 0; i < count; i++)
            {
                int port = minPort + (start + i) % count;
                if (!used.Contains(port) && (!checkTcp || CanBind(port)))
                {
                    return port;
                }
            }
            return -1;
        }

        private static bool CanBind(int port)
        {
            try
            {
                System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }
    }
}
