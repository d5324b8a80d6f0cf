// Stands in for the Dropbox.Api SDK's file routes (Dropbox.Api.Files, not served): get_metadata, download and
// upload over the Dropbox HTTP API v2.
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Dropbox.Api.Files
{
    /// <summary>
    /// The file calls of <see cref="DropboxClient"/>.
    /// </summary>
    public class FilesUserRoutes
    {
        private readonly DropboxClient client;

        internal FilesUserRoutes(DropboxClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Metadata of a file or folder; throws <see cref="ApiException{GetMetadataError}"/> when the path does not exist.
        /// </summary>
        public async Task<Metadata> GetMetadataAsync(string path, bool includeMediaInfo = false, bool includeDeleted = false, bool includeHasExplicitSharedMembers = false)
        {
            JToken json = await this.client.RpcAsync("files/get_metadata", new
            {
                path = path,
                include_media_info = includeMediaInfo,
                include_deleted = includeDeleted,
                include_has_explicit_shared_members = includeHasExplicitSharedMembers
            }, GetMetadataError.FromJson).ConfigureAwait(false);
            return Metadata.FromJson(json);
        }

        /// <summary>
        /// Downloads a file; read its bytes with <see cref="DownloadResponse.GetContentAsByteArrayAsync"/>.
        /// </summary>
        public async Task<DownloadResponse> DownloadAsync(string path)
        {
            HttpResponseMessage response = await this.client.ContentAsync("files/download", new { path = path }, null, DownloadError.FromJson).ConfigureAwait(false);
            return new DownloadResponse(response);
        }

        /// <summary>
        /// Uploads a file (at most 150 MB in one call).
        /// </summary>
        public async Task<FileMetadata> UploadAsync(string path, WriteMode mode = null, bool autorename = false, DateTime? clientModified = null, bool mute = false, Stream body = null)
        {
            object argument = clientModified.HasValue
                ? (object)new { path = path, mode = (mode ?? WriteMode.Add.Instance).Tag, autorename = autorename, client_modified = clientModified.Value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture), mute = mute }
                : new { path = path, mode = (mode ?? WriteMode.Add.Instance).Tag, autorename = autorename, mute = mute };
            StreamContent content = new StreamContent(body ?? new MemoryStream());
            using (HttpResponseMessage response = await this.client.ContentAsync("files/upload", argument, content, UploadError.FromJson).ConfigureAwait(false))
            {
                string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return Metadata.FromJson(JToken.Parse(text)).AsFile;
            }
        }
    }

    /// <summary>
    /// A downloaded file.
    /// </summary>
    public class DownloadResponse : IDisposable
    {
        private readonly HttpResponseMessage response;

        internal DownloadResponse(HttpResponseMessage response)
        {
            this.response = response;
            string result = null;
            System.Collections.Generic.IEnumerable<string> values;
            if (response.Headers.TryGetValues("Dropbox-API-Result", out values))
            {
                foreach (string value in values)
                {
                    result = value;
                }
            }
            this.Response = result == null ? new FileMetadata() : Metadata.FromJson(JToken.Parse(result)).AsFile;
        }

        /// <summary>Metadata of the downloaded file.</summary>
        public FileMetadata Response { get; private set; }

        /// <summary>The file's bytes.</summary>
        public Task<byte[]> GetContentAsByteArrayAsync()
        {
            return this.response.Content.ReadAsByteArrayAsync();
        }

        /// <summary>Releases the response.</summary>
        public void Dispose()
        {
            this.response.Dispose();
        }
    }

    /// <summary>
    /// Metadata of a file or folder.
    /// </summary>
    public class Metadata
    {
        /// <summary>Name.</summary>
        public string Name { get; internal set; }

        /// <summary>Lower-case path.</summary>
        public string PathLower { get; internal set; }

        /// <summary>This metadata as a file's, or null for a folder.</summary>
        public FileMetadata AsFile
        {
            get { return this as FileMetadata; }
        }

        internal static Metadata FromJson(JToken json)
        {
            if (json == null || json.Type != JTokenType.Object)
            {
                return new Metadata();
            }
            string tag = (string)json[".tag"];
            Metadata result;
            if (tag == "file" || (tag == null && json["size"] != null))
            {
                FileMetadata file = new FileMetadata();
                file.Size = json["size"] == null ? 0UL : (ulong)json["size"];
                file.ServerModified = ParseDate((string)json["server_modified"]);
                file.ClientModified = ParseDate((string)json["client_modified"]);
                file.Rev = (string)json["rev"];
                result = file;
            }
            else
            {
                result = new Metadata();
            }
            result.Name = (string)json["name"];
            result.PathLower = (string)json["path_lower"];
            return result;
        }

        private static DateTime ParseDate(string text)
        {
            DateTime value;
            return !string.IsNullOrEmpty(text) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value) ? value : DateTime.MinValue;
        }
    }

    /// <summary>
    /// Metadata of a file.
    /// </summary>
    public class FileMetadata : Metadata
    {
        /// <summary>Size in bytes.</summary>
        public ulong Size { get; internal set; }

        /// <summary>Last change on the server (UTC).</summary>
        public DateTime ServerModified { get; internal set; }

        /// <summary>Last change the uploading client gave (UTC).</summary>
        public DateTime ClientModified { get; internal set; }

        /// <summary>Revision.</summary>
        public string Rev { get; internal set; }
    }

    /// <summary>
    /// How an upload treats an existing file.
    /// </summary>
    public abstract class WriteMode
    {
        internal abstract string Tag { get; }

        /// <summary>Never replace: the upload fails or is renamed when the file exists.</summary>
        public sealed class Add : WriteMode
        {
            /// <summary>The shared instance.</summary>
            public static readonly Add Instance = new Add();

            internal override string Tag
            {
                get { return "add"; }
            }
        }

        /// <summary>Replace the existing file.</summary>
        public sealed class Overwrite : WriteMode
        {
            /// <summary>The shared instance.</summary>
            public static readonly Overwrite Instance = new Overwrite();

            internal override string Tag
            {
                get { return "overwrite"; }
            }
        }
    }

    /// <summary>
    /// Why get_metadata failed (the error's tag and path error, such as "not_found").
    /// </summary>
    public class GetMetadataError
    {
        /// <summary>The error's tag ("path").</summary>
        public string Tag { get; private set; }

        /// <summary>The path error's tag ("not_found", "malformed_path"...).</summary>
        public string PathError { get; private set; }

        internal static GetMetadataError FromJson(JToken json)
        {
            return new GetMetadataError
            {
                Tag = json == null ? null : (string)json[".tag"],
                PathError = json == null || json["path"] == null ? null : (string)json["path"][".tag"]
            };
        }
    }

    /// <summary>
    /// Why a download failed.
    /// </summary>
    public class DownloadError
    {
        /// <summary>The error's tag.</summary>
        public string Tag { get; private set; }

        internal static DownloadError FromJson(JToken json)
        {
            return new DownloadError { Tag = json == null ? null : (string)json[".tag"] };
        }
    }

    /// <summary>
    /// Why an upload failed.
    /// </summary>
    public class UploadError
    {
        /// <summary>The error's tag.</summary>
        public string Tag { get; private set; }

        internal static UploadError FromJson(JToken json)
        {
            return new UploadError { Tag = json == null ? null : (string)json[".tag"] };
        }
    }
}
