/*
 * Exposes user, group, role, repository, subscription and two-factor management for a
 * server-backed connection by forwarding each call to the client of the parent connection data
 * source. The calls mostly turn the server's SaveResult into a bool or a SaveDataRowResult.
 * Capability properties either return a fixed true, test the server version or ServerInfo flags,
 * or look at the logged-in user held in LoginInfo. The instance keeps three pieces of state across
 * calls: server user types cached for five seconds, two-factor info cached per user until cleared,
 * and a flag that stops version queries after the first failure. Offline access is granted by
 * hashing a password, or the Windows SID, and comparing it with the stored SecurityInfo,
 * optionally prompting the user up to three times.
 */
#pragma warning disable

namespace App
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Security.Principal;
    using global::Daldevel.RemoteDesktopManager;
    using global::Daldevel.RemoteDesktopManager.Business;
    using global::Daldevel.RemoteDesktopManager.Business.DataSources;
    using global::Daldevel.RemoteDesktopManager.Business.Entities;
    using global::Daldevel.Utils;

    /// <summary>
    /// Every member reaches the server through ConnectionDataSource, so an instance is only useful
    /// when its Parent is an RDMSConnectionDataSource.
    /// </summary>
    public sealed class RdmsClientDataSource : RepositoryBase
    {
        /// <summary>
        /// Last array returned by the server's GetServerUserTypes. It stays null until the first
        /// fetch and is reused only while serverUserTypesTimestamp is less than 5000 ms old.
        /// </summary>
        private ServerUserType[] cachedServerUserTypes;
        /// <summary>
        /// UTC time of the last server fetch of user types, written right after
        /// cachedServerUserTypes is replaced.
        /// </summary>
        private DateTime serverUserTypesTimestamp;
        /// <summary>
        /// Keyed by the user Guid's string form, compared case-insensitively. Entries are added
        /// only after a fetch that does not throw, even if that fetch returns null. They never
        /// expire; only ClearTwoFactorCache removes them.
        /// </summary>
        private readonly Dictionary<string, TwoFactorInfo> twoFactorCache = new Dictionary<string, TwoFactorInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Starts true and is set to false by the first exception from the client's
        /// GetServerVersion. Nothing in this class sets it back, so later calls use the base
        /// implementation.
        /// </summary>
        private bool serverVersionAvailable = true;

        /// <summary>
        /// The `as` cast yields null when Parent is another type. Members that test for null return
        /// a fallback value; the rest assume a connection parent.
        /// </summary>
        protected RDMSConnectionDataSource ConnectionDataSource => Parent as RDMSConnectionDataSource;

        public override string ServerScheme
        {
            get
            {
                try
                {
                    return new System.Uri(this.ConnectionDataSource.Server).Scheme.ToUpper();
                }
                catch
                {
                }
                return string.Empty;
            }
        }

        public override string LoggedUserName
        {
            get
            {
                return this.ConnectionDataSource.LoggedUserName;
            }
        }

        /// <summary>
        /// False when there is no connection parent or no ServerInfo; otherwise true only for a
        /// non-empty DomainName.
        /// </summary>
        public override bool HasDomainName
        {
            get
            {
                if (ConnectionDataSource != null)
                {
                    if (ConnectionDataSource.ServerInfo != null)
                    {
                        return !string.IsNullOrEmpty(ConnectionDataSource.ServerInfo.DomainName);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when the server lists either DaldevelAuthUser or DaldevelUser among its user types.
        /// GetServerUserTypes caches its result, so repeated reads cost at most one server call per
        /// five seconds.
        /// </summary>
        public override bool HasUserAdministration
        {
            get
            {
                var serverUserTypes = GetServerUserTypes();
                if (!serverUserTypes.Contains(ServerUserType.DaldevelAuthUser))
                {
                    return serverUserTypes.Contains(ServerUserType.DaldevelUser);
                }

                return true;
            }
        }

        /// <summary>
        /// The checks run in order: restricted runtime, the change-password permission, then a
        /// logged user must exist.
        /// </summary>
        public override bool CanChangePassword
        {
            get
            {
                if (AppRuntime.IsRestricted)
                {
                    return false;
                }
                if (!CurrentUser2.IsChangePasswordAllowed)
                {
                    return false;
                }
                UserEntity loggedUser = GetCurrentUser();
                if (loggedUser == null)
                {
                    return false;
                }
                // For DaldevelAuthUser accounts, one user name held in the string table is
                // refused, compared in lower case; every other such account may change its
                // password.
                if (loggedUser.UserSecurity.ServerUserType == ServerUserType.DaldevelAuthUser)
                {
                    return loggedUser.UserSecurity.Name.ToLower() != StringTable.DecodeString(837417);
                }
                return true;
            }
        }

        /// <summary>
        /// This and the other constant-true capability properties below do not depend on the user
        /// or the server.
        /// </summary>
        public override bool CanAddUser
        {
            get
            {
                return true;
            }
        }

        public override bool CanEditUser
        {
            get
            {
                return true;
            }
        }

        public override bool CanDeleteUser
        {
            get
            {
                return true;
            }
        }

        public override bool CanAddGroup
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Same test as IsRepositoryOwner: false in restricted mode or with no logged user, else
        /// the account's IsOwner flag.
        /// </summary>
        public override bool IsCurrentUserOwner
        {
            get
            {
                if (AppRuntime.IsRestricted)
                {
                    return false;
                }
                UserEntity loggedUser = GetCurrentUser();
                if (loggedUser == null)
                {
                    return false;
                }
                return loggedUser.UserAccount.IsOwner;
            }
        }

        public override bool CanEditGroup
        {
            get
            {
                return true;
            }
        }

        public override bool CanDeleteGroup
        {
            get
            {
                return true;
            }
        }

        public override bool CanAddRole
        {
            get
            {
                return true;
            }
        }

        public override bool CanEditRole
        {
            get
            {
                return true;
            }
        }

        public override bool CanDeleteRole
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Compares the server version with a minimum taken from the string table. HasAuditFeature
        /// uses the same kind of check with its own entry.
        /// </summary>
        public override bool HasLicenseFeature
        {
            get
            {
                return ConnectionDataSource.IsServerVersionAtLeast(StringTable.DecodeString(850983), true);
            }
        }

        public override bool LoginEmailEnabled
        {
            get
            {
                return ConnectionDataSource.ServerInfo.LoginEmailEnabled;
            }
        }

        public override bool CanManageRepositories
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// In restricted mode this reports true even when LoginInfo is null; otherwise it requires
        /// LoginInfo.
        /// </summary>
        public override bool HasLoginInfo
        {
            get
            {
                if (!AppRuntime.IsRestricted)
                {
                    return ConnectionDataSource.LoginInfo != null;
                }
                return true;
            }
        }

        /// <summary>
        /// Uses the same string table entry as IsUserLicenseFeatureEnabled, so both switch on at
        /// the same server version.
        /// </summary>
        public override bool IsRoleAssignmentEnabled
        {
            get
            {
                return ConnectionDataSource.IsServerVersionAtLeast(StringTable.DecodeString(853072), true);
            }
        }

        public override bool CanManageSecurityGroups
        {
            get
            {
                return true;
            }
        }

        public override bool IsUserLicenseFeatureEnabled
        {
            get
            {
                return ConnectionDataSource.IsServerVersionAtLeast(StringTable.DecodeString(853072), true);
            }
        }

        public override bool CanViewSubscriptions
        {
            get
            {
                return true;
            }
        }

        public override bool CanEditSubscriptions
        {
            get
            {
                return true;
            }
        }

        public override bool IsRepositoryOwner
        {
            get
            {
                if (AppRuntime.IsRestricted)
                {
                    return false;
                }
                UserEntity loggedUser = GetCurrentUser();
                if (loggedUser == null)
                {
                    return false;
                }
                return loggedUser.UserAccount.IsOwner;
            }
        }

        public override bool HasAuditFeature
        {
            get
            {
                return ConnectionDataSource.IsServerVersionAtLeast(StringTable.DecodeString(853087), true);
            }
        }

        public override bool CanManageCredentials
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Constant true, so the IsTwoFactorEnabled guards in GetTwoFactorInfo and
        /// SaveTwoFactorInfo never stop a call here.
        /// </summary>
        public override bool IsTwoFactorEnabled
        {
            get
            {
                return true;
            }
        }

        public override bool CanSendNotifications
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Follows IsOfflineAllowed, which is fixed to true below.
        /// </summary>
        public override bool IsLocalAccountAllowed
        {
            get
            {
                return IsOfflineAllowed;
            }
        }

        public override bool CanUseOfflineMode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads ServerInfo directly, with no null check on the connection or the server info.
        /// </summary>
        public override bool SupportsUserLicenceTypeMode
        {
            get
            {
                return this.ConnectionDataSource.ServerInfo.SupportsUserLicenceTypeMode;
            }
        }

        public override bool CanExportData
        {
            get
            {
                return true;
            }
        }

        public override bool CanImportData
        {
            get
            {
                return true;
            }
        }

        public override bool IsOfflineAllowed
        {
            get
            {
                return true;
            }
        }

        public override bool CanManageSessions
        {
            get
            {
                return true;
            }
        }

        public override bool CanUseProxy
        {
            get
            {
                return true;
            }
        }

        public override bool CanUseGateway
        {
            get
            {
                return true;
            }
        }

        public override bool CanUseVault
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Null or empty names fail. A name containing the separator held in the string table is
        /// rejected, with an error dialog, only when domains are not allowed and validateDomain is
        /// true. Every other non-empty name passes; no further format check is made.
        /// </summary>
        public static bool ValidateUserNameFormat(string userName, bool isDomainAllowed, bool validateDomain)
        {
            if (String.IsNullOrEmpty(userName))
            {
                return false;
            }
            if (!isDomainAllowed && userName.Contains(StringTable.DecodeString(13455)) && validateDomain)
            {
                Diagnostics2.Dialogs.LogError(Messages.TheUserNameIsInvalidUseTheWindowsAuthentication, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets a user's password on the server by id. In restricted mode it returns false without
        /// calling the server.
        /// </summary>
        public bool SavePassword(Guid userId, string newPassword)
        {
            if (AppRuntime.IsRestricted)
            {
                return false;
            }
            var result = ConnectionDataSource.Client.SavePassword(userId, newPassword).Result == SaveResult.Ok;
            // After a successful save, updates the parent connection's cached password. The stored
            // Password is updated only when the connection does not prompt for a password.
            if (result)
            {
                // The loop only confirms that the parent is registered in DataSourceManager; the
                // update is applied to Parent itself.
                foreach (var sourceInformation in DataSourceManager.DataSources)
                {
                    if (sourceInformation.ID == Parent.ID)
                    {
                        if (Parent is RDMSConnectionDataSource ds)
                        {
                            ds.SetCachePassword(newPassword);
                            if (!ds.PromptForPassword)
                            {
                                ds.Password = newPassword;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Changes the logged user's own password. The user parameter is not used, and errorMessage
        /// is always null.
        /// </summary>
        public override bool SavePassword(UserEntity user, SecureString oldPassword, SecureString newPassword, out string errorMessage)
        {
            errorMessage = null;
            if (AppRuntime.IsRestricted)
            {
                return false;
            }
            // The old password must match the connection's cached password. When it does not,
            // false is returned without contacting the server.
            if (ConnectionDataSource == null || !ConnectionDataSource.IsCachePasswordEqual(oldPassword))
            {
                return false;
            }

            // Both SecureStrings are turned into plain strings for the client call.
            var result = ConnectionDataSource.Client.SavePassword(StringUtils.FromSecureString(oldPassword),
                StringUtils.FromSecureString(newPassword)).Result == SaveResult.Ok;
            if (result)
            {
                foreach (var sourceInformation in DataSourceManager.DataSources)
                {
                    if (sourceInformation.ID == Parent.ID)
                    {
                        if (Parent is RDMSConnectionDataSource ds)
                        {
                            ds.SetCachePassword(StringUtils.FromSecureString(newPassword));
                            if (!ds.PromptForPassword)
                            {
                                ds.Password = StringUtils.FromSecureString(newPassword);
                                if (!ds.PromptForPassword)
                                {
                                    ds.Password = StringUtils.FromSecureString(newPassword);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Each of these delete and assign calls returns true only when the server's result is
        /// SaveResult.Ok.
        /// </summary>
        public override bool DeleteRepository(Guid repositoryId)
        {
            return ConnectionDataSource.Client.DeleteRepository(repositoryId).Result == SaveResult.Ok;
        }

        public override bool RemoveRoleById(int id)
        {
            return ConnectionDataSource.Client.RemoveRoleById(id).Result == SaveResult.Ok;
        }

        public override bool AssignRole(Guid principalId, Guid? roleId)
        {
            return ConnectionDataSource.Client.AssignRole(principalId, roleId).Result == SaveResult.Ok;
        }

        public override bool DeleteRole(RoleEntity role)
        {
            return ConnectionDataSource.Client.DeleteRoleById(role.UserAccount.ID).Result == SaveResult.Ok;
        }

        public override bool DeleteUser(UserEntity user)
        {
            return ConnectionDataSource.Client.DeleteUserById(user.UserSecurity.ID).Result == SaveResult.Ok;
        }
        public override bool DeleteGroupById(int id)
        {
            return ConnectionDataSource.Client.DeleteGroupById(id).Result == SaveResult.Ok;
        }

        /// <summary>
        /// After one failure this instance stops asking the server and returns the base version
        /// from then on, so a server without the call costs a single exception.
        /// </summary>
        public override string GetServerVersion()
        {
            if (!this.serverVersionAvailable)
            {
                return base.GetServerVersion();
            }
            try
            {
                return ConnectionDataSource.Client.GetServerVersion();
            }
            catch
            {
                serverVersionAvailable = false;
            }
            return base.GetServerVersion();
        }

        public override GroupInfoHistoryEntity[] GetGroupHistory(Guid groupId)
        {
            return ConnectionDataSource.Client.GetGroupHistory(groupId);
        }

        public override string GetRepositoryNameById(int id)
        {
            return ConnectionDataSource.Client.GetRepositoryNameById(id);
        }

        public override GroupInfoEntity[] GetGroupsByParent(Guid parentId)
        {
            return ConnectionDataSource.Client.GetGroupsByParentId(parentId);
        }

        public override GroupInfoEntity[] GetAllGroups()
        {
            return ConnectionDataSource.Client.GetAllGroups();
        }

        public override string GetServerName()
        {
            return ConnectionDataSource.Client.GetServerName();
        }

        public override string GetServerIdentifier()
        {
            return ConnectionDataSource.Client.GetServerIdentifier();
        }

        /// <summary>
        /// Databases below version 318 are handled as returning no default repository, which is
        /// appended on request. From 318 on, the server's list is filtered to drop the default
        /// unless includeDefault is set.
        /// </summary>
        public override RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            var repositoryEntities = ConnectionDataSource.Client.GetRepositories();
            if (ConnectionDataSource.ServerInfo.DatabaseVersion < 318)
            {
                if (!includeDefault)
                {
                    return repositoryEntities;
                }
                // Example: DatabaseVersion 317 with includeDefault true gives the server's
                // repositories plus one entry with DefaultRepositoryId, the default label and
                // DateTime.MinValue for both dates.
                List<RepositoryEntity> loreposit = repositoryEntities.ToList();
                loreposit.Add(new RepositoryEntity { ID = AuditConstants.DefaultRepositoryId, Name = LabelSource.lblDefault, CreationDate = DateTime.MinValue, ModifiedDate = DateTime.MinValue, ModifiedLoggedUserName = $"{StringTable.DecodeString(53304)}", ModifiedUserName = $"{StringTable.DecodeString(53304)}" });
                return loreposit.ToArray();
            }
            if (!includeDefault)
            {
                return repositoryEntities.Where(x => x.ID != AuditConstants.DefaultRepositoryId).ToArray();
            }
            return repositoryEntities;
        }

        /// <summary>
        /// A string that is not a GUID returns null without a server call.
        /// </summary>
        public override RepositoryEntity GetRepositoryByGuid(string repositoryId)
        {
            if (!repositoryId.IsGuid())
            {
                return null;
            }
            return ConnectionDataSource.Client.GetRepositoryByGuid(new Guid(repositoryId));
        }

        public override string GetRepositoryName(Guid repositoryId)
        {
            return ConnectionDataSource.Client.GetRepositoryName(repositoryId);
        }

        public override RepositoryAssignmentEntity[] GetRepositoryAssignments(Guid principalId, RoleEntity[] roles)
        {
            return ConnectionDataSource.Client.GetRepositoryAssignments(principalId);
        }

        public override RepositoryAssignmentEntity[] GetRepositoryUserAssignments(Guid principalId, UserEntity[] users)
        {
            return ConnectionDataSource.Client.GetRepositoryUserAssignments(principalId);
        }

        /// <summary>
        /// Role assignments come from the server when ServerInfo supports them; otherwise the base
        /// implementation builds them from the given users.
        /// </summary>
        public override RoleAssignment[] GetRoleAssignments(Guid ownerId, UserEntity[] users)
        {
            if (ConnectionDataSource.ServerInfo.SupportsRoleAssignment)
            {
                return ConnectionDataSource.Client.GetRoleAssignments(ownerId);
            }
            return base.GetRoleAssignments(ownerId, users);
        }

        public override RoleEntity[] GetRoles()
        {
            return ConnectionDataSource.Client.GetRoles();
        }

        /// <summary>
        /// Same pattern as GetRoleAssignments, keyed on SupportsSecurityGroupAssignment.
        /// </summary>
        public override SecurityGroupAssignment[] GetSecurityGroupAssignments(Guid securityGroupId, UserEntity[] users)
        {
            if (ConnectionDataSource.ServerInfo.SupportsSecurityGroupAssignment)
            {
                return ConnectionDataSource.Client.GetSecurityGroupAssignments(securityGroupId);
            }
            return base.GetSecurityGroupAssignments(securityGroupId, users);
        }

        public override SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            return ConnectionDataSource.Client.GetSubscriptions(userId);
        }

        /// <summary>
        /// A cache hit returns the stored value, which may be null.
        /// </summary>
        public override TwoFactorInfo GetTwoFactorInfo(Guid userId)
        {
            if (!this.IsTwoFactorEnabled)
            {
                return null;
            }

            var key = userId.ToString();
            if (!this.twoFactorCache.ContainsKey(key))
            {
                TwoFactorInfo result;
                try
                {
                    // An exception returns null without caching, so the next call for this user
                    // asks the server again. A successful fetch is cached even when it is null.
                    result = ConnectionDataSource.Client.GetTwoFactorInfo(userId.ToString());
                    this.twoFactorCache.Add(key, result);
                }
                catch
                {
                    return null;
                }

                return result;
            }

            return this.twoFactorCache[key];
        }

        /// <summary>
        /// Returns null with no connection or no login info, and null when the client reports an
        /// expired session while LoginInfo is absent.
        /// </summary>
        public override UserEntity GetCurrentUser()
        {
            if (ConnectionDataSource == null)
            {
                return null;
            }
            if (ConnectionDataSource.LoginInfo == null)
            {
                if (ConnectionDataSource.Client.IsSessionExpired())
                {
                    return null;
                }
            }

            // LoginInfo is read again after the session query; if it is still null, there is no
            // current user.
            if (ConnectionDataSource.LoginInfo == null)
            {
                return null;
            }

            if (ConnectionDataSource.LoginInfo.User != null)
            {
                // Callers receive a clone, not the instance held in LoginInfo.
                return (UserEntity)ConnectionDataSource.LoginInfo.User.Clone();
            }

            return null;
        }

        public override UserEntity GetUserById(Guid userId)
        {
            return ConnectionDataSource.Client.GetUserById(userId);
        }

        /// <summary>
        /// Counts by enumerating the user list items, so it costs a full list fetch. A null list
        /// counts as 0.
        /// </summary>
        public override int GetUserCount()
        {
            var result = this.GetUserListItems();
            if (result == null)
            {
                return 0;
            }
            return result.Count();
        }

        public override Guid[] GetUserGroupIds(Guid userId)
        {
            return ConnectionDataSource.Client.GetUserGroupIds(userId);
        }

        public override UserInfoHistoryEntity[] GetUserHistory(Guid userId)
        {
            return ConnectionDataSource.Client.GetUserHistory(userId);
        }

        public override string GetUserLoginName(int id)
        {
            return ConnectionDataSource.Client.GetUserLoginName(id);
        }

        /// <summary>
        /// Falls back to Registered when there is no connection or no login info.
        /// </summary>
        public override UserLicenceTypeMode GetUserLicenceTypeMode()
        {
            if (this.ConnectionDataSource == null)
            {
                return UserLicenceTypeMode.Registered;
            }

            if (this.ConnectionDataSource.LoginInfo == null)
            {
                return UserLicenceTypeMode.Registered;
            }

            return this.ConnectionDataSource.LoginInfo.UserLicenseType;
        }

        public override UserEntity[] GetAllUsers()
        {
            return ConnectionDataSource.Client.GetAllUsers();
        }

        /// <summary>
        /// Uses the server's list endpoint only when ServerInfo reports SupportsUserListItem;
        /// otherwise the base implementation builds the list.
        /// </summary>
        public override IEnumerable<IUserSummary> GetUserListItems()
        {
            if (!ConnectionDataSource.ServerInfo.SupportsUserListItem)
            {
                return base.GetUserListItems();
            }
            else
            {
                return ConnectionDataSource.Client.GetUserListItems();
            }
        }

        public override string[] GetUserNames()
        {
            return ConnectionDataSource.Client.GetUserNames();
        }

        public override Guid[] GetUserIds()
        {
            return ConnectionDataSource.Client.GetUserIds();
        }

        public override bool HasUserAccess(Guid repositoryId)
        {
            return this.ConnectionDataSource.Client.HasUserAccess(repositoryId);
        }

        /// <summary>
        /// The only way to drop two-factor entries; afterwards GetTwoFactorInfo fetches from the
        /// server again for each user.
        /// </summary>
        public void ClearTwoFactorCache()
        {
            this.twoFactorCache.Clear();
        }

        public override bool ChangeUserPassword(UserEntity user, string newPassword)
        {
            return this.ConnectionDataSource.Client.ChangeUserPassword(user, newPassword);
        }

        public override void CacheServerElement(ServerCacheElement element)
        {
            ConnectionDataSource.Client.CacheServerElement(element);
        }

        public override SaveDataRowResult SaveGroup(GroupInfoEntity group)
        {
            // Existence is checked before the server call, so it reflects the state before saving
            // and decides Updated versus Created.
            var exist = GroupInfoHelper.Exists(group);
            if (ConnectionDataSource.Client.SaveGroup(group.Name, group).Result == SaveResult.Ok)
            {
                if (exist)
                {
                    return SaveDataRowResult.Updated;
                }
                return SaveDataRowResult.Created;
            }
            return SaveDataRowResult.Error;
        }

        /// <summary>
        /// Needs a current user id. The client call's return is not inspected, so true means only
        /// that the request was sent.
        /// </summary>
        public override bool SendLoginEmail(string email)
        {
            if (CurrentUser2.UserInfoID == null)
            {
                return false;
            }
            ConnectionDataSource.Client.SendLoginEmail(email);
            return true;
        }

        public override SaveDataRowResult SaveRepository(RepositoryEntity repository)
        {
            // A name that RepositoryNameExists reports among the current user's repositories,
            // checked with this repository's id, is rejected with an error dialog before any
            // server call.
            if (ConnectionIdentity.RepositoryNameExists(repository.Name, repository.ID.ToString(), CurrentUser2.Repositories))
            {
                Diagnostics2.Dialogs.LogError(Messages.TheRepositoryAlreadyExists, false);
                return SaveDataRowResult.Error;
            }

            // Existence is taken from the user's repository list before saving, to choose Created
            // or Updated.
            var exists = ConnectionIdentity.RepositoryExists(repository.ID.ToString(), CurrentUser2.Repositories);
            if (ConnectionDataSource.Client.SaveRepository(repository).Result != SaveResult.Ok)
            {
                return SaveDataRowResult.Error;
            }
            if (!exists)
            {
                return SaveDataRowResult.Created;
            }
            return SaveDataRowResult.Updated;
        }

        public override SaveDataRowResult SaveRole(RoleEntity role, Guid[] groupIds, SaveRoleElement saveElement)
        {
            bool exist = RoleHelper.Exists(role);
            // When groupIds is null, role.Groups is left as it is; otherwise it is replaced with
            // the ids as strings.
            if (groupIds != null)
            {
                role.Groups = groupIds.Select(x => x.ToString()).ToArray();
            }

            var result = ConnectionDataSource.Client.SaveRole(role, saveElement);
            if (result.Result != SaveResult.Ok)
            {
                return SaveDataRowResult.Error;
            }

            // When the server reports whether the role already existed, that answer overrides the
            // local RoleHelper check.
            if (result.Exists != null)
            {
                exist = result.Exists.GetValueOrDefault();
            }

            if (!exist)
            {
                return SaveDataRowResult.Created;
            }
            return SaveDataRowResult.Updated;
        }

        public override SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
        {
            return ConnectionDataSource.Client.SaveSubscriptions(subscriptions);
        }

        /// <summary>
        /// Returns false without a server call when the connection is offline. The local two-factor
        /// cache is not updated here.
        /// </summary>
        public override bool SaveTwoFactorInfo(string userKey, TwoFactorInfo twoFactorInfo)
        {
            if (!this.IsTwoFactorEnabled)
            {
                return false;
            }

            if (ConnectionDataSource.IsOffline)
            {
                return false;
            }

            if (ConnectionDataSource.Client.SaveTwoFactorInfo(userKey, twoFactorInfo).Result == SaveResult.Ok)
            {
                return true;
            }

            return false;
        }

        public override SaveDataRowResult SaveUser(UserEntity user, bool isExisting, string password, RepositoryBase.SaveUserOptions options, Guid[] groupIds, SaveUserElement saveElement)
        {
            // A null groupIds becomes an empty array, so user.Groups is always replaced; null
            // therefore clears the user's groups.
            if (groupIds == null)
            {
                groupIds = new Guid[0];
            }
            user.Groups = groupIds.Select(x => x.ToString()).ToArray();
            BaseResultEntity result;
            // Existing users go through SaveUser with saveElement. New users go through
            // CreateUser, which is the only path that sends the password.
            if (isExisting)
            {
                result = ConnectionDataSource.Client.SaveUser(user, saveElement);
            }
            else
            {
                result = ConnectionDataSource.Client.CreateUser(user, password);
            }
            if (result.Result == SaveResult.Ok)
            {
                if (isExisting)
                {
                    return SaveDataRowResult.Updated;
                }
                return SaveDataRowResult.Created;
            }

            if (result.Result == SaveResult.DuplicateEmail)
            {
                Diagnostics2.Dialogs.LogError(Messages.UnableToSaveUserDuplicateLoginEmail, false);
                return SaveDataRowResult.Updated;
            }

            // The result entity is converted to a string to fill in the error message.
            Diagnostics2.Dialogs.LogError(Messages.UnableToSaveTheUser, (string)result, false);
            return SaveDataRowResult.Error;
        }

        public override void SaveCustomSecuritySettings()
        {
            // Sends the current user's custom security settings value to the server.
            ConnectionDataSource.Client.SaveCustomSecuritySettings(((ICustomSecurity)CurrentUser2.CustomSecurity).UserSettingsValue);
        }

        /// <summary>
        /// Changes only the in-memory logged user's ConnectionOverrides, with no server call. It
        /// does nothing when the connection, LoginInfo or its User is missing.
        /// </summary>
        public override void SetConnectionOverrides(string connectionOverrides)
        {
            if (ConnectionDataSource == null)
            {
                return;
            }
            if (ConnectionDataSource.LoginInfo == null)
            {
                return;
            }
            if (ConnectionDataSource.LoginInfo.User != null)
            {
                ConnectionDataSource.LoginInfo.User.UserAccount.ConnectionOverrides = connectionOverrides;
            }
        }

        public override void SetUserSetting(string settingName, bool value)
        {
            ConnectionDataSource.Client.SetUserSetting(settingName, value);
        }

        /// <summary>
        /// Example: fetched at t=0, a call at 3 s returns the cache and a call at 6 s fetches
        /// again. A null reply from the server is refetched on every call.
        /// </summary>
        public override ServerUserType[] GetServerUserTypes()
        {
            if (this.cachedServerUserTypes != null)
            {
                if ((DateTime.UtcNow - this.serverUserTypesTimestamp).TotalMilliseconds < 5000)
                {
                    return this.cachedServerUserTypes;
                }
            }
            this.cachedServerUserTypes = ConnectionDataSource.Client.GetServerUserTypes();
            this.serverUserTypesTimestamp = DateTime.UtcNow;
            return this.cachedServerUserTypes;
        }

        /// <summary>
        /// A successful bulk delete is reported as Updated; any other result is Error.
        /// </summary>
        public override SaveDataRowResult DeleteUsers(string[] users)
        {
            if (ConnectionDataSource.Client.DeleteUsers(users).Result == SaveResult.Ok)
            {
                return SaveDataRowResult.Updated;
            }

            return SaveDataRowResult.Error;
        }

        /// <summary>
        /// Converts the sequence to an array and sends it to the server.
        /// </summary>
        public override void SaveRepositoryAssignments(Guid principalId, IEnumerable<RepositoryAssignmentEntity> assignments, RoleEntity[] roles)
        {
            ConnectionDataSource.Client.SaveRepositoryAssignments(principalId, assignments.ToArray());
        }

        public override void SaveRepositoryUserAssignments(Guid principalId, IEnumerable<RepositoryAssignmentEntity> assignments, UserEntity[] users)
        {
            ConnectionDataSource.Client.SaveRepositoryUserAssignments(principalId, assignments.ToArray());
        }

        /// <summary>
        /// Server-side save when ServerInfo supports role assignments; otherwise the base
        /// implementation handles them with the users.
        /// </summary>
        public override void SaveRoleAssignments(Guid ownerId, RoleAssignment[] assignments, UserEntity[] users)
        {
            if (ConnectionDataSource.ServerInfo.SupportsRoleAssignment)
            {
                ConnectionDataSource.Client.SaveRoleAssignments(ownerId, assignments);
            }
            else
            {
                base.SaveRoleAssignments(ownerId, assignments, users);
            }
        }

        /// <summary>
        /// Same choice as SaveRoleAssignments, keyed on SupportsSecurityGroupAssignment.
        /// </summary>
        public override void SaveSecurityGroupAssignments(Guid securityGroupId, IEnumerable<SecurityGroupAssignment> assignments, UserEntity[] users)
        {
            if (ConnectionDataSource.ServerInfo.SupportsSecurityGroupAssignment)
            {
                ConnectionDataSource.Client.SaveSecurityGroupAssignments(securityGroupId, assignments.ToArray());
            }
            else
            {
                base.SaveSecurityGroupAssignments(securityGroupId, assignments, users);
            }
        }

        /// <summary>
        /// Any exception from the client counts as an invalid user.
        /// </summary>
        public override bool ValidateUser(UserEntity user)
        {
            try
            {
                return ConnectionDataSource.Client.ValidateUser(user).Result == SaveResult.Ok;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// DontPrompt always grants access. AlwaysPrompt grants access under Windows authentication
        /// and otherwise asks for credentials. Any other setting checks the connection's stored
        /// password and user name against securityInfo.
        /// </summary>
        public override bool CheckOfflineAccess(SecurityInfo securityInfo)
        {
            switch (ConnectionService2.Settings.PromptForOfflinePassword)
            {
                case PromptForOfflinePassword.DontPrompt:
                    return true;

                case PromptForOfflinePassword.AlwaysPrompt:
                    if (ConnectionDataSource.UseWindowsAuthentication)
                    {
                        return true;
                    }
                    return PromptOfflineCredentials(securityInfo);
            }

            return CheckOfflineAccess(securityInfo, ConnectionDataSource.Password, ConnectionDataSource.UserName);
        }

        /// <summary>
        /// Delegates to the static format check, so both entry points apply the same rules.
        /// </summary>
        public override bool ValidateUserName(string userName,
            bool isDomainAllowed, bool validateDomain)
        {
            return ValidateUserNameFormat(userName, isDomainAllowed, validateDomain);
        }

        /// <summary>
        /// Under Windows authentication with a known SID, the current identity's name replaces
        /// login and its SID string replaces password before hashing. Without a SID, the given
        /// values are kept.
        /// </summary>
        private bool CheckOfflineAccess(SecurityInfo securityInfo, string password, string login)
        {
            if (ConnectionDataSource.UseWindowsAuthentication)
            {
                var identity = WindowsIdentity.GetCurrent();
                if (identity.User != null)
                {
                    login = identity.Name;
                    password = identity.User.Value;
                }
            }

            var hash = StringCipher.ComputeHash(password);

            // The hash must equal OfflineHash before the user name is compared. The name must then
            // match OfflineUser exactly, case included.
            if (securityInfo.OfflineHash != hash)
            {
                return false;
            }

            return securityInfo.OfflineUser == login;
        }

        /// <summary>
        /// A null securityInfo fails at once. Otherwise the user gets up to three tries, each
        /// prefilled with OfflineUser. Cancelling ends the loop with false, and three wrong tries
        /// also return false.
        /// </summary>
        private bool PromptOfflineCredentials(SecurityInfo securityInfo)
        {
            if (securityInfo == null)
            {
                return false;
            }

            for (int i = 0; i < 3; i++)
            {
                var result = Diagnostics2.Dialogs.PromptForCredentials(securityInfo.OfflineUser, string.Empty, false, true, false);
                if (result.Canceled)
                {
                    return false;
                }

                if (CheckOfflineAccess(securityInfo, result.Password, result.UserName))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
