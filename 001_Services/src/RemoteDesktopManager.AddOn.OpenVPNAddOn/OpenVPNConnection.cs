using System;

namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
	/// <summary>
	/// A remote of an OpenVPN configuration: a server and how it is reached.
	/// </summary>
	[Serializable]
	public class OpenVPNConnection
	{
		/// <summary>
		/// Creates an empty remote.
		/// </summary>
		public OpenVPNConnection()
		{
		}

		/// <summary>
		/// Creates a remote for a server.
		/// </summary>
		public OpenVPNConnection(string host, int port)
		{
			this.Host = host;
			this.Port = port;
		}

		/// <summary>
		/// Server host.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Server port.
		/// </summary>
		public int Port { get; set; } = 1194;

		/// <summary>
		/// Protocol (udp, tcp-client...).
		/// </summary>
		public string Proto { get; set; }

		/// <summary>
		/// Local port.
		/// </summary>
		public int LPort { get; set; }

		/// <summary>
		/// True when no local port is bound.
		/// </summary>
		public bool NoBind { get; set; }

		/// <summary>
		/// True when the server may change address.
		/// </summary>
		public bool AllowFloat { get; set; }

		/// <summary>
		/// Seconds between connection attempts.
		/// </summary>
		public int ConnectRetry { get; set; }

		/// <summary>
		/// Connection attempts.
		/// </summary>
		public int ConnectRetryMax { get; set; }

		/// <summary>
		/// Http proxy host.
		/// </summary>
		public string HttpProxyHost { get; set; }

		/// <summary>
		/// Http proxy port.
		/// </summary>
		public int HttpProxyHostPort { get; set; }

		/// <summary>
		/// True when the http proxy is retried.
		/// </summary>
		public bool HttpProxyRetry { get; set; }

		/// <summary>
		/// Http proxy timeout (seconds).
		/// </summary>
		public int HttpProxyTimeout { get; set; }

		/// <summary>
		/// Socks proxy host.
		/// </summary>
		public string SocksProxyHost { get; set; }

		/// <summary>
		/// Socks proxy port.
		/// </summary>
		public int SocksProxyHostPort { get; set; }

		/// <summary>
		/// True when the socks proxy is retried.
		/// </summary>
		public bool SocksProxyRetry { get; set; }
	}
}
