/*
 * Wraps REST calls made with RestSharp and token bookkeeping kept in
 * DataSourceManager.CurrentUserSettings. Each Get* query method builds a RestClient from a URL
 * (most through PathJoiner.BuildUrl with a port) and takes a RestRequest from the matching
 * Build*Request method. It then executes the request, deserializes the body with Json.NET, and
 * checks Operation, Result.Status against one StringTable string, and Details in turn. Every
 * failure ends in null, an empty string or an empty array rather than an exception reaching the
 * caller. The token members read the stored PMProTokenArray, mostly matching token text
 * case-insensitively, and ResolveToken falls back to CreateToken, which shows an edit dialog and
 * saves the result into PMProTokenList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;
using RestSharp;

namespace App
{
    public sealed class PMProClient
    {
        /// <summary>
        /// All members are static, so an instance created here carries no state.
        /// </summary>
        public PMProClient() { }

        #region Methods

        /// <summary>
        /// Keeps the stored tokens whose Workstation equals Environment.MachineName after ToUpper,
        /// so "pc01" and "PC01" match. A new array is built on each read, so the next read sees any
        /// later change to the settings.
        /// </summary>
        public static PMProToken[] LocalWorkstationTokens
        {
            get
            {
                var currentWorkstationTokens = new List<PMProToken>();
                foreach (var item in DataSourceManager.CurrentUserSettings.PMProTokenArray)
                {
                    if (item.Workstation.ToUpper() == Environment.MachineName.ToUpper())
                    {
                        currentWorkstationTokens.Add(item);
                    }
                }
                return currentWorkstationTokens.ToArray();
            }
        }

        /// <summary>
        /// Return an autentification token.
        /// </summary>
        /// <param name="authToken"></param>
        /// <returns></returns>
        public static string CreateToken(string authToken)
        {
            // Prefills the entry with the user name already stored for authToken (String.Empty if
            // none) and with this machine's name, leaving the token text empty for the dialog.
            PMProToken pmProToken = new PMProToken();
            pmProToken.UserName = GetUserNameForToken(authToken);
            pmProToken.Workstation = Environment.MachineName;
            pmProToken.Token = string.Empty;

            // The dialog's return value replaces the prefilled object; a null result ends the
            // method with null before anything is stored.
            pmProToken = Diagnostics2.Dialogs.EditPMProToken(null, pmProToken, false, true);

            if (pmProToken == null)
                return null;

            // The entry is added to PMProTokenList before SaveCustomUserSettings runs, so the
            // persisted settings include it.
            DataSourceManager.CurrentUserSettings.PMProTokenList.Add(pmProToken);
            DataSourceManager.SaveCustomUserSettings();

            return pmProToken.Token;
        }

        /// <summary>
        /// Get the secret details of an account from PMPro
        /// </summary>
        /// <param name="pmProWebUrl"></param>
        /// <param name="port"></param>
        /// <param name="resourceID"></param>
        /// <param name="accountID"></param>
        /// <param name="authToken"></param>
        /// <returns></returns>
        public static SecretDetails GetSecretDetails(String pmProWebUrl, int port, String resourceID, String accountID, String authToken)
        {
            try
            {
                // The base URL joins the web URL and port; BuildTokenRequest supplies the
                // resource, account and auth token parameters.
                RestClient client = new RestClient(PathJoiner.BuildUrl(pmProWebUrl, port));
                RestRequest request = BuildTokenRequest(resourceID, accountID, authToken);

                IRestResponse response = client.Execute(request);
                // A transport-level failure (ErrorException set) is passed to Logger.IsRetryable
                // and the method returns null without reading the body.
                if (response.ErrorException != null)
                {
                    bool found = Logger.IsRetryable(response.ErrorException);
                    return null;
                }
                else
                {
                    // Empty content deserializes to null and null content throws; either way the
                    // resulting exception is caught below and gives null.
                    SecretDetailsResponse responseData = JsonConvert.DeserializeObject<SecretDetailsResponse>(response.Content);
                    if (responseData.Operation == null)
                    {
                        return null;
                    }

                    // On a status mismatch, the server message goes to Logger.IsRetryable and
                    // Diagnostics2.Dialogs.LogError before null is returned. On a match, Details
                    // is returned as is and may itself be null.
                    if (responseData.Operation.Result.Status != StringTable.DecodeString(942611))
                    {
                        Logger.IsRetryable(responseData.Operation.Result.Message);
                        Diagnostics2.Dialogs.LogError(responseData.Operation.Result.Message, false);
                        return null;
                    }

                    return responseData.Operation.Details;
                }
            }
            catch (Exception e)
            {
                // Catches anything thrown above, including a null Result reached while checking
                // Status, and turns it into null.
                Logger.IsRetryable(e);
                return null;
            }
        }

        /// <summary>
        /// Fetches the whole account list for the connection's resource and returns the AccountName
        /// whose AccountID equals connection.PMProAccountID by ordinal comparison. The first match
        /// wins; no match, a bad status or an exception all give String.Empty.
        /// </summary>
        public static String GetAccountName(CredentialsConnection connection)
        {
            try
            {
                RestClient client = new RestClient(PathJoiner.BuildUrl(connection.PMProWebUrl, connection.PMProPort));
                RestRequest request = BuildAccountsRequest(connection.PMProResourceID, connection.PMProAuthToken);

                IRestResponse response = client.Execute(request);
                if (response.ErrorException != null)
                {
                    bool found = Logger.IsRetryable(response.ErrorException);
                    return String.Empty;
                }
                else
                {
                    AccountsResponse responseData = JsonConvert.DeserializeObject<AccountsResponse>(response.Content);

                    if (responseData.Operation == null)
                    {
                        return String.Empty;
                    }

                    if (responseData.Operation.Result.Status != StringTable.DecodeString(942611))
                    {
                        Logger.IsRetryable(responseData.Operation.Result.Message);
                        Diagnostics2.Dialogs.LogError(responseData.Operation.Result.Message, false);
                        return String.Empty;
                    }

                    // Without this check, a response with no Details would throw when the loop
                    // reads Accounts.
                    if (responseData.Operation.Details == null)
                    {
                        return String.Empty;
                    }
                    foreach (AccountEntry account in responseData.Operation.Details.Accounts)
                    {
                        if (connection.PMProAccountID == account.AccountID)
                        {
                            return account.AccountName;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
            }
            // Reached when no account ID matched or after an exception was caught.
            return String.Empty;
        }

        /// <summary>
        /// A null connection gives null, whereas the other overload gives an empty array on
        /// failure. The port is folded into the URL here because that overload takes a ready base
        /// URL.
        /// </summary>
        public static KeyValuePair<string, string>[] GetAccounts(CredentialsConnection connection)
        {
            if (connection == null)
                return null;

            return GetAccounts(PathJoiner.BuildUrl(connection.PMProWebUrl, connection.PMProPort), connection.PMProResourceID, connection.PMProAuthToken);
        }

        /// <summary>
        /// Returns (AccountID, AccountName) pairs in the order the server lists them. Each failure
        /// path returns what was collected so far: empty on a bad response, but partial if an
        /// exception is thrown midway through the loop.
        /// </summary>
        public static KeyValuePair<string, string>[] GetAccounts(String pmProWebUrl, String resourceID, String authToken)
        {
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

            try
            {
                // The URL is used exactly as given, with no port added.
                RestClient client = new RestClient(pmProWebUrl);
                RestRequest request = BuildAccountsRequest(resourceID, authToken);

                IRestResponse response = client.Execute(request);
                if (response.ErrorException != null)
                {
                    bool found = Logger.IsRetryable(response.ErrorException);
                    return items.ToArray();
                }

                AccountsResponse responseData = JsonConvert.DeserializeObject<AccountsResponse>(response.Content);

                if (responseData.Operation == null)
                {
                    return items.ToArray();
                }

                if (responseData.Operation.Result.Status != StringTable.DecodeString(942611))
                {
                    Logger.IsRetryable(responseData.Operation.Result.Message);
                    Diagnostics2.Dialogs.LogError(responseData.Operation.Result.Message, false);
                    return items.ToArray();
                }

                if (responseData.Operation.Details == null)
                {
                    return items.ToArray();
                }
                foreach (AccountEntry account in responseData.Operation.Details.Accounts)
                {
                    items.Add(new KeyValuePair<string, string>(account.AccountID, account.AccountName));
                }
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
            }
            return items.ToArray();
        }

        /// <summary>
        /// The first entry, if any, is the first stored token whose text equals the argument
        /// exactly; unlike most lookups in this class, this comparison is case-sensitive.
        /// </summary>
        public static PMProToken[] GetMatchingTokens(string token)
        {
            var result = new List<PMProToken>();

            foreach (var pmProToken in DataSourceManager.CurrentUserSettings.PMProTokenArray)
            {
                if (pmProToken.Token == token)
                {
                    result.Add(pmProToken);
                    break;
                }
            }

            // Tokens from this workstation are added, then all stored ones, skipping users already
            // present. Example: stored A(u1, other PC), B(u1, this PC), C(u2, other PC) and the
            // argument is A's text: the list starts as [A]; B is skipped because u1 is present; C
            // is added; the result is [A, C].
            AddMissingTokens(result, LocalWorkstationTokens);
            AddMissingTokens(result, DataSourceManager.CurrentUserSettings.PMProTokenArray);

            return result.ToArray();
        }

        public static String GetPassword(CredentialsConnection connection)
        {
            try
            {
                // Follows the same request-and-check sequence as GetSecretDetails, but uses
                // BuildPasswordRequest and returns only the password string.
                RestClient client = new RestClient(PathJoiner.BuildUrl(connection.PMProWebUrl, connection.PMProPort));
                RestRequest request = BuildPasswordRequest(connection.PMProResourceID, connection.PMProAccountID, connection.PMProAuthToken);

                IRestResponse response = client.Execute(request);
                if (response.ErrorException != null)
                {
                    bool found = Logger.IsRetryable(response.ErrorException);
                    return null;
                }
                else
                {
                    PasswordResponse responseData = JsonConvert.DeserializeObject<PasswordResponse>(response.Content);
                    if (responseData.Operation == null)
                    {
                        return null;
                    }

                    if (responseData.Operation.Result.Status != StringTable.DecodeString(942611))
                    {
                        Logger.IsRetryable(responseData.Operation.Result.Message);
                        Diagnostics2.Dialogs.LogError(responseData.Operation.Result.Message, false);
                        return null;
                    }

                    // A null Details throws here, and the catch below turns that into null like
                    // every other failure.
                    return responseData.Operation.Details.Password;
                }
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
                return null;
            }
        }

        /// <summary>
        /// Uses its own resource path and adds a fourth parameter from
        /// Diagnostics2.CurrentUserScope.AccessReason; the first three parameter names are shared
        /// with BuildTokenRequest.
        /// </summary>
        public static RestRequest BuildPasswordRequest(string resourceID, string accountID, string authToken)
        {
            RestRequest request = new RestRequest
            {
                Method = Method.GET,
                Resource = StringTable.DecodeString(942626)
            };
            // With Method.GET, RestSharp sends GetOrPost parameters in the query string of the
            // request URL.
            request.AddParameter(StringTable.DecodeString(942810), resourceID, ParameterType.GetOrPost);
            request.AddParameter(StringTable.DecodeString(942831), accountID, ParameterType.GetOrPost);
            request.AddParameter(StringTable.DecodeString(942850), authToken, ParameterType.GetOrPost);
            request.AddParameter(StringTable.DecodeString(942869), Diagnostics2.CurrentUserScope.AccessReason, ParameterType.GetOrPost);
            return request;
        }

        /// <summary>
        /// Builds the request that GetSecretDetails sends: the resource, account and auth token
        /// parameters only, with no access reason.
        /// </summary>
        public static RestRequest BuildTokenRequest(string resourceID, string accountID, string authToken)
        {
            RestRequest request = new RestRequest
            {
                Method = Method.GET,
                Resource = StringTable.DecodeString(942882)
            };
            request.AddParameter(StringTable.DecodeString(942810), resourceID, ParameterType.GetOrPost);
            request.AddParameter(StringTable.DecodeString(942831), accountID, ParameterType.GetOrPost);
            request.AddParameter(StringTable.DecodeString(942850), authToken, ParameterType.GetOrPost);
            return request;
        }
        
        /// <summary>
        /// Carries only the resource ID and auth token; picking one account happens client-side in
        /// GetAccountName.
        /// </summary>
        public static RestRequest BuildAccountsRequest(String resourceID, String authToken)
        {
            // REST Request
            RestRequest request = new RestRequest
            {
                Method = Method.GET,
                Resource = StringTable.DecodeString(943048)
            };
            request.AddParameter(StringTable.DecodeString(942810), resourceID, ParameterType.GetOrPost);
            request.AddParameter(StringTable.DecodeString(942850), authToken, ParameterType.GetOrPost);
            return request;
        }

        /// <summary>
        /// Requests every resource visible to the token and returns the display name of the one
        /// whose ResourceID equals connection.PMProResourceID, or String.Empty otherwise.
        /// </summary>
        public static String GetResourceName(CredentialsConnection connection)
        {
            try
            {
                RestClient client = new RestClient(PathJoiner.BuildUrl(connection.PMProWebUrl, connection.PMProPort));
                RestRequest request = BuildResourcesRequest(connection.PMProAuthToken);

                IRestResponse response = client.Execute(request);
                if (response.ErrorException != null)
                {
                    bool found = Logger.IsRetryable(response.ErrorException);
                    return String.Empty;
                }
                else
                {
                    ResourcesResponse responseData = JsonConvert.DeserializeObject<ResourcesResponse>(response.Content);
                    if (responseData.Operation == null)
                    {
                        return String.Empty;
                    }

                    if (responseData.Operation.Result.Status != StringTable.DecodeString(942611))
                    {
                        Logger.IsRetryable(responseData.Operation.Result.Message);
                        Diagnostics2.Dialogs.LogError(responseData.Operation.Result.Message, false);
                        return String.Empty;
                    }

                    if (responseData.Operation.Details == null)
                    {
                        return String.Empty;
                    }
                    foreach (ResourceEntry resource in responseData.Operation.Details)
                    {
                        if (connection.PMProResourceID == resource.ResourceID)
                        {
                            // The display name is ResourceName alone when the description is null
                            // or empty; otherwise it is the name, a StringTable string, the
                            // description, and a second StringTable string.
                            return String.IsNullOrEmpty(resource.ResourceDescription) ?
                                resource.ResourceName : resource.ResourceName + StringTable.DecodeString(851451) + resource.ResourceDescription + StringTable.DecodeString(851463);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns (ResourceID, display name) pairs using the same naming rule as GetResourceName.
        /// As in GetAccounts, the URL is used as given, and failures return whatever had been
        /// collected.
        /// </summary>
        public static KeyValuePair<string, string>[] GetResources(string pmProWebUrl, string authToken)
        {
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

            try
            {
                RestClient client = new RestClient(pmProWebUrl);
                RestRequest request = BuildResourcesRequest(authToken);

                IRestResponse response = client.Execute(request);
                if (response.ErrorException != null)
                {
                    bool found = Logger.IsRetryable(response.ErrorException);
                    return items.ToArray();
                }

                ResourcesResponse responseData = JsonConvert.DeserializeObject<ResourcesResponse>(response.Content);

                if (responseData.Operation == null)
                {
                    return items.ToArray();
                }

                if (responseData.Operation.Result.Status != StringTable.DecodeString(942611))
                {
                    Logger.IsRetryable(responseData.Operation.Result.Message);
                    Diagnostics2.Dialogs.LogError(responseData.Operation.Result.Message, false);
                    return items.ToArray();
                }

                if (responseData.Operation.Details == null)
                {
                    return items.ToArray();
                }
                foreach (ResourceEntry resource in responseData.Operation.Details)
                {
                    // This must stay in step with the expression in GetResourceName so that list
                    // entries and single lookups show the same text.
                    String name = String.IsNullOrEmpty(resource.ResourceDescription) ?
                        resource.ResourceName : resource.ResourceName + StringTable.DecodeString(851451) + resource.ResourceDescription + StringTable.DecodeString(851463);
                    items.Add(new KeyValuePair<string, string>(resource.ResourceID, name));
                }
            }
            catch (Exception e)
            {
                Logger.IsRetryable(e);
            }
            return items.ToArray();
        }

        /// <summary>
        /// Sends only the auth token, so the response is not narrowed to one resource and callers
        /// filter it themselves.
        /// </summary>
        public static RestRequest BuildResourcesRequest(String authToken)
        {
            // REST Request
            RestRequest request = new RestRequest
            {
                Method = Method.GET,
                Resource = StringTable.DecodeString(943190)
            };
            request.AddParameter(StringTable.DecodeString(942850), authToken, ParameterType.GetOrPost);
            return request;
        }

        // Retreve the login associated to the token 
        public static string GetUserNameForToken(string token)
        {
            // Compares token text after ToUpper and returns the first match's UserName.
            // String.Empty means no match, and CreateToken then uses it as the prefilled user
            // name.
            foreach (var pmProToken in DataSourceManager.CurrentUserSettings.PMProTokenArray)
            {
                if (pmProToken.Token.ToUpper() == token.ToUpper())
                {
                    return pmProToken.UserName;
                }
            }

            return string.Empty;
        }

        public static bool TokenExists(string token)
        {
            // Uses the same case-insensitive comparison as GetUserNameForToken but only reports
            // whether any stored token matches.
            foreach (var pmProToken in DataSourceManager.CurrentUserSettings.PMProTokenArray)
            {
                if (pmProToken.Token.ToUpper() == token.ToUpper())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a token to one usable on this machine. Empty input gives null, and a token already
        /// stored for this workstation is returned unchanged. Otherwise the token's stored owner is
        /// found and a local token for the same user is used. Failing that, CreateToken prompts for
        /// a new one.
        /// </summary>
        public static string ResolveToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            foreach (var pmProToken in LocalWorkstationTokens)
            {
                if (pmProToken.Token.ToUpper() == token.ToUpper())
                {
                    return token;
                }
            }

            string userNmame = string.Empty;
            foreach (var pmProToken in DataSourceManager.CurrentUserSettings.PMProTokenArray)
            {
                if (pmProToken.Token.ToUpper() == token.ToUpper())
                {
                    userNmame = pmProToken.UserName;
                    break;
                }
            }

            // An unknown token, or one stored with an empty UserName, reports a StringTable
            // message through LogError and returns null without prompting.
            if (string.IsNullOrEmpty(userNmame))
            {
                bool ok = Diagnostics2.Dialogs.LogError(StringTable.DecodeString(943287), false);
                return null;
            }

            // Example: input T1 belongs to user "admin" on another PC, and this PC holds T2 for
            // "ADMIN". The first loop finds no local T1, the owner is "admin", and T2 is returned.
            foreach (var pmProToken in LocalWorkstationTokens)
            {
                if (pmProToken.UserName.ToUpper() == userNmame.ToUpper())
                {
                    return pmProToken.Token;
                }
            }
            
            // CreateToken receives the original token, so its prefilled UserName is the owner
            // found above.
            return CreateToken(token);
        }
        
        /// <summary>
        /// Appends each source token whose UserName, compared exactly, is not yet in target.
        /// Because target grows during the loop, a later source entry whose user was just added is
        /// skipped too.
        /// </summary>
        private static void AddMissingTokens(ICollection<PMProToken> target, IEnumerable<PMProToken> source)
        {
            foreach (PMProToken pmProToken in source)
            {
                bool found = false;
                foreach (PMProToken resultPmProToken in target)
                {
                    if (pmProToken.UserName == resultPmProToken.UserName)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    target.Add(pmProToken);
            }
        }

        #endregion
    }
}
