/*
 * Acts as a user and security repository backed by a remote RDMO client. Most operations read the
 * owning data source (Parent cast to RDMOConnectionDataSource) for login state, user info and the
 * client. Group, user, password, security-provider and settings calls go to that client, and its
 * SaveResult.OK replies become booleans or SaveDataRowResult values. Capability properties mostly
 * return fixed values, while ownership, security management and private vault answers depend on
 * LoginInfo being present. The connection overrides hash falls back to the base implementation
 * once the client throws, and that choice sticks for the instance's lifetime.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.Utils;
using System;
using System.Linq;
using System.Security;
using System.Xml.Serialization;

namespace App
{
    public sealed class RdmoConnectionSource : RepositoryBase
    {
        /// <summary>
        /// Backing field for DataSourceAllowSharing and AllowsSharing; it starts false and changes
        /// only through that setter.
        /// </summary>
        private bool allowSharing;
        /// <summary>
        /// Starts true; GetConnectionOverridesHash clears it the first time the client call throws,
        /// after which every call goes straight to the base implementation without contacting the
        /// client. Nothing sets it back to true.
        /// </summary>
        private bool isConnectionOverridesHashSupported = true;

        public RdmoConnectionSource()
        {
        }

        public override string LocalizedName
        {
            get
            {
                return StringTable.DecodeString(33018);
            }
        }

        public override string CurrentUserName
        {
            get
            {
                return this.RdmoDataSource.UserName;
            }
        }

        /// <summary>
        /// XmlIgnore keeps this flag out of XML serialization, so a deserialized instance starts
        /// with false until something sets it.
        /// </summary>
        [XmlIgnore]
        public bool DataSourceAllowSharing
        {
            get
            {
                return this.allowSharing;
            }
            set
            {
                this.allowSharing = value;
            }
        }

        public override bool IsEditable
        {
            get
            {
                // Restricted runtime mode makes the repository read-only here; ChangeUserPassword
                // and HasPrivateVaultFile check the same flag.
                if (AppRuntime.IsRestricted)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public override bool SupportsGroups
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUserSecurity
        {
            get
            {
                return true;
            }
        }

        public override bool IsCurrentUserOwner
        {
            get
            {
                // A missing LoginInfo counts as not being owner instead of throwing.
                if (this.RdmoDataSource.LoginInfo == null)
                {
                    return false;
                }

                return this.RdmoDataSource.LoginInfo.UserInfo.IsOwner;
            }
        }

        public override bool CanCreateGroups
        {
            get
            {
                return true;
            }
        }

        public override bool IsUserLimitReached
        {
            get
            {
                // Asks the client each time the property is read; nothing is cached.
                return this.RdmoDataSource.Client.IsMaximumUserReached();
            }
        }

        public override bool SupportsUserSettings
        {
            get
            {
                return true;
            }
        }

        public override bool HasPrivateVaultFile
        {
            get
            {
                // Only the File vault type can report a private vault file; OneDrive, GoogleDrive
                // and every other type yield false. File also needs an unrestricted runtime, a
                // login and a non-empty PrivateVaultFileName, so an empty name while logged in
                // still gives false.
                switch (this.Parent.PrivateVaultConnectionType)
                {
                    case PrivateVaultConnectionType.OneDrive:
                        return false;
                    case PrivateVaultConnectionType.GoogleDrive:
                        return false;
                    case PrivateVaultConnectionType.File:
                        if (!AppRuntime.IsRestricted)
                        {
                            if (this.RdmoDataSource.LoginInfo != null)
                            {
                                return !string.IsNullOrEmpty(this.RdmoDataSource.PrivateVaultFileName);
                            }
                        }

                        return false;
                    default:
                        return false;
                }
            }
        }

        public override bool AllowsSharing
        {
            get
            {
                return this.DataSourceAllowSharing;
            }
        }

        public override bool CanManageSecurity
        {
            get
            {
                if (this.RdmoDataSource.LoginInfo == null)
                {
                    return false;
                }

                return this.RdmoDataSource.LoginInfo.UserInfo.IsOwner;
            }
        }

        public override bool SupportsSecurityProviders
        {
            get
            {
                return true;
            }
        }

        public override bool IsOfflineOnly
        {
            get
            {
                return false;
            }
        }

        protected RDMOConnectionDataSource RdmoDataSource
        {
            get
            {
                // Uses as, so this is null when the parent is another data source type; RdmoClient
                // returns null in that case.
                return this.Parent as RDMOConnectionDataSource;
            }
        }

        protected IRDMOClient RdmoClient
        {
            get
            {
                if (this.RdmoDataSource == null)
                {
                    return null;
                }

                return this.RdmoDataSource.Client;
            }
        }

        public override bool ChangeUserPassword(UserEntity defaultCredentialEntity, SecureString newPassword, SecureString oldPassword, out string newEncryptionKey)
        {
            // The out value stays null on every path; this repository produces no new encryption
            // key.
            newEncryptionKey = null;

            if (AppRuntime.IsRestricted)
            {
                return false;
            }

            // Both SecureStrings are turned into plain strings for the client call, and only a
            // SaveResult.OK reply counts as success.
            var result = this.RdmoClient.ChangePassword(StringUtils.FromSecureString(newPassword), StringUtils.FromSecureString(oldPassword)).Result == SaveResult.OK;

            if (result)
            {
                // On success, the registered data source with this parent's ID triggers an update
                // of the parent's stored password, unless that data source prompts for the
                // password each time. The assignment goes to this.Parent, not to ds.
                foreach (DataSourceBase ds in DataSourceManager.DataSources)
                {
                    if (ds.ID == this.Parent.ID)
                    {
                        var rdmoDataSource = this.Parent as RDMOConnectionDataSource;

                        if (rdmoDataSource != null)
                        {
                            if (!rdmoDataSource.PromptForPassword)
                            {
                                rdmoDataSource.Password = StringUtils.FromSecureString(newPassword);
                            }
                        }
                    }
                }
            }

            return result;
        }

        public override bool ChangeSecurityProvider(ConnectionIdResolver securityProvider, SecurityProviderConfigurationBase configuration)
        {
            // A non-RDMO parent or a null configuration returns false before anything is loaded.
            var rdmoDataSource = this.Parent as RDMOConnectionDataSource;

            if (rdmoDataSource == null || configuration == null)
                return false;

            // Connections are read outside the try, so a failure here propagates to the caller
            // instead of being logged.
            var connections = this.RdmoDataSource.GetConnections();

            try
            {
                DataSourceSettings settings = rdmoDataSource.LoadSettings();

                // A missing settings object is replaced with a fresh one so the provider name and
                // configuration can still be stored.
                if (settings == null)
                    settings = new DataSourceSettings();

                // If this throws, the catch logs it and returns false before the settings are
                // changed or anything is sent.
                securityProvider.EnsureUserHasAccessOrThrow((ConnectionContext2)this.Parent, configuration);

                settings.SecurityProviderName = securityProvider.Name;
                settings.SecurityProviderSettings = configuration.Configuration;

                // Connections are converted with the new provider and sent together with the
                // settings in one client call; only OK counts as success.
                var ciEnt = RDMOConnectionDataSource.ToConnectionInfoEntities(this.Parent, connections, securityProvider);

                return rdmoDataSource.Client.ChangeSecurityProvider(ciEnt, RDMOConnectionDataSource.ToDataSourceSettingsEntity(settings)).Result == SaveResult.OK;
            }
            catch (Exception e)
            {
                // Every exception in the block is logged as text and reported as false.
                Diagnostics2.Dialogs.LogError(e.ToString(), false);
                return false;
            }
        }

        public override bool DeleteGroup(Guid groupInfoId)
        {
            return this.RdmoDataSource.Client.DeleteGroupInfo(groupInfoId).Result == SaveResult.OK;
        }

        public override bool DeleteUser(UserEntity userEntity)
        {
            // Users are deleted by the ID held in UserSecurity.
            return this.RdmoDataSource.Client.DeleteUserInfo(userEntity.UserSecurity.ID).Result == SaveResult.OK;
        }

        public override string GetConnectionOverridesHash()
        {
            if (!this.isConnectionOverridesHashSupported)
            {
                return base.GetConnectionOverridesHash();
            }

            try
            {
                // Any exception from the client, whatever its type, switches this instance to the
                // base hash for all later calls.
                return this.RdmoDataSource.Client.GetConnectionOverridesHash();
            }
            catch
            {
                this.isConnectionOverridesHashSupported = false;

                return base.GetConnectionOverridesHash();
            }
        }

        public override GroupInfoEntity[] GetGroupInfosByUser(Guid userInfoId)
        {
            return this.RdmoDataSource.Client.GetGroupInfosByUserInfoId(userInfoId);
        }

        public override GroupInfoEntity[] GetGroupInfos()
        {
            return this.RdmoDataSource.Client.GetGroupInfos();
        }

        public override string GetOnlineDriveId()
        {
            // Looks up the cached data source registered under this data source's ID. If it is
            // missing or not an online drive data source, the result is an empty string; otherwise
            // the drive id is that source's file content.
            var onlineDrive = ConnectionRegistry.FindCachedDataSource(this.RdmoDataSource.ID.ToString()) as DaldevelOnlineDriveConnectionDataSource;

            if (onlineDrive == null)
                return string.Empty;

            return onlineDrive.ReadFileContent();
        }

        public override UserEntity GetCurrentUser()
        {
            // Without LoginInfo this returns null if the client is null; otherwise the next check
            // returns null anyway, so both paths give null without a login.
            if (this.RdmoDataSource.LoginInfo == null)
            {
                if (this.RdmoDataSource.Client == null)
                {
                    return null;
                }
            }

            if (this.RdmoDataSource.LoginInfo == null || this.RdmoDataSource.LoginInfo.UserInfo == null)
                return null;

            UserInfoEntity user = this.RdmoDataSource.LoginInfo.UserInfo;

            // Builds a new UserEntity from the login's UserInfoEntity, copying permission and
            // access flags into UserSecurity and full name, owner and overrides into UserAccount;
            // the caller gets this new object, not LoginInfo itself.
            var newUser = UserEntity.Create();

            newUser.UserSecurity.ID = user.ID;
            newUser.UserSecurity.Name = user.Name;
            newUser.UserAccount.FullName = user.FullName;
            newUser.UserSecurity.CanAdd = user.CanAdd;
            newUser.UserSecurity.CanDelete = user.CanDelete;
            newUser.UserSecurity.CanEdit = user.CanEdit;
            newUser.UserSecurity.IsAdministrator = user.IsAdministrator;
            newUser.UserSecurity.CustomSecurity = user.CustomSecurity;
            newUser.UserSecurity.IsEnabled = user.IsEnabled;
            newUser.UserAccount.IsOwner = user.IsOwner;
            newUser.UserAccount.ConnectionOverrides = user.ConnectionOverrides;
            newUser.UserSecurity.HasAccessRDM = user.HasAccessRDM;
            newUser.UserSecurity.HasAccessPVM = user.HasAccessPVM;
            newUser.UserSecurity.HasAccessWeb = user.HasAccessWeb;
            newUser.UserSecurity.HasAccessWebLogin = user.HasAccessWebLogin;
            newUser.UserSecurity.HasAccessLauncher = user.HasAccessLauncher;

            return newUser;
        }

        public override UserEntity GetUser(Guid userInfoId)
        {
            return this.RdmoDataSource.Client.GetUser(userInfoId);
        }

        public override Guid[] GetUserGroupIds(Guid userInfoId)
        {
            return this.RdmoDataSource.Client.GetUserGroupInfos(userInfoId);
        }

        public override UserEntity[] GetUsers()
        {
            return this.RdmoDataSource.Client.GetUsers();
        }

        public override SaveDataRowResult SaveGroup(GroupInfoEntity row)
        {
            // Newness is read before the save so the result can tell a new row from an update.
            bool newRow = GroupInfoHelper.IsNew(row);

            // The group is converted to its info entity form and sent with its name; any reply
            // other than OK gives Error.
            if (this.RdmoDataSource.Client.SaveGroupInfo(row.Name, (GroupInfoEntity)ConnectionHelper.ConvertGroupEntityToGroupInfoEntity(row)).Result == SaveResult.OK)
            {
                if (newRow)
                {
                    return SaveDataRowResult.NewRowSaved;
                }

                return SaveDataRowResult.RowSaved;
            }

            return SaveDataRowResult.Error;
        }

        public override SaveDataRowResult SaveUser(UserEntity user, bool isNewRow, string newLogin, RepositoryBase.SaveUserOptions saveOptions, Guid[] groupInfoIds, SaveUserElement saveElementFlags)
        {
            // A null list becomes empty, so the user is saved with no groups instead of Select
            // throwing.
            if (groupInfoIds == null)
            {
                groupInfoIds = new Guid[0];
            }

            // Group ids are stored on the user as strings in Guid's default format; two ids give a
            // two-element array, and no ids give an empty one.
            user.Groups = groupInfoIds.Select(x => x.ToString()).ToArray();
            var result = this.RdmoDataSource.Client.SaveUser(user);

            if (result.Result == SaveResult.OK)
            {
                if (isNewRow)
                {
                    return SaveDataRowResult.NewRowSaved;
                }

                return SaveDataRowResult.RowSaved;
            }

            // The reply's string conversion is appended to the message so the log shows why the
            // save failed.
            Diagnostics2.Dialogs.LogError(Messages.UnableToSaveTheUser + (string)result, false);
            return SaveDataRowResult.Error;
        }

        public override void SaveUserSettings()
        {
            // Sends the settings value of the global CurrentUser2 custom security, not anything
            // read from this repository's LoginInfo.
            this.RdmoDataSource.Client.SaveUserSettings(((ICustomSecurity)CurrentUser2.CustomSecurity).UserSettingsValue);
        }

        public override void SetConnectionOverrides(string connectionOverridesHash)
        {
            // Does nothing when there is no RDMO parent, no login or no user info. Otherwise it
            // only changes the local LoginInfo copy and makes no client call.
            if ((this.RdmoDataSource == null) || (this.RdmoDataSource.LoginInfo == null) || (this.RdmoDataSource.LoginInfo.UserInfo == null))
            {
                return;
            }

            this.RdmoDataSource.LoginInfo.UserInfo.ConnectionOverrides = connectionOverridesHash;
        }

        public override ServerUserType[] GetServerUserTypes()
        {
            // Always reports exactly one server user type.
            return new ServerUserType[]
            {
                ServerUserType.WebPendingDeviceActivationUser
            };
        }

        public override bool ValidateUserName(string login, bool requiredByServerConfiguration, bool isNewRow)
        {
            // Null or empty logins fail without a message, and a login that is not in email form
            // fails with a logged message. requiredByServerConfiguration and isNewRow play no part
            // in the result.
            if (string.IsNullOrEmpty(login))
            {
                return false;
            }

            if (!login.IsValidEmail())
            {
                Diagnostics2.Dialogs.LogError(Messages.TheUserNameMustBeAValidEmail, false);
                return false;
            }

            return true;
        }

        public override bool CheckOfflinePassword(SecurityInfo securityInfo)
        {
            // With the Never setting the check passes without prompting, even when securityInfo is
            // null.
            if (ConnectionService2.Settings.PromptForOfflinePassword == PromptForOfflinePassword.Never)
                return true;

            if (securityInfo == null)
                return false;

            // Up to three prompts: cancel returns false at once, a matching hash returns true, and
            // three mismatches fall through to false.
            foreach (var a in Enumerable.Range(0, 3)) //Try 3 times.
            {
                CredentialsDialogResult result = Diagnostics2.Dialogs.PromptForSetupPassword(securityInfo.OfflineUser, String.Empty, RDMOLoginMode.SetupOnly, false);

                if (result.Canceled)
                    return false;

                // The entered password is hashed with SHA-256 and compared as an exact,
                // case-sensitive string to the stored offline hash, so both must come from the
                // same StringCipher.SHA256 formatting.
                string hash = StringCipher.SHA256(result.Password);

                if (securityInfo.OfflineHash == hash)
                    return true;
            }

            return false;
        }
    }
}
