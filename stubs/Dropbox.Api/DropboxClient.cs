// Stands in for the Dropbox.Api SDK (not served): a client of the Dropbox HTTP API v2 with the calls the
// program makes (files/get_metadata, files/download, files/upload, users/get_current_account). The server
// addresses are settings (environment variables DROPBOX_API_URL and DROPBOX_CONTENT_URL, else Dropbox's own).
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Dropbox.Api.Files;
using Dropbox.Api.Users;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dropbox.Api
{
    /// <summary>
    /// A Dropbox client acting for the user whose OAuth token it is given.
    /// </summary>
    public class DropboxClient : IDisposable
    {
        private readonly HttpClient http;

        /// <summary>
        /// Base address of the RPC endpoints (default: https://api.dropboxapi.com/2/).
        /// </summary>
        public static Uri ApiBaseAddress { get; set; } = new Uri(Environment.GetEnvironmentVariable("DROPBOX_API_URL") ?? "https://api.dropboxapi.com/2/");

        /// <summary>
        /// Base address of the content (upload/download) endpoints (default: https://content.dropboxapi.com/2/).
        /// </summary>
        public static Uri ContentBaseAddress { get; set; } = new Uri(Environment.GetEnvironmentVariable("DROPBOX_CONTENT_URL") ?? "https://content.dropboxapi.com/2/");

        /// <summary>
        /// Creates a client for an OAuth 2 access token.
        /// </summary>
        public DropboxClient(string oauth2AccessToken)
        {
            if (string.IsNullOrEmpty(oauth2AccessToken))
            {
                throw new ArgumentNullException("oauth2AccessToken");
            }
            this.http = new HttpClient();
            this.http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", oauth2AccessToken);
            this.Files = new FilesUserRoutes(this);
            this.Users = new UsersUserRoutes(this);
        }

        /// <summary>The file calls.</summary>
        public FilesUserRoutes Files { get; private set; }

        /// <summary>The account calls.</summary>
        public UsersUserRoutes Users { get; private set; }

        internal static Uri Combine(Uri baseAddress, string route)
        {
            string text = baseAddress.ToString();
            return new Uri(text.EndsWith("/", StringComparison.Ordinal) ? text + route : text + "/" + route);
        }

        /// <summary>Calls an RPC endpoint with a JSON argument; returns the JSON answer.</summary>
        internal async Task<JToken> RpcAsync<TError>(string route, object argument, Func<JToken, TError> readError)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Combine(ApiBaseAddress, route));
            string body = argument == null ? "null" : JsonConvert.SerializeObject(argument);
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = await this.http.SendAsync(request).ConfigureAwait(false))
            {
                string text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                ThrowOnError(response, text, readError);
                return string.IsNullOrEmpty(text) ? JValue.CreateNull() : JToken.Parse(text);
            }
        }

        /// <summary>Calls a content endpoint with the argument in the Dropbox-API-Arg header.</summary>
        internal async Task<HttpResponseMessage> ContentAsync<TError>(string route, object argument, HttpContent content, Func<JToken, TError> readError)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Combine(ContentBaseAddress, route));
            request.Headers.TryAddWithoutValidation("Dropbox-API-Arg", JsonConvert.SerializeObject(argument));
            request.Content = content ?? new ByteArrayContent(new byte[0]);
            if (request.Content.Headers.ContentType == null)
            {
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            }
            HttpResponseMessage response = await this.http.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                response.Dispose();
                ThrowOnError(response, text, readError);
            }
            return response;
        }

        private static void ThrowOnError<TError>(HttpResponseMessage response, string text, Func<JToken, TError> readError)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }
            if ((int)response.StatusCode == 409)
            {
                JToken json = null;
                try
                {
                    json = JToken.Parse(text);
                }
                catch (JsonException)
                {
                }
                string summary = json == null ? text : (string)json["error_summary"] ?? text;
                throw new ApiException<TError>(readError(json == null ? null : json["error"]), summary);
            }
            if ((int)response.StatusCode == 401)
            {
                throw new AuthException(text);
            }
            throw new HttpException((int)response.StatusCode, text);
        }

        /// <summary>Releases the HTTP connection.</summary>
        public void Dispose()
        {
            this.http.Dispose();
        }
    }

    /// <summary>
    /// A Dropbox call ended with an error of the route (HTTP 409); <see cref="ErrorResponse"/> says which.
    /// </summary>
    [Serializable]
    public class ApiException<TError> : Exception
    {
        /// <summary>Creates the exception.</summary>
        public ApiException(TError errorResponse, string message)
            : base(message)
        {
            this.ErrorResponse = errorResponse;
        }

        /// <summary>The route's error.</summary>
        public TError ErrorResponse { get; private set; }
    }

    /// <summary>
    /// The access token was refused (HTTP 401).
    /// </summary>
    [Serializable]
    public class AuthException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public AuthException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The server answered with an unexpected HTTP status.
    /// </summary>
    [Serializable]
    public class HttpException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public HttpException(int statusCode, string message)
            : base(string.Format("HTTP {0}: {1}", statusCode, message))
        {
            this.StatusCode = statusCode;
        }

        /// <summary>The HTTP status.</summary>
        public int StatusCode { get; private set; }
    }
}
