using System.Net;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// What to check when testing whether a host answers: the host and port, the method, the number of
	/// packets and the timeout, and the address the host resolved to.
	/// </summary>
	public class PingConnection
	{
		/// <summary>
		/// Initializes a check of a host with the ping method.
		/// </summary>
		public PingConnection(string host)
			: this(host, 0)
		{
		}

		/// <summary>
		/// Initializes a check of a host and port; a port means its TCP port is tried.
		/// </summary>
		public PingConnection(string host, int port)
		{
			Host = host;
			Port = port;
			Method = port > 0 ? PingConnectionMethod.PortScan : PingConnectionMethod.Ping;
			PacketCount = 1;
			PingTimeout = 1000;
		}

		/// <summary>Gets or sets the host.</summary>
		public string Host { get; set; }

		/// <summary>Gets or sets the port (0 for none).</summary>
		public int Port { get; set; }

		/// <summary>Gets or sets the method of the check.</summary>
		public PingConnectionMethod Method { get; set; }

		/// <summary>Gets or sets the method of the check.</summary>
		public PingConnectionMethod PingConnectionMethod
		{
			get { return Method; }
			set { Method = value; }
		}

		/// <summary>Gets or sets the method of the check, as the ping library names it.</summary>
		public PingConnectionMethod LibPingConnectionMethod
		{
			get { return Method; }
			set { Method = value; }
		}

		/// <summary>Gets or sets the number of packets sent.</summary>
		public int PacketCount { get; set; }

		/// <summary>Gets or sets the timeout of one packet, in milliseconds.</summary>
		public int PingTimeout { get; set; }

		/// <summary>Gets or sets the address the host resolved to (null before it is resolved).</summary>
		public IPAddress ResolvedHostIP { get; set; }
	}
}
