// Stand-in for the maker's registration server: it listens on 127.0.0.1 (a free port, or the one given) and
// answers every registration check with "1" (serial not valid), since no serial of the maker can be had.
// The program reaches it through its proxy setting (Options > proxy: custom, 127.0.0.1 and the port), the
// registration address being the maker's. Run: mono RegistrationServer.exe [port]; it prints its port.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Daldevel.RegistrationServer
{
	/// <summary>
	/// The registration server: an HTTP server (also reached as a proxy) that refuses every serial.
	/// </summary>
	public sealed class RegistrationServer : IDisposable
	{
		/// <summary>
		/// The answer of the maker's server for a serial it does not know.
		/// </summary>
		private const string SerialInvalid = "1";

		private readonly TcpListener listener;
		private readonly Thread thread;
		private readonly List<string> requests = new List<string>();

		/// <summary>
		/// Starts the server on 127.0.0.1.
		/// </summary>
		/// <param name="port">The port, 0 for a free one.</param>
		public RegistrationServer(int port = 0)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "RegistrationServer" };
			thread.Start();
		}

		/// <summary>
		/// Gets the port the server listens on.
		/// </summary>
		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		/// <summary>
		/// Gets the request lines received (method and address).
		/// </summary>
		public string[] Requests
		{
			get
			{
				lock (requests)
				{
					return requests.ToArray();
				}
			}
		}

		/// <summary>
		/// Starts the server and waits until the input ends.
		/// </summary>
		/// <param name="args">The port, if given.</param>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0;
			using (var server = new RegistrationServer(port))
			{
				Console.WriteLine(server.Port);
				Console.In.ReadToEnd();
			}
		}

		/// <summary>
		/// Stops the server.
		/// </summary>
		public void Dispose()
		{
			listener.Stop();
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}

				using (client)
				{
					try
					{
						Answer(client.GetStream());
					}
					catch (IOException)
					{
					}
				}
			}
		}

		private void Answer(NetworkStream stream)
		{
			string requestLine = ReadLine(stream);
			int length = 0;
			string header;
			while (!string.IsNullOrEmpty(header = ReadLine(stream)))
			{
				if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
				{
					length = int.Parse(header.Substring(15).Trim(), CultureInfo.InvariantCulture);
				}
				else if (header.StartsWith("Expect:", StringComparison.OrdinalIgnoreCase))
				{
					byte[] goOn = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
					stream.Write(goOn, 0, goOn.Length);
				}
			}

			var body = new byte[length];
			for (int read = 0; read < length;)
			{
				int count = stream.Read(body, read, length - read);
				if (count <= 0)
				{
					break;
				}

				read += count;
			}

			lock (requests)
			{
				requests.Add(requestLine);
			}

			byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + SerialInvalid.Length + "\r\nConnection: close\r\n\r\n" + SerialInvalid);
			stream.Write(answer, 0, answer.Length);
		}

		private static string ReadLine(Stream stream)
		{
			var line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n')
			{
				if (b != '\r')
				{
					line.Append((char)b);
				}
			}

			return line.ToString();
		}
	}
}
