using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Xunit;

namespace Services.Tests
{
	/// <summary>
	/// The MariaDB server the tests use, named by RDM_TEST_MYSQL ("Server=127.0.0.1;Port=3306;Uid=...;Pwd=..."),
	/// reached through a relay on 127.0.0.1 (free port). MySql.Data 6.9.12 can't open a connection to MariaDB 10.10+
	/// (its "SHOW COLLATION" rows with a NULL id end in InvalidCastException, MySQL bug 109331, and it knows no
	/// character set named "utf8mb3"): the relay asks for the collations that have an id, "utf8mb3" named "utf8",
	/// instead, and passes everything else on as it is.
	/// </summary>
	public sealed class MariaDbServer
	{
		private static readonly object Gate = new object();
		private static MariaDbServer instance;
		private readonly TcpListener listener;
		private readonly string host;
		private readonly int port;

		private MariaDbServer(MySqlConnectionStringBuilder target)
		{
			host = target.Server;
			port = (int)target.Port;
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Settings = new MySqlConnectionStringBuilder(target.ConnectionString)
			{
				Server = "127.0.0.1",
				Port = (uint)((IPEndPoint)listener.LocalEndpoint).Port
			};
			new Thread(Accept) { IsBackground = true }.Start();
		}

		/// <summary>Server, port, user and password to give the data sources.</summary>
		public MySqlConnectionStringBuilder Settings { get; }

		/// <summary>The server, or null outside CI when RDM_TEST_MYSQL is not set (the test then does nothing).</summary>
		public static MariaDbServer Get()
		{
			string setting = Environment.GetEnvironmentVariable("RDM_TEST_MYSQL");
			if (string.IsNullOrEmpty(setting))
			{
				Assert.False("true".Equals(Environment.GetEnvironmentVariable("CI"), StringComparison.OrdinalIgnoreCase),
					"RDM_TEST_MYSQL is not set: .ci/run starts MariaDB and sets it (Server=127.0.0.1;Port=3306;Uid=...;Pwd=...)");
				return null;
			}
			lock (Gate)
			{
				return instance ?? (instance = new MariaDbServer(new MySqlConnectionStringBuilder(setting)));
			}
		}

		private void Accept()
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				var server = new TcpClient(host, port) { NoDelay = true };
				client.NoDelay = true;
				NetworkStream fromClient = client.GetStream(), toServer = server.GetStream();
				new Thread(() => Copy(server.GetStream(), fromClient, client, server)) { IsBackground = true }.Start();
				new Thread(() => Relay(fromClient, toServer, client, server)) { IsBackground = true }.Start();
			}
		}

		private static void Copy(Stream from, Stream to, TcpClient a, TcpClient b)
		{
			try
			{
				from.CopyTo(to);
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			a.Close();
			b.Close();
		}

		/// <summary>Passes the client's packets on, the collation query rewritten.</summary>
		private static void Relay(Stream from, Stream to, TcpClient a, TcpClient b)
		{
			try
			{
				var header = new byte[4];
				while (Fill(from, header))
				{
					int length = header[0] | header[1] << 8 | header[2] << 16;
					var payload = new byte[length];
					if (!Fill(from, payload))
					{
						break;
					}
					if (length > 1 && payload[0] == 3 && Encoding.ASCII.GetString(payload, 1, length - 1).Trim().Equals("SHOW COLLATION", StringComparison.OrdinalIgnoreCase))
					{
						byte[] query = Encoding.ASCII.GetBytes("\u0003SELECT ID AS id, REPLACE(CHARACTER_SET_NAME, 'utf8mb3', 'utf8') AS charset FROM information_schema.COLLATIONS WHERE ID IS NOT NULL");
						header[0] = (byte)query.Length;
						header[1] = (byte)(query.Length >> 8);
						header[2] = (byte)(query.Length >> 16);
						payload = query;
					}
					var packet = new byte[4 + payload.Length];
					Buffer.BlockCopy(header, 0, packet, 0, 4);
					Buffer.BlockCopy(payload, 0, packet, 4, payload.Length);
					to.Write(packet, 0, packet.Length);
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			a.Close();
			b.Close();
		}

		private static bool Fill(Stream stream, byte[] buffer)
		{
			int read = 0;
			while (read < buffer.Length)
			{
				int n = stream.Read(buffer, read, buffer.Length - read);
				if (n <= 0)
				{
					return false;
				}
				read += n;
			}
			return true;
		}
	}
}
