/*
 * Talks to a remote-assistance web service over HttpWebRequest: it gets access tokens, lists
 * companies and their machines, and opens a session URL in the launcher. GetAccessToken drives
 * AuthClient, which builds form parameters and sends them through the shared TokenClient
 * singleton. The refresh token it gets back is saved per connection, and the access token goes
 * unchanged into the Authorization header of later calls. GetCompanies and GetMachines read a JSON
 * "response" array, and GetMachines recurses page by page. OpenAssistSession and LaunchSession get
 * a token, post to an open-session endpoint through GetDefaultOpenWebSitePath, and open the URL it
 * returns.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;

namespace App
{
    public static class GoToAssistService
    {
        #region members

        private static string AccessToken = string.Empty;
        private static string Secret = string.Empty;
        private static string RefreshToken = string.Empty;
        private static string UserId = string.Empty;
        private static string UserName = string.Empty;
        private static string UserCompanyId = string.Empty;

        /// <summary>
        /// One container is shared by the company, machine and open-session requests, so a cookie
        /// set by one response is sent with later requests in this process. TokenClient requests do
        /// not use it.
        /// </summary>
        private static readonly System.Net.CookieContainer CookieContainer = new System.Net.CookieContainer();

        #endregion

        #region classes

        /// <summary>
        /// Builds and sends token requests with fixed Basic credentials. The response is turned
        /// into a TokenResponse holding only the refresh and access tokens.
        /// </summary>
        public sealed class TokenClient
        {
            #region members

            private readonly Dictionary<string, string> m_formUrlEncodedMediaTypes;

            #endregion

            #region constructors

            public TokenClient()
            {
                // These pairs are copied into the request headers after the caller's headers, so
                // they win over any caller header with the same key.
                m_formUrlEncodedMediaTypes = new Dictionary<string, string>
                    {
                        {"*.*", "application/x-www-form-urlencoded"}
                    };
            }

            #endregion

            #region singleton

            /// <summary>
            /// AuthClient reaches this shared instance through GetInstance, so every AuthClient
            /// sends its requests through one TokenClient.
            /// </summary>
            private static readonly TokenClient Instance = new TokenClient();

            public static TokenClient GetInstance()
            {
                return Instance;
            }

            #endregion

            #region methods

            public string Identity(string valueToEncode)
            {
                return valueToEncode;
            }

            /// <summary>
            /// Forwards to the private overload with url, path, method, parameters, headers and
            /// content type.
            /// </summary>
            public TokenResponse ApiRequest(string url, string path, string httpMethod, Dictionary<string, string> parameters, object body, Dictionary<string, string> headers,
                Type expectedResult, string contentType)
            {
                return ApiRequest(url, path, httpMethod, parameters, headers, contentType);
            }
            
            private TokenResponse ApiRequest(string url, string path, string httpMethod, Dictionary<string, string> parameters, Dictionary<string, string> headers,
                string contentType)
            {
                // Pairs with a null value are skipped, and the others are joined with "&". For
                // example, {a=1, b=null, c=3} gives "a=1&c=3".
                var formUrlValues = new StringBuilder();

                foreach (var param in parameters)
                {
                    if (param.Value == null)
                    {
                        continue;
                    }

                    // The separator is added only once something has been written, so the first
                    // kept pair has no leading "&" even when earlier pairs were skipped.
                    formUrlValues.Append(formUrlValues.ToString().Length == 0 ? "" : "&");
                    formUrlValues.Append(Identity(param.Key)).Append("=").Append(Identity(param.Value));
                }

                var parametersString = formUrlValues.ToString();

                // Removes one trailing slash before url, path and parameters are joined. For
                // example, "x/" becomes "x", while "x//" keeps one slash.
                url = url.EndsWith("/") ? url.Substring(0, url.Length - 1) : url;
                var request = (HttpWebRequest)WebRequest.Create((url + path + parametersString));
                request.Method = httpMethod;

                // Credentials come from a decoded table entry, turned into bytes with the platform
                // default encoding and sent Base64-encoded as a Basic Authorization header.
                var binData = System.Text.Encoding.Default.GetBytes(StringTable.DecodeString(966254));

                request.Headers.Add("Authorization", "Basic " + System.Convert.ToBase64String(binData));
                request.ContentType = contentType;
                request.Accept = "application/json";
                foreach (var header in headers)
                {
                    // An Accept entry with a non-empty value replaces the default request.Accept.
                    // An empty one falls through to the Headers indexer like any other key.
                    if (header.Key == "Accept")
                    {
                        if (!string.IsNullOrEmpty(header.Value))
                        {
                            request.Accept = header.Value;
                            continue;
                        }
                    }
                    request.Headers[header.Key] = header.Value;
                }

                foreach (var header in m_formUrlEncodedMediaTypes)
                {
                    request.Headers[header.Key] = header.Value;
                }

                // An unexpected method is only logged, and the request is still sent with it.
                if (httpMethod != "GET" && httpMethod != "POST" && httpMethod != "DELETE" && httpMethod != "PUT" && httpMethod != "HEAD")
                {
                    ErrorLogger.LogError("You are unsupported http method : " + httpMethod, Daldevel.RemoteDesktopManager.DebugLevel.Error, false);
                }

                // Errors in the try block, such as a WebException for a non-success status or a
                // missing token key, are logged and give null. GetAccessToken relies on that null
                // to fall back to the interactive dialog.
                try
                {
                    var results = new TokenResponse();
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        // Only a 200 response fills the tokens. Another success status returns a
                        // TokenResponse whose token fields were never set.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (var sr = new System.IO.StreamReader(response.GetResponseStream()))
                            {
                                var responseResult = JsonConvert.DeserializeObject<JObject>(sr.ReadToEnd());
                                // Both tokens are read by key from the JSON body. The
                                // refresh-token key is the same table entry that AuthClient uses
                                // as a parameter name.
                                results.RefreshToken = responseResult[StringTable.DecodeString(966416)].ToString();
                                results.AccessToken = responseResult[StringTable.DecodeString(966443)].ToString();
                            }
                        }
                    }

                    return results;
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogError(ex);
                }

                return null;
            }
            #endregion
        }

        /// <summary>
        /// Wraps the token endpoint. Each request is a form POST to the decoded base URL plus a
        /// decoded path, with no extra headers, sent through the TokenClient singleton.
        /// </summary>
        public sealed class AuthClient
        {
            #region members

            private readonly TokenClient m_arguments = TokenClient.GetInstance();
            private readonly string m_url = StringTable.DecodeString(966859);

            #endregion

            #region methods

            public TokenResponse RequestAccessToken(string code, string redirectUri)
            {
                // Sends a fixed first pair, the authorization code from the dialog and the
                // redirect URI that was used to build the authorization URL.
                var parameters = new Dictionary<string, string>
                    {
                        {StringTable.DecodeString(966566), StringTable.DecodeString(966587)},
                        {StringTable.DecodeString(966624), code},
                        {StringTable.DecodeString(966633), redirectUri}
                    };
                var headers = new Dictionary<string, string>();

                return m_arguments.ApiRequest(m_url, StringTable.DecodeString(966658), "POST", parameters, null, headers, typeof(TokenResponse), StringTable.DecodeString(966671));
            }

            public string BuildAuthUrl(string clientId, string redirectUri)
            {
                // The decoded template gets clientId and redirectUri as format arguments 0 and 1,
                // in that order.
                return string.Format(m_url + StringTable.DecodeString(966738), clientId, redirectUri);
            }

            public TokenResponse RefreshAccessToken(string refreshToken, string redirectUri)
            {
                // The first pair's value is the same table entry used as the key for the refresh
                // token in both the request and the response.
                var parameters = new Dictionary<string, string>
                    {
                        {StringTable.DecodeString(966566), StringTable.DecodeString(966416)},
                        {StringTable.DecodeString(966416), refreshToken},
                        {StringTable.DecodeString(966633), redirectUri}
                    };
                var headers = new Dictionary<string, string>();

                return m_arguments.ApiRequest(m_url, StringTable.DecodeString(966658), "POST", parameters, null, headers, typeof(TokenResponse), StringTable.DecodeString(966671));
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Without a refresh token the user is sent straight to the authorization dialog. With one,
        /// a refresh is tried first, and only a null result brings up the dialog. A non-null
        /// response has its refresh token saved under connectionId (Guid.Empty if none is given),
        /// and its access token is returned. A null response gives an empty string.
        /// </summary>
        public static string GetAccessToken(string secret, string account, string refreshToken = "", Guid connectionId = default(Guid))
        {
            var args = new AuthClient();
            // The escaped redirect URI is what the token requests send. The dialog is given the
            // unescaped form.
            var encodedUrl = Uri.EscapeDataString(StringTable.DecodeString(29543));
            var authUrl = args.BuildAuthUrl(StringTable.DecodeString(29586), encodedUrl);

            TokenResponse accessTokenResponse;
            if (string.IsNullOrEmpty(refreshToken))
            {
                var code = AppHost.Dialogs.ShowAuthorizationDialog(secret, account, true, StringTable.DecodeString(29543), authUrl);
                accessTokenResponse = args.RequestAccessToken(code, encodedUrl);
            }
            else
            {
                accessTokenResponse = args.RefreshAccessToken(refreshToken, encodedUrl);
                if (accessTokenResponse == null)
                {
                    var code = AppHost.Dialogs.ShowAuthorizationDialog(secret, account, true, StringTable.DecodeString(29543), authUrl);
                    accessTokenResponse = args.RequestAccessToken(code, encodedUrl);
                }
            }

            if (accessTokenResponse != null)
            {
                // This saves a non-null response even when its tokens were never filled by a
                // non-200 reply.
                OptionManager.CurrentOptionExtension.SaveRefreshToken(connectionId, accessTokenResponse.RefreshToken);
                return accessTokenResponse.AccessToken;
            }

            return System.String.Empty;
        }


        /// <summary>
        /// An empty token returns an empty list without any request. The token goes into the
        /// Authorization header as is, with no scheme prefix.
        /// </summary>
        public static List<Company> GetCompanies(string accessToken)
        {
            var companies = new List<Company>();

            if (string.IsNullOrEmpty(accessToken))
            {
                return companies;
            }

            var request = (HttpWebRequest)WebRequest.Create("https://api.goto.com/company/v1/my/companies");
            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.Headers.Add("Authorization", accessToken);
            request.CookieContainer = CookieContainer;

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var responseStream = response.GetResponseStream();

                    if (responseStream != null)
                    {
                        using (var streamReader = new System.IO.StreamReader(responseStream))
                        {
                            var responseResult = JObject.Parse(streamReader.ReadToEnd());

                            // Each element of the "response" array becomes one Company from its
                            // companyId and companyName fields.
                            var responseObject = JArray.Parse(responseResult["response"].ToString());
                            foreach (var r in responseObject)
                            {
                                var companyInfo = new Company
                                {
                                    CompanyId = r["companyId"].ToString(),
                                    CompanyName = r["companyName"].ToString()
                                };

                                companies.Add(companyInfo);
                            }
                        }
                    }
                }
            }
            catch (WebException wse)
            {
                var errorResponse = wse.Response as HttpWebResponse;
                var is404 = errorResponse != null && errorResponse.StatusCode == HttpStatusCode.NotFound;

                if (is404)
                {
                    AppHost.Dialogs.ShowWarning(Messages.NoCompaniesFound, false);
                }
            }

            return companies;
        }

        /// <summary>
        /// Collects every machine by recursion. Each call fetches one page starting at skipValue
        /// and appends it to lMachines. It recurses while fewer items than the reported count have
        /// been taken. For count 250 with 100-item pages: skip 0 gives 100, skip 100 gives 200, and
        /// skip 200 gives 250, which stops.
        /// </summary>
        public static List<Machine> GetMachines(string companyId, string accessToken, int skipValue = 0, List<Machine> lMachines = null, int retryInc = 0)
        {
            try
            {
                // The list is set before the request, so a WebException in a later page still
                // returns the pages gathered so far.
                lMachines = lMachines ?? new List<Machine>();

                var request = CreateMachinesRequest(companyId, accessToken, skipValue);
                var response = request.GetResponse();

                using (var httpResponse = (HttpWebResponse)response)
                {
                    var responseStream = httpResponse.GetResponseStream();

                    if (responseStream != null)
                    {
                        using (var streamReader = new System.IO.StreamReader(responseStream))
                        {
                            var content = streamReader.ReadToEnd();
                            var responseResult = JObject.Parse(content);
                            var responseObject = JArray.Parse(responseResult["response"].ToString());
                            // Reads the total item count as an int. A non-integer value throws an
                            // exception that the WebException handler does not catch.
                            var count = Int32.Parse(JToken.Parse(responseResult["count"].ToString()).ToObject<int>().ToString());
                            lMachines = lMachines.Concat(responseObject.Select(r => new Machine
                            {
                                MachineName = (string)r["name"],
                                MachineUuid = (string)r["uuid"],
                                MachineStatus = (string)r["status"]
                            })).ToList();

                            // recursion here - for paging
                            if (skipValue + responseObject.Count < count)
                            {
                                // The recursive call returns the combined list, which replaces
                                // this call's list.
                                lMachines = GetMachines(companyId, accessToken, skipValue + responseObject.Count, lMachines);
                            }
                        }
                    }
                }
            }
            catch (WebException wse)
            {
                var errorResponse = wse.Response as HttpWebResponse;
                var is404 = errorResponse != null && errorResponse.StatusCode == HttpStatusCode.NotFound;

                if (is404)
                {
                    AppHost.Dialogs.ShowWarning(Messages.NoMachinesFound, false);
                }
            }

            return lMachines;
        }

        /// <summary>
        /// The token is fetched first, so the user may see the authorization dialog before any
        /// session dialog. OpenLoginWebSite opens the session URL with an empty password. The other
        /// mode asks for a password and opens nothing if it is empty. Any exception, including a
        /// failed open-session post, is logged rather than thrown.
        /// </summary>
        public static void OpenAssistSession(string secret, string account, string companyId, Daldevel.RemoteDesktopManager.GoToAssistOpenSessionModes gmOpenSession, string refreshToken, Guid sessionId)
        {
            try
            {
                var shortAccessToken = GetAccessToken(secret, account, refreshToken, sessionId);

                if (gmOpenSession == GoToAssistOpenSessionModes.OpenLoginWebSite)
                {
                    var p = ClientLauncher.OpenUrl(GetDefaultOpenWebSitePath(shortAccessToken, string.Empty));
                }
                else
                {
                    var password = AppHost.Dialogs.GetSessionPassword(companyId, shortAccessToken);

                    if (!string.IsNullOrEmpty(password))
                    {                        
                        var p = ClientLauncher.OpenUrl(GetDefaultOpenWebSitePath(shortAccessToken, password));
                    }
                }

                // This runs in both branches, even when no session URL was opened.
                var p2 = Process.Start(FileUtils.Combine(AppDirectories.CachesDirectory, "AssistPWD", ".txt"));
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex);
            }
        }

        /// <summary>
        /// Same flow as OpenAssistSession with a password the caller supplies. The password is not
        /// checked for being empty.
        /// </summary>
        public static void LaunchSession(string secret, string account, string password, string refreshToken, Guid sessionId)
        {
            try
            {
                var p = ClientLauncher.OpenUrl(GetDefaultOpenWebSitePath(GetAccessToken(secret, account, refreshToken, sessionId), password));
                var p2 = Process.Start(FileUtils.Combine(AppDirectories.CachesDirectory, "AssistPWD", ".txt"));
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex);
            }
        }

        private static HttpWebRequest CreateMachinesRequest(string companyId, string accessToken, int skipValue = 0)
        {
            // skipValue is appended as the last text of the URL, after a decoded suffix, and it
            // selects the page that GetMachines reads.
            var request = (HttpWebRequest)WebRequest.Create(
                                "https://api.goto.com/assist/v1/companys/" + companyId + StringTable.DecodeString(30103) + skipValue);

            request.Accept = "application/json";
            request.ContentType = "application/json";
            request.Headers.Add("Authorization", accessToken);
            request.CookieContainer = CookieContainer;
            return request;
        }

        /// <summary>
        /// Posts a JSON body with the password and demoMachine set to false. It returns
        /// response.targetURL from the reply. There is no try block here, so failures reach the
        /// catch blocks of OpenAssistSession and LaunchSession.
        /// </summary>
        private static string GetDefaultOpenWebSitePath(string accessToken, string password)
        {
            var request = (HttpWebRequest)WebRequest.Create("https://assist.stream/api/opensession");
            request.Accept = "application/json";
            request.Headers.Add("Authorization", accessToken);
            request.CookieContainer = CookieContainer;
            request.Method = "POST";

            // The request stream must be written and closed before GetResponse is called, or the
            // POST body would not be complete.
            using (var writer = new System.IO.StreamWriter(request.GetRequestStream()))
            {
                var parameters = "{\"password\": \"" + password + "\", \"demoMachine\":false}";

                writer.Write(parameters);
                writer.Flush();
                writer.Close();
            }
            using (var sr = new System.IO.StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
            {
                var targetUri = new Uri(JObject.Parse(sr.ReadToEnd())["response"]["targetURL"].ToString());

                // Only http and https targets are returned, so the launcher is only ever given web
                // addresses. A file: target, for example, throws here.
                if (targetUri.Scheme != Uri.UriSchemeHttps && targetUri.Scheme != Uri.UriSchemeHttp)
                {
                    throw new InvalidOperationException("Unexpected session URL scheme: " + targetUri.Scheme);
                }

                return targetUri.ToString();
            }
        }
    }
}
