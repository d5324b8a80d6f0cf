/*
 * Wraps the server's web API as a data source. Each public method builds a DataRequest around a
 * lambda that calls the shared webClient field, then hands it to a base-class helper that unwraps
 * the response envelope. ExecuteInfo and ExecuteInfoMultiple return the payload, ExecuteResult
 * returns the save outcome, and InvokeAction and ExecuteWithRetry return the raw envelope. The
 * lambdas read webClient only when they are invoked, so InitializeWebClient must have run since
 * the last ResetWebClient before any request executes. LoginToServer also sets
 * allowReauthentication and the client's settings-API flag, and CloseSession logs the client out.
 */
using System;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.Models;

namespace App
{
    public sealed partial class RdmsServerClient : DataSourceBase2
    {
        #region Members d'instance publics

        public SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            // Read calls like this one get the payload array back from ExecuteInfoMultiple, which
            // takes an InfoMultipleDataEntity envelope of the element type; the single-value reads
            // below use ExecuteInfo with an InfoDataEntity envelope in the same way.
            return ExecuteInfoMultiple
                <SubscriptionEntity>(new DataRequest
                    <InfoMultipleDataEntity<SubscriptionEntity>>(() =>
                webClient.GetSubscriptions(userId)));
        }

        public RemoteCommandDefinition[] GetRemoteCommands() =>
            ExecuteInfoMultiple<RemoteCommandDefinition>(
                new DataRequest<InfoMultipleDataEntity<RemoteCommandDefinition>>(
                    () => webClient.GetRemoteCommands()));

        public TodoEntity[] GetTodos(RDMSTodoFilter filter) =>
            ExecuteInfoMultiple<TodoEntity>(
                new DataRequest<InfoMultipleDataEntity<TodoEntity>>(
                    () => webClient.GetTodos(filter)));

        /// <summary>
        /// Uses InvokeAction instead of ExecuteInfo so the envelope's Result can be checked before
        /// its Data is trusted.
        /// </summary>
        public int GetConfiguredLimit()
        {
            var result = InvokeAction<InfoDataEntity<int>>(
                new DataRequest<InfoDataEntity<int>>(
                    () => webClient.GetConfiguredLimit()));

            // A null envelope or any Result other than Success falls through to the fixed
            // fallback. For example, a failed call returns 10 even if Data holds some other
            // number.
            if (result != null && result.Result == SaveResult.Success)
            {
                return result.Data;
            }

            return 10;
        }

        public TwoFactorInfo RequestTwoFactorInfo(string userName) =>
            ExecuteInfo<TwoFactorInfo>(
                new DataRequest<InfoDataEntity<TwoFactorInfo>>(
                    () => webClient.RequestTwoFactorInfo(userName)));

        public TwoFactorAuthenticationType[] GetTwoFactorTypes() =>
            ExecuteInfoMultiple<TwoFactorAuthenticationType>(
                new DataRequest<InfoMultipleDataEntity<TwoFactorAuthenticationType>>(
                    () => webClient.GetTwoFactorTypes()));

        public UserEntity GetUser(Guid userId) =>
            ExecuteInfo<UserEntity>(
                new DataRequest<InfoDataEntity<UserEntity>>(
                    () => webClient.GetUser(userId)));

        public Guid[] GetRelatedIds(Guid id) =>
            ExecuteInfoMultiple<Guid>(
                new DataRequest<InfoMultipleDataEntity<Guid>>(
                    () => webClient.GetRelatedIds(id)));

        public UserInfoHistoryEntity[] GetUserInfoHistory(Guid userId) =>
            ExecuteInfoMultiple<UserInfoHistoryEntity>(
                new DataRequest<InfoMultipleDataEntity<UserInfoHistoryEntity>>(
                    () => webClient.GetUserInfoHistory(userId)));

        public string GetItemName(int itemId) =>
            ExecuteInfo<string>(
                new DataRequest<InfoDataEntity<string>>(
                    () => webClient.GetItemName(itemId)));

        public string[] GetAvailableNames() =>
            ExecuteInfoMultiple<string>(
                new DataRequest<InfoMultipleDataEntity<string>>(
                    () => webClient.GetAvailableNames()));

