using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using System.Collections.Generic;
using System.Data;

namespace App
{
    public sealed class CurrentUserProxy : IUserSession, IConnectionType
    {
        public CurrentUserProxy()
        {
        }

        public bool CanEdit  { get { return CurrentUser2.CanEditEntries; } }
        public bool CanDelete  { get { return CurrentUser2.CanDelete; } }
        public bool CanConnect  { get { return CurrentUser2.CanConnect; } }
        public bool CanView  { get { return CurrentUser2.CanViewEntries; } }
        public bool CanExport  { get { return CurrentUser2.CanExport; } }
        public bool CanImport  { get { return CurrentUser2.CanImport; } }
        public bool CanManageUsers  { get { return CurrentUser2.CanManageUsers; } }
        public bool CanManageGroups  { get { return CurrentUser2.CanManageGroups; } }
        public bool CanManageVaults  { get { return CurrentUser2.CanManageVaults; } }
        public bool CanManageReports  { get { return CurrentUser2.CanManageReports; } }
        public bool CanManageSecurity  { get { return CurrentUser2.CanManageSecurity; } }
        public string SecurityName  { get { return ConnectionService2.CurrentDataSource == null ? string.Empty : ConnectionService2.CurrentDataSource.Security.LocalizedName; } }
        public string Hostname  { get { return CurrentUser2.UserName2; } }
        public CustomSecurity SecurityPolicy  { get { return CurrentUser2.CustomSecurity; } }
        public ISecurityFacade Permissions  { get { return CurrentUser2.Permissions; } }
        public bool IsLocked  { get { return CurrentUser2.IsLocked; } }
        public bool IsAdministrator  { get { return CurrentUser2.IsAdministrator; } }
        public bool IsChangePasswordAllowed  { get { return CurrentUser2.IsChangePasswordAllowed; } }
        public bool IsTwoFactorRequired  { get { return CurrentUser2.IsTwoFactorRequired; } }
        public bool IsLoginAllowed  { get { return CurrentUser2.IsLoginAllowed; } }
        public bool IsPasswordExpired  { get { return CurrentUser2.IsPasswordExpired; } }
        public bool IsSuspended  { get { return CurrentUser2.IsSuspended; } }
        public bool IsReadOnly  { get { return CurrentUser2.IsReadOnly; } }
        public bool IsHidden  { get { return CurrentUser2.IsHidden; } }
        public bool IsExpiring  { get { return CurrentUser2.IsExpiring; } }
        public bool IsGuest  { get { return CurrentUser2.IsGuest; } }
        public bool IsDomainUser  { get { return CurrentUser2.IsDomainUser; } }
        public bool IsSsoEnabled  { get { return CurrentUser2.IsSsoEnabled; } }
        public bool IsMfaEnrolled  { get { return CurrentUser2.IsMfaEnrolled; } }
        public bool IsInvited  { get { return CurrentUser2.IsInvited; } }
        public bool IsApproved  { get { return CurrentUser2.IsApproved; } }
        public bool IsDisabledByAdmin  { get { return CurrentUser2.IsDisabledByAdmin; } }
        public bool IsNotificationsEnabled  { get { return CurrentUser2.IsNotificationsEnabled; } }
        public bool IsAuditEnabled  { get { return CurrentUser2.IsAuditEnabled; } }
        public bool IsAutoLogin  { get { return CurrentUser2.IsAutoLogin; } }
        public bool IsRemoteLoginAllowed  { get { return CurrentUser2.IsRemoteLoginAllowed; } }
        public string CachedOfflineHash  { get { return CurrentUser2.OfflineHash; } set { CurrentUser2.OfflineHash = value; } }
        public string CachedOfflineUserName  { get { return CurrentUser2.OfflineUserName; } set { CurrentUser2.OfflineUserName = value; } }
        public bool IsCached  { get { return CurrentUser2.IsCached; } }
        public RepositoryBase ConnectionOptions  { get { return CurrentUser2.ConnectionOptions; } }
        public string LocalizedTitle  { get { return StringTable.DecodeString(951313); } }
        public Guid? UserKey  { get { return CurrentUser2.UserInfoID; } }
        public string Alias  { get { return CurrentUser2.Alias; } }

