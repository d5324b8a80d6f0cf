// Stand-in for the maker's data source server "Daldevel Server" (RDMS), which can't be had: a small HTTP server on
// 127.0.0.1 answering the web API calls the program's RDMSWebClient makes (a POST to /api/{call} of the call's
// arguments as JSON, named or in order, with the session key of the login in a header) and GET /api/server-info.
// It keeps, in memory, what it is given (entries, settings, logs, to-dos, attachments, check-out states, handbook
// pages, users, roles, second factors) and hands it back; users log on with their password and, once an
// authenticator secret is saved for them, with the time-based code of that secret.
// Run: mono RdmsServer.exe [port] [user] [password] (or RDMS_PORT, RDMS_USER, RDMS_PASSWORD); it prints its address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.RdmsServer
{
	/// <summary>
	/// The data source server: its users, sessions and stored records.
	/// </summary>
	public sealed class RdmsServer : IDisposable
	{
		// Values of the client's enumerations: ServerLoginResult, SaveResult and TwoFactorAuthenticationType.
		private const int Granted = 2, Failed = 3, TwoFactorAlreadyConfigured = 18;
		private const int SaveOk = 0, SaveError = 3;
		private const int Authenticator = 1;

		// The version of the server whose web API this stands in for.
		private const string Version = "2021.1.0.0";

		private readonly HttpListener listener = new HttpListener();
		private readonly Thread thread;
		private readonly Dictionary<string, Func<JToken, JObject, object>> calls;
		private readonly Dictionary<string, JObject> users = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		private readonly Dictionary<string, Dictionary<string, JObject>> tables = new Dictionary<string, Dictionary<string, JObject>>();
		private readonly List<string> received = new List<string>();
		private readonly Guid serverId = Guid.NewGuid();
		private string settings;
		private string session;
		private int version = 1;

		/// <summary>
		/// Starts the server on 127.0.0.1 with one administrator.
		/// </summary>
		/// <param name="userName">The name of the administrator.</param>
		/// <param name="password">The password of the administrator.</param>
		/// <param name="port">The port, 0 for a free one.</param>
		public RdmsServer(string userName, string password, int port = 0)
		{
			AddUser(JObject.FromObject(new { UserSecurity = new { ID = Guid.NewGuid(), Name = userName, IsAdministrator = true, IsEnabled = true } }), password);
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			Port = port;
			calls = Handlers();
			listener.Prefixes.Add(Address + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "RdmsServer" };
			thread.Start();
		}

		/// <summary>Gets the port the server listens on.</summary>
		public int Port { get; }

		/// <summary>Gets the address of the server, as the data source's server setting takes it.</summary>
		public string Address
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		/// <summary>Gets or sets a value indicating whether the name of each call received is written to the console.</summary>
		public bool Echo { get; set; }

		/// <summary>Gets the names of the calls received, in order.</summary>
		public string[] Calls
		{
			get
			{
				lock (calls)
				{
					return received.ToArray();
				}
			}
		}

		/// <summary>
		/// Runs the server until its input ends.
		/// </summary>
		/// <param name="args">The port, the user name and the password.</param>
		/// <returns>The exit code.</returns>
		public static int Main(string[] args)
		{
			string Setting(int index, string name, string value) => args.Length > index ? args[index] : Environment.GetEnvironmentVariable(name) ?? value;
			using (var server = new RdmsServer(Setting(1, "RDMS_USER", "admin"), Setting(2, "RDMS_PASSWORD", "admin"), int.Parse(Setting(0, "RDMS_PORT", "8303"))))
			{
				Console.WriteLine("RDMS stand-in listening on " + server.Address);
				server.Echo = true;
				while (Console.ReadLine() != null)
				{
				}

				Thread.Sleep(Timeout.Infinite);
			}

			return 0;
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

				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string call = context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.LastIndexOf('/') + 1);
				string text;
				lock (calls)
				{
					if (call == "server-info")
					{
						response.ContentType = "text/xml";
						text = ServerInfoXml();
					}
					else
					{
						string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
						received.Add(call);
						if (Echo)
						{
							Console.WriteLine(call);
						}
						JToken args = string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
						string key = context.Request.Headers["X-Session-Key"];
						JObject user = key != null && sessions.TryGetValue(key, out string name) && users.ContainsKey(name) ? users[name] : null;
						session = key;
						if (!calls.TryGetValue(call, out Func<JToken, JObject, object> handler))
						{
							response.StatusCode = 404;
							Console.Error.WriteLine("RDMS stand-in: no call " + call);
							text = string.Empty;
						}
						else if (user == null && call != "LoginToServer" && call != "GetFlag" && call != "IsConnectionAlive" && call != "IsSessionExpired")
						{
							response.StatusCode = 401;
							text = string.Empty;
						}
						else
						{
							response.ContentType = "application/json";
							text = JsonConvert.SerializeObject(handler(args, user));
						}
					}
				}

				byte[] bytes = Encoding.UTF8.GetBytes(text);
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("RDMS stand-in: " + ex);
				response.StatusCode = 500;
			}
			finally
			{
				response.Close();
			}
		}

		#region Calls

		private Dictionary<string, Func<JToken, JObject, object>> Handlers()
		{
			return new Dictionary<string, Func<JToken, JObject, object>>
			{
				// Session and server
				{ "LoginToServer", (a, u) => Data(Login((string)Arg(a, 0, "login"), (JObject)Arg(a, 1, "parameters"))) },
				{ "LogOut", (a, u) => Done(sessions.Remove(session)) },
				{ "GetFlag", (a, u) => Data(u != null) },
				{ "IsConnectionAlive", (a, u) => Data(u != null) },
				{ "IsSessionExpired", (a, u) => Data(u == null) },
				{ "GetServerVersion", (a, u) => Data(Version) },
				{ "GetDataSourceInfo", (a, u) => Data(new { ID = serverId, Name = "RDMS", IsEnabled = true, AllowAttachments = true, AllowConnectionLogs = true, ConnectionCount = Table("entries").Count, UserCount = users.Count }) },
				{ "GetCacheValues", (a, u) => Data(new { Version = BitConverter.GetBytes(version), ConnectionCacheID = CacheId, IntelligentCacheID = CacheId }) },

				// Entries and settings
				{ "GetDataSourceSettings", (a, u) => Data(new { Settings = settings, Repository = new { ID = serverId, Name = "Default" }, IncludeConnections = true, Connections = Table("entries").Values, Version = BitConverter.GetBytes(version), ConnectionCacheID = CacheId, IntelligentCacheID = CacheId }) },
				{ "SaveDataSourceSettings", (a, u) => Done(settings = (string)Arg(a, 0, "settings")["Settings"]) },
				{ "SaveConnection", (a, u) => SaveEntries(new JArray(Arg(a, 0, "connection"))) },
				{ "SaveConnections", (a, u) => SaveEntries((JArray)Arg(a, 0, "connections")) },
				{ "DeletePasswordEntry", (a, u) => Done(Changed(Table("entries").Remove((string)Arg(a, 0, "id")))) },

				// Connection log
				{ "AddConnectionLog", (a, u) => Keep("logs", Arg(a, 0, "log")) },
				{ "SaveConnectionLogEvent", (a, u) => Keep("logs", Arg(a, 0, "log")) },
				{ "SetConnectionLogStatus", (a, u) => Done(Find("logs", Arg(a, 0, "log")["ID"])["Status"] = Arg(a, 0, "log")["Status"]) },
				{ "CloseConnectionLog", (a, u) => Done(CloseLog(Find("logs", Arg(a, 0, "action")["ResultID"]), Arg(a, 0, "action"), Arg(a, 1, "endDate"))) },
				{ "GetConnectionLogEntries", (a, u) => Many(Matching("logs", "ConnectionID", Arg(a, 0, "filter")?["ConnectionId"])) },
				{ "GetRecentConnectionLogsByConnection", (a, u) => Many(Matching("logs", "ConnectionID", Arg(a, 0, "connectionId"))) },
				{ "GetRecentConnectionLogs", (a, u) => Many(Table("logs").Values) },

				// To-dos
				{ "GetTodo", (a, u) => Many(Matching("todos", "ConnectionID", Arg(a, 0, "filter")?["ConnectionID"])) },
				{ "GetTodos", (a, u) => Many(Matching("todos", "ConnectionID", Arg(a, 0, "filter")?["ConnectionID"])) },
				{ "Update", (a, u) => Keep("todos", Arg(a, 0, "todo")) },
				{ "SaveTodo", (a, u) => Keep("todos", Arg(a, 0, "todo")) },

				// Attachments: the list leaves the documents out, the data call hands one back
				{ "UploadAttachment", (a, u) => Keep("attachments", Arg(a, 0, "attachment")) },
				{ "UploadAttachmentContent", (a, u) => Done(Find("attachments", Arg(a, 0, "attachmentId"))["Document"] = Arg(a, 1, "content")) },
				{ "GetConnectionAttachments", (a, u) => Many(Matching("attachments", "ConnectionID", Arg(a, 0, "connectionId")).Select(Summary)) },
				{ "GetAttachmentData", (a, u) => Data(Find("attachments", Arg(a, 0, "id"))?["Document"]) },
				{ "DeleteAttachment", (a, u) => Done(Table("attachments").Remove((string)Arg(a, 0, "attachment")["ID"])) },

				// Check-out states, by entry
				{ "SetConnectionStateAt", (a, u) => Keep("states", new JObject { ["ID"] = Arg(a, 0, "connectionId"), ["ConnectionID"] = Arg(a, 0, "connectionId"), ["UserID"] = u["Entity"]["UserSecurity"]["ID"], ["State"] = 1, ["CreationDate"] = Arg(a, 2, "creationDate"), ["CreationUsername"] = Arg(a, 1, "userName") }) },
				{ "GetConnectionSessions", (a, u) => Many(Table("states").Values.Select(s => new JObject { ["ConnectionID"] = s["ConnectionID"], ["UserID"] = s["UserID"], ["State"] = s["State"] })) },
				{ "GetConnectionSessionDetails", (a, u) => Data(Find("states", Arg(a, 0, "connectionId"))) },
				{ "ClearConnectionState", (a, u) => Done(Table("states").Remove((string)Arg(a, 0, "connectionStateId"))) },

				// Handbook pages
				{ "InsertHandbookPage", (a, u) => Keep("pages", Arg(a, 0, "page")) },
				{ "UpdateHandbookPage", (a, u) => Keep("pages", Arg(a, 0, "page")) },
				{ "DeleteHandbookPage", (a, u) => Done(Table("pages").Remove((string)Arg(a, 0, "pageId"))) },
				{ "GetPages", (a, u) => Many(Matching("pages", "ConnectionID", Arg(a, 0, "connectionId"))) },
				{ "GetPagesByName", (a, u) => Many(Matching("pages", "Name", Arg(a, 0, "name"))) },

				// Users and roles
				{ "GetAllUsers", (a, u) => Many(users.Values.Select(e => e["Entity"])) },
				{ "CreateUser", (a, u) => Done(AddUser((JObject)Arg(a, 0, "user"), (string)Arg(a, 1, "password"))) },
				{ "DeleteUserById", (a, u) => Done(users.Remove((string)UserById(Arg(a, 0, "userId"))?["Entity"]["UserSecurity"]["Name"] ?? string.Empty)) },
				{ "GetRoles", (a, u) => Many(Table("roles").Values) },
				{ "SaveRole", (a, u) => Keep("roles", Arg(a, 0, "role")) },
				{ "DeleteRoleById", (a, u) => Done(Table("roles").Remove((string)Arg(a, 0, "roleId"))) },

				// Second factor: the authenticator secret of the user logged on
				{ "SaveTwoFactorInfo", (a, u) => Done((UserById(Arg(a, 0, "userId")) ?? u)["TwoFactor"] = Arg(a, 1, "twoFactorInfo") ?? Arg(a, 0, "twoFactorInfo")) },
				{ "RequestTwoFactorInfo", (a, u) => Data(users.TryGetValue((string)Arg(a, 0, "userName"), out JObject e) && e["TwoFactor"] != null ? new JObject { ["AuthenticationType"] = e["TwoFactor"]["AuthenticationType"], ["AccountName"] = e["TwoFactor"]["AccountName"], ["IsConfigured"] = true } : null) },
				{ "GetTwoFactorTypes", (a, u) => Many(new[] { Authenticator }) },
			};
		}

		private string CacheId
		{
			get { return serverId.ToString("N") + "-" + version; }
		}

		private static JToken Arg(JToken args, int index, string name)
		{
			JToken value = args is JArray array ? (index < array.Count ? array[index] : null) : args[name];
			return value == null || value.Type == JTokenType.Null ? null : value;
		}

		private static JObject Data(object data)
		{
			return new JObject { ["Result"] = SaveOk, ["Data"] = data == null ? null : JToken.FromObject(data) };
		}

		private static JObject Many<T>(IEnumerable<T> items)
		{
			return new JObject { ["Result"] = SaveOk, ["Data"] = JArray.FromObject(items.ToArray()) };
		}

		private static JObject Done(object outcome)
		{
			return new JObject { ["Result"] = outcome is bool done && !done ? SaveError : SaveOk };
		}

		private static JObject Summary(JObject attachment)
		{
			var copy = (JObject)attachment.DeepClone();
			copy.Remove("Document");
			return copy;
		}

		private Dictionary<string, JObject> Table(string name)
		{
			if (!tables.TryGetValue(name, out Dictionary<string, JObject> table))
			{
				tables[name] = table = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
			}

			return table;
		}

		private JObject Find(string table, JToken id)
		{
			return id != null && Table(table).TryGetValue((string)id, out JObject item) ? item : null;
		}

		private IEnumerable<JObject> Matching(string table, string field, JToken value)
		{
			return Table(table).Values.Where(item => value == null || string.Equals((string)item[field], (string)value, StringComparison.OrdinalIgnoreCase)).ToArray();
		}

		private JObject Keep(string table, JToken item)
		{
			var record = (JObject)item;
			if (record["ID"] == null || (string)record["ID"] == Guid.Empty.ToString())
			{
				record["ID"] = Guid.NewGuid();
			}

			bool existed = Table(table).ContainsKey((string)record["ID"]);
			Table(table)[(string)record["ID"]] = record;
			return new JObject { ["Result"] = SaveOk, ["Exists"] = existed };
		}

		private bool Changed(bool changed)
		{
			version++;
			return changed;
		}

		private JObject SaveEntries(JArray entries)
		{
			JObject result = entries.Select(entry => Keep("entries", entry)).LastOrDefault();
			Changed(true);
			return result;
		}

		private static bool CloseLog(JObject log, JToken action, JToken endDate)
		{
			if (log == null)
			{
				return false;
			}

			log["EndDateTime"] = endDate;
			log["ClosePrompt"] = action["ClosePrompt"];
			log["CloseMode"] = action["CloseMode"];
			return true;
		}

		#endregion

		#region Users

		private bool AddUser(JObject entity, string password)
		{
			string name = (string)entity["UserSecurity"]?["Name"] ?? (string)entity["Name"];
			if (string.IsNullOrEmpty(name) || users.ContainsKey(name))
			{
				return false;
			}

			users[name] = new JObject { ["Entity"] = entity, ["Password"] = password };
			return true;
		}

		private JObject UserById(JToken id)
		{
			return id == null || id.Type != JTokenType.String ? null : users.Values.FirstOrDefault(user => string.Equals((string)user["Entity"]["UserSecurity"]["ID"], (string)id, StringComparison.OrdinalIgnoreCase));
		}

		private object Login(string name, JObject parameters)
		{
			if (name == null || !users.TryGetValue(name, out JObject user) || (string)user["Password"] != (string)parameters?["Password"])
			{
				return new { Result = Failed, Message = "Invalid user name or password." };
			}

			string secret = (string)user["TwoFactor"]?["Key"];
			if (secret != null)
			{
				string code = (string)parameters["TwoFactorID"];
				if (string.IsNullOrEmpty(code))
				{
					return new { Result = TwoFactorAlreadyConfigured, TwoFactorEntity = new { TwoFactorAuthenticationType = Authenticator, UserName = name } };
				}

				if (!IsCurrentCode(secret, code))
				{
					return new { Result = Failed, Message = "Invalid two-factor code." };
				}
			}

			string key = Guid.NewGuid().ToString("N");
			sessions[key] = name;
			return new { Result = Granted, SessionKey = key, UserEntity = user["Entity"], ServerInfo = ServerInfo(), DatabaseVersion = 1 };
		}

		private JObject ServerInfo()
		{
			bool twoFactor = users.Values.Any(user => user["TwoFactor"] != null);
			return new JObject { ["DatabaseVersion"] = 1, ["TwoFactorDefault"] = "Google", ["TwoFactorUsageType"] = twoFactor ? "Mandatory" : "None", ["SupportsRoleAssignment"] = true, ["Version"] = Version };
		}

		private string ServerInfoXml()
		{
			return JsonConvert.DeserializeXNode(ServerInfo().ToString(), "WebServerInfo").ToString();
		}

		/// <summary>
		/// Whether a code is the time-based one-time code (RFC 6238: 30 s steps, HMAC-SHA1, 6 digits) of a base-32
		/// secret, for now or the step before or after.
		/// </summary>
		private static bool IsCurrentCode(string secret, string code)
		{
			const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
			var key = new List<byte>();
			int buffer = 0, bits = 0;
			foreach (char c in secret.ToUpperInvariant().TrimEnd('=').Replace(" ", string.Empty))
			{
				buffer = (buffer << 5) | Alphabet.IndexOf(c);
				bits += 5;
				if (bits >= 8)
				{
					key.Add((byte)(buffer >> (bits - 8)));
					bits -= 8;
				}
			}

			long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
			using (var hmac = new HMACSHA1(key.ToArray()))
			{
				for (long counter = step - 1; counter <= step + 1; counter++)
				{
					byte[] message = BitConverter.GetBytes(counter);
					Array.Reverse(message);
					byte[] hash = hmac.ComputeHash(message);
					int offset = hash[hash.Length - 1] & 0x0F;
					int binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
					if ((binary % 1000000).ToString("D6") == code.Trim())
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion
	}
}
