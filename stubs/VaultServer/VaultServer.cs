// Stand-in for the servers of the outside credential vaults the program reads credentials from: the
// PasswordBox service (reached at its fixed address through the program's proxy option pointed here),
// Zoho Vault, ManageEngine Password Manager Pro and TeamPass (reached at the address the credential entry
// holds). It listens on 127.0.0.1 and answers only the calls the program's clients make, from the accounts
// and items given to it (in memory, or read from a file at the start); a wrong password, token or key is
// refused. Run: mono VaultServer.exe [port] [data file]; it prints its port. The data file has tab-separated
// lines "account <passwordbox|zoho|pmpro|teampass> <e-mail, token or key> <password or login>" and, for the
// account above them, "item <id> <name> <login> <password> [PMPro resource]".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Daldevel.VaultServer
{
	/// <summary>
	/// The vault servers: one HTTP server (also reached as a proxy) answering each vendor's calls.
	/// </summary>
	public sealed class VaultServer : IDisposable
	{
		private readonly TcpListener listener;
		private readonly Dictionary<string, VaultAccount> accounts = new Dictionary<string, VaultAccount>();
		private readonly Dictionary<string, VaultAccount> sessions = new Dictionary<string, VaultAccount>();

		/// <summary>
		/// Starts the server on 127.0.0.1.
		/// </summary>
		/// <param name="port">The port, 0 for a free one.</param>
		public VaultServer(int port = 0)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "VaultServer" }.Start();
		}

		/// <summary>Gets the port the server listens on.</summary>
		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		/// <summary>Gets or sets where each request line and answer status is written (nowhere when null).</summary>
		public TextWriter Log { get; set; }

		/// <summary>
		/// Adds an account of a vendor: a PasswordBox member (e-mail and password), a Zoho Vault auth token
		/// (and the login it belongs to), a Password Manager Pro auth token or a TeamPass API key.
		/// </summary>
		/// <param name="vendor">passwordbox, zoho, pmpro or teampass.</param>
		public VaultAccount Add(string vendor, string key, string secret)
		{
			var account = new VaultAccount { Secret = secret };
			lock (accounts)
			{
				accounts[vendor + "\n" + key] = account;
			}
			return account;
		}

		/// <summary>
		/// Starts the server and waits until the input ends.
		/// </summary>
		/// <param name="args">The port and the data file, if given.</param>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0;
			using (var server = new VaultServer(port))
			{
				VaultAccount account = null;
				foreach (string line in args.Length > 1 ? File.ReadAllLines(args[1]) : new string[0])
				{
					string[] f = line.Split('\t');
					if (f[0] == "account")
						account = server.Add(f[1], f[2], f[3]);
					else if (f[0] == "item")
						account.Items.Add(new VaultItem { Id = f[1], Name = f[2], Login = f[3], Password = f[4], Resource = f.Length > 5 ? f[5] : null });
				}
				Console.WriteLine(server.Port);
				server.Log = Console.Out;
				Console.In.ReadToEnd();
			}
		}

		/// <summary>Stops the server.</summary>
		public void Dispose()
		{
			listener.Stop();
		}

		private VaultAccount Find(string vendor, string key)
		{
			VaultAccount account;
			lock (accounts)
			{
				return accounts.TryGetValue(vendor + "\n" + key, out account) ? account : null;
			}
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
				catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ =>
				{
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
				});
			}
		}

		private void Answer(NetworkStream stream)
		{
			string[] requestLine = ReadLine(stream).Split(' ');
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string header;
			while (!string.IsNullOrEmpty(header = ReadLine(stream)))
			{
				int colon = header.IndexOf(':');
				headers[header.Substring(0, colon)] = header.Substring(colon + 1).Trim();
			}
			string length;
			var body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length, CultureInfo.InvariantCulture) : 0];
			for (int read = 0, count; read < body.Length && (count = stream.Read(body, read, body.Length - read)) > 0; read += count)
			{
			}

			var target = new Uri(new Uri("http://127.0.0.1/"), requestLine[1]);
			NameValueCollection query = HttpUtility.ParseQueryString(target.Query);
			NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
			string cookie;
			headers.TryGetValue("Cookie", out cookie);
			string path = target.AbsolutePath;
			string setCookie = null;
			int status = 200;
			JToken answer;
			if (path.StartsWith("/api/0/", StringComparison.Ordinal))
			{
				answer = PasswordBox(path.Substring(7), form, cookie, ref status, ref setCookie);
			}
			else if (path.StartsWith("/api/json/", StringComparison.Ordinal))
			{
				answer = ZohoVault(path.Substring(10), query);
			}
			else if (path.StartsWith("/restapi/json/v1/", StringComparison.Ordinal))
			{
				answer = PasswordManagerPro(path.Substring(17), query);
			}
			else if (path.StartsWith("/api/index.php/read/items/", StringComparison.Ordinal))
			{
				answer = TeamPass(Uri.UnescapeDataString(path.Substring(26)), query["apikey"]);
			}
			else
			{
				status = 404;
				answer = new JObject(new JProperty("message", "Not found"));
			}

			Log?.WriteLine(requestLine[0] + " " + path + " -> " + status + " " + answer.ToString(Newtonsoft.Json.Formatting.None));
			byte[] content = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
			string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 401 ? " Unauthorized" : " Not Found") + "\r\nContent-Type: application/json\r\nContent-Length: " + content.Length +
				(setCookie == null ? string.Empty : "\r\nSet-Cookie: " + setCookie + "; path=/") + "\r\nConnection: close\r\n\r\n";
			byte[] bytes = Encoding.ASCII.GetBytes(head).Concat(content).ToArray();
			stream.Write(bytes, 0, bytes.Length);
		}

		private JToken PasswordBox(string call, NameValueCollection form, string cookie, ref int status, ref string setCookie)
		{
			VaultAccount account;
			if (call == "api_login.json")
			{
				account = Find("passwordbox", form["member[email]"]);
				if (account == null || account.Secret != form["member[password]"])
				{
					status = 401;
					return new JObject(new JProperty("message", "Invalid email or password"));
				}
				string id = Guid.NewGuid().ToString("N");
				lock (sessions)
				{
					sessions[id] = account;
				}
				setCookie = "_pwdbox_session=" + id;
				return new JObject(new JProperty("email", form["member[email]"]));
			}
			string session = (cookie ?? string.Empty).Split(';').Select(c => c.Trim()).Where(c => c.StartsWith("_pwdbox_session=", StringComparison.Ordinal)).Select(c => c.Substring(16)).FirstOrDefault();
			lock (sessions)
			{
				if (call != "assets" || session == null || !sessions.TryGetValue(session, out account))
				{
					status = 401;
					return new JObject(new JProperty("message", "Not logged in"));
				}
			}
			return new JArray(account.Items.Select(i => new JObject(new JProperty("id", i.Id), new JProperty("name", i.Name), new JProperty("url", i.Resource), new JProperty("login", i.Login), new JProperty("password", i.Password))));
		}

		private JToken ZohoVault(string call, NameValueCollection query)
		{
			VaultAccount account = Find("zoho", query["authtoken"]);
			if (account == null)
				return Zoho("failed", "Invalid authtoken", null);
			if (call == "login" && query["OPERATION_NAME"] == "GET_LOGIN")
				return Zoho("success", string.Empty, new JObject(new JProperty("LOGIN", account.Secret)));
			if (call == "secrets" && query["OPERATION_NAME"] == "GET_SECRETS")
				return Zoho("success", string.Empty, new JArray(account.Items.Select(i => new JObject(
					new JProperty("SECRETID", i.Id),
					new JProperty("SECRETNAME", i.Name),
					new JProperty("SECRETDATA", new JObject(new JProperty("username", i.Login), new JProperty("password", i.Password)).ToString(Newtonsoft.Json.Formatting.None))))));
			return Zoho("failed", "Unknown operation", null);
		}

		private static JObject Zoho(string status, string message, JToken details)
		{
			return new JObject(new JProperty("operation", new JObject(
				new JProperty("result", new JObject(new JProperty("status", status), new JProperty("message", message))),
				new JProperty("details", details))));
		}

		private JToken PasswordManagerPro(string call, NameValueCollection query)
		{
			VaultAccount account = Find("pmpro", query["AUTHTOKEN"]);
			if (account == null)
				return PMPro("Failed", "Invalid AUTHTOKEN", null);
			IEnumerable<VaultItem> items = account.Items.Where(i => call == "resources" || i.Resource == query["RESOURCEID"]);
			if (call == "resources")
				return PMPro("Success", "Resources fetched", new JArray(items.Select(i => i.Resource).Distinct().Select(r => new JObject(
					new JProperty("RESOURCE ID", r), new JProperty("RESOURCE NAME", r), new JProperty("RESOURCE DESCRIPTION", string.Empty)))));
			if (call == "resources/accounts")
				return PMPro("Success", "Accounts fetched", new JObject(new JProperty("ACCOUNT LIST", new JArray(items.Select(i => new JObject(
					new JProperty("ACCOUNT ID", i.Id), new JProperty("ACCOUNT NAME", i.Login)))))));
			VaultItem item = items.FirstOrDefault(i => i.Id == query["ACCOUNTID"]);
			if (item == null)
				return PMPro("Failed", "Account not found", null);
			if (call == "resources/accounts/password")
				return PMPro("Success", "Password fetched", new JObject(new JProperty("PASSWORD", item.Password)));
			return PMPro("Success", "Details fetched", new JObject(new JProperty("DESCRIPTION", item.Name), new JProperty("PASSWORD STATUS", "****")));
		}

		private static JObject PMPro(string status, string message, JToken details)
		{
			return new JObject(new JProperty("operation", new JObject(
				new JProperty("result", new JObject(new JProperty("status", status), new JProperty("message", message))),
				new JProperty("Details", details))));
		}

		private JToken TeamPass(string id, string apiKey)
		{
			VaultAccount account = Find("teampass", apiKey);
			if (account == null)
				return new JObject(new JProperty("err", "Access not allowed for this API key"));
			VaultItem item = account.Items.FirstOrDefault(i => i.Id == id);
			if (item == null)
				return new JObject(new JProperty("err", "No item found"));
			return new JArray(new JObject(new JProperty("id", item.Id), new JProperty("label", item.Name), new JProperty("login", item.Login), new JProperty("pw", item.Password)));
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

	/// <summary>
	/// An account of a vault: its password (or login) and items.
	/// </summary>
	public sealed class VaultAccount
	{
		/// <summary>Gets or sets the password of a PasswordBox member or the login of a Zoho Vault token.</summary>
		public string Secret { get; set; }

		/// <summary>Gets the items.</summary>
		public List<VaultItem> Items { get; } = new List<VaultItem>();
	}

	/// <summary>
	/// An item of a vault.
	/// </summary>
	public sealed class VaultItem
	{
		/// <summary>Gets or sets the id.</summary>
		public string Id { get; set; }

		/// <summary>Gets or sets the name (label).</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the login.</summary>
		public string Login { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }

		/// <summary>Gets or sets the Password Manager Pro resource holding the account (the site of other items).</summary>
		public string Resource { get; set; }
	}
}