        public ConnectionResult GetConnectionHandle(Connection connection)
        {
            return CurrentUser2.GetConnectionHandle(connection);
        }
        public ConnectionResult FindConnectionHandle(string name)
        {
            return CurrentUser2.FindConnectionHandle(name);
        }
        public ConnectionResult ResolveConnection(Connection connection)
        {
            return CurrentUser2.ResolveConnection(connection);
        }
        public bool ResolveConnection(Connection[] connections)
        {
            return CurrentUser2.ResolveConnection(connections);
        }
        public ConnectionResult OpenConnectionByName(string name)
        {
            return CurrentUser2.OpenConnectionByName(name);
        }
        public ConnectionResult GetConnectionCopy(Connection connection)
        {
            return CurrentUser2.GetConnectionCopy(connection);
        }
        public ConnectionResult GetConnectionCopyByName(string name)
        {
            return CurrentUser2.GetConnectionCopyByName(name);
        }
        public bool CanConnectTo(Connection connection)
        {
            return CurrentUser2.CanConnectTo(connection);
        }
        public bool SetConnectionState(Connection connection, bool state)
        {
            return CurrentUser2.SetConnectionState(connection, state);
        }
        public bool IsConnectionShared(Connection connection)
        {
            return CurrentUser2.IsConnectionShared(connection);
        }
        public bool IsConnectionReadable(Connection connection)
        {
            return CurrentUser2.IsConnectionReadable(connection);
        }
        public bool IsUserActive(UserEntity user)
        {
            return CurrentUser2.IsUserActive(user);
        }
        public UserEntity GetCurrentUser()
        {
            return CurrentUser2.GetUserEntity();
        }
        public string GetConnectionPath(Connection connection)
        {
            return CurrentUser2.GetConnectionPath(connection);
        }
        public string GetConnectionOwner(Connection connection)
        {
            return CurrentUser2.GetConnectionOwner(connection);
        }
        public string BuildGroupPath(string groupId, GroupInfoEntity[] groups)
        {
            return CurrentUser2.GetSecurityGroupName(groupId, groups);
        }
        public string BuildGroupPath(Guid groupId, GroupInfoEntity[] groups)
        {
            return CurrentUser2.GetSecurityGroupName(groupId, groups);
        }
        public string JoinConnectionNames(Connection connection, string separator = ", ")
        {
            return CurrentUser2.JoinConnectionNames(connection, separator);
        }
        public Daldevel.RemoteDesktopManager.Business.TwoFactorInfo GetTwoFactorInfo(Guid userId)
        {
            return CurrentUser2.GetTwoFactorInfo(userId);
        }
        public Guid[] GetAccessibleIds(Guid userId)
        {
            return CurrentUser2.GetSecurityGroupIds(userId, true);
        }
        public DataTable GetUserDataTable()
        {
            return CurrentUser2.GetUserDataTable();
        }
        public string[] GetUserNames()
        {
            return CurrentUser2.GetUserNames();
        }
        public string GetConnectionDescription(Connection connection)
        {
            return CurrentUser2.GetConnectionDescription(connection);
        }

        public bool HasOfflineSession()
        {
            return CurrentUser2.HasOfflineSession();
        }
        public bool ValidateLoginTarget(string target, bool option, IEnumerable<string> items)
        {
            return CurrentUser2.ValidateLoginTarget(target, option, items);
        }
        public bool VerifyUserPassword(UserEntity user, string password)
        {
            return CurrentUser2.VerifyUserPassword(user, password);
        }
        public bool VerifyTwoFactorCode(string code, TwoFactorInfo twoFactorInfo)
        {
            return CurrentUser2.VerifyTwoFactorCode(code, twoFactorInfo);
        }
        public void UpdateOfflineState(string value, bool enabled)
        {
            CurrentUser2.UpdateOfflineState(value, enabled);
        }
        public ServerUserType[] GetServerUserTypes()
        {
            return CurrentUser2.GetServerUserTypes();
        }
        public SaveDataRowResult SaveUserRows(string[] rows)
        {
            return CurrentUser2.SaveUserRows(rows);
        }
        public bool CanUserLogin(UserEntity user)
        {
            return CurrentUser2.CanUserLogin(user);
        }
        public bool CheckUserAccess(UserEntity user, UserHasAccessMode mode)
        {
            return CurrentUser2.UserHasAccess(user, mode);
        }
        public bool TryUpdateUser(string userName, bool firstOption, bool secondOption)
        {
            return CurrentUser2.TryUpdateUser(userName, firstOption, secondOption);
        }
    }

    public sealed class ConnectionActionProxy : IConnectionAction, IConnectionType
    {
        public ConnectionActionProxy()
        {
        }

        public string LocalizedTitle  { get { return StringTable.DecodeString(951344); } }

        public void ExecuteOnConnection(Connection connection)
        {
            ConnectionPrivateKeyHelper.MigratePrivateKey(connection);
        }
    }
}
