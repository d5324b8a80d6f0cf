using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The local link for the browser extension: a small HTTP listener on 127.0.0.1 (the configured
	/// browser-linker port) that tells the extension which application answers.
	/// </summary>
	public sealed class HttpLinker
	{
		private readonly object listenerLock = new object();
		private TcpListener listener;
		private Thread acceptThread;

		/// <summary>The port the link listens on, or 0 when stopped.</summary>
		public int Port { get; private set; }

		/// <summary>Starts the link on 127.0.0.1 and the configured port; a port in use is written to the log.</summary>
		public void StartHttpLinker()
		{
			lock (listenerLock)
			{
				if (listener != null)
					return;
				int port = AppEnvironment.AppInfo.HttpBrowserPort;
				try
				{
					TcpListener newListener = new TcpListener(IPAddress.Loopback, port);
					newListener.Start();
					listener = newListener;
					Port = ((IPEndPoint)newListener.LocalEndpoint).Port;
					AppEnvironment.InitialHttpBrowserLinkerPort = Port;
				}
				catch (SocketException ex)
				{
					Logger.HandleError(string.Format("Browser link: port {0} unavailable ({1})", port, ex.Message), DebugLevel.Warning, false);
					return;
				}
				acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "BrowserLink" };
				acceptThread.Start(listener);
			}
		}

		/// <summary>Stops the link.</summary>
		public void StopHttpLinker()
		{
			lock (listenerLock)
			{
				if (listener == null)
					return;
				listener.Stop();
				listener = null;
				Port = 0;
			}
		}

		private static void AcceptLoop(object state)
		{
			TcpListener current = (TcpListener)state;
			while (true)
			{
				TcpClient client;
				try
				{
					client = current.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(client));
			}
		}

		/// <summary>Reads the request head and answers with the application's name and version.</summary>
		private static void Answer(TcpClient client)
		{
			using (client)
			{
				try
				{
					client.ReceiveTimeout = 5000;
					NetworkStream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string line;
					while (!string.IsNullOrEmpty(line = reader.ReadLine()))
					{
					}
					string body = string.Format("{{\"name\":\"{0}\",\"version\":\"{1}\"}}", AppEnvironment.InstanceName, Diagnostics2.AppInfo.VersionText);
					byte[] content = Encoding.UTF8.GetBytes(body);
					string head = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
					byte[] headBytes = Encoding.ASCII.GetBytes(head);
					stream.Write(headBytes, 0, headBytes.Length);
					stream.Write(content, 0, content.Length);
				}
				catch (Exception ex)
				{
					Logger.HandleError(ex.Message, DebugLevel.Debug, false);
				}
			}
		}
	}
}