        public UserRoamingSettingModel GetRoamingSetting(UserRoamingSettingType settingType, string name) =>
            ExecuteInfo<UserRoamingSettingModel>(
                new DataRequest<InfoDataEntity<UserRoamingSettingModel>>(
                    () => webClient.GetRoamingSetting(settingType, name)));

        public UserEntity[] GetAllUsers() =>
            ExecuteInfoMultiple<UserEntity>(
                new DataRequest<InfoMultipleDataEntity<UserEntity>>(
                    () => webClient.GetAllUsers()));

        public IUserSummary[] GetAllEntries() =>
            ExecuteInfoMultiple<IUserSummary>(
                new DataRequest<InfoMultipleDataEntity<IUserSummary>>(
                    () => webClient.GetAllEntries()));

        public string[] GetDisplayNames() =>
            ExecuteInfoMultiple<string>(
                new DataRequest<InfoMultipleDataEntity<string>>(
                    () => webClient.GetDisplayNames()));

        public Guid[] GetAllIds() =>
            ExecuteInfoMultiple<Guid>(
                new DataRequest<InfoMultipleDataEntity<Guid>>(
                    () => webClient.GetAllIds()));

        /// <summary>
        /// Goes through ExecuteWithRetry with verbose logging and inspects the returned envelope
        /// directly.
        /// </summary>
        public bool CommandExists(string commandName)
        {
            var result = this.ExecuteWithRetry(new DataRequest<InfoDataEntity<RemoteCommandDefinition>>(
                                            () => webClient.CommandExists(commandName)), ExecuteActionLogMode.Verbose);
            // Existence means the server returned a definition. A null envelope or a null Data
            // both yield false.
            return result?.Data != null;
        }

        public bool IsFlagSet(Guid id) =>
            ExecuteInfo<bool>(
                new DataRequest<InfoDataEntity<bool>>(
                    () => webClient.IsFlagSet(id)));

        /// <summary>
        /// The envelope is discarded, and quiet logging keeps this call out of verbose logs.
        /// </summary>
        public void ApplyActionMode() =>
            this.ExecuteWithRetry(
                new DataRequest<InfoDataEntity<bool>>(
                    () => webClient.ApplyActionMode()), ExecuteActionLogMode.Quiet);

        /// <summary>
        /// Archive, restore, activate and deactivate each return only the BaseResultEntity produced
        /// by ExecuteResult from the SaveInfoEntity response.
        /// </summary>
        public BaseResultEntity ArchiveInfo(Guid id) =>
            ExecuteResult<SaveInfoEntity>(
                new DataRequest<SaveInfoEntity>(
                    () => webClient.ArchiveInfo(id)));

        /// <summary>
        /// Checks the cached server info, stamps the local machine and user onto the caller's
        /// parameters, sends the login, and then derives reauthentication and client settings from
        /// the reply.
        /// </summary>
        public RDMSLoginInfo LoginToServer(string login, LoginParameters parameters)
        {
            var serverInfo = DataSource.ServerInfo;
            // A failed server info that carries an exception is rethrown before any request is
            // sent. If it failed without an exception, the login still proceeds.
            if (serverInfo.Failed)
            {
                if (serverInfo.Exception != null)
                    throw serverInfo.Exception; // rethrow previous exception on failed server infos
            }

            //We inject the PC identifier so remote IT could easily recognize the user that connect.
            parameters.LocalMachineName = System.Environment.MachineName;
            // This mutates the LoginParameters object passed in, so the caller's instance keeps
            // these values after the call.
            parameters.LocalUserName = CurrentUser2.UserName2;

            var result = InvokeAction<InfoDataEntity<LoginEntity>>(
                                                new DataRequest<InfoDataEntity<LoginEntity>>(
                                                    () => webClient.LoginToServer(login, parameters)));
            // No envelope or no LoginEntity is reported as Failure, and reauthentication is
            // disabled so the failed credentials are not reused.
            if (result?.Data == null)
            {
                allowReauthentication = false;
                return new RDMSLoginInfo { Result = ServerLoginResult.Failure };
            }
            var loginInfo = CreateLoginInfo(result.Data);
            // Reauthentication is allowed only for Success, PasswordChangeRequired and Downgrade.
            // Every other result turns it off.
            allowReauthentication = loginInfo.Result == ServerLoginResult.Success || loginInfo.Result == ServerLoginResult.PasswordChangeRequired || loginInfo.Result == ServerLoginResult.Downgrade;
            // A reply without ServerInfo leaves the client on the older settings API (false).
            webClient.SupportsNewDataSourceSettingsAPI = loginInfo.ServerInfo != null && loginInfo.ServerInfo.SupportsNewDataSourceSettingsAPI;
            LogProfilerEntries(loginInfo);
            return loginInfo;
        }

