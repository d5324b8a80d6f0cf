using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using App;

namespace Daldevel.Protocols
{
    /// <summary>
    /// WebDAV (HTTP and HTTPS) with basic authentication: PROPFIND lists and looks up, GET reads, PUT writes,
    /// MKCOL creates folders. The host may be a name or an address with a path (https://server/webdav).
    /// </summary>
    internal sealed class WebDavTransport : IRemoteTransport
    {
        private static readonly XNamespace Dav = "DAV:";
        private readonly TransportSettings settings;
        private Uri root;

        public WebDavTransport(TransportSettings settings)
        {
            this.settings = settings;
        }

        public bool IsConnected
        {
            get { return this.root != null; }
        }

        public void Connect()
        {
            this.Disconnect();
            Uri address;
            if (!Uri.TryCreate(this.settings.Host, UriKind.Absolute, out address) || !address.Scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                address = new UriBuilder(this.settings.UseSsl ? "https" : "http", this.settings.Host, this.settings.Port > 0 ? this.settings.Port : (this.settings.UseSsl ? 443 : 80)).Uri;
            }
            else if (this.settings.Port > 0)
            {
                address = new UriBuilder(address) { Port = this.settings.Port }.Uri;
            }
            this.root = new Uri(address.AbsoluteUri.TrimEnd('/') + "/");
            this.settings.Log?.Invoke(LogType.Info, "Connecting to " + this.root);
            try
            {
                this.Send("PROPFIND", "/", null, "0").Close();
            }
            catch
            {
                this.root = null;
                throw;
            }
            this.settings.Log?.Invoke(LogType.Info, "Connected.");
        }

        public void Disconnect()
        {
            this.root = null;
        }

        private HttpWebResponse Send(string method, string path, byte[] body, string depth)
        {
            if (this.root == null)
            {
                throw new InvalidOperationException("The WebDAV client is not connected.");
            }
            string relative = string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(this.root, relative));
            request.Method = method;
            request.KeepAlive = false;
            if (!string.IsNullOrEmpty(this.settings.User))
            {
                string pair = this.settings.User + ":" + AuthorizationResponse.Reveal(this.settings.Password);
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(pair));
            }
            if (depth != null)
            {
                request.Headers["Depth"] = depth;
            }
            if (body != null)
            {
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            this.settings.Log?.Invoke(LogType.Debug, method + " " + request.RequestUri);
            return (HttpWebResponse)request.GetResponse();
        }

        private static HttpStatusCode? StatusOf(WebException ex)
        {
            HttpWebResponse response = ex.Response as HttpWebResponse;
            return response == null ? (HttpStatusCode?)null : response.StatusCode;
        }

        private RemoteFileInfo[] Find(string path, string depth)
        {
            XDocument document;
            try
            {
                using (HttpWebResponse response = this.Send("PROPFIND", path, null, depth))
                using (Stream stream = response.GetResponseStream())
                {
                    document = XDocument.Load(stream);
                }
            }
            catch (WebException ex) when (StatusOf(ex) == HttpStatusCode.NotFound)
            {
                return null;
            }
            List<RemoteFileInfo> files = new List<RemoteFileInfo>();
            foreach (XElement item in document.Descendants(Dav + "response"))
            {
                string href = Uri.UnescapeDataString((string)item.Element(Dav + "href") ?? string.Empty);
                string localPath = Uri.IsWellFormedUriString(href, UriKind.Absolute) ? new Uri(href).AbsolutePath : href;
                string fullName = "/" + localPath.Substring(Math.Min(localPath.Length, this.root.AbsolutePath.Length - 1)).Trim('/');
                XElement prop = item.Descendants(Dav + "prop").FirstOrDefault() ?? new XElement(Dav + "prop");
                DateTime modified;
                files.Add(new RemoteFileInfo
                {
                    Name = fullName.Substring(fullName.LastIndexOf('/') + 1),
                    FullName = fullName,
                    Size = (long?)prop.Element(Dav + "getcontentlength") ?? 0,
                    IsDirectory = prop.Element(Dav + "resourcetype")?.Element(Dav + "collection") != null,
                    Modified = DateTime.TryParse((string)prop.Element(Dav + "getlastmodified"), CultureInfo.InvariantCulture, DateTimeStyles.None, out modified) ? modified : DateTime.MinValue
                });
            }
            return files.ToArray();
        }

        public RemoteFileInfo Stat(string path)
        {
            RemoteFileInfo[] found = this.Find(path, "0");
            return found == null ? null : found.FirstOrDefault();
        }

        public RemoteFileInfo[] List(string path)
        {
            string folder = "/" + path.Trim('/');
            return (this.Find(path, "1") ?? new RemoteFileInfo[0]).Where(f => f.FullName != folder).ToArray();
        }

        public byte[] Read(string path)
        {
            using (HttpWebResponse response = this.Send("GET", path, null, null))
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream data = new MemoryStream())
            {
                stream.CopyTo(data);
                this.settings.Log?.Invoke(LogType.Info, string.Format("Downloaded {0} ({1} bytes).", path, data.Length));
                return data.ToArray();
            }
        }

        public void Write(string path, byte[] data)
        {
            try
            {
                this.Send("PUT", path, data ?? new byte[0], null).Close();
            }
            catch (WebException ex) when (StatusOf(ex) == HttpStatusCode.Conflict)
            {
                // the folder is missing: created, then written again
                this.CreateDirectory(path.Substring(0, Math.Max(0, path.TrimEnd('/').LastIndexOf('/'))));
                this.Send("PUT", path, data ?? new byte[0], null).Close();
            }
            this.settings.Log?.Invoke(LogType.Info, string.Format("Uploaded {0} ({1} bytes).", path, data == null ? 0 : data.Length));
        }

        public void CreateDirectory(string path)
        {
            string current = string.Empty;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current += "/" + part;
                try
                {
                    this.Send("MKCOL", current, null, null).Close();
                }
                catch (WebException ex) when (StatusOf(ex) == HttpStatusCode.MethodNotAllowed)
                {
                    // the folder exists
                }
            }
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }
}
