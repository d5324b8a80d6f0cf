using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using App;
using Newtonsoft.Json.Linq;

namespace Daldevel.Protocols
{
    /// <summary>
    /// Client of the Google Drive API v3. Calls return an action identifier at once; the work is done in the
    /// background and its <see cref="GoogleDriveReply"/> is queued (<see cref="ReplyQueue"/>) and announced by
    /// <see cref="ReplyReceived"/>. <see cref="Host"/> is the API server: a host name (HTTPS) or a full base
    /// address; the OAuth token endpoint is <see cref="TokenEndpoint"/>, or "{base}/token" for a full base address.
    /// </summary>
    public class GoogleDriveClient
    {
        private const string FolderMimeType = "application/vnd.google-apps.folder";
        private static long lastActionId;
        private readonly List<GoogleDriveReply> replies = new List<GoogleDriveReply>();
        private readonly OperationQueue queue;
        private string accessToken;

        /// <summary>Creates a client; set the host and OAuth values, then call <see cref="Connect"/>.</summary>
        public GoogleDriveClient()
        {
            this.queue = new OperationQueue("GoogleDriveClient", ex => this.Log(LogType.Error, ex.Message));
        }

        /// <summary>
        /// Full base address that replaces <see cref="Host"/> when set (GOOGLE_DRIVE_API_URL): a local Drive server,
        /// whose token endpoint is "{base}/token".
        /// </summary>
        public static string ApiBaseAddress { get; set; } = Environment.GetEnvironmentVariable("GOOGLE_DRIVE_API_URL");

        /// <summary>Token endpoint used when <see cref="Host"/> is a plain host name.</summary>
        public static string TokenEndpoint { get; set; } = Environment.GetEnvironmentVariable("GOOGLE_OAUTH_TOKEN_URL") ?? "https://oauth2.googleapis.com/token";

        /// <summary>Raised when a reply was queued.</summary>
        public event EventHandler ReplyReceived;

        /// <summary>Raised once the access token was obtained.</summary>
        public event EventHandler ServerConnected;

        /// <summary>Raised when the connection failed or ended.</summary>
        public event EventHandler ServerDisconnected;

        /// <summary>Asked whether a server whose certificate is not trusted may be used.</summary>
        public event ServerAuthenticationEventHandler ServerAuthenticationRequired;

        /// <summary>Asked for the expected SHA-256 fingerprint of the server certificate.</summary>
        public event FingerprintRequestEventHandler GetHostFingerprintSHA256;

        /// <summary>Asked for the expected SHA-256 fingerprint of the server key.</summary>
        public event FingerprintRequestEventHandler HostKeyFingerprintSHA256;

        /// <summary>Raised for log lines (when <see cref="IsCommandReplyLogEnabled"/>) and warnings.</summary>
        public event ProtocolLogEventHandler IdleWarning;

        /// <summary>API server host name, or full base address.</summary>
        public string Host { get; set; }

        /// <summary>OAuth client identifier.</summary>
        public string Auth_ClientId { get; set; }

        /// <summary>OAuth client secret.</summary>
        public string Auth_ClientSecret { get; set; }

        /// <summary>OAuth refresh token of the user.</summary>
        public string Auth_RefreshToken { get; set; }

        /// <summary>True to log each request and answer.</summary>
        public bool IsCommandReplyLogEnabled { get; set; }

        /// <summary>The replies received so far, oldest first.</summary>
        public GoogleDriveReply[] ReplyQueue
        {
            get
            {
                lock (this.replies)
                {
                    return this.replies.ToArray();
                }
            }
        }

        /// <summary>Forgets the replies received.</summary>
        public void ClearReplyQueue()
        {
            lock (this.replies)
            {
                this.replies.Clear();
            }
        }

        private string BaseAddress
        {
            get
            {
                string host = (ApiBaseAddress ?? this.Host ?? "www.googleapis.com").TrimEnd('/');
                return host.Contains("://") ? host : "https://" + host;
            }
        }

