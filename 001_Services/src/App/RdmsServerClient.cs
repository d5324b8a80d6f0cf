/*
 * Wraps server calls for a data source behind a common retry path. Each public method fills a
 * small context object with its arguments and this client as owner, wraps that object's Execute
 * method (or a private fetch method) in a DataRequest delegate, and hands it to ExecuteInfo,
 * ExecuteInfoMultiple, ExecuteResult or ExecuteWithRetry directly. ExecuteWithRetry runs the
 * request in a profiler scope. On a logout result, an unauthorized response or some failures, it
 * calls RetryAfterLogin, which logs off and runs the request one more time. When no entity comes
 * back, the helpers log it and return default(T), an empty array or a ConnectionLost result.
 */
using System;
using System.Net;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
    public sealed partial class RdmsServerClient : DataSourceBase2
    {
        /// <summary>
        /// Initializes the web client before sending the request. Returns default(ServerInfoEntity)
        /// when ExecuteInfo gets no response entity.
        /// </summary>
        public ServerInfoEntity GetInfoData(Guid id, string section, string key)
        {
            GetInfoContext i = new GetInfoContext();
            i.Owner = this;
            i.id = id;
            i.section = section;
            i.key = key;
            InitializeWebClient();
            return ExecuteInfo<ServerInfoEntity>(new DataRequest<InfoDataEntity<ServerInfoEntity>>(i.Execute));
        }

        /// <summary>
        /// Calls ExecuteWithRetry directly and ignores the result, so a null response is neither
        /// logged nor replaced.
        /// </summary>
        public void UpdateConnectionState(string id, bool state)
        {
            SetFlagContext i = new SetFlagContext();
            i.Owner = this;
            i.id = id;
            i.state = state;
            BaseResultEntity @as = ExecuteWithRetry<BaseResultEntity>(new DataRequest<BaseResultEntity>(i.Execute));
        }

        /// <summary>
        /// Returns an empty array rather than null when no response entity comes back.
        /// </summary>
        public ServerUserType[] GetServerUsers()
        {
            return ExecuteInfoMultiple<ServerUserType>(new DataRequest<InfoMultipleDataEntity<ServerUserType>>(FetchServerUsers));
        }

        /// <summary>
        /// webClientCheckActive is cleared while the BackupService getter runs and is set again in
        /// finally. A nested call made during that getter therefore returns false instead of
        /// evaluating the getter again.
        /// </summary>
        public bool IsWebClientReady()
        {
            if (webClientCheckActive)
            {
                webClientCheckActive = false;
                try
                {
                    return BackupService != null;
                }
                finally
                {
                    webClientCheckActive = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like UpdateConnectionState, this bypasses the null handling of the other helpers.
        /// </summary>
        public void UpdateLastSync(DateTime lastSync)
        {
            SaveTimeContext i = new SaveTimeContext();
            i.Owner = this;
            i.lastSync = lastSync;
            SaveInfoEntity @as = ExecuteWithRetry<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(i.Execute));
        }

        /// <summary>
        /// On no response, ExecuteResult returns a new result whose Result is ConnectionLost.
        /// </summary>
        public BaseResultEntity ValidateCodes(string[] codes)
        {
            BackupCodesContext i = new BackupCodesContext();
            i.Owner = this;
            i.codes = codes;
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(i.Execute));
        }

        /// <summary>
        /// The page is sent through the context, and the page in the response's Data is returned.
        /// </summary>
        public ConnectionHandbookPage GetHandbookPage(ConnectionHandbookPage page)
        {
            HandbookPageContext i = new HandbookPageContext();
            i.Owner = this;
            i.page = page;
            return ExecuteInfo<ConnectionHandbookPage>(new DataRequest<InfoDataEntity<ConnectionHandbookPage>>(i.Execute));
        }

        public BaseResultEntity SaveHandbookSummaries(ConnectionHandbookPageSummary[] summaries)
        {
            HandbookSummaryContext i = new HandbookSummaryContext();
            i.Owner = this;
            i.summaries = summaries;
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(i.Execute));
        }

        /// <summary>
        /// The request is typed SaveInfoEntity, which must derive from BaseResultEntity because of
        /// ExecuteResult's constraint.
        /// </summary>
        public BaseResultEntity SaveConnectionLog(ConnectionLogEntity log)
        {
            ConnectionLogContext2 i = new ConnectionLogContext2();
            i.Owner = this;
            i.log = log;
            return ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(i.Execute));
        }

        public BaseResultEntity SaveAuditEvent(AuditAction action, DateTime date, string message)
        {
            AuditContext i = new AuditContext();
            i.Owner = this;
            i.action = action;
            i.date = date;
            i.message = message;
            return ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(i.Execute));
        }

        public BaseResultEntity SaveUser(UserEntity user)
        {
            UserContext2 i = new UserContext2();
            i.Owner = this;
            i.user = user;
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(i.Execute));
        }

        /// <summary>
        /// The data array is passed to the context as given.
        /// </summary>
        public BaseResultEntity UploadFileData(Guid id, byte[] data)
        {
            FileUploadContext i = new FileUploadContext();
            i.Owner = this;
            i.id = id;
            i.data = data;
            return ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(i.Execute));
        }

        /// <summary>
        /// ExecuteInfo&lt;bool&gt; yields false when there is no response, so "no answer" reads the
        /// same as "not alive".
        /// </summary>
        public bool IsConnectionAlive()
        {
            return ExecuteInfo<bool>(new DataRequest<InfoDataEntity<bool>>(CheckConnectionAlive));
        }

        /// <summary>
        /// Does nothing when loginInfo is null or profiling is off. Otherwise it forwards each
        /// profiler log entry to the profiler logger.
        /// </summary>
        private static void LogProfilerEntries(RDMSLoginInfo loginInfo)
        {
            if (loginInfo == null)
            {
                return;
            }
            if (!Diagnostics2.Current2.ProfilerEnabled)
            {
                return;
            }
            if (!ArrayUtils.IsNullOrEmpty(loginInfo.ProfilerLogs))
            {
                loginInfo.ProfilerLogs.ForEach(ProfilerCallbacks.Logger.WriteLog);
            }
        }

        /// <summary>
        /// Copies the current profiler flag to the web client, and does nothing before the web
        /// client exists.
        /// </summary>
        private void ApplyProfilerSetting()
        {
            if (webClient == null)
            {
                return;
            }
            webClient.ProfilerEnabled = Diagnostics2.Current2.ProfilerEnabled;
        }

        /// <summary>
        /// Every request in this class passes through here. It makes at most one extra attempt,
        /// always through RetryAfterLogin.
        /// </summary>
        private T ExecuteWithRetry<T>(DataRequest<T> request, ExecuteActionLogMode logMode = ExecuteActionLogMode.ShowError) where T : BaseResultEntity
        {
            // When offline, this returns default(T) without calling the request.
            if (IsOffline)
            {
                return default(T);
            }
            string s = StringTable.DecodeString(23428);
            if (Profiler.IsDetailedLogging)
            {
                // With detailed logging, the profiler scope name is extended with the delegate's
                // method name. RetryAfterLogin reuses this name as its prefix.
                s = string.Format(StringTable.DecodeString(23441), s, ReflectionUtils.ExtractDelegateMethodName(request));
            }
            using (Profiler.Begin(s, true, ProfilerLevel.File))
            {
                T result;
                try
                {
                    result = request();
                    if (result == null)
                    {
                        return default(T);
                    }
                    // A Logout result marks the data source as logged out before retrying, but
                    // only when reauthentication is allowed.
                    if (allowReauthentication)
                    {
                        if (result.Result == SaveResult.Logout)
                        {
                            DataSource.IsLogged = false;
                            return RetryAfterLogin<T>(request, s);
                        }
                    }
                    // A particular error message also triggers a retry after login. When
                    // reauthentication is not allowed, it becomes a DataSourceException instead.
                    if (result.ErrorMessage == StringTable.DecodeString(23456))
                    {
                        if (!allowReauthentication)
                        {
                            throw new DataSourceException();
                        }
                        return RetryAfterLogin<T>(request, s);
                    }
                    return result;
                }
                catch (DataSourceException)
                {
                    throw;
                }
                catch (WebException ex)
                {
                    HttpWebResponse httpWebResponse = (ex.Response as HttpWebResponse);
                    // A 401 response goes straight to RetryAfterLogin, whatever the log mode.
                    if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return RetryAfterLogin<T>(request, s);
                    }
                    // With ShowError, a retryable exception is raised as a DataSourceException.
                    // With Ignore, the error is passed to HandleError and falls through. Any other
                    // mode just falls through.
                    ExecuteActionLogMode executeActionLogMode = logMode;
                    if (executeActionLogMode != ExecuteActionLogMode.ShowError)
                    {
                        if (executeActionLogMode == ExecuteActionLogMode.Ignore)
                        {
                            Logger.HandleError(ex);
                        }
                    }
                    else if (Logger.IsRetryable(ex))
                    {
                        throw new DataSourceException(ex.Message);
                    }
                    // A 503 response becomes a MaintenanceException, and no retry is made.
                    // Example: in ShowError mode, a non-retryable 503 skips the
                    // DataSourceException branch and ends here.
                    if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new MaintenanceException(ex.Message);
                    }
                    // Any other WebException, such as a 500 that is not retryable, gets one retry
                    // after login.
                    return RetryAfterLogin<T>(request, s);
                }
                catch (Exception ex2)
                {
                    // For any other exception, the code waits 300 ms and then continues to the
                    // second attempt below.
                    if (!IsOffline)
                    {
                        bool flag = Logger.IsRetryable(ex2);
                    }
                    System.Threading.Thread.Sleep(300);
                }
                // IsOffline may have changed while the first attempt ran, for example through
                // ResolveServerString, so it is checked again.
                if (IsOffline)
                {
                    return default(T);
                }
                try
                {
                    return RetryAfterLogin<T>(request, s);
                }
                catch (DataSourceException)
                {
                    throw;
                }
                catch (WebException ex3)
                {
                    HttpWebResponse httpWebResponse2 = (ex3.Response as HttpWebResponse);
                    if (httpWebResponse2 != null && httpWebResponse2.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new MaintenanceException(ex3.Message);
                    }
                    throw;
                }
                catch
                {
                    // Failures while offline turn into default(T) rather than an exception.
                    if (IsOffline)
                    {
                        return default(T);
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Unwraps Data from the response. A null response is logged, and default(T) is returned.
        /// </summary>
        private T ExecuteInfo<T>(DataRequest<InfoDataEntity<T>> request)
        {
            InfoDataEntity<T> info = ExecuteWithRetry<InfoDataEntity<T>>(request);
            if (info == null)
            {
                LogFailure<InfoDataEntity<T>>(request);
                return default(T);
            }
            return info.Data;
        }

        /// <summary>
        /// Returns info.Data as received when a response exists, and a new empty array when it does
        /// not.
        /// </summary>
        private T[] ExecuteInfoMultiple<T>(DataRequest<InfoMultipleDataEntity<T>> request)
        {
            InfoMultipleDataEntity<T> info = ExecuteWithRetry<InfoMultipleDataEntity<T>>(request);
            if (info == null)
            {
                LogFailure<InfoMultipleDataEntity<T>>(request);
                return new T[0];
            }
            return info.Data;
        }

        /// <summary>
        /// Substitutes a ConnectionLost result for a null response, so callers never receive null
        /// from here.
        /// </summary>
        private BaseResultEntity ExecuteResult<T>(DataRequest<T> request) where T : BaseResultEntity
        {
            BaseResultEntity result = ExecuteWithRetry<T>(request);
            if (result == null)
            {
                LogFailure<T>(request);
                result = new BaseResultEntity();
                result.Result = SaveResult.ConnectionLost;
            }
            return result;
        }

        /// <summary>
        /// Runs the request once with no retry or offline check, after making sure the web client
        /// is initialized.
        /// </summary>
        private T InvokeAction<T>(DataRequest<T> request) where T : BaseResultEntity
        {
            InitializeWebClient();
            return request();
        }

        /// <summary>
        /// Builds the same profiler name as ExecuteWithRetry, then passes a formatted failure
        /// message to Logger.IsRetryable and discards the return value.
        /// </summary>
        private void LogFailure<T>(DataRequest<T> request) where T : BaseResultEntity
        {
            string text = StringTable.DecodeString(23428);
            if (Profiler.IsDetailedLogging)
            {
                text = string.Format(StringTable.DecodeString(23441), text, ReflectionUtils.ExtractDelegateMethodName(request));
            }
            Logger.IsRetryable(string.Format(StringTable.DecodeString(863807), text));
        }

        /// <summary>
        /// Waits 300 ms, resets product info and logs off without prompting. The request is then
        /// repeated only if the dispatcher allows a retry; otherwise a DataSourceException is
        /// thrown.
        /// </summary>
        private T RetryAfterLogin<T>(DataRequest<T> request, string profilerName) where T : BaseResultEntity
        {
            System.Threading.Thread.Sleep(300);
            ProductInfo.Reset2();
            DataSource.Logoff(false);
            if (!Dispatcher.IsRetryAllowed)
            {
                throw new DataSourceException(StringTable.DecodeString(863844));
            }
            // The profiler scope name is the caller's name plus a fixed suffix, so the retry shows
            // up separately.
            using (Profiler.Begin(profilerName + StringTable.DecodeString(23475), true, ProfilerLevel.File))
            {
                T result;
                try
                {
                    result = request();
                }
                catch (NullReferenceException)
                {
                    // A NullReferenceException when no web client exists counts as "no response"
                    // and yields default(T). Otherwise it is rethrown.
                    if (webClient == null)
                    {
                        return default(T);
                    }
                    throw;
                }
                if (result == null)
                {
                    T empty = default(T);
                    return empty;
                }
                // A second Logout ends the attempts with DataSourceException, so the retry never
                // loops.
                if (result.Result == SaveResult.Logout)
                {
                    throw new DataSourceException();
                }
                return result;
            }
        }

        /// <summary>
        /// Returns an empty string when the data service is unavailable. Returns null after a
        /// failed fetch, which also sets IsOffline; every later ExecuteWithRetry call then
        /// short-circuits.
        /// </summary>
        public string ResolveServerString(string key)
        {
            if (!Diagnostics2.DataService.IsAvailable)
            {
                return string.Empty;
            }
            try
            {
                return Diagnostics2.DataService.FetchString(key);
            }
            catch (Exception)
            {
                IsOffline = true;
            }
            finally
            {
                // Runs on success and failure alike, once the availability check has passed. It
                // keeps the web client's bearer token in step with the service session, clearing
                // it when there is no session.
                if (Diagnostics2.DataService.Session2 != null)
                {
                    webClient.BearerToken = Diagnostics2.DataService.Session2.Token;
                }
                else
                {
                    webClient.BearerToken = null;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts a backup through BackupService and returns no entity.
        /// </summary>
        private InfoDataEntity<bool> RunBackupNow()
        {
            BackupService.BackupNow();
            return null;
        }

        /// <summary>
        /// Returns the alternate backup codes entity from BackupService as it is.
        /// </summary>
        private InfoDataEntity<string[]> GenerateBackupCodes()
        {
            return BackupService.GenerateAlternateBackupCodes();
        }

    }
}
