/*
 * Fetches a web server information document over HTTP and parses it. The constructor normalizes
 * the base URL, and GetWebServerInfo builds the request URL from it. The body is read only on 200
 * OK and deserialized only when it is XML. Otherwise, or when there is no stream, the result is
 * null. Any exception is returned inside a WebServerInfo marked as failed.
 */
using System;
using System.IO;
using System.Net;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
	public sealed class WebServerInfoClient
	{
		private static string cachedText;
        readonly string baseUrl;

        public WebServerInfoClient(string baseUrl)
        {
            baseUrl = baseUrl.TrimEnd(new char[]{'/'});
            this.baseUrl = baseUrl;
		}

		public WebServerInfo GetWebServerInfo()
		{
			var request = CreateRequest(string.Format(StringTable.DecodeString(871610), this.baseUrl, StringTable.DecodeString(871625)), StringTable.DecodeString(871656));

			try
			{
				// Non-success HTTP statuses make GetResponse throw a WebException, which is caught
				// below. That means this OK check only filters other non-error statuses.
				using (var response = (HttpWebResponse) request.GetResponse())
				{
					var stream = response.GetResponseStream();
					if (stream != null)
					{
						var isOk = response.StatusCode == HttpStatusCode.OK;

					    if (!isOk)
					    {
					        return null;

					    }

					    var result = ReadStream(stream);

					    if (SerializationUtils.IsXml(result))
					    {
					        return SerializationUtils.LoadObjectFromString<WebServerInfo>(result, false);
					    }
					}
				}
			}
			catch (Exception ex)
			{
                // The exception is returned to the caller instead of being thrown.
                return new WebServerInfo { Failed = true, Exception = ex };
            }
			return null;
		}

		/// <summary>
		/// Disposing the reader also closes the response stream.
		/// </summary>
		private static string ReadStream(Stream stream)
		{
			var isNull = stream == null;
            if (isNull)
			{
				return null;
			}
			using (var streamReader = new StreamReader(stream))
			{
				return streamReader.ReadToEnd();
			}
		}

		private HttpWebRequest CreateRequest(string url, string method)
		{
			var request = (HttpWebRequest) WebRequest.Create(url);
			request.ContentType = StringTable.DecodeString(871663);
			request.Method = method;
			// Authenticates as the user running the process.
			request.Credentials = CredentialCache.DefaultCredentials;
            return request;
        }
    }
}
