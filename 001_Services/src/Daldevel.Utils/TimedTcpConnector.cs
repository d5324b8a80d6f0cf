using System;
using System.Net.Sockets;

namespace Daldevel.Utils
{
    /// <summary>
    /// Opens a TCP connection, giving up after a timeout.
    /// </summary>
    public class TimedTcpConnector
    {
        private readonly string host;
        private readonly int port;
        private readonly int timeoutMilliseconds;

        /// <summary>
        /// Prepares a connection to <paramref name="host"/>:<paramref name="port"/>.
        /// </summary>
        public TimedTcpConnector(string host, int port, int timeoutMilliseconds)
        {
            this.host = host;
            this.port = port;
            this.timeoutMilliseconds = timeoutMilliseconds;
        }

        /// <summary>
        /// The connected client; throws <see cref="TimeoutException"/> when the time runs out and
        /// <see cref="SocketException"/> when the connection is refused.
        /// </summary>
        public TcpClient Connect()
        {
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult result = client.BeginConnect(this.host, this.port, null, null);
                if (!result.AsyncWaitHandle.WaitOne(this.timeoutMilliseconds))
                {
                    throw new TimeoutException(string.Format("Connecting to {0}:{1} timed out.", this.host, this.port));
                }
                client.EndConnect(result);
                return client;
            }
            catch
            {
                client.Close();
                throw;
            }
        }
    }
}