        /// <summary>
        /// Does nothing when no client exists. The webClient field is left in place afterwards;
        /// only ResetWebClient clears it.
        /// </summary>
        public void CloseSession()
        {
            if (webClient == null)
                return;
            try
            {
                // Diagnostic state is saved before logout, so it is kept even if LogOut then
                // throws.
                Diagnostics2.DataService.SaveState();
                webClient.LogOut();                                         // do not throw exceptions when logging out
            }
            catch (Exception ex)
            {
                // Any exception from saving or logging out is only logged, so closing a session
                // never throws to the caller.
                Logger.HandleError(ex);
            }
        }

        public BaseResultEntity RestoreInfo(Guid id) =>
                    ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(
                        () => webClient.RestoreInfo(id)));

        public BaseResultEntity ActivateInfo(Guid id) =>
                    ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(
                        () => webClient.ActivateInfo(id)));

        /// <summary>
        /// Returns immediately once isWebClientConfigured is set. Otherwise it reuses an existing
        /// client and creates one only when none exists.
        /// </summary>
        public void InitializeWebClient()
        {
            if (isWebClientConfigured)
                return;

            if (webClient == null)
                webClient = new RDMSWebClient(DataSource.Server + "/api/");
            // The authentication and profiler settings are reapplied on every call that gets past
            // the guard, even when the client is reused.
            webClient.UseWindowsAuthentication = DataSource.IsWindowsAuthenticationActive();
            webClient.ProfilerEnabled = Diagnostics2.Current2.ProfilerEnabled;
            IsOffline = false;
        }

        public BaseResultEntity DeactivateInfo(Guid id) =>
                            ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(
                                () => webClient.DeactivateInfo(id)));

        /// <summary>
        /// Returns true only when the envelope reports Success. A null envelope or any other result
        /// gives false.
        /// </summary>
        public bool ChangePassword(UserEntity user, string newPassword)
        {
            var result = InvokeAction<SaveInfoEntity>(
                new DataRequest<SaveInfoEntity>(
                    () => webClient.ChangePassword(user, newPassword)));
            return result?.Result == SaveResult.Success;
        }

        /// <summary>
        /// Goes through BackupService instead of the web client, and the returned SaveInfoEntity is
        /// not used.
        /// </summary>
        public void InvalidateCache(ServerCacheElement element)
        {
            SaveInfoEntity result = BackupService.InvalidateCacheElement(element);
        }

        /// <summary>
        /// After this, requests must wait for InitializeWebClient to build a new client, because
        /// the request lambdas dereference the null field.
        /// </summary>
        public void ResetWebClient()
        {
            webClient = null;
            IsOffline = false;
        }

        public bool ValidateCredentials(string userName, string password) =>
        ExecuteInfo<bool>(
                    new DataRequest<InfoDataEntity<bool>>(
                        () => webClient.ValidateCredentials(userName, password)));

        /// <summary>
        /// Both overloads reach webClient.SaveAccountInfo and differ only in the argument type,
        /// either a SaveAccountInfoEntity or a UserProfileModel.
        /// </summary>
        public BaseResultEntity SaveAccountInfo(SaveAccountInfoEntity account) =>
                            ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(
                                () => webClient.SaveAccountInfo(account)));
        public BaseResultEntity SaveAccountInfo(UserProfileModel profile) =>
                            ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(
                                () => webClient.SaveAccountInfo(profile)));

        /// <summary>
        /// Uploads follow the same ExecuteResult path as the save and state-change calls.
        /// </summary>
        public BaseResultEntity UploadAttachment(AttachmentItem attachment) =>
            ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(
                () => webClient.UploadAttachment(attachment)));

        #endregion
    }
}
