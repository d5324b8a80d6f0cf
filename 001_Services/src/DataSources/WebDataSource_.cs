/*
 * Wraps a SQL Server connection data source, set up from the server configuration, behind security
 * facade interfaces. It covers permission checks, lookups and saves of users, roles, groups and
 * repositories, audit logging and e-mail notifications. The constructor copies the configuration
 * into the owned data source and registers this object as its security manager, and most later
 * calls delegate to that data source's Security or Log members. Capability flags are mostly
 * constants, while authentication, licence, e-mail and version flags read the configuration kept
 * in Instance. Saving a user or validating a password can send SMTP mail built from per-culture
 * template files. After Dispose the data source is null, so members that use it throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
    public sealed class SecurityDataSourceFacade : ISecurityFacade, IServerSecurity, IDisposable
    {
		/// <summary>
		/// Maps a security provider name to the routine that reads that provider's stored settings.
		/// GetSecurityProvider looks up the created provider's Name here and calls the routine it
		/// finds. Four providers share ReadRevolutionSettings, which lets the provider parse its
		/// own settings. The two shared-password entries first deserialize JSON into a
		/// configuration type. The last entry is keyed by
		/// SharedPasswordSecurityProvider2.ProviderHelpText, the same value RequiresPassphrase
		/// compares against.
		/// </summary>
		private static readonly Dictionary<string, Func<ConnectionIdResolver, ConnectionContext2, string, bool>>
			OnReadSecurityProviderSettings =
				new Dictionary<string, Func<ConnectionIdResolver, ConnectionContext2, string, bool>>
				{
					{
						DatabaseSecurityProvider.ProviderName,
						(securityProvider, dataSource, oSettings) => ReadRevolutionSettings(securityProvider, dataSource, oSettings)
					},
					{
						DomainSecurityProvider.ProviderName,
						(securityProvider, dataSource, oSettings) => ReadRevolutionSettings(securityProvider, dataSource, oSettings)
					},
					{
						CertificateSecurityProvider.ProviderName,
						(securityProvider, dataSource, oSettings) => ReadRevolutionSettings(securityProvider, dataSource, oSettings)
					},
					{
						LocalSecurityProvider.ProviderName,
						(securityProvider, dataSource, oSettings) => ReadRevolutionSettings(securityProvider, dataSource, oSettings)
					},
					{
						SharedPasswordSecurityProvider.ProviderName,
						(securityProvider, dataSource, oSettings) => ReadLastPassSettings(securityProvider, dataSource, oSettings)
					},
					{
						SharedPasswordSecurityProvider2.ProviderHelpText,
						(securityProvider, dataSource, oSettings) => ReadPasswordBoxSettings(securityProvider, dataSource, oSettings)
					}
                };

		/// <summary>
		/// Backing store for GetSetting, keyed by code.
		/// </summary>
		private readonly Dictionary<string, string> mdicTranslationCodeToResourceLibrary = new Dictionary<string, string>();

		/// <summary>
		/// Owned by this facade: it is created with the facade and disposed and cleared in Dispose.
		/// </summary>
		private SQLServerConnectionDataSource mDataSource = new SQLServerConnectionDataSource();

		public SecurityDataSourceFacade(IServerConfiguration webDataSource)
		{
			// Kept so that the flag properties, the e-mail helpers and the version checks can read
			// configuration after construction.
			Instance = webDataSource;
			// Forces the data source to use the configured connection string.
			mDataSource.ForceConnectionString = webDataSource.ConnectionString;
			mDataSource.IsRDMSMode = true;
			mDataSource.SqlAzure = webDataSource.IsSqlAzure;
            
            // Registers this facade as the security manager before Security is touched below. The
            // following cast expects Security to be a SqlServerUserSecurity and throws
            // InvalidCastException otherwise. That line then sets the password format to Clear.
            mDataSource.SetSecurityManager(this);

            ((SqlServerUserSecurity)mDataSource.Security).PasswordFormat = UserEntityPasswordFormat.Clear;
			mDataSource.WebAppPhysicalPath = webDataSource.PhysicalPath;
            
		}

		public SQLServerConnectionDataSource DataSource
		{
			get { return mDataSource; }
		}

		public DataSourceType DataSourceType
		{
			get { return mDataSource.DataSourceType; }
		}

        public TwoFactorAuthenticationType DefaultTwoFactorType
        {
            get
            {
                // When no settings object is available the default is None.
                var settings = GetDataSourceSettings();
                if (settings == null) { return TwoFactorAuthenticationType.None; }
                return settings.DefaultTwoFactorAuthentication;
            }
        }
        
		public IServerConfiguration Instance { get; private set; }

		public bool UsesDomainAuthentication
		{
			get { return (this.Instance.AuthenticationWithDomain); }
		}

		public bool SupportsFirstFeatureVersion
		{
			get 
            {
                // Compares Instance.Version with a version string decoded from the string table.
                // It returns false when either string is empty; see IsVersionGreaterOrEqualThan.
                return this.IsVersionGreaterOrEqualThan(StringTable.DecodeString(850983), false);
            }
		}

        public bool SupportsSecondFeatureVersion
        {
            get 
            {
                return this.IsVersionGreaterOrEqualThan(StringTable.DecodeString(944044), false);
            }
        }

        public bool CanUseSharedPasswords
		{
			get
			{
                return true;
			}
		}

	    public bool IsReadOnlyMode => false;

	    public bool CanCreateUsers => true;

        public bool CanEditRoles => true;

        public bool IsTrialLicense => false;

		public bool CanDeleteUsers
		{
			get { return true; }
		}

		public bool CanViewLogs
		{
			get { return true; }
		}

		public bool CanManageSubscriptions
		{
			get {return true;}
		}

		public bool IsLicenseActive => Instance.IsLicenseActive;

		public bool CanExportKeys
		{
			get { return true; }
		}

		public bool CanImportKeys
		{
			get { return true; }
		}

		public bool CanManageRepositories
		{
			get { return true; }
		}

		public bool AllowsLoginByEmail
		{
			get { return Instance.AllowLoginEmail; }
		}

		public bool IsUserLimitReached
		{
			get
			{
				// A negative MaxUserCount means no limit.
				if (Instance.MaxUserCount < 0)
				{
					return false;
				}
				// The limit counts as reached once the count equals the maximum. For example,
				// MaxUserCount 10 with 10 users gives true, with 9 users gives false, and a
				// maximum of 0 gives true for any count.
				return this.GetUserCount() >= Instance.MaxUserCount;
			}
		}

		public bool CanAssignGroups
		{
			get
			{
				return true;
			}
		}

		public bool CanManageSecurityGroups
        {
            get
            {
                return true;
            }
        }

		public bool AuthenticatesWithMembershipOrDatabase
        {
            get
            {
                // True when either membership or database-only authentication is enabled in the
                // configuration.
                return this.Instance.AuthenticationWithMembership || this.Instance.AuthenticationWithDatabase;
            }
        }

		public bool RequiresDomainAuthentication
		{
			get { return Instance.AuthenticationWithDomain; }
		}

		public bool CanResetPasswords
		{
			get { return true; }
		}

		public bool AllowsAnonymousAccess
		{
			get { return false; }
		}

		public bool IsMaintenanceMode
		{
			get { return false; }
		}

        public bool CanReadAuditTrail
        {
            get { return true; }
        }

		public bool CanSendNotifications
		{
			get { return true; }
		}

        public bool CanEditRepositories
        {
            get
            {
                return true;
            }
        }

		public bool SupportsThirdFeatureVersion
		{
			// Uses the same decoded version string as SupportsThirdFeatureVersionLegacy, so the
			// two properties always agree.
			get { return IsVersionGreaterOrEqualThan(StringTable.DecodeString(944061), false); }
		}

		public bool IsSecurityFlagEnabled
		{
			get { return DataSource.Security.SupportsUserLicenceTypeMode; }
		}

		public bool SupportsThirdFeatureVersionLegacy
		{
			get { return IsVersionGreaterOrEqualThan(StringTable.DecodeString(944061), false); }
		}

		public bool IsSecurityAuditEnabled
		{
			// Delegates to IsAlwaysEnabled, which is constant true.
			get { return IsAlwaysEnabled; }
		}

		public bool IsAlwaysEnabled
		{
			get { return true; }
		}

        public bool CanManageTwoFactor
        {
            get
            {
                return true;
            }
        }

		public bool CanManageAppSettings
		{
			get { return true; }
		}

		public bool CanManageShares
		{
			get
			{
				return true;
			}
		}

		public bool AuthenticatesWithDomainOrLocal
		{
			get { return Instance.AuthenticationWithDomain || Instance.AuthenticationWithLocalMachine; }
		}

		public bool CanChangeOwnership
		{
			get { return true; }
		}

		public bool UsesLegacySecurityMode
		{
			get
			{
				var settings = GetDataSourceSettings();
				// Unlike DefaultTwoFactorType, a missing settings object falls back to the legacy
				// mode (true), not to the disabled value.
				if (settings == null) { return true; }
				return settings.UseLegacySecurity;
			}
		}

		public bool CanAccessEntity(Guid securityEntityID)
		{
			// Each access check below forwards to the data source's Security object, which answers
			// for the currently logged user.
			return mDataSource.Security.HasAccessRight(securityEntityID);
		}

		public bool CanAccessEntityInContext(Guid securityEntityID, Guid? repositoryId)
		{
			return mDataSource.Security.HasAccessRight(securityEntityID, repositoryId);
		}

		public bool CanManageRole(RoleEntity securityRole)
		{
			return mDataSource.Security.HasAccessRight(securityRole);
		}

		public bool CanManageUser(UserEntity user)
		{
			return mDataSource.Security.HasAccessRight(user);
		}
        
        public void Dispose()
		{
			// The null check and the reset to null make a second Dispose call a no-op.
			if (mDataSource != null)
			{
				mDataSource.Dispose();
                mDataSource = null;
			}
		}

		public bool CanDeleteUser(UserEntity user)
		{
			// Deletion permission is decided by owner delegation on the user, not by
			// HasAccessRight.
			return mDataSource.Security.HasOwnerDelegation(user);
		}

		public GroupInfoEntity[] GetGroups()
		{
			return mDataSource.Security.GetGroupsAccessibleToLoggedUser();
		}

		public RepositoryEntity[] GetRepositories()
		{
			return mDataSource.Security.GetRepositories(true);
		}

		public UserEntity[] GetUsers(bool bShowDisabledUser = true)
		{
		    // Returns only the users accessible to the logged user.
		    return mDataSource.Security.GetUsersAccessibleToLoggedUser();
		}

		public string GetSetting(string Code)
		{
			// A missing code yields string.Empty rather than a KeyNotFoundException.
			if (!mdicTranslationCodeToResourceLibrary.ContainsKey(Code))
				return string.Empty;

		    return mdicTranslationCodeToResourceLibrary[Code];
		}

		public DataSourceSettings GetDataSourceSettings()
		{
			return mDataSource.GetDataSourceSettings();
		}

		public RepositoryEntity[] GetAllRepositories()
		{
			return this.GetRepositories();
		}

		public RepositoryAssignmentEntity[] GetRepositoryAssignments(Guid userId)
		{
			// Fetches the full role list on every call so the Security layer can resolve the
			// role-based assignments.
			return mDataSource.Security.GetUserAssignmentRepositories(userId, mDataSource.Security.GetRoles());
		}

		public RepositoryAssignmentEntity[] GetUserRepositoryAssignments(Guid groupId)
		{
			return mDataSource.Security.GetGroupAssignmentRepositories(groupId, mDataSource.Security.GetUsersAccessibleToLoggedUser());
		}

		public RoleAssignment[] GetRoleAssignments(Guid roleId)
		{
			return mDataSource.Security.GetRoleAssignmentRepositories(roleId, mDataSource.Security.GetUsersAccessibleToLoggedUser());
		}

		public SecurityGroupAssignment[] GetSecurityGroupAssignments(Guid securityGroupId)
		{
			return mDataSource.Security.GetSecurityGroupAssignmentRepositories(securityGroupId, mDataSource.Security.GetUsersAccessibleToLoggedUser());
		}

		public ConnectionIdResolver GetSecurityProvider()
		{
			// Requires GetDataSourceSettings to return an object, because a null settings object
			// throws NullReferenceException at the next line's property access.
			var configuration = GetDataSourceSettings();
			var securityProvider = SecurityProviderRegistry.CreateProvider(configuration.SecurityProviderName);
			// ContainsKey is tested first, so the indexer never throws for an unregistered name.
			// The settings reader runs only for known names. Either failure is logged with the
			// provider name and turns into a null result, so callers must handle null.
			if (!OnReadSecurityProviderSettings.ContainsKey(securityProvider.Name) || !OnReadSecurityProviderSettings[securityProvider.Name](securityProvider, mDataSource, configuration.SecurityProviderSettings))
			{
				Logger.HandleError(StringTable.DecodeString(944076) + securityProvider.Name, DebugLevel.Error, false);
				return null;
			}
			return securityProvider;
		}

		public LogMessageEntity[] GetLogMessages(LogServerFilter filter)
		{
			return mDataSource.Log.GetServerLogMessages(filter);
		}

		public SubscriptionEntity[] GetSubscriptions(Guid userId)
		{
			return mDataSource.Security.GetUserSubscription(userId);
		}

		/// <summary>
		///     Return the TwoFactorInfo for a specific userid.
		///     Return the default state if not in DB.
		/// </summary>
		public TwoFactorInfo GetTwoFactorInfo(Guid userId)
		{
			// A stored hint is returned with IsConfigured set to true. Otherwise a fresh object
			// reports None and not configured.
			var data = mDataSource.Security.GetTwoFactorHint(userId);
			if (data != null)
			{
				data.IsConfigured = true;
				return data;
			}
			return new TwoFactorInfo()
			{
				AuthenticationType = TwoFactorAuthenticationType.None,
				IsConfigured = false
			};
		}

		public Guid[] GetAssignedIds(Guid userId, bool bShowDisabled = true)
		{
			return mDataSource.Security.GetUserAssignedGroupIds(userId);
		}

		public IEnumerable<IUserSummary> GetUserSummaries(bool bShowDisabled = true)
		{
		    return mDataSource.Security.GetUsers();
		}

	    public string[] GetProviderNames()
	    {
	        return mDataSource.Security.GetUsersName();
	    }

	    public Guid[] GetRoleIds(bool bShowDisabled = true)
	    {
	        return mDataSource.Security.GetRoles().Select(r => r.ID).ToArray();
	    }

	    public bool TestConnection()
        {
            // Only the Open call and the query sit inside the try. An exception thrown by
            // OpenConnection itself propagates to the caller, while the using block disposes the
            // connection on every path after that.
            using (var conn = mDataSource.OpenConnection(null, false))
            {
                try
                {
                    conn.Open();
                    // Succeeds only when exactly one user-security row has U_Type 0. For example,
                    // zero or two such rows both give false, and so does any exception from Open
                    // or the query.
                    return (mDataSource.ExecuteScalar<int>("SELECT COUNT(1) FROM " + mDataSource.TableUserSecurity + " WHERE U_Type=0") == 1);
                }
                catch
                {
                    return false;
                }
            }
        }

	    public bool HasUsers()
	    {
	        using (var conn = mDataSource.OpenConnection(null, false))
	        {
	            try
	            {
	                conn.Open();
	                // Joins the user security and user profile tables on U_ID and counts the rows
	                // with U_Status 0. Any positive count gives true, and an exception during Open
	                // or the query gives false.
	                return (mDataSource.ExecuteScalar<int>(string.Format("SELECT COUNT(U_ID) FROM {0} INNER JOIN {1} ON {0}.U_ID = {1}.U_ID WHERE U_Status = 0", mDataSource.TableUserSecurity, mDataSource.TableUserProfile)) > 0);
	            }
	            catch
	            {
	                return false;
	            }
	        }
	    }

		public bool IsUserActive(Guid userId)
		{
			return CurrentUser2.IsUserActive(mDataSource.Security.GetUser(userId));
		}

		/// <summary>
		///     Logs the export of the encryption keys
		/// </summary>
		/// <param name="keyPath"></param>
		public void LogEncryptionKeyExport(string keyPath)
		{
			// The key path fills the placeholder of the localized message. The entry is written in
			// the Operation category with the Information type and is tagged with the data source
			// ID.
			string message = string.Format(Messages.EncryptionKeyExportedToFileX, keyPath);
			LogMessage log = new LogMessage(ApplicationLabels.LogMessage_EncryptionKeysExported, message,
				LogMessageCategory.Operation, LogMessageType.Information, mDataSource.ID);
			mDataSource.Log.AddLogMessage(log);
		}

		/// <summary>
		///     Logs add folder
		/// </summary>
		/// <param name="group"></param>
		public void LogGroupCreated(GroupInfoEntity group)
		{
			// A null group is silently ignored. The folder log methods below follow the same
			// pattern, recording the data source ID, an action code and the group name.
			if (group == null)
				return;

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString(), ConnectionLogMessage.FolderCreate, @group.Name, null);
			mDataSource.Log.AddConnectionLog(message);
		}

		/// <summary>
		///     Logs edit folder
		/// </summary>
		/// <param name="group"></param>
		public void LogGroupUpdated(GroupInfoEntity group)
		{
			if (group == null)
				return;

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString(), ConnectionLogMessage.FolderModify, @group.Name, null);
			mDataSource.Log.AddConnectionLog(message);
		}

		/// <summary>
		///     Logs delete folder
		/// </summary>
		/// <param name="group"></param>
		public void LogGroupDeleted(GroupInfoEntity group)
		{
			if (group == null)
				return;

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString(), ConnectionLogMessage.FolderDelete, @group.Name, null);
			mDataSource.Log.AddConnectionLog(message);
		}

		/// <summary>
		///     Logs add vault
		/// </summary>
		/// <param name="vault"></param>
		public void LogRepositoryCreated(RepositoryEntity vault)
		{
			// LogActionRepository ignores a null vault.
			this.LogActionRepository(vault, ConnectionLogMessage.VaultCreate);
		}

		/// <summary>
		///     Logs edit vault
		/// </summary>
		/// <param name="vault"></param>
		public void LogRepositoryUpdated(RepositoryEntity vault)
		{
			this.LogActionRepository(vault, ConnectionLogMessage.VaultModify);
		}

		/// <summary>
		///     Logs login
		/// </summary>
		/// <param name="vault"></param>
		public void LogRepositoryEvent(RepositoryEntity vault, ConnectionLogMessage OpenSession)
		{
			this.LogActionRepository(vault, ConnectionLogMessage.VaultOpenSession);
		}

		public void LogRepositoryEvent(RepositoryEntity vault)
		{
			this.LogRepositoryEvent(vault, ConnectionLogMessage.VaultCreate);
		}

		/// <summary>
		///     Logs add role
		/// </summary>
		/// <param name="securityRole"></param>
		public void LogRoleCreated(RoleEntity securityRole)
		{
			// The role log methods read securityRole.UserSecurity.Name, so UserSecurity must be
			// set on any non-null role.
			if (securityRole == null) { return; }

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString
					(), ConnectionLogMessage.RoleCreate, securityRole.UserSecurity.Name, null);

			mDataSource.Log.AddConnectionLog(message);
		}

		/// <summary>
		///     Logs edit role
		/// </summary>
		/// <param name="securityRole"></param>
		public void LogRoleUpdated(RoleEntity securityRole)
		{
			if (securityRole == null) { return; }

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString
					(), ConnectionLogMessage.RoleModify, securityRole.UserSecurity.Name, null);

			mDataSource.Log.AddConnectionLog(message);
		}

		/// <summary>
		///     Logs delete role
		/// </summary>
		/// <param name="securityRole"></param>
		public void LogRoleDeleted(RoleEntity securityRole)
		{
			if (securityRole == null) { return; }

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString
					(), ConnectionLogMessage.RoleDelete, securityRole.UserSecurity.Name, null);

			mDataSource.Log.AddConnectionLog(message);
		}

		public void LogServerUpgrade(string sMessage)
		{
			// Unlike the key export entry, server upgrades are logged in the Security category.
			LogMessage value1 = new LogMessage(ApplicationLabels.LogMessage_UpgradeServer, sMessage, LogMessageCategory.Security, LogMessageType.Information, mDataSource.ID);
			mDataSource.Log.AddLogMessage(value1);
		}

		public void LogUserCreated(UserEntity securityUser, string overrideName = null)
		{
			// overrideName goes in as the fourth ConnectionLogEntry argument. The other log
			// methods in this class pass null there.
			if (securityUser == null) { return; }

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString(),
					ConnectionLogMessage.UserCreate, securityUser.UserSecurity.Name, overrideName);
			mDataSource.Log.AddConnectionLog(message);
		}

		public void LogUserUpdated(UserEntity securityUser)
		{
			if (securityUser == null) { return; }

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString(),
					ConnectionLogMessage.UserModify, securityUser.UserSecurity.Name, null);
			mDataSource.Log.AddConnectionLog(message);
		}

		public void LogUserDeleted(UserEntity securityUser)
		{
			if (securityUser == null) { return; }

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString(),
					ConnectionLogMessage.UserDelete, securityUser.UserSecurity.Name, null);
			mDataSource.Log.AddConnectionLog(message);
		}

		public bool IsSecurityProviderChanged()
		{
			// Requires a non-null settings object. A missing server provider configuration counts
			// as a change; otherwise the stored and configured provider names are compared with
			// ordinal string equality.
			DataSourceSettings config = this.GetDataSourceSettings();
			if (Instance.ServerSecurityProviderConfiguration != null)
				return config.SecurityProviderName != Instance.ServerSecurityProviderConfiguration.SecurityProviderName;
			return true;
		}

		public bool RequiresPassphrase()
		{
			var configuration = this.GetDataSourceSettings();
			var selectedProvider = configuration.SecurityProviderName;
			// Only the two shared-password providers can require a passphrase. A blank or
			// whitespace provider name, or any other provider, gives false.
			if (!String.IsNullOrWhiteSpace(configuration.SecurityProviderName))
			{
				if (selectedProvider == SharedPasswordSecurityProvider2.ProviderHelpText || selectedProvider == SharedPasswordSecurityProvider.ProviderName)
				{
                    if (Instance.ServerSecurityProviderConfiguration != null)
                    {
                        // The passphrase is needed only when the server configuration names the
                        // same provider but holds no passphrase. For example, with matching names
                        // and Passphrase null the result is true, and with Passphrase set it is
                        // false. With no server configuration or a different name, control reaches
                        // return true.
                        if (configuration.SecurityProviderName == Instance.ServerSecurityProviderConfiguration.SecurityProviderName)
                            return Instance.ServerSecurityProviderConfiguration.Passphrase == null;
                    }
                    return true;
				}
			}
			return false;
		}

		public bool AuthenticateUser(UserEntity securityUser, string password)
		{
			// The notification is sent only after successful validation and only when e-mail is
			// enabled in the configuration.
			bool success = mDataSource.Security.ValidatePassword(securityUser, password);

			if (success)
			{
				if (Instance.EmailEnabled)
				{
					// The ?? falls back to FullName only when FirstName is null, so an empty first
					// name is used as it is.
					string fullName = securityUser.UserProfile.FirstName ?? securityUser.UserAccount.FullName;
                    this.SendMessagePasswordChanged(fullName,
						securityUser.UserAccount.Email, securityUser.UserProfile.Culture);
				}
			}

			return success;
		}

		public SaveDataRowResult SaveGroup(GroupInfoEntity group)
		{
			return mDataSource.Security.SaveGroup(group);
		}

		public SaveDataRowResult SaveRepository(RepositoryEntity repository)
		{
			return mDataSource.Security.SaveRepository(repository);
		}

		public SaveDataRowResult SaveRole(RoleEntity role, Guid[] adminRepositories, SaveRoleElement saveRoleElements)
		{
			return mDataSource.Security.SaveRole(role, adminRepositories, saveRoleElements);
		}

		public SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
		{
			return mDataSource.Security.SaveSubscriptions(subscriptions);
		}

		public bool SaveTwoFactorInfo(Guid userId, TwoFactorInfo info)
		{
			// A null info is reported as success and nothing is written.
			if (info == null)
				return true;

			return mDataSource.Security.SetTwoFactorHint(userId.ToString(), info);
		}

        public SaveDataRowResult SaveUser(UserEntity user, bool insertUserIfNotExisting, string newPassword, RepositoryBase.SaveUserOptions format, Guid[] adminRepositories, SaveUserElement saveAccessRightsUser)
        {
            // DoNothing has an empty body, so this call has no effect.
            DoNothing();

			// The previous state must be read before SaveUser, because reading it afterwards would
			// return the new e-mail address and hide an address change. A null result marks a new
			// user.
			UserEntity oldUser = mDataSource.Security.GetUser(user.UserSecurity.ID);

			var result = mDataSource.Security.SaveUser(user, insertUserIfNotExisting, newPassword, format, adminRepositories, saveAccessRightsUser);

	        // Any result other than Error counts as success for the notification step.
	        if (result != SaveDataRowResult.Error)
	        {
	            if (Instance.EmailEnabled)
	            {
	                if (user.SendEmailInvite)
	                {
	                    // An invitation needs SendEmailInvite set and a non-blank address. Mail
	                    // errors from SendSmtpMail are not caught here, so they reach the caller
	                    // after the user has already been saved.
	                    if (!String.IsNullOrWhiteSpace(user.UserAccount.Email))
	                    {
	                        this.SendMessageInvitation(user);
	                    }
	                }

	                if (oldUser != null) // Modified user
	                {
	                    string fullName = user.UserProfile.FirstName ?? user.UserAccount.FullName;

						// Mail goes out only when the stored address differs. For example,
						// changing from a@x to b@x sends the same message to both addresses.
						this.SendMessageToFormerEmail(fullName, oldUser.UserAccount.Email, user.UserAccount.Email, user.UserProfile.Culture);
	                }
	            }
	        }

	        return result;
        }

		public void UpdateUserStatus(string userId, bool isArchived)
		{
			mDataSource.Security.SetUserArchived(userId, isArchived);
		}

		/// <summary>
		///     Returns the autorized authentication for a user in the service.
		/// </summary>
		public ServerUserType[] GetServerUserTypes()
		{
			// Types are added in a fixed order: Domain, Database for membership, Local,
			// DatabaseOnly and AzureAD. If no authentication mode is enabled, the result is an
			// empty array.
			List<ServerUserType> serverUserTypes = new List<ServerUserType>();

			if (Instance.AuthenticationWithDomain)
				serverUserTypes.Add(ServerUserType.Domain);
			if (Instance.AuthenticationWithMembership)
				serverUserTypes.Add(ServerUserType.Database);
			if (Instance.AuthenticationWithLocalMachine)
				serverUserTypes.Add(ServerUserType.Local);
			if (Instance.AuthenticationWithDatabase)
				serverUserTypes.Add(ServerUserType.DatabaseOnly);
			if (Instance.AuthenticationWithAzureAD)
				serverUserTypes.Add(ServerUserType.AzureAD);

			return serverUserTypes.ToArray();
		}

		public SaveDataRowResult SaveUserLogins(string[] conf)
		{
			// SaveUserLogins and SaveLoginNames both forward to SaveDataSourceSettings.
			return mDataSource.Security.SaveDataSourceSettings(conf);
		}

		public SaveDataRowResult SaveLoginNames(string[] settings)
		{
			return mDataSource.Security.SaveDataSourceSettings(settings);
		}

        public void SaveRepositoryAssignments(Guid securityGroupId, IEnumerable<RepositoryAssignmentEntity> repositories)
		{
			// The role argument is always the empty array from GetNoRoles.
			mDataSource.Security.AddSecurityGroupAccess(securityGroupId, repositories, GetNoRoles(false));
		}

		public void ReplaceUserRepositoryAssignments(Guid userId, IEnumerable<RepositoryAssignmentEntity> repositories)
		{
			// The assignment methods below pass the users accessible to the logged user so the
			// Security layer can resolve the assignments.
			mDataSource.Security.AddUserAccess(userId, repositories, GetUsers(true));
		}

		public void ReplaceRoleAssignments(Guid roleId, IEnumerable<RoleAssignment> repositories)
		{
			// The sequence is materialized because AddRoleAccess takes an array.
			mDataSource.Security.AddRoleAccess(roleId, repositories.ToArray(), GetUsers(true));
		}

		public void ReplaceSecurityGroupAssignments(Guid roleId, IEnumerable<SecurityGroupAssignment> repositories)
		{
			mDataSource.Security.AddVaultAccess(roleId, repositories, GetUsers(true));
		}

		public bool CanUserLogin(UserEntity securityUser)
		{
			return mDataSource.Security.CheckPasswordisExpired(securityUser);
		}

		public bool CheckUserPassword(string userName, bool allowDomain, bool allowEmail)
		{
			// Validates only the user name format, with domain and e-mail forms allowed by the
			// flags. No password is involved.
			return RdmsClientDataSource.ValidateUserNameFormat(userName, allowDomain, allowEmail);
		}

		private static bool ReadPasswordBoxSettings(ConnectionIdResolver securityProvider, ConnectionContext2 dataSource,
			string jsonSettings)
		{
			// Deserializes the JSON into the current shared-password configuration type. Unlike
			// ReadRevolutionSettings there is no catch here, so deserialization or read errors
			// propagate out of GetSecurityProvider.
			var settings = ObjectSerializer.Deserialize<SharedPasswordSecurityProviderConfiguration>(jsonSettings, false);
			return ApplicationHost.SecurityProviderService.ReadServerSettings(securityProvider, dataSource, settings, false);
		}

		private static bool ReadLastPassSettings(ConnectionIdResolver securityProvider, ConnectionContext2 dataSource,
			string jsonSettings)
		{
			// Same flow as ReadPasswordBoxSettings, but it uses the legacy configuration type and
			// the legacy reader.
			var settings = ObjectSerializer.Deserialize<SharedPasswordSecurityProviderConfigurationLegacy>(jsonSettings, false);
			return ApplicationHost.SecurityProviderService.ReadLegacyServerSettings(securityProvider, dataSource, settings, false);
		}

		private static bool ReadRevolutionSettings(ConnectionIdResolver securityProvider, ConnectionContext2 dataSource,
			string jsonSettings)
		{
			try
			{
				// The provider parses its own settings string.
				return securityProvider.ReadServerSettings(dataSource, jsonSettings);
			}
			catch (Exception ex)
			{
				// The exception is logged and turned into false, so GetSecurityProvider logs a
				// second error and returns null.
				Logger.HandleError(ex);
				return false;
			}
		}

		private static AppSettingEntity ReadAppSettingEntityFromDataRow(DataRow registrySettingsRow)
		{
			// A null row yields null. E_Encrypt defaults to false when the column cannot be read.
			if (registrySettingsRow == null)
				return null;
			return new AppSettingEntity
			{
				Name = DataRowReader.GetString(registrySettingsRow, "Name"),
				Value = DataRowReader.GetString(registrySettingsRow, "Value"),
				Encrypt = DataRowReader.GetBoolean(registrySettingsRow, "E_Encrypt", false),
				CreationDate = DataRowReader.GetDateTime(registrySettingsRow, "CreationDate"),
				CreatedByLoggedUserName = DataRowReader.GetString(registrySettingsRow, "CreatedByLoggedUserName"),
				CreatedByUserName = DataRowReader.GetString(registrySettingsRow, "CreatedByUserName"),
				ModifiedDate = DataRowReader.GetDateTime(registrySettingsRow, "ModifiedDate"),
				ModifiedLoggedUserName = DataRowReader.GetString(registrySettingsRow, "ModifiedLoggedUserName"),
				ModifiedUserName = DataRowReader.GetString(registrySettingsRow, "ModifiedUserName")
			};
		}

		private string GetFileContent(string configName, string language)
		{
			// Always reads the .email variant and replaces every %URL% in it with Instance.WebUrl.
			// For example, a template containing "%URL%/login" becomes the configured web URL
			// followed by /login.
			return GetFileContent(configName, true, language).Replace("%URL%", Instance.WebUrl);
		}

		private string GetFileContent(string configName, bool useEmailFolder, string language)
		{
			// The path is built as WebConfigDirectory, then the language folder, then configName
			// plus the .email or .txt extension. For example, language fr and name T give
			// <dir>/fr/T.email.
			string folderPath = FileUtils.Combine(Instance.WebConfigDirectory, language);
			folderPath = FileUtils.Combine(folderPath, configName);
			if (useEmailFolder)
				folderPath = folderPath + ".email";
			else
				folderPath = folderPath + ".txt";

			// A missing template yields an empty string, which makes the later format call produce
			// an empty mail body.
			if (!File.Exists(folderPath))
				return string.Empty;
			return File.ReadAllText(folderPath);
		}

		private int GetUserCount()
		{
			return mDataSource.Security.GetUserCount();
		}

		private void LogActionRepository(RepositoryEntity vault, ConnectionLogMessage connectionLogMessage)
		{
			if (vault == null)
			{
				return;
			}

			ConnectionLogEntry message =
				new ConnectionLogEntry(mDataSource.ID.ToString(), connectionLogMessage, vault.Name, null);

			mDataSource.Log.AddConnectionLog(message);
		}

		private void SendMessageToFormerEmail(string senderName, string oldEmail, string newEmail, string culture)
		{
			// An ordinary string comparison, so a change in letter case alone counts as a
			// different address.
			if (oldEmail != newEmail)
			{
				EmailNotificationUserUpdated(senderName, newEmail, oldEmail, culture);
			}
		}

		private void SendMessagePasswordChanged(string senderName, string receiverEmail, string culture)
		{
			EmailNotificationChangePassword(senderName, receiverEmail, culture);

		}

		private void SendSmtpMail(MailMessage message)
		{
			// A new client is built for every message from the configured host, port and SSL flag.
			SmtpClient client = new SmtpClient(Instance.EmailHost, Instance.EmailPort);
			client.UseDefaultCredentials = false;
			client.EnableSsl = Instance.EmailEnableSSL;

			// Credentials are set only when a user name is configured; otherwise the client sends
			// without credentials because UseDefaultCredentials is false.
			if (!String.IsNullOrEmpty(Instance.EmailUserName))
				client.Credentials = new NetworkCredential(Instance.EmailUserName, Instance.EmailPassword);
			// Send throws on SMTP failure, and this method does not catch it.
			client.Send(message);
		}

		private void EmailNotificationUserUpdated(string senderName, string newEmail, string oldEmail, string culture)
		{
			// Unlike the invitation, this template is read without the %URL% replacement.
			string subject = GetFileContent(StringTable.DecodeString(944529), true, culture);
			CultureInfo cultureInfo;
			try
			{
				cultureInfo = new CultureInfo(culture);
			}
			catch
			{
				// An unknown culture name falls back to the invariant culture, so the resource
				// lookups below still work.
				cultureInfo = new CultureInfo(string.Empty);
			}
			string mailSubject = StringTable.DecodeString(944558) + ApplicationLabels.ResourceManager.GetString(StringTable.DecodeString(944619), cultureInfo);
			// The localized text gets the old address as {0} and the new one as {1}. NullToEmpty
			// keeps String.Format from receiving a null format when the resource is missing.
			string message = String.Format(StringUtils.NullToEmpty(ApplicationLabels.ResourceManager.GetString(StringTable.DecodeString(944670), cultureInfo)), oldEmail, newEmail);
			string url = Messages.ResourceManager.GetString(StringTable.DecodeString(944731), cultureInfo);
			// The template receives the sender name as {0}, the message as {1} and the URL as {2}.
			// A template that uses a higher index throws FormatException.
			string body = String.Format(subject, senderName, message, url);

			// The same mail goes to the new and to the old address, and each blank address is
			// skipped.
			if (!String.IsNullOrEmpty(newEmail))
			{
				var oMessageNew = new MailMessage(Instance.EmailSendAs, newEmail, mailSubject, body);
				oMessageNew.IsBodyHtml = true;
				SendSmtpMail(oMessageNew);
			}

			if (!String.IsNullOrEmpty(oldEmail))
			{
				var oMessageOld = new MailMessage(Instance.EmailSendAs, oldEmail, mailSubject, body);
				oMessageOld.IsBodyHtml = true;
				SendSmtpMail(oMessageOld);
			}
		}

		private void EmailNotificationChangePassword(string senderName, string receiverEmail, string culture)
		{
            string subject = GetFileContent(StringTable.DecodeString(944529), true, culture);
            // The culture is used without the fallback seen in EmailNotificationUserUpdated, so an
            // unknown or null culture throws here.
            string mailSubject = StringTable.DecodeString(944558) + ApplicationLabels.ResourceManager.GetString(StringTable.DecodeString(944786), new CultureInfo(culture));
			string message = ApplicationLabels.ResourceManager.GetString(StringTable.DecodeString(944843), new CultureInfo(culture));
			string url = Messages.ResourceManager.GetString(StringTable.DecodeString(944731), new CultureInfo(culture));
			string body = String.Format(subject, senderName, message, url);

			// Nothing is sent to a blank address, although the template and resources have already
			// been loaded.
			if (!String.IsNullOrEmpty(receiverEmail))
			{
				var oMessage = new MailMessage(Instance.EmailSendAs, receiverEmail, mailSubject, body);
				oMessage.IsBodyHtml = true;
				SendSmtpMail(oMessage);
			}
		}

		private void SendMessageInvitation(UserEntity securityUser)
		{
			// The two-argument GetFileContent applies the %URL% replacement to the invitation
			// template.
			string subject = GetFileContent(StringTable.DecodeString(944894), securityUser.UserProfile.Culture);
			string fullName = securityUser.UserProfile.FirstName ?? securityUser.UserAccount.FullName;
			// The template receives the display name as {0}, the login name as {1} and
			// Instance.ServerUrl as {2}.
			string body = String.Format(subject, fullName, securityUser.UserSecurity.Name, this.Instance.ServerUrl);

			// The address is not checked here. SaveUser calls this method only when the address is
			// non-blank.
			MailMessage oMessage = new MailMessage(Instance.EmailSendAs, securityUser.UserAccount.Email,
				ApplicationLabels.ResourceManager.GetString(StringTable.DecodeString(944925),
					new CultureInfo(securityUser.UserProfile.Culture)), body);
			oMessage.IsBodyHtml = true;
			SendSmtpMail(oMessage);
		}

		private bool IsVersionGreaterOrEqualThan(string version, bool defaultValue = false)
		{
			// An empty target version or an empty configured version returns defaultValue without
			// any parsing.
			if (string.IsNullOrEmpty(version))
				return defaultValue;

			if (string.IsNullOrEmpty(Instance.Version))
				return defaultValue;

			// System.Version compares the components numerically. For example, 2.10 >= 2.9 is
			// true, whereas a string comparison would say otherwise. A malformed version string
			// throws.
			return new Version(Instance.Version) >= new Version(version);
		}

        public RoleEntity[] GetNoRoles(bool useLegacyInherit = false)
        {
            // Returns a new empty array on every call. SaveRepositoryAssignments passes it as the
            // role list.
            return new RoleEntity[] {};
		}

		public void DoNothing()
		{
		}
    }
}