        private string TokenAddress
        {
            get { return (ApiBaseAddress ?? this.Host ?? string.Empty).Contains("://") ? this.BaseAddress + "/token" : TokenEndpoint; }
        }

        private void Log(LogType type, string message)
        {
            if (type != LogType.Debug || this.IsCommandReplyLogEnabled)
            {
                this.IdleWarning?.Invoke(this, type, message);
            }
        }

        /// <summary>
        /// Gets an access token from the refresh token in the background; <see cref="ServerConnected"/> or
        /// <see cref="ServerDisconnected"/> tells the outcome.
        /// </summary>
        public CompletionCode Connect()
        {
            if (string.IsNullOrEmpty(this.Auth_RefreshToken))
            {
                return CompletionCode.CCCancel;
            }
            this.queue.Post(() =>
            {
                try
                {
                    string form = "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(this.Auth_RefreshToken)
                        + "&client_id=" + Uri.EscapeDataString(this.Auth_ClientId ?? string.Empty)
                        + "&client_secret=" + Uri.EscapeDataString(this.Auth_ClientSecret ?? string.Empty);
                    JObject answer = JObject.Parse(this.Send("POST", this.TokenAddress, Encoding.UTF8.GetBytes(form), "application/x-www-form-urlencoded", false));
                    this.accessToken = (string)answer["access_token"];
                    string newRefreshToken = (string)answer["refresh_token"];
                    if (!string.IsNullOrEmpty(newRefreshToken))
                    {
                        this.Auth_RefreshToken = newRefreshToken;
                    }
                    if (string.IsNullOrEmpty(this.accessToken))
                    {
                        throw new InvalidOperationException("The token endpoint gave no access token.");
                    }
                }
                catch (Exception ex)
                {
                    this.Log(LogType.Error, "Google Drive authentication failed: " + ex.Message);
                    this.ServerDisconnected?.Invoke(this, EventArgs.Empty);
                    return;
                }
                this.ServerConnected?.Invoke(this, EventArgs.Empty);
            });
            return CompletionCode.Success;
        }

        /// <summary>Lists the items of a folder ("root" when empty).</summary>
        public IntPtr GetList(string folderId, bool includeTrashed)
        {
            string parent = string.IsNullOrEmpty(folderId) ? "root" : folderId;
            return this.Run(TransferMode.Async, reply =>
            {
                string query = "'" + parent.Replace("'", "\\'") + "' in parents" + (includeTrashed ? string.Empty : " and trashed=false");
                List<CommandReply.DriveItem> items = new List<CommandReply.DriveItem>();
                string pageToken = null;
                do
                {
                    string url = this.BaseAddress + "/drive/v3/files?pageSize=1000&fields=nextPageToken,files(id,name,mimeType,size)&q=" + Uri.EscapeDataString(query)
                        + (string.IsNullOrEmpty(pageToken) ? string.Empty : "&pageToken=" + Uri.EscapeDataString(pageToken));
                    JObject answer = JObject.Parse(this.Send("GET", url, null, null, true));
                    items.AddRange(((JArray)answer["files"] ?? new JArray()).Select(ToItem));
                    pageToken = (string)answer["nextPageToken"];
                }
                while (!string.IsNullOrEmpty(pageToken));
                reply.Items = items.ToArray();
            });
        }

        /// <summary>Creates a folder in a parent folder.</summary>
        public IntPtr CreateDirectory(string name, string parentId, TransferMode mode)
        {
            return this.Run(mode, reply =>
            {
                JObject body = new JObject { ["name"] = name, ["mimeType"] = FolderMimeType, ["parents"] = new JArray(string.IsNullOrEmpty(parentId) ? "root" : parentId) };
                JObject answer = JObject.Parse(this.Send("POST", this.BaseAddress + "/drive/v3/files?fields=id,name,mimeType,size", Encoding.UTF8.GetBytes(body.ToString()), "application/json", true));
                reply.Items = new[] { ToItem(answer) };
            });
        }

