/*
 * Methods of this partial client class forward save, delete, synchronize and info requests to the
 * data source, or for backups to BackupService. Each wraps the call in a lambda inside a
 * DataRequest, so the target call runs only when the executor invokes it. ExecuteResult,
 * ExecuteInfo and ExecuteInfoMultiple unwrap the reply into a result entity, a single info object
 * or an array. The two-factor methods also change shared client state after a successful save:
 * they clear the two-factor cache on DataSource.Security and store the new TwoFactorInfo on
 * DataSource.
 */
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
    public sealed partial class RdmsServerClient : DataSourceBase2
    {
        
        #region Backup

        public BaseResultEntity SaveBackupJob(BackupJobEntity job)
        {
            // The lambda captures job, so the backup runs inside ExecuteResult, and its
            // SaveInfoEntity reply is returned as a BaseResultEntity.
            return ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => BackupService.RunBackupJob(job)));
        }

        #endregion
        
        #region Connection

        public BaseResultEntity SaveConnection(ConnectionInfoEntity connection)
        {
            // Unlike SaveConnectionOverride, this goes through ExecuteWithRetry instead of
            // ExecuteResult and passes ExecuteActionLogMode.Never.
            return ExecuteWithRetry<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => DataSource.SaveConnection(connection)), ExecuteActionLogMode.Never);
        }

        public BaseResultEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connection)
        {
            return ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => DataSource.SaveConnectionOverride(connection)));
        }

        public BaseResultEntity SaveConnections(ConnectionInfoEntity[] connections)
        {
            // The whole array goes to DataSource.SaveConnections in one deferred call, with the
            // same executor and log mode as SaveConnection.
            return ExecuteWithRetry<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => DataSource.SaveConnections(connections)), ExecuteActionLogMode.Never);
        }

        public BaseResultEntity SaveDataSourceSettings(DataSourceSettingsEntity newDataSourceSettings)
        {
            return ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => DataSource.SaveDataSourceSettings(newDataSourceSettings)));
        }

        public BaseResultEntity SaveGroup(string sessionId, GroupInfoEntity folder)
        {
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveFolder(folder)));
        }

        public void DeleteSaveInfo(string jumpId)
        {
            // The lambda calls SaveJumpConnection with jumpId, and the method returns void, so
            // callers get no SaveInfoEntity back.
            var result = ExecuteWithRetry<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => DataSource.SaveJumpConnection(jumpId)), ExecuteActionLogMode.Never);
        }

        #endregion

        #region Repository

        public BaseResultEntity SaveRepository(RepositoryEntity repository)
        {
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveRepository(repository)));
        }

        public BaseResultEntity SaveRepositoryAssignments(Guid idRepository, RepositoryAssignmentEntity[] allAssignments)
        {
            // The data source wraps the SaveResult in InfoDataEntity<SaveResult>, and that type is
            // the executor's generic argument.
            return ExecuteResult<InfoDataEntity<SaveResult>>(new DataRequest<InfoDataEntity<SaveResult>>(() => DataSource.SaveRepositoriesAssignments(idRepository, allAssignments)));
        }

        public BaseResultEntity ReplaceRepositoryAssignments(Guid idRepository, RepositoryAssignmentEntity[] assignments)
        {
            // Same request shape as SaveRepositoryAssignments, but it calls the data source's
            // replace operation instead of the save operation.
            return ExecuteResult<InfoDataEntity<SaveResult>>(new DataRequest<InfoDataEntity<SaveResult>>(() => DataSource.ReplaceRepositoryAssignments(idRepository, assignments)));
        }

        #endregion

        #region Role

        public BaseResultEntity SaveRole(RoleEntity role, SaveRoleElement action)
        {
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveRole(role, action)));
        }

        public BaseResultEntity SaveRoleAssignments(Guid idRole, RoleAssignment[] roleAssignment)
        {
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveRoleAssignment(idRole, roleAssignment)));
        }

        #endregion

        #region SecurityGroup

        public BaseResultEntity SaveSecurityGroupAssignments(Guid idSecurityGroup, SecurityGroupAssignment[] allAssignments)
        {
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveSecurityGroupAssignments(idSecurityGroup, allAssignments))); 
        }

        #endregion

        #region Subscription

        public SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
        {
            // A null or empty array returns a new zero-length array without building a
            // DataRequest, so callers always get an array back in that case.
            if (ArrayUtils.IsNullOrEmpty(subscriptions))
            {
                return new SaveInfoItem[0];
            }

            // ExecuteInfoMultiple takes the InfoMultipleDataEntity<SaveInfoItem> reply and returns
            // SaveInfoItem[].
            return ExecuteInfoMultiple<SaveInfoItem>(new DataRequest<InfoMultipleDataEntity<SaveInfoItem>>(() => DataSource.SaveSubscriptions(subscriptions)));
        }

        #endregion

        #region Todo

        public BaseResultEntity SaveTodo(TodoEntity todo)
        {
            return ExecuteResult<SaveInfoEntity>(new DataRequest<SaveInfoEntity>(() => DataSource.SaveTodo(todo)));
        }

        #endregion

        #region TwoFactorInfo

        public BaseResultEntity ApplyTwoFactor(TwoFactorInfo twoFactorInfo)
        {
            // This overload sets up the web client before the request; the overload that takes a
            // userId does not.
            InitializeWebClient();
            var result = ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveTwoFactorInfo(twoFactorInfo)));

            // The cache and the local TwoFactorInfo change only when Result is exactly
            // SaveResult.Success, so any other result leaves client state untouched.
            if (result.Result == SaveResult.Success)
            {
                ((RdmsClientDataSource)(object)DataSource.Security).ClearTwoFactorCache();
                // The cache is cleared first, then TwoFactorInfo is stored on the data source.
                this.DataSource.TwoFactorInfo = twoFactorInfo;
            }

            return result;
        }

        public BaseResultEntity ApplyTwoFactor(string userId, TwoFactorInfo twoFactorInfo)
        {
            // The userId targets another account's two-factor settings; the same Success check
            // below guards the cache and local state.
            var result = ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveTwoFactorInfo(userId, twoFactorInfo)));

            if (result.Result == SaveResult.Success)
            {
                ((RdmsClientDataSource)(object)DataSource.Security).ClearTwoFactorCache();


                // Guid.Parse runs only after a successful save and throws if userId is not a valid
                // GUID. For example, if userId parses to the logged-in user's ID, the local
                // TwoFactorInfo is replaced; for any other user only the cache is cleared.
                if (this.DataSource.LoginInfo.User.UserSecurity.ID == Guid.Parse(userId))
                {
                    this.DataSource.TwoFactorInfo = twoFactorInfo;
                }
            }

            return result;
        }

        #endregion

        #region User

        public BaseResultEntity SaveUser(UserEntity user, SaveUserElement action)
        {
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveUser(user, action)));
        }

        #endregion

        #region UserRoamingSettings

        public BaseResultEntity SaveUserRoamingSettings(Daldevel.Server.Models.UserRoamingSettingModel model)
        {
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.SaveUserRoaming(model)));
        }

        #endregion

        #region Delete

        public BaseResultEntity DeleteByKey(string key)
        {
            // The key string is passed to DataSource.DeleteByKey unchanged.
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.DeleteByKey(key)));
        }

        #endregion

        #region Synchronize

        public BaseResultEntity Synchronize()
        {
            // Each Synchronize overload calls InitializeWebClient before building its request.
            InitializeWebClient();
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.Synchronize()));
        }

        public BaseResultEntity Synchronize(string userName, string password)
        {
            InitializeWebClient();
            // The credentials are captured by the lambda and passed on at execution time.
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.Synchronize(userName, password)));
        }

        public BaseResultEntity Synchronize(Guid id, string userName, string password)
        {
            InitializeWebClient();
            // The id is passed along with the credentials to the three-argument
            // DataSource.Synchronize.
            return ExecuteResult<BaseResultEntity>(new DataRequest<BaseResultEntity>(() => DataSource.Synchronize(id, userName, password)));
        }

        #endregion

        #region Info

        public ServerInfoEntity QueryInfo()
        {
            InitializeWebClient();
            // ExecuteInfo unwraps InfoDataEntity<ServerInfoEntity> and returns just the
            // ServerInfoEntity.
            return ExecuteInfo<ServerInfoEntity>(new DataRequest<InfoDataEntity<ServerInfoEntity>>(() => DataSource.QueryInfo()));
        }

        public ServerInfoEntity QueryInfo(string userName, string password)
        {
            InitializeWebClient();
            // Same as the parameterless QueryInfo, but the userName and password are passed to the
            // data source query.
            return ExecuteInfo<ServerInfoEntity>(new DataRequest<InfoDataEntity<ServerInfoEntity>>(() => DataSource.QueryInfo(userName, password)));
        }

        #endregion
    }
}
