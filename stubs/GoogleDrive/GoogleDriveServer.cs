// Stand-in for Google's Drive service: an HTTP server on 127.0.0.1 (a free port, or the one given) answering the
// Drive API v3 calls the program's Google Drive client makes (list a folder, create a file or folder, upload and
// download a file's content) and the OAuth token endpoint ("/token"), which trades the one refresh token it
// knows for access tokens; every Drive call needs one of those. Files and folders are kept in a folder on disk, an
// item's id being its path there (hex-encoded), the Drive root being "root".
// The program reaches it through GOOGLE_DRIVE_API_URL (its address). Run:
// mono GoogleDriveServer.exe <folder> <refresh token> [port]; it prints its address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Daldevel.GoogleDriveServer
{
	/// <summary>
	/// The Drive server: files kept in a folder, calls checked against the access tokens it gave.
	/// </summary>
	public sealed class GoogleDriveServer : IDisposable
	{
		private const string FolderMimeType = "application/vnd.google-apps.folder";

		private readonly string folder;
		private readonly string refreshToken;
		private readonly HashSet<string> accessTokens = new HashSet<string>();
		private readonly HttpListener listener = new HttpListener();

		/// <summary>
		/// Starts the server on 127.0.0.1.
		/// </summary>
		/// <param name="folder">The folder that holds the files.</param>
		/// <param name="refreshToken">The refresh token of the one account.</param>
		/// <param name="port">The port, 0 for a free one.</param>
		public GoogleDriveServer(string folder, string refreshToken, int port = 0)
		{
			this.folder = Path.GetFullPath(folder);
			this.refreshToken = refreshToken;
			Directory.CreateDirectory(this.folder);
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			Address = "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture);
			listener.Prefixes.Add(Address + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "GoogleDriveServer" }.Start();
		}

		/// <summary>
		/// Gets the address of the server.
		/// </summary>
		public string Address { get; }

		/// <summary>
		/// Starts the server and waits until the input ends.
		/// </summary>
		/// <param name="args">The folder, the refresh token and the port, if given.</param>
		public static void Main(string[] args)
		{
			int port = args.Length > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 0;
			using (var server = new GoogleDriveServer(args[0], args[1], port))
			{
				Console.WriteLine(server.Address);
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
				catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
				{
					return;
				}

				try
				{
					Answer(context.Request, context.Response);
				}
				catch (Exception ex)
				{
					Send(context.Response, 500, Error(500, ex.Message));
				}
			}
		}

		private void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath;
			byte[] body;
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				body = memory.ToArray();
			}

			if (path == "/token" && request.HttpMethod == "POST")
			{
				var form = System.Web.HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
				if (form["grant_type"] != "refresh_token" || form["refresh_token"] != refreshToken)
				{
					Send(response, 400, new JObject { ["error"] = "invalid_grant", ["error_description"] = "Bad Request" });
					return;
				}

				string token = Guid.NewGuid().ToString("N");
				lock (accessTokens)
				{
					accessTokens.Add(token);
				}

				Send(response, 200, new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3599 });
				return;
			}

			string authorization = request.Headers["Authorization"] ?? string.Empty;
			lock (accessTokens)
			{
				if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) || !accessTokens.Contains(authorization.Substring(7)))
				{
					Send(response, 401, Error(401, "Invalid Credentials"));
					return;
				}
			}

			Match file = Regex.Match(path, "^/(upload/)?drive/v3/files(?:/([^/]+))?$");
			if (!file.Success)
			{
				Send(response, 404, Error(404, "Not Found"));
				return;
			}

			string id = file.Groups[2].Success ? file.Groups[2].Value : null;
			if (id == null && request.HttpMethod == "GET")
			{
				Send(response, 200, new JObject { ["files"] = new JArray(List(request.QueryString["q"] ?? string.Empty)) });
			}
			else if (id == null && request.HttpMethod == "POST")
			{
				JObject metadata = JObject.Parse(Encoding.UTF8.GetString(body));
				string parent = (string)metadata["parents"]?.First ?? "root";
				string created = Path.Combine(ToPath(parent), (string)metadata["name"]);
				if ((string)metadata["mimeType"] == FolderMimeType)
				{
					Directory.CreateDirectory(created);
				}
				else
				{
					File.WriteAllBytes(created, new byte[0]);
				}

				Send(response, 200, ToItem(created));
			}
			else if (id != null && !File.Exists(ToPath(id)))
			{
				Send(response, 404, Error(404, "File not found: " + id + "."));
			}
			else if (request.HttpMethod == "GET" && request.QueryString["alt"] == "media")
			{
				Send(response, 200, File.ReadAllBytes(ToPath(id)), "application/octet-stream");
			}
			else if (request.HttpMethod == "PATCH" && file.Groups[1].Success)
			{
				File.WriteAllBytes(ToPath(id), body);
				Send(response, 200, ToItem(ToPath(id)));
			}
			else
			{
				Send(response, 404, Error(404, "Not Found"));
			}
		}

		/// <summary>
		/// The items of a list query: "'id' in parents", with "name='x'" to find one by name.
		/// </summary>
		private IEnumerable<JObject> List(string query)
		{
			Match parent = Regex.Match(query, @"'((?:[^'\\]|\\.)*)' in parents");
			Match name = Regex.Match(query, @"name\s*=\s*'((?:[^'\\]|\\.)*)'");
			string parentPath = ToPath(parent.Success ? Unescape(parent.Groups[1].Value) : "root");
			if (!Directory.Exists(parentPath))
			{
				return Enumerable.Empty<JObject>();
			}

			return Directory.GetFileSystemEntries(parentPath)
				.Where(entry => !name.Success || Path.GetFileName(entry) == Unescape(name.Groups[1].Value))
				.OrderBy(entry => entry, StringComparer.Ordinal)
				.Select(ToItem);
		}

		private static string Unescape(string quoted)
		{
			return Regex.Replace(quoted, @"\\(.)", "$1");
		}

		private string ToPath(string id)
		{
			if (id == "root")
			{
				return folder;
			}

			var bytes = new byte[id.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = byte.Parse(id.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}

			string path = Path.GetFullPath(Path.Combine(folder, Encoding.UTF8.GetString(bytes)));
			if (!path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
			{
				throw new ArgumentException("Not a file of the drive: " + id);
			}

			return path;
		}

		private JObject ToItem(string path)
		{
			string relative = path.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
			var item = new JObject
			{
				["id"] = string.Concat(Encoding.UTF8.GetBytes(relative).Select(b => b.ToString("x2", CultureInfo.InvariantCulture))),
				["name"] = Path.GetFileName(path),
				["mimeType"] = Directory.Exists(path) ? FolderMimeType : "application/octet-stream"
			};
			if (File.Exists(path))
			{
				item["size"] = new FileInfo(path).Length.ToString(CultureInfo.InvariantCulture);
			}

			return item;
		}

		private static JObject Error(int code, string message)
		{
			return new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };
		}

		private static void Send(HttpListenerResponse response, int status, JObject json)
		{
			Send(response, status, Encoding.UTF8.GetBytes(json.ToString()), "application/json; charset=UTF-8");
		}

		private static void Send(HttpListenerResponse response, int status, byte[] content, string contentType)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = content.Length;
			response.OutputStream.Write(content, 0, content.Length);
			response.Close();
		}
	}
}