        /// <summary>Downloads a file's content into <paramref name="buffer"/> (as much as fits).</summary>
        public IntPtr DownloadFile(string fileId, byte[] buffer)
        {
            return this.Run(TransferMode.Async, reply =>
            {
                byte[] data = this.SendForBytes(this.BaseAddress + "/drive/v3/files/" + Uri.EscapeDataString(fileId) + "?alt=media");
                if (buffer != null)
                {
                    Array.Copy(data, buffer, Math.Min(data.Length, buffer.Length));
                }
                reply.Items = new[] { new CommandReply.DriveItem { Id = fileId, Size = data.Length } };
            });
        }

        /// <summary>Uploads a file into a folder, replacing the file of the same name there.</summary>
        public IntPtr UploadFile(byte[] data, string fileName, string parentId, TransferMode mode)
        {
            string parent = string.IsNullOrEmpty(parentId) ? "root" : parentId;
            return this.Run(mode, reply =>
            {
                string query = "name='" + fileName.Replace("'", "\\'") + "' and '" + parent.Replace("'", "\\'") + "' in parents and trashed=false";
                JObject found = JObject.Parse(this.Send("GET", this.BaseAddress + "/drive/v3/files?fields=files(id,name,mimeType,size)&q=" + Uri.EscapeDataString(query), null, null, true));
                JToken existing = ((JArray)found["files"] ?? new JArray()).FirstOrDefault();
                string id = existing == null ? null : (string)existing["id"];
                if (id == null)
                {
                    JObject metadata = new JObject { ["name"] = fileName, ["parents"] = new JArray(parent) };
                    JObject created = JObject.Parse(this.Send("POST", this.BaseAddress + "/drive/v3/files?fields=id", Encoding.UTF8.GetBytes(metadata.ToString()), "application/json", true));
                    id = (string)created["id"];
                }
                JObject answer = JObject.Parse(this.Send("PATCH", this.BaseAddress + "/upload/drive/v3/files/" + Uri.EscapeDataString(id) + "?uploadType=media&fields=id,name,mimeType,size", data ?? new byte[0], "application/octet-stream", true));
                reply.Items = new[] { ToItem(answer) };
            });
        }

        private static CommandReply.DriveItem ToItem(JToken json)
        {
            long size;
            long.TryParse((string)json["size"] ?? "0", out size);
            return new CommandReply.DriveItem
            {
                Id = (string)json["id"],
                FileName = (string)json["name"],
                IsDirectory = (string)json["mimeType"] == FolderMimeType,
                Size = size
            };
        }

        private IntPtr Run(TransferMode mode, Action<GoogleDriveReply> work)
        {
            IntPtr id = new IntPtr(Interlocked.Increment(ref lastActionId));
            ManualResetEvent done = mode == TransferMode.Sync ? new ManualResetEvent(false) : null;
            this.queue.Post(() =>
            {
                GoogleDriveReply reply = new GoogleDriveReply { ActionId = id, CompletionCode = CompletionCode.Success, Items = new CommandReply.DriveItem[0] };
                try
                {
                    work(reply);
                }
                catch (Exception ex)
                {
                    reply.CompletionCode = CompletionCode.CCCancel;
                    reply.ErrorMessage = ex.Message;
                    this.Log(LogType.Error, ex.Message);
                }
                lock (this.replies)
                {
                    this.replies.Add(reply);
                }
                done?.Set();
                this.ReplyReceived?.Invoke(this, EventArgs.Empty);
            });
            if (done != null)
            {
                if (done.WaitOne(120000))
                {
                    done.Dispose();
                }
            }
            return id;
        }

        private HttpWebRequest CreateRequest(string method, string url, bool authorize)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = 100000;
            if (authorize)
            {
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + this.accessToken;
            }
            this.Log(LogType.Debug, method + " " + url);
            return request;
        }

        private string Send(string method, string url, byte[] body, string contentType, bool authorize)
        {
            HttpWebRequest request = this.CreateRequest(method, url, authorize);
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                string text = reader.ReadToEnd();
                this.Log(LogType.Debug, text);
                return text;
            }
        }

        private byte[] SendForBytes(string url)
        {
            HttpWebRequest request = this.CreateRequest("GET", url, true);
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
