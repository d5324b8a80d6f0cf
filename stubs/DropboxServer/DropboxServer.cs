// Stand-in for Dropbox's API servers (api.dropboxapi.com and content.dropboxapi.com, HTTP API v2): it listens
// on 127.0.0.1 (a free port, or the one given), accepts one access token and keeps the files in a folder.
// Routes: users/get_current_account, files/get_metadata, files/download, files/upload; any other token is
// refused (401). The program reaches it through DROPBOX_API_URL and DROPBOX_CONTENT_URL, both
// http://127.0.0.1:<port>/2/. Run: mono DropboxServer.exe <folder> <token> [port]; it prints its port.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.DropboxServer
{
	/// <summary>
	/// The Dropbox API server of one account, its files kept in a folder.
	/// </summary>
	public sealed class DropboxServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly string token;

		/// <summary>
		/// Starts the server on 127.0.0.1.
		/// </summary>
		/// <param name="folder">The folder holding the account's files.</param>
		/// <param name="token">The access token accepted.</param>
		/// <param name="port">The port, 0 for a free one.</param>
		public DropboxServer(string folder, string token, int port = 0)
		{
			this.folder = folder;
			this.token = token;
			Directory.CreateDirectory(folder);
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "DropboxServer" }.Start();
		}

		/// <summary>
		/// Gets the port the server listens on.
		/// </summary>
		public int Port { get; private set; }

		/// <summary>
		/// Gets the base address of the API (for DROPBOX_API_URL and DROPBOX_CONTENT_URL).
		/// </summary>
		public Uri BaseAddress
		{
			get { return new Uri("http://127.0.0.1:" + Port + "/2/"); }
		}

		/// <summary>
		/// Starts the server and waits until the input ends.
		/// </summary>
		/// <param name="args">The folder, the token and the port, if given.</param>
		public static void Main(string[] args)
		{
			int port = args.Length > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 0;
			using (var server = new DropboxServer(args[0], args[1], port))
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
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception ex)
				{
					Send(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			if (request.Headers["Authorization"] != "Bearer " + token)
			{
				Send(response, 401, "application/json", Encoding.UTF8.GetBytes("{\"error_summary\": \"invalid_access_token/\", \"error\": {\".tag\": \"invalid_access_token\"}}"));
				return;
			}
			string route = request.Url.AbsolutePath.Substring("/2/".Length);
			byte[] body;
			using (var data = new MemoryStream())
			{
				request.InputStream.CopyTo(data);
				body = data.ToArray();
			}
			if (route == "users/get_current_account")
			{
				SendJson(response, 200, new JObject { ["account_id"] = "dbid:" + token.GetHashCode().ToString("x8"), ["email"] = "user@127.0.0.1", ["name"] = new JObject { ["display_name"] = "Local user" } });
				return;
			}
			JObject argument = JObject.Parse(route == "files/get_metadata" ? Encoding.UTF8.GetString(body) : request.Headers["Dropbox-API-Arg"]);
			string path = (string)argument["path"];
			string file = Path.Combine(folder, path.Trim('/').ToLowerInvariant());
			switch (route)
			{
				case "files/get_metadata":
				case "files/download":
					if (!File.Exists(file))
					{
						SendJson(response, 409, new JObject { ["error_summary"] = "path/not_found/", ["error"] = new JObject { [".tag"] = "path", ["path"] = new JObject { [".tag"] = "not_found" } } });
						return;
					}
					if (route == "files/get_metadata")
					{
						SendJson(response, 200, Metadata(path, file));
						return;
					}
					response.Headers["Dropbox-API-Result"] = Metadata(path, file).ToString(Formatting.None);
					Send(response, 200, "application/octet-stream", File.ReadAllBytes(file));
					return;
				case "files/upload":
					if ((string)argument["mode"] != "overwrite" && File.Exists(file))
					{
						SendJson(response, 409, new JObject { ["error_summary"] = "path/conflict/file/", ["error"] = new JObject { [".tag"] = "path" } });
						return;
					}
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.WriteAllBytes(file, body);
					SendJson(response, 200, Metadata(path, file));
					return;
				default:
					Send(response, 400, "text/plain", Encoding.UTF8.GetBytes("Unknown API function: " + route));
					return;
			}
		}

		private static JObject Metadata(string path, string file)
		{
			var info = new FileInfo(file);
			string modified = info.LastWriteTimeUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
			return new JObject
			{
				[".tag"] = "file", ["name"] = info.Name, ["path_lower"] = path.ToLowerInvariant(), ["path_display"] = path, ["size"] = info.Length,
				["server_modified"] = modified, ["client_modified"] = modified, ["rev"] = info.LastWriteTimeUtc.Ticks.ToString("x")
			};
		}

		private static void SendJson(HttpListenerResponse response, int status, JObject json)
		{
			Send(response, status, "application/json", Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
		}

		private static void Send(HttpListenerResponse response, int status, string contentType, byte[] data)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
			response.Close();
		}
	}
}
