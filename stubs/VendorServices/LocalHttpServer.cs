// Base of the vendor stand-ins: an HTTP server on 127.0.0.1 (a free port, or the one given) that hands each
// request to the stand-in and writes its answer.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VendorServices
{
	/// <summary>
	/// An HTTP server on 127.0.0.1 whose requests a stand-in answers.
	/// </summary>
	public abstract class LocalHttpServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();

		/// <summary>Starts the server.</summary>
		/// <param name="port">The port, 0 for a free one.</param>
		protected LocalHttpServer(int port)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			this.Port = port;
			this.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			this.listener.Start();
			new Thread(this.Serve) { IsBackground = true, Name = this.GetType().Name }.Start();
		}

		/// <summary>Gets the port.</summary>
		public int Port { get; private set; }

		/// <summary>Gets the server's address.</summary>
		public string Url
		{
			get { return "http://127.0.0.1:" + this.Port; }
		}

		/// <summary>Stops the server.</summary>
		public void Dispose()
		{
			this.listener.Close();
		}

		/// <summary>Answers a request (its body given as text): sets the status and headers, returns the body.</summary>
		protected abstract string Answer(HttpListenerRequest request, string body, HttpListenerResponse response);

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				try
				{
					string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					string answer = this.Answer(context.Request, body, context.Response) ?? string.Empty;
					byte[] bytes = Encoding.UTF8.GetBytes(answer);
					context.Response.ContentLength64 = bytes.Length;
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				finally
				{
					context.Response.Close();
				}
			}
		}
	}
}
