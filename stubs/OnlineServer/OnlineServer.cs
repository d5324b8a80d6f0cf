// Stand-in for the maker's online service (Daldevel Online, "RDMO"): it listens on 127.0.0.1 (a free port, or the
// one given) and answers the web API calls the program's CloudWebClient makes ("POST {address}/api/{action}" with
// the named arguments as a JSON object, answered by the JSON of the result). It keeps in memory the accounts it is
// started with, their data sources and the entries saved to them, and the backups it is sent. The online drive
// files are blobs of an Azure storage account (such as the local Azurite) reached through WindowsAzure.Storage:
// the drive address call answers a blob address with a shared access signature.
// Run: mono OnlineServer.exe <port|0> <e-mail> <password> [data source name...]; it prints its address, then the
// id of each data source, and at the end of its input the actions it was called for. The program reaches it
// through its online address setting (Options: RDMOUrl) or the data source's server. The drive storage is taken
// from RDM_TEST_AZURITE (the account's blob address).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.OnlineServer
{
	/// <summary>
	/// The online service: accounts, their data sources and entries, backups and drive files.
	/// </summary>
	public sealed class OnlineServer : IDisposable
	{
		// Answers of the service, as the program numbers them (SaveResult, RDMOLoginResult).
		private const int Success = 0;
		private const int NoAction = 1;
		private const int Error = 3;
		private const int InvalidSession = 8;
		private const int InvalidInformation = 4;
		private const int UserNotFound = 5;
		private const int SubscriptionNotFound = 20;
		private const int BackupSaved = 0;

		/// <summary>
		/// The key of the storage emulator's account (published with the emulator).
		/// </summary>
		private const string EmulatorAccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

		private readonly HttpListener listener = new HttpListener();
		private readonly Thread thread;
		private readonly object sync = new object();
		private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		private readonly List<string> requests = new List<string>();
		private readonly CloudBlobClient drive;

		/// <summary>
		/// Starts the service on 127.0.0.1.
		/// </summary>
		/// <param name="port">The port, 0 for a free one.</param>
		/// <param name="driveStorage">The blob address of the storage account holding the drive files (such as
		/// "http://127.0.0.1:10000/devstoreaccount1"), null for none.</param>
		public OnlineServer(int port = 0, string driveStorage = null)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			Url = "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture);
			if (!string.IsNullOrEmpty(driveStorage))
			{
				var endpoint = new Uri(driveStorage.TrimEnd('/'));
				string accountName = endpoint.Segments.Last();
				drive = new CloudStorageAccount(new StorageCredentials(accountName, EmulatorAccountKey), endpoint, null, null, null).CreateCloudBlobClient();
			}

			listener.Prefixes.Add(Url + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "OnlineServer" };
			thread.Start();
		}

		/// <summary>
		/// Gets the address of the service ("http://127.0.0.1:port").
		/// </summary>
		public string Url { get; private set; }

		/// <summary>
		/// Gets the actions called so far.
		/// </summary>
		public string[] Requests
		{
			get
			{
				lock (sync)
				{
					return requests.ToArray();
				}
			}
		}

		/// <summary>
		/// Starts the service with an account and its data sources, and waits until the input ends.
		/// </summary>
		/// <param name="args">The port, the account's e-mail and password, then the names of its data sources.</param>
		public static void Main(string[] args)
		{
			using (var server = new OnlineServer(int.Parse(args[0], CultureInfo.InvariantCulture), Environment.GetEnvironmentVariable("RDM_TEST_AZURITE")))
			{
				server.AddAccount(args[1], args[2]);
				Console.WriteLine(server.Url);
				foreach (string name in args.Skip(3))
				{
					Console.WriteLine(server.AddDataSource(args[1], name) + " " + name);
				}

				Console.In.ReadToEnd();
				Console.WriteLine(string.Join(" ", server.Requests));
			}
		}

		/// <summary>
		/// Opens an account.
		/// </summary>
		public void AddAccount(string email, string password)
		{
			lock (sync)
			{
				accounts[email] = new Account { ID = Guid.NewGuid(), Email = email, Password = password };
			}
		}

		/// <summary>
		/// Adds a data source to an account; returns its id.
		/// </summary>
		public Guid AddDataSource(string email, string name)
		{
			lock (sync)
			{
				var dataSource = new DataSource { ID = Guid.NewGuid(), Name = name };
				accounts[email].DataSources.Add(dataSource);
				return dataSource.ID;
			}
		}

		/// <summary>
		/// Stops the service.
		/// </summary>
		public void Dispose()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}

				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				finally
				{
					context.Response.Close();
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string action = context.Request.Url.AbsolutePath.Split('/').Last();
			JObject arguments;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				string body = reader.ReadToEnd();
				arguments = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
			}

			JObject result;
			lock (sync)
			{
				requests.Add(action);
				Cookie cookie = context.Request.Cookies["session"];
				Session session;
				if (action == "Login")
				{
					result = Login(arguments, context.Response);
				}
				else if (cookie == null || !sessions.TryGetValue(cookie.Value, out session))
				{
					result = Result(InvalidSession);
				}
				else
				{
					result = Call(action, arguments, session);
				}
			}

			if (result == null)
			{
				context.Response.StatusCode = 404;
				return;
			}

			byte[] answer = Encoding.UTF8.GetBytes(result.ToString(Formatting.None));
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = answer.Length;
			context.Response.OutputStream.Write(answer, 0, answer.Length);
		}

		private JObject Login(JObject arguments, HttpListenerResponse response)
		{
			Account account;
			string dataSourceId = (string)arguments["parameters"]?["DataSourceID"];
			DataSource dataSource = null;
			int login = Success;
			if (!accounts.TryGetValue((string)arguments["userName"] ?? string.Empty, out account))
			{
				login = UserNotFound;
			}
			else if ((string)arguments["parameters"]?["Password"] != account.Password)
			{
				login = InvalidInformation;
			}
			else if (!string.IsNullOrEmpty(dataSourceId) && (dataSource = account.DataSources.FirstOrDefault(d => d.ID == Guid.Parse(dataSourceId))) == null)
			{
				login = SubscriptionNotFound;
			}

			var entity = new JObject { ["Result"] = login };
			if (login == Success)
			{
				string token = Guid.NewGuid().ToString("N");
				sessions[token] = new Session { Account = account, DataSource = dataSource };
				response.SetCookie(new Cookie("session", token, "/"));
				entity["SessionToken"] = token;
				entity["UserInfo"] = new JObject
				{
					["ID"] = account.ID,
					["Name"] = account.Email,
					["Email"] = account.Email,
					["IsAdministrator"] = true,
					["IsOwner"] = true,
					["IsEnabled"] = true,
					["CanAdd"] = true,
					["CanEdit"] = true,
					["CanDelete"] = true
				};
			}

			return Result(Success, entity);
		}

		private JObject Call(string action, JObject arguments, Session session)
		{
			Account account = session.Account;
			DataSource dataSource = session.DataSource;
			switch (action)
			{
				case "KeepAlive":
					return Result(Success);
				case "GetDataSources":
					return Result(Success, new JArray(account.DataSources.Select(d => new JObject { ["ID"] = d.ID, ["Name"] = d.Name, ["Description"] = string.Empty, ["IsEnabled"] = true })));
				case "SaveBackupHistory":
					{
						JObject backup = (JObject)arguments["parameter"];
						backup["ID"] = account.Backups.Count + 1;
						backup["CreationDate"] = DateTime.UtcNow;
						account.Backups.Add(backup);
						account.BackupData[(int)backup["ID"]] = (string)arguments["data"];
						return Result(Success, BackupSaved);
					}
				case "GetBackupDataSources":
					return Result(Success, new JArray(account.Backups.Select(b => (string)b["DataSourceName"]).Distinct()));
				case "GetBackupHistory":
					return Result(Success, new JArray(account.Backups.Where(b => (string)b["DataSourceName"] == (string)arguments["dataSourceName"])));
				case "RestoreBackupHistory":
					{
						JObject backup = account.Backups.FirstOrDefault(b => (int)b["ID"] == (int)arguments["id"] && (string)b["DataSourceName"] == (string)arguments["dataSourceName"]);
						return backup == null ? Result(Error) : Result(Success, account.BackupData[(int)backup["ID"]]);
					}
				case "GetDriveDataSources":
					return drive == null ? Result(Error) : Result(Success, new JArray(DriveContainer(account).ListBlobs().OfType<CloudBlockBlob>().Select(b => new JObject
					{
						["ID"] = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(b.Name))),
						["Name"] = Path.GetFileNameWithoutExtension(b.Name),
						["FileName"] = b.Name,
						["ModifiedDate"] = b.Properties.LastModified.GetValueOrDefault().UtcDateTime
					})));
				case "GetDriveConnectionsFileUrl":
					{
						if (drive == null)
						{
							return Result(Error);
						}

						CloudBlockBlob blob = DriveContainer(account).GetBlockBlobReference((string)arguments["fileName"]);
						string signature = blob.GetSharedAccessSignature(new SharedAccessBlobPolicy
						{
							Permissions = SharedAccessBlobPermissions.Read | SharedAccessBlobPermissions.Write | SharedAccessBlobPermissions.Create,
							SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddHours(1)
						});
						return Result(Success, blob.Uri.AbsoluteUri + signature);
					}
			}

			if (dataSource == null)
			{
				return action.StartsWith("Get", StringComparison.Ordinal) || action.StartsWith("Save", StringComparison.Ordinal) || action.StartsWith("Delete", StringComparison.Ordinal) ? Result(Error) : null;
			}

			switch (action)
			{
				case "GetDataSourceInfo":
					return Result(Success, new JObject
					{
						["ID"] = dataSource.ID,
						["Name"] = dataSource.Name,
						["IsEnabled"] = true,
						["AllowSharing"] = true,
						["AllowAttachments"] = true,
						["AllowConnectionLogs"] = true,
						["ConnectionCount"] = dataSource.Entries.Count
					});
				case "GetDataSourceSettingsAndConnectionsEx":
					{
						JObject settings = (JObject)dataSource.Settings.DeepClone();
						settings["IncludeConnections"] = false;
						return Result(Success, settings);
					}
				case "SaveDataSourceSettings":
					dataSource.Settings = (JObject)arguments["dataSourceSettings"] ?? new JObject();
					return Result(Success);
				case "GetConnectionsEx":
					return Result(Success, new JObject { ["Connections"] = new JArray(dataSource.Entries.Values), ["Version"] = dataSource.Version() });
				case "GetConnectionCacheIDAndVersion":
					return Result(Success, new JObject { ["ConnectionCacheID"] = dataSource.CacheID, ["IntelligentCacheID"] = dataSource.CacheID, ["Version"] = dataSource.Version() });
				case "GetMaxSessionVersion":
					return Result(Success, dataSource.Version());
				case "SaveConnection":
					{
						bool exists = dataSource.Save((JObject)arguments["connection"]);
						JObject saved = Result(Success);
						saved["Exists"] = exists;
						return saved;
					}
				case "SaveConnections":
					foreach (JObject entry in (JArray)arguments["connectionInfos"])
					{
						dataSource.Save(entry);
					}

					return Result(Success);
				case "DeleteConnection":
					if (!dataSource.Entries.Remove(Guid.Parse((string)arguments["connectionId"])))
					{
						return Result(NoAction);
					}

					dataSource.Changes++;
					dataSource.CacheID = Guid.NewGuid();
					return Result(Success);
			}

			return null;
		}

		private CloudBlobContainer DriveContainer(Account account)
		{
			CloudBlobContainer container = drive.GetContainerReference("drive-" + account.ID.ToString("N"));
			container.CreateIfNotExists();
			return container;
		}

		private static JObject Result(int result, JToken data = null)
		{
			var answer = new JObject { ["Result"] = result };
			if (data != null)
			{
				answer["Data"] = data;
			}

			return answer;
		}

		private sealed class Account
		{
			public Guid ID;
			public string Email;
			public string Password;
			public readonly List<DataSource> DataSources = new List<DataSource>();
			public readonly List<JObject> Backups = new List<JObject>();
			public readonly Dictionary<int, string> BackupData = new Dictionary<int, string>();
		}

		private sealed class DataSource
		{
			public Guid ID;
			public string Name;
			public JObject Settings = new JObject();
			public readonly Dictionary<Guid, JObject> Entries = new Dictionary<Guid, JObject>();
			public long Changes;
			public Guid CacheID = Guid.NewGuid();

			/// <summary>Stores an entry; true when it was there already.</summary>
			public bool Save(JObject entry)
			{
				Guid id = Guid.Parse((string)entry["ID"]);
				bool exists = Entries.ContainsKey(id);
				Entries[id] = entry;
				Changes++;
				CacheID = Guid.NewGuid();
				return exists;
			}

			/// <summary>The version of the entries (a counter of the changes, as 8 bytes).</summary>
			public byte[] Version()
			{
				byte[] version = BitConverter.GetBytes(Changes);
				Array.Reverse(version);
				return version;
			}
		}

		private sealed class Session
		{
			public Account Account;
			public DataSource DataSource;
		}
	}
}
