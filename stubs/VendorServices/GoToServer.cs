// Stand-in for the GoTo Assist services the program's client calls at their fixed https addresses: the LogMeIn
// authentication server (tokens), the GoTo API (companies, machines) and the Assist session service. It is the
// HTTP proxy the program's proxy option names: it opens each CONNECT tunnel with TLS, with the certificate the
// caller gives for the host asked, and answers the requests inside from the accounts it keeps in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace VendorServices
{
	/// <summary>
	/// The GoTo Assist services behind an HTTP proxy on 127.0.0.1.
	/// </summary>
	public sealed class GoToServer : IDisposable
	{
		private const int PageSize = 2;
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		private readonly Func<string, X509Certificate2> certificates;
		private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
		private readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();
		private readonly Dictionary<string, Dictionary<string, string>> companies = new Dictionary<string, Dictionary<string, string>>();
		private readonly Dictionary<string, List<string>> machines = new Dictionary<string, List<string>>();

		/// <summary>Starts the proxy on a free port.</summary>
		/// <param name="certificates">The server certificate, with its key, for a host name.</param>
		public GoToServer(Func<string, X509Certificate2> certificates)
		{
			this.certificates = certificates;
			this.listener.Start();
			new Thread(this.Serve) { IsBackground = true, Name = "GoToServer" }.Start();
		}

		/// <summary>Gets the proxy's port.</summary>
		public int Port
		{
			get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
		}

		/// <summary>Gets the session addresses handed out, with the password each was opened with.</summary>
		public Dictionary<string, string> Sessions { get; } = new Dictionary<string, string>();

		/// <summary>Adds an account, known by its refresh token, with a company and its machines.</summary>
		public void AddAccount(string refreshToken, string account, string companyId, string companyName, params string[] machineNames)
		{
			lock (this.refreshTokens)
			{
				this.refreshTokens[refreshToken] = account;
				this.companies[account] = new Dictionary<string, string> { { companyId, companyName } };
				this.machines[companyId] = machineNames.ToList();
			}
		}

		/// <summary>Gets the account's current refresh token (each use replaces it).</summary>
		public string RefreshTokenOf(string account)
		{
			lock (this.refreshTokens)
			{
				return this.refreshTokens.Where(t => t.Value == account).Select(t => t.Key).FirstOrDefault();
			}
		}

		/// <summary>Stops the proxy.</summary>
		public void Dispose()
		{
			this.listener.Stop();
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = this.listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}

				new Thread(() => this.Tunnel(client)) { IsBackground = true }.Start();
			}
		}

		private void Tunnel(TcpClient client)
		{
			using (client)
			{
				try
				{
					Stream stream = client.GetStream();
					string[] connect = ReadLine(stream).Split(' ');
					while (ReadLine(stream).Length > 0)
					{
					}

					if (connect[0] != "CONNECT")
					{
						Write(stream, "HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
						return;
					}

					string host = connect[1].Split(':')[0];
					Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
					using (var tls = new SslStream(stream))
					{
						tls.AuthenticateAsServer(this.certificates(host), false, SslProtocols.Tls12, false);
						this.Answer(host, tls);
					}
				}
				catch (Exception)
				{
					// A closed connection or a refused certificate ends the tunnel.
				}
			}
		}

		/// <summary>Reads one request from the tunnel and writes its answer.</summary>
		private void Answer(string host, Stream stream)
		{
			string[] line = ReadLine(stream).Split(' ');
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (string header = ReadLine(stream); header.Length > 0; header = ReadLine(stream))
			{
				int colon = header.IndexOf(':');
				headers[header.Substring(0, colon)] = header.Substring(colon + 1).Trim();
			}

			string value;
			if (headers.TryGetValue("Expect", out value) && value == "100-continue")
			{
				Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
			}

			var body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
			for (int read = 0; read < body.Length;)
			{
				read += stream.Read(body, read, body.Length - read);
			}

			headers.TryGetValue("Authorization", out value);
			int status = 200;
			JObject answer;
			lock (this.refreshTokens)
			{
				answer = this.Answer(host + line[1].Split('?')[0], HttpUtility.ParseQueryString(new Uri("https://" + host + line[1]).Query), value, Encoding.UTF8.GetString(body), ref status);
			}

			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
			Write(stream, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : "Error") + "\r\nContent-Type: application/json\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}

		private JObject Answer(string address, System.Collections.Specialized.NameValueCollection query, string authorization, string body, ref int status)
		{
			string account = null, refreshToken = query["refresh_token"];
			if (address == "authentication.logmeininc.com/oauth/token")
			{
				if (authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("daldevel-rdm:")) || query["grant_type"] != "refresh_token" || refreshToken == null || !this.refreshTokens.TryGetValue(refreshToken, out account))
				{
					status = 400;
					return new JObject { { "error", "invalid_grant" } };
				}

				this.refreshTokens.Remove(refreshToken);
				string newRefreshToken = Guid.NewGuid().ToString("N"), accessToken = Guid.NewGuid().ToString("N");
				this.refreshTokens[newRefreshToken] = account;
				this.accessTokens[accessToken] = account;
				return new JObject { { "access_token", accessToken }, { "refresh_token", newRefreshToken }, { "token_type", "bearer" } };
			}

			if (authorization == null || !this.accessTokens.TryGetValue(authorization, out account))
			{
				status = 401;
				return new JObject { { "error", "invalid_token" } };
			}

			string[] parts = address.Split('/');
			if (address == "api.goto.com/company/v1/my/companies")
			{
				return new JObject { { "response", new JArray(this.companies[account].Select(c => new JObject { { "companyId", c.Key }, { "companyName", c.Value } })) } };
			}

			if (parts.Length == 6 && parts[0] == "api.goto.com" && parts[3] == "companys" && parts[5] == "machines" && this.companies[account].ContainsKey(parts[4]))
			{
				List<string> names = this.machines[parts[4]];
				int skip = int.Parse(query["skip"] ?? "0");
				var page = names.Skip(skip).Take(PageSize).Select(n => new JObject { { "name", n }, { "uuid", parts[4] + "-" + names.IndexOf(n) }, { "status", "online" } });
				return new JObject { { "response", new JArray(page) }, { "count", names.Count } };
			}

			if (address == "assist.stream/api/opensession")
			{
				string url = "https://assist.stream/session/" + Guid.NewGuid().ToString("N");
				this.Sessions[url] = (string)JObject.Parse(body)["password"];
				return new JObject { { "response", new JObject { { "targetURL", url } } } };
			}

			status = 404;
			return new JObject { { "error", "not found" } };
		}

		private static string ReadLine(Stream stream)
		{
			var line = new StringBuilder();
			for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
			{
				if (b < 0)
				{
					throw new IOException("The connection closed.");
				}

				if (b != '\r')
				{
					line.Append((char)b);
				}
			}

			return line.ToString();
		}

		private static void Write(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}
	}
}
