/*
 * Forwards save, delete and fetch requests to a remote web client, making sure a login has been
 * done first. Each public operation wraps a call on BackupService in one of the Execute helpers
 * (ExecuteResult, ExecuteInfo or ExecuteWithRetry). BackupService calls DataSource.PerformLogin,
 * retries after license or login rejections, and marks the client offline when login cannot
 * succeed. The offline state is stored either in a local flag or on the web client. DataSource
 * must be set before any operation runs, because BackupService reads it without a null check.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Server.ApiWrapper;

namespace App
{
    public sealed partial class RdmsServerClient : DataSourceBase2
    {
       
        static private string _fileExtensionFilter;
       
        private bool allowReauthentication;
        /// <summary>
        /// Holds the offline state only while no web client is assigned; IsOffline reads and writes
        /// this field only in that case.
        /// </summary>
        private bool isWebClientConfigured;
        private RDMSConnectionDataSource _dataSource;

        private RDMSWebClient _webClient;
        private bool webClientCheckActive = true;
        
        public RdmsServerClient() { }

        public RDMSConnectionDataSource DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        /// <summary>
        /// The offline state lives in two places: the local flag while webClient is null, and the
        /// web client's UserCanceled flag otherwise. A value set before a web client is assigned is
        /// not copied onto it.
        /// </summary>
        public bool IsOffline
        {
            get { return webClient == null ? isWebClientConfigured : webClient.UserCanceled; }
            set
            {
                if (webClient == null)
                    isWebClientConfigured = value;
                else
                    webClient.UserCanceled = value;
            }
        }

        private RDMSWebClient webClient
        {
            get { return _webClient; }
            set { _webClient = value; }
        }

        /// <summary>
        /// Every read runs a login through DataSource, so each operation below logs in before its
        /// request. The result is the web client, or null when the client ends up offline.
        /// </summary>
        private RDMSWebClient BackupService
        {
            get
            {
                try
                {
                    // Test-login mode makes exactly one login call with no retry. It passes false
                    // only when a two-factor server is required, and returns webClient even if the
                    // client is offline.
                    if (DataSource.TestLoginMode)
                    {
                        if (DataSource.IsTwoFactorServerRequired)
                            DataSource.PerformLogin(false);
                        else
                            DataSource.PerformLogin(true);

                        return webClient;
                    }

                    // Allows up to three attempts, with i going 2, 1, 0, and only the first
                    // attempt passes true to PerformLogin. For example, a LicenseException at i=2
                    // and at i=1 moves on to the next attempt, while one at i=0 sets the client
                    // offline and returns null.
                    for (int i = 2; i >= 0; --i)
                    {
                        try
                        {
                            var result = DataSource.PerformLogin(i == 2);
                            // A login that succeeds but leaves the client offline still yields
                            // null, so callers get no web client.
                            return IsOffline ? null : webClient;
                        }
                        catch (DataSourceException)
                        {
                            // A DataSourceException stops the retries at once: the client is
                            // marked offline and not ready, and the exception is rethrown to the
                            // caller.
                            IsOffline = true;
                            ConnectionService2.IsReady = false;
                            throw;
                        }
                        catch (Exception ex)
                        {
                            ConnectionService2.IsReady = false;
                            // Once the client is offline, a failure returns null without another
                            // attempt.
                            if (IsOffline)
                                return null;

                            // Only license and login-rejection errors lead to another attempt. Any
                            // other exception is rethrown, after IsReady has already been cleared
                            // above.
                            if (ex is LicenseException || ex is LoginRejectedException)
                            {
                                if (i == 0)
                                {
                                    IsOffline = true;
                                    return null;
                                }
                                else
                                    continue;
                            }
                            else
                                throw;
                        }
                    }
                       
                    return null;
                }
                finally
                {
                    // Runs after every outcome of the login, including early returns and rethrown
                    // exceptions.
                    ApplyProfilerSetting();
                }
                
            }
        }

        /// <summary>
        /// A null input gives null. Otherwise fields are copied across, with Message mapped to
        /// ErrorMessage and UserLicenceType mapped to UserLicenseType.
        /// </summary>
        public static RDMSLoginInfo ToRDMSLoginInfo(LoginEntity info)
        {
            if (info == null) return null;

            return new RDMSLoginInfo(info.SessionKey, info.UserEntity, info.ServerInfo, info.DatabaseVersion)
            {
                DebugInfo = info.DebugInfo,
                Result = info.Result,
                ProfilerLogs = info.ProfilerLogs,
                NeedToChangePasswordID = info.NeedToChangePasswordID,
                TwoFactorEntity = info.TwoFactorEntity,
                ErrorMessage = info.Message,
                UserLicenseType = info.UserLicenceType
            };
        }

        public BaseResultEntity SaveConnectionLogEvent(ConnectionLogEntity clog)
        {
            return this.ExecuteResult<SaveInfoEntity>(() => this.BackupService.SaveConnectionLogEvent(clog));
        }

       
        public BaseResultEntity SaveUserInfos(UserEntity userEntity, string username)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.SaveUserInfos(userEntity, username));
        }

        /// <summary>
        /// Runs RunBackupNow through the retry helper and discards the result, so the caller gets
        /// no success signal.
        /// </summary>
        public void EndSession()
        {
            var result = this.ExecuteWithRetry<InfoDataEntity<bool>>(RunBackupNow, ExecuteActionLogMode.Default);
        }

        public BaseResultEntity SaveDataSourceSetting(Guid id, string xmlPublicSetting)
        {
            return this.ExecuteResult<SaveInfoEntity>(() => this.BackupService.SaveDataSourceSetting(id, xmlPublicSetting));
        }

        public BaseResultEntity SaveDataSourceSetting(string key, string xmlPublicSetting)
        {
            return this.ExecuteResult<SaveInfoEntity>(() => this.BackupService.SaveDataSourceSetting(key, xmlPublicSetting));
        }

        public BaseResultEntity SendEmailPasswordEntry(Guid id)
        {
            // The fixed string "en" is always passed as the first argument.
            return this.ExecuteResult<SaveInfoEntity>(() => this.BackupService.SendEmailPasswordEntry("en", id));
        }

        public BaseResultEntity SavePasswordEntry(Guid packageId, string xmlStream, DateTime? lastInventory)
        {
            return this.ExecuteResult<SaveInfoEntity>(() => this.BackupService.SavePasswordEntry(packageId, xmlStream, lastInventory));
        }

        public ConnectionHandbookPage GetHandbook(ConnectionHandbookPage request)
        {
            return this.ExecuteInfo<ConnectionHandbookPage>(() => this.BackupService.GetHandbook(request));
        }

        public BaseResultEntity DeleteAttachment(AttachmentItem attachmentItem)
        {
            return this.ExecuteResult<DeleteInfoEntity>(() => this.BackupService.DeleteAttachment(attachmentItem));
        }

        /// <summary>
        /// Returns true only when the retry helper gives a non-null result whose Result is Success;
        /// a null result gives false. The other bool-returning delete methods here follow the same
        /// pattern.
        /// </summary>
        public bool DeletePasswordEntry(Connection connection)
        {
            var result = this.ExecuteWithRetry<DeleteInfoEntity>(() => BackupService.DeletePasswordEntry(connection.Id), ExecuteActionLogMode.Default);
            if (result != null)
                return result.Result == SaveResult.Success;
            return false;
        }

        public bool DeletePasswordFolder(string folderName)
        {
            var result = this.ExecuteWithRetry<DeleteInfoEntity>(() => BackupService.DeletePasswordFolder(folderName), ExecuteActionLogMode.Default);
            if (result != null)
                return result.Result == SaveResult.Success;
            return false;
        }

        public bool DeleteQuickConnectGroup(Guid id)
        {
            var result = this.ExecuteWithRetry<DeleteInfoEntity>(() => BackupService.DeleteQuickConnectGroup(id), ExecuteActionLogMode.Default);
            if (result != null)
                return result.Result == SaveResult.Success;
            return false;
        }

        /// <summary>
        /// Returns the boolean from the info helper directly instead of comparing a SaveResult.
        /// </summary>
        public bool DeleteConnectionLogs(DeleteConnectionLogFilter filter)
        {
            return this.ExecuteInfo<bool>(() => this.BackupService.DeleteConnectionLogs(filter));
        }

        public bool DeleteUser(int id)
        {
            var result = this.ExecuteWithRetry<DeleteInfoEntity>(() => BackupService.DeleteUser(id), ExecuteActionLogMode.Default);
            if (result != null)
                return result.Result == SaveResult.Success;
            return false;
        }

        public BaseResultEntity DeleteUserGroup(Guid id)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.DeleteUserGroup(id));
        }

        public BaseResultEntity DeleteUserRole(int id)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.DeleteUserRole(id));
        }

        /// <summary>
        /// The save result is discarded, so the caller cannot tell whether the save succeeded.
        /// </summary>
        public void SavePasswordFolder(Guid? packageId, int? id, DateTime? lastInventory)
        {
            var result = this.ExecuteWithRetry<SaveInfoEntity>(() => this.BackupService.SavePasswordFolder(packageId, id, lastInventory), ExecuteActionLogMode.Default);
        }

        public BaseResultEntity SaveQuickConnectGroup(Guid id, Guid? parentId)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.SaveQuickConnectGroup(id, parentId));
        }

        public BaseResultEntity CancelUserTwoFactorAuthenticationMethod(Guid id)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.CancelUserTwoFactorAuthenticationMethod(id));
        }

        public BaseResultEntity ActivateUserTwoFactorAuthenticationMethod(Guid id)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.ActivateUserTwoFactorAuthenticationMethod(id));
        }

        public BaseResultEntity DisableUserTwoFactorAuthenticationMethod(int id)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.DisableUserTwoFactorAuthenticationMethod(id));
        }

        public BaseResultEntity DeleteUserDevice(Guid id)
        {
            return this.ExecuteResult<BaseResultEntity>(() => this.BackupService.DeleteUserDevice(id));
        }

        /// <summary>
        /// Returns the attachment's raw bytes as produced by the info helper.
        /// </summary>
        public byte[] GetAttachmentData(Guid id)
        {
            return this.ExecuteInfo<byte[]>(() => this.BackupService.GetAttachmentData(id));
        }
    }
}
