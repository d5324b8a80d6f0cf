namespace App
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Security;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Entities;
	using Daldevel.Utils;

	/// <summary>
	/// Users, roles, groups and repositories of a data source. The base answers for a data source that
	/// keeps no users: the person using it is its administrator and nothing can be saved; data sources
	/// that keep users override what they support.
	/// </summary>
	public partial class RepositoryBase
	{
		#region Fields

		/// <summary>
		/// The user built for a data source that keeps no users.
		/// </summary>
		private UserEntity localUser;

		/// <summary>
		/// The user settings changed with <see cref="SetUserSetting"/>.
		/// </summary>
		private readonly Dictionary<string, bool> userSettings = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The connection overrides set for a data source that keeps no users.
		/// </summary>
		private string connectionOverrides;

		#endregion

		#region Nested types

		/// <summary>
		/// Options given when a user is saved.
		/// </summary>
		public class SaveUserOptions
		{
		}

		/// <summary>
		/// Options of a user whose login may use integrated security.
		/// </summary>
		public class IntegratedSaveUserOptions : SaveUserOptions
		{
			/// <summary>Gets or sets a value indicating whether the login uses integrated security.</summary>
			public bool IntegratedSecurity { get; set; }
		}

		/// <summary>
		/// Options of a user saved with a SQL Server login.
		/// </summary>
		public class SqlLoginOptions : IntegratedSaveUserOptions
		{
			/// <summary>Gets or sets a value indicating whether the server login is created.</summary>
			public bool CreateLogin { get; set; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the data source the users belong to.
		/// </summary>
		public DataSourceBase Parent { get; set; }

		/// <summary>
		/// Gets the identifier of the current user.
		/// </summary>
		public Guid? UserId
		{
			get
			{
				if (CurrentUser2.UserInfoID.HasValue)
				{
					return CurrentUser2.UserInfoID;
				}

				var user = this.GetCurrentUser();
				return user == null ? (Guid?)null : user.ID;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source manages users.
		/// </summary>
		public bool IsUserSecurityEnabled
		{
			get
			{
				return this.Parent != null && this.SupportsUserSecurity;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the repository is in use (attached to a SQL data source whose tables keep the users).
		/// </summary>
		public bool IsActive
		{
			get
			{
				return this.SqlParent != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current user is an administrator.
		/// </summary>
		public bool IsAdministrator
		{
			get
			{
				var user = this.GetCurrentUser();
				if (user == null)
				{
					return !this.IsUserSecurityEnabled;
				}

				return user.UserSecurity.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current user is an administrator.
		/// </summary>
		public bool IsAdmin
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user about to be created is asked to be an administrator.
		/// </summary>
		public bool IsAdministratorRequested { get; set; }

		/// <summary>
		/// Gets a value indicating whether no user exists yet (the next one created is the first).
		/// </summary>
		public bool IsFirstUser
		{
			get
			{
				return this.CountUsers() == 0;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether users are loaded without their profiles.
		/// </summary>
		public bool IsLightQuery { get; set; }

		/// <summary>
		/// Gets a value indicating whether the login e-mail is saved with the user.
		/// </summary>
		protected bool HasAccessToLoginEmail
		{
			get
			{
				return this.SupportsLoginEmail;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the repositories of the user are saved with it.
		/// </summary>
		protected bool HasAccessToRepository
		{
			get
			{
				return this.SupportsRepositories;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the licence type of the user is saved with it.
		/// </summary>
		protected bool HasAccessToLicenseType
		{
			get
			{
				return this.SupportsUserLicenceTypeMode;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether groups are saved with their XML.
		/// </summary>
		protected bool UseTransformXML { get; set; }

		/// <summary>
		/// Gets the SQL data source the users are kept in, if any.
		/// </summary>
		private SqlDataSource2 SqlParent
		{
			get
			{
				return this.Parent as SqlDataSource2;
			}
		}

		#endregion

		#region Capabilities

		/// <summary>
		/// Gets a value indicating whether the data source allows sharing entries with other users.
		/// </summary>
		public virtual bool AllowsSharing
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may add groups.
		/// </summary>
		public virtual bool CanAddGroup
		{
			get
			{
				return this.IsAdministrator && this.SupportsGroups;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may add roles.
		/// </summary>
		public virtual bool CanAddRole
		{
			get
			{
				return this.IsAdministrator && this.SupportsRoles;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may add users.
		/// </summary>
		public virtual bool CanAddUser
		{
			get
			{
				return this.IsAdministrator && this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may change the password.
		/// </summary>
		public virtual bool CanChangePassword
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may create groups.
		/// </summary>
		public virtual bool CanCreateGroups
		{
			get
			{
				return this.CanAddGroup;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may delete groups.
		/// </summary>
		public virtual bool CanDeleteGroup
		{
			get
			{
				return this.IsAdministrator && this.SupportsGroups;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may delete roles.
		/// </summary>
		public virtual bool CanDeleteRole
		{
			get
			{
				return this.IsAdministrator && this.SupportsRoles;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may delete users.
		/// </summary>
		public virtual bool CanDeleteUser
		{
			get
			{
				return this.IsAdministrator && this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may edit groups.
		/// </summary>
		public virtual bool CanEditGroup
		{
			get
			{
				return this.IsAdministrator && this.SupportsGroups;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may edit roles.
		/// </summary>
		public virtual bool CanEditRole
		{
			get
			{
				return this.IsAdministrator && this.SupportsRoles;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may edit notification subscriptions.
		/// </summary>
		public virtual bool CanEditSubscriptions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may edit users.
		/// </summary>
		public virtual bool CanEditUser
		{
			get
			{
				return this.IsAdministrator && this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may export entries.
		/// </summary>
		public virtual bool CanExportData
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may import entries.
		/// </summary>
		public virtual bool CanImportData
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may manage credentials.
		/// </summary>
		public virtual bool CanManageCredentials
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may manage repositories.
		/// </summary>
		public virtual bool CanManageRepositories
		{
			get
			{
				return this.IsAdministrator && this.SupportsRepositories;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may manage the security.
		/// </summary>
		public virtual bool CanManageSecurity
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may manage security groups.
		/// </summary>
		public virtual bool CanManageSecurityGroups
		{
			get
			{
				return this.IsAdministrator && this.SupportsGroups;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may manage opened sessions.
		/// </summary>
		public virtual bool CanManageSessions
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may send notifications.
		/// </summary>
		public virtual bool CanSendNotifications
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may use a gateway.
		/// </summary>
		public virtual bool CanUseGateway
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may use the offline mode.
		/// </summary>
		public virtual bool CanUseOfflineMode
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may use a proxy.
		/// </summary>
		public virtual bool CanUseProxy
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may use the user vault.
		/// </summary>
		public virtual bool CanUseVault
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may see notification subscriptions.
		/// </summary>
		public virtual bool CanViewSubscriptions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source keeps an audit.
		/// </summary>
		public virtual bool HasAuditFeature
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the users log on with a domain.
		/// </summary>
		public virtual bool HasDomainName
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source manages licences.
		/// </summary>
		public virtual bool HasLicenseFeature
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether login information is available.
		/// </summary>
		public virtual bool HasLoginInfo
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user has a private vault file.
		/// </summary>
		public virtual bool HasPrivateVaultFile
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source administers its users.
		/// </summary>
		public virtual bool HasUserAdministration
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user owns the data source.
		/// </summary>
		public virtual bool IsCurrentUserOwner
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the users may be edited.
		/// </summary>
		public virtual bool IsEditable
		{
			get
			{
				return this.IsUserSecurityEnabled && this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether local accounts are allowed.
		/// </summary>
		public virtual bool IsLocalAccountAllowed
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the offline mode is allowed.
		/// </summary>
		public virtual bool IsOfflineAllowed
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source only works offline.
		/// </summary>
		public virtual bool IsOfflineOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user owns the current repository.
		/// </summary>
		public virtual bool IsRepositoryOwner
		{
			get
			{
				return this.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether roles may be assigned.
		/// </summary>
		public virtual bool IsRoleAssignmentEnabled
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether two-factor authentication is enabled.
		/// </summary>
		public virtual bool IsTwoFactorEnabled
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether licences are assigned to users.
		/// </summary>
		public virtual bool IsUserLicenseFeatureEnabled
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the maximum number of users is reached.
		/// </summary>
		public virtual bool IsUserLimitReached
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users may log on with their e-mail.
		/// </summary>
		public virtual bool LoginEmailEnabled
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether security groups are supported.
		/// </summary>
		public virtual bool SupportsGroups
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether security providers are supported.
		/// </summary>
		public virtual bool SupportsSecurityProviders
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether transactions are supported.
		/// </summary>
		public virtual bool SupportsTransactions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the licence type mode of users is supported.
		/// </summary>
		public virtual bool SupportsUserLicenceTypeMode
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users are managed by the data source: shared SQL data sources keep users,
		/// local ones don't.
		/// </summary>
		public virtual bool SupportsUserSecurity
		{
			get
			{
				return this.Parent is SqlDataSource2 && !this.IsLocal;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user settings are kept by the data source.
		/// </summary>
		public virtual bool SupportsUserSettings
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may manage users.
		/// </summary>
		public virtual bool CanManageUsers
		{
			get
			{
				return this.IsAdministrator && this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may manage groups.
		/// </summary>
		public virtual bool CanManageGroups
		{
			get
			{
				return this.IsAdministrator && this.SupportsGroups;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user owns the database.
		/// </summary>
		public virtual bool IsDatabaseOwner
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user types are supported.
		/// </summary>
		public virtual bool SupportsUserTypes
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the database is an Azure SQL database.
		/// </summary>
		public virtual bool UsesSqlAzure
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users may be deleted.
		/// </summary>
		public virtual bool SupportsDeleteUser
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether notification subscriptions are supported.
		/// </summary>
		public virtual bool SupportsSubscriptions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may create server logins.
		/// </summary>
		public virtual bool CanCreateLogin
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source is used through the server.
		/// </summary>
		public virtual bool IsRdmsMode
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether two-factor authentication is supported.
		/// </summary>
		public virtual bool SupportsTwoFactor
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users are disabled rather than deleted.
		/// </summary>
		public virtual bool SupportsSoftDelete
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users may be renamed.
		/// </summary>
		public virtual bool SupportsUserRename
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a login e-mail is kept for users.
		/// </summary>
		public virtual bool SupportsLoginEmail
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether Windows logins are supported.
		/// </summary>
		public virtual bool SupportsWindowsLogin
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user preferences are supported.
		/// </summary>
		public virtual bool SupportsUserPreferences
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users may be disconnected.
		/// </summary>
		public virtual bool SupportsDisconnect
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the server's features are supported.
		/// </summary>
		public virtual bool SupportsRdmsFeatures
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user information is kept.
		/// </summary>
		public virtual bool SupportsUserInfo
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user accounts are kept.
		/// </summary>
		public virtual bool SupportsUserAccount
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may create database users.
		/// </summary>
		public virtual bool CanCreateDatabaseUser
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether security keys are kept for users.
		/// </summary>
		public virtual bool SupportsSecurityKeys
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether contained database users are supported.
		/// </summary>
		public virtual bool SupportsContainedUsers
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user type is stored.
		/// </summary>
		public virtual bool SupportsUserTypeColumn
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the date of the last password change is kept.
		/// </summary>
		public virtual bool SupportsPasswordChangeDate
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether offline access is supported.
		/// </summary>
		public virtual bool SupportsOfflineAccess
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a password history is kept.
		/// </summary>
		public virtual bool SupportsPasswordHistory
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user profiles are kept.
		/// </summary>
		public virtual bool SupportsUserProfile
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether server privileges are supported.
		/// </summary>
		public virtual bool SupportsPrivileges
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether custom server roles are supported.
		/// </summary>
		public virtual bool SupportsCustomRoles
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether Azure AD users are supported.
		/// </summary>
		public virtual bool SupportsAzureActiveDirectory
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the server is installed on premises.
		/// </summary>
		public virtual bool IsOnPremises
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the role name is loaded.
		/// </summary>
		public virtual bool IsRoleNameLoaded
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the users are read-only.
		/// </summary>
		public virtual bool IsReadOnly
		{
			get
			{
				return !this.IsEditable;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user already exists.
		/// </summary>
		public virtual bool UserAlreadyExists
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether custom security is supported.
		/// </summary>
		public virtual bool SupportsCustomSecurity
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a password is required.
		/// </summary>
		public virtual bool RequiresPassword
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user accounts are supported.
		/// </summary>
		public virtual bool SupportsUserAccounts
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether roles are supported.
		/// </summary>
		public virtual bool SupportsRoles
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether roles may be assigned to users.
		/// </summary>
		public virtual bool SupportsRoleAssignment
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users log on the data source.
		/// </summary>
		public virtual bool SupportsLogin
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user name exists.
		/// </summary>
		public virtual bool UserNameExists
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether passwords may be reset.
		/// </summary>
		public virtual bool SupportsPasswordReset
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether roles are synchronized with the server.
		/// </summary>
		public virtual bool SupportsRoleSync
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether an audit is kept.
		/// </summary>
		public virtual bool SupportsAudit
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users may be imported.
		/// </summary>
		public virtual bool SupportsImport
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether permissions are supported.
		/// </summary>
		public virtual bool SupportsPermissions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether tokens are supported.
		/// </summary>
		public virtual bool SupportsTokens
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether sessions are tracked.
		/// </summary>
		public virtual bool SupportsSessions
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether offline users are supported.
		/// </summary>
		public virtual bool SupportsOfflineUsers
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether entries may be shared.
		/// </summary>
		public virtual bool SupportsSharing
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a parent data source is required.
		/// </summary>
		public virtual bool RequiresParent
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source is local.
		/// </summary>
		public virtual bool IsLocal
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether nested transactions are supported.
		/// </summary>
		public virtual bool SupportsTransactions2
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether versions of the users are kept.
		/// </summary>
		public virtual bool SupportsVersioning
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users may be required to change the password at the next logon.
		/// </summary>
		public virtual bool SupportsMustChangePasswordAtNextLogon
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether work phones are kept in user profiles.
		/// </summary>
		public virtual bool SupportsUserProfileWorkPhones
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether job titles and departments are kept in user profiles.
		/// </summary>
		public virtual bool SupportsUserProfileJobAndDepartment
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether repositories are supported.
		/// </summary>
		public virtual bool SupportsRepositories
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether passwords are stored hashed.
		/// </summary>
		public virtual bool PasswordHashingEnabled
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the name of the user logged on the data source.
		/// </summary>
		public virtual string CurrentUserName
		{
			get
			{
				return CurrentUser2.OfflineUserName ?? Environment.UserName;
			}
		}

		/// <summary>
		/// Gets the name of the security shown to the user.
		/// </summary>
		public virtual string LocalizedName
		{
			get
			{
				return LabelSource.lblUserName;
			}
		}

		/// <summary>
		/// Gets the name the user logged with.
		/// </summary>
		public virtual string LoggedUserName
		{
			get
			{
				return this.CurrentUserName;
			}
		}

		/// <summary>
		/// Gets the scheme of the server address.
		/// </summary>
		public virtual string ServerScheme
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the owner of the database.
		/// </summary>
		public virtual string DatabaseOwner
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the login name of the user.
		/// </summary>
		public virtual string LoginName
		{
			get
			{
				return this.CurrentUserName;
			}
		}

		/// <summary>
		/// Gets the role of the user.
		/// </summary>
		public virtual string RoleName
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the user name.
		/// </summary>
		public virtual string UserName
		{
			get
			{
				return this.CurrentUserName;
			}
		}

		#endregion

		#region Data source security

		/// <summary>
		/// Gets a value indicating whether the users have their own security settings (custom security).
		/// </summary>
		public virtual bool HasCustomSecurity
		{
			get
			{
				return this.SupportsCustomSecurity;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the custom security of the users applies.
		/// </summary>
		public virtual bool IsCustomSecurityEnabled
		{
			get
			{
				return this.HasCustomSecurity;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source manages users.
		/// </summary>
		public virtual bool IsSecurityEnabled
		{
			get
			{
				return this.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the entries are encrypted by the security provider.
		/// </summary>
		public virtual bool IsEncryptionSupported
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the changes of the users are audited.
		/// </summary>
		public virtual bool IsAuditEnabled
		{
			get
			{
				return this.HasAuditFeature;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the changes of permissions are tracked with the entries.
		/// </summary>
		public virtual bool IsPermissionTrackingEnabled
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a row version guards the changes of the entries.
		/// </summary>
		public virtual bool UseRowVersion
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the structures of the former versions are kept up to date too.
		/// </summary>
		public virtual bool EnforceRetroCompatibility
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user is told when a repository is refused
		/// (the repository is read with the entries only when the audit is on).
		/// </summary>
		public virtual bool ShowPopupWhenUserHasNoPermission
		{
			get
			{
				return this.IsUserSecurityEnabled && this.IsAuditEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether users of the database itself may log on.
		/// </summary>
		public virtual bool AllowCustomUser
		{
			get
			{
				return this.SupportsUserSecurity;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may change passwords of entries.
		/// </summary>
		public virtual bool CanWritePassword
		{
			get
			{
				var user = this.GetCurrentUser();
				return user == null ? !this.IsUserSecurityEnabled : user.UserSecurity.IsAdministrator || user.UserSecurity.CanEdit;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data source uses its former security (from its settings).
		/// </summary>
		public virtual bool UseLegacySecurity
		{
			get
			{
				var settings = this.ReadSettings();
				return settings != null && settings.UseLegacySecurity;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the users may have a private vault (from the data source settings).
		/// </summary>
		public virtual bool IsPrivateVaultAllowed
		{
			get
			{
				var settings = this.ReadSettings();
				return settings == null || !settings.DisablePrivateVault;
			}
		}

		/// <summary>
		/// Tells whether a security provider is configured in the data source settings.
		/// </summary>
		/// <returns><c>true</c> when one is.</returns>
		public virtual bool IsSecurityProviderConfigured()
		{
			var settings = this.ReadSettings();
			return settings != null && !string.IsNullOrEmpty(settings.SecurityProviderName);
		}

		/// <summary>
		/// Saves the custom security of the current user.
		/// </summary>
		public virtual void UpdateSecurityValues()
		{
			this.SaveCustomSecuritySettings();
		}

		/// <summary>
		/// Sets the connection overrides of the current user, as the session keeps them (compressed).
		/// </summary>
		/// <param name="value">The overrides.</param>
		public virtual void SetEncryptedConnectionOverrides(string value)
		{
			this.SetConnectionOverrides(value);
		}

		/// <summary>
		/// Gets the connection overrides of the current user.
		/// </summary>
		/// <returns>The overrides, or null.</returns>
		public virtual string BuildOverrides()
		{
			var user = this.GetCurrentUser();
			return user == null ? this.connectionOverrides : user.UserAccount.ConnectionOverrides;
		}

		/// <summary>
		/// Gets the repository of a name, else the default repository.
		/// </summary>
		/// <param name="name">The name selected.</param>
		/// <returns>The repository, or null when the data source has none.</returns>
		public virtual RepositoryEntity GetDefaultRepository(string name)
		{
			var repositories = this.GetRepositories(true) ?? new RepositoryEntity[0];
			return repositories.FirstOrDefault(r => !string.IsNullOrEmpty(name) && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase))
				?? repositories.FirstOrDefault(r => r.ID == AuditConstants.DefaultRepositoryId)
				?? repositories.FirstOrDefault();
		}

		/// <summary>
		/// Gets the key of the current user's private data.
		/// </summary>
		/// <returns>The key.</returns>
		public virtual string GetCurrentUserKey()
		{
			return this.GetUserInfoId() ?? this.CurrentUserName;
		}

		/// <summary>
		/// Gets the password of the current user's private vault, kept protected with the user's key in the
		/// user's application data.
		/// </summary>
		/// <returns>The password, or null when none is kept.</returns>
		public virtual string GetPrivateVaultPassword()
		{
			string path = this.PrivateVaultPasswordPath();
			if (!System.IO.File.Exists(path))
			{
				return null;
			}

			return UserSecurityEntity.UnprotectCustomSecurity(this.GetCurrentUserKey(), System.IO.File.ReadAllText(path));
		}

		/// <summary>
		/// Keeps the password of the current user's private vault, protected with the user's key.
		/// </summary>
		/// <param name="password">The password; null or empty forgets it.</param>
		/// <returns><c>true</c> when kept.</returns>
		public virtual bool SavePrivateVaultPassword(string password)
		{
			string path = this.PrivateVaultPasswordPath();
			if (string.IsNullOrEmpty(password))
			{
				if (System.IO.File.Exists(path))
				{
					System.IO.File.Delete(path);
				}

				return true;
			}

			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, UserSecurityEntity.ProtectCustomSecurity(this.GetCurrentUserKey(), password));
			return true;
		}

		/// <summary>
		/// Gets the file that keeps the password of the current user's private vault for this data source.
		/// </summary>
		private string PrivateVaultPasswordPath()
		{
			string source = this.Parent == null ? string.Empty : this.Parent.ID.ToString();
			string name = StringCipher.ComputeHash(source + "|" + this.GetCurrentUserKey()).Replace('/', '_').Replace('+', '-').Replace('=', '_');
			string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Daldevel");
			return System.IO.Path.Combine(System.IO.Path.Combine(folder, "PrivateVault"), name + ".dat");
		}

		/// <summary>
		/// Reads the settings of the data source, or null when they can't be read.
		/// </summary>
		private DataSourceSettings ReadSettings()
		{
			if (this.Parent == null)
			{
				return null;
			}

			try
			{
				return this.Parent.GetDataSourceSettings();
			}
			catch (Exception ex)
			{
				Logger.HandleError(ex);
				return null;
			}
		}

		#endregion

		#region Users


		/// <summary>
		/// Gets the current user. Without user management, the person using the data source is its administrator.
		/// </summary>
		/// <returns>The user.</returns>
		public virtual UserEntity GetCurrentUser()
		{
			string name = this.CurrentUserName;
			if (this.localUser == null || !string.Equals(this.localUser.UserSecurity.Name, name, StringComparison.OrdinalIgnoreCase))
			{
				var user = UserEntity.Create();
				user.UserSecurity.Name = name;
				user.UserSecurity.IsAdministrator = true;
				user.UserSecurity.CanAdd = true;
				user.UserSecurity.CanEdit = true;
				user.UserSecurity.CanDelete = true;
				user.UserAccount.FullName = name;
				user.UserAccount.IsOwner = true;
				user.UserAccount.ConnectionOverrides = this.connectionOverrides;
				this.localUser = user;
			}

			return this.localUser;
		}

		/// <summary>
		/// Gets the name of the current user.
		/// </summary>
		/// <returns>The name.</returns>
		public virtual string GetCurrentUserName()
		{
			var user = this.GetCurrentUser();
			return user != null && !string.IsNullOrEmpty(user.UserSecurity.Name) ? user.UserSecurity.Name : this.CurrentUserName;
		}

		/// <summary>
		/// Forgets the cached current user.
		/// </summary>
		public virtual void ClearCachedUser()
		{
			this.localUser = null;
		}

		/// <summary>
		/// Makes sure the current user exists and is loaded.
		/// </summary>
		public virtual void EnsureLoaded()
		{
			this.GetCurrentUser();
		}

		/// <summary>
		/// Gets every user.
		/// </summary>
		/// <returns>The users.</returns>
		public virtual UserEntity[] GetAllUsers()
		{
			var user = this.GetCurrentUser();
			return user == null ? new UserEntity[0] : new[] { user };
		}

		/// <summary>
		/// Gets the users.
		/// </summary>
		/// <returns>The users.</returns>
		public virtual UserEntity[] GetUsers()
		{
			return this.GetAllUsers();
		}

		/// <summary>
		/// Gets a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The user, or null.</returns>
		public virtual UserEntity GetUser(Guid userId)
		{
			return (this.GetAllUsers() ?? new UserEntity[0]).FirstOrDefault(user => user != null && user.ID == userId);
		}

		/// <summary>
		/// Gets a user by identifier.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The user, or null.</returns>
		public virtual UserEntity GetUserById(Guid userId)
		{
			return this.GetUser(userId);
		}

		/// <summary>
		/// Gets the summaries of the users, for lists.
		/// </summary>
		/// <returns>The summaries.</returns>
		public virtual IEnumerable<IUserSummary> GetUserListItems()
		{
			return (this.GetAllUsers() ?? new UserEntity[0]).Where(user => user != null).Select(user => (IUserSummary)new UserSummary(user)).ToArray();
		}

		/// <summary>
		/// Gets the users as a table (ID, Name, IsAdministrator).
		/// </summary>
		/// <returns>The table.</returns>
		public virtual DataTable GetUsersTable()
		{
			var table = new DataTable("Users");
			table.Columns.Add("ID", typeof(Guid));
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("IsAdministrator", typeof(bool));
			foreach (var user in this.GetAllUsers() ?? new UserEntity[0])
			{
				table.Rows.Add(user.ID, user.UserSecurity.Name, user.UserSecurity.IsAdministrator);
			}

			return table;
		}

		/// <summary>
		/// Counts the users.
		/// </summary>
		/// <returns>The number of users.</returns>
		public virtual int CountUsers()
		{
			return (this.GetAllUsers() ?? new UserEntity[0]).Length;
		}

		/// <summary>
		/// Gets the number of users.
		/// </summary>
		/// <returns>The number of users.</returns>
		public virtual int GetUserCount()
		{
			return this.CountUsers();
		}

		/// <summary>
		/// Gets the identifiers of the users.
		/// </summary>
		/// <returns>The identifiers.</returns>
		public virtual Guid[] GetUserIds()
		{
			return (this.GetAllUsers() ?? new UserEntity[0]).Select(user => user.ID).ToArray();
		}

		/// <summary>
		/// Gets the names of the users.
		/// </summary>
		/// <returns>The names.</returns>
		public virtual string[] GetNames()
		{
			return (this.GetAllUsers() ?? new UserEntity[0]).Select(user => user.UserSecurity.Name).ToArray();
		}

		/// <summary>
		/// Gets the names of the users.
		/// </summary>
		/// <returns>The names.</returns>
		public virtual string[] GetUserNames()
		{
			return this.GetNames();
		}

		/// <summary>
		/// Gets the login name of a user by its number.
		/// </summary>
		/// <param name="id">The number of the user.</param>
		/// <returns>The login name, or null.</returns>
		public virtual string GetUserLoginName(int id)
		{
			var users = this.GetAllUsers() ?? new UserEntity[0];
			return id >= 0 && id < users.Length ? users[id].UserSecurity.Name : null;
		}

		/// <summary>
		/// Gets the stored login (password hash) of the current user.
		/// </summary>
		/// <returns>The login, or null.</returns>
		public virtual string GetUserLogin()
		{
			return null;
		}

		/// <summary>
		/// Gets the identifier of the current user as text.
		/// </summary>
		/// <returns>The identifier, or null.</returns>
		public virtual string GetUserInfoId()
		{
			var id = this.UserId;
			return id.HasValue ? id.Value.ToString() : null;
		}

		/// <summary>
		/// Gets the identifier of the current user's information record.
		/// </summary>
		/// <returns>The identifier, or null.</returns>
		public virtual string GetUserInfoIdentifier()
		{
			return this.GetUserInfoId();
		}

		/// <summary>
		/// Gets the data a user logs on with (password hash, salt and format).
		/// </summary>
		/// <param name="login">The login.</param>
		/// <returns>The data, or null when the data source keeps none.</returns>
		public virtual UserLoginData GetUserLoginData(string login)
		{
			return null;
		}

		/// <summary>
		/// Checks whether a user is missing.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns><c>true</c> when no such user exists.</returns>
		public virtual bool IsUserMissing(Guid userId)
		{
			return this.GetUser(userId) == null;
		}

		/// <summary>
		/// Gets the history of a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The history.</returns>
		public virtual UserInfoHistoryEntity[] GetUserHistory(Guid userId)
		{
			return new UserInfoHistoryEntity[0];
		}

		/// <summary>
		/// Gets the kinds of accounts the server can create.
		/// </summary>
		/// <returns>The kinds.</returns>
		public virtual ServerUserType[] GetServerUserTypes()
		{
			return new ServerUserType[0];
		}

		/// <summary>
		/// Gets how licences are assigned to users.
		/// </summary>
		/// <returns>The mode.</returns>
		public virtual UserLicenceTypeMode GetUserLicenceTypeMode()
		{
			return UserLicenceTypeMode.Registered;
		}

		/// <summary>
		/// Authenticates the current user and stores its personal settings.
		/// </summary>
		/// <param name="value">The serialized personal settings.</param>
		/// <returns><c>true</c> when the user is authenticated.</returns>
		public virtual bool AuthenticateUser(string value)
		{
			return this.GetCurrentUser() != null;
		}

		/// <summary>
		/// Creates the current user in the data source.
		/// </summary>
		/// <returns><c>true</c> when the user was created.</returns>
		public virtual bool CreateUser()
		{
			return false;
		}

		/// <summary>
		/// Adds a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns><c>true</c> when the user was added.</returns>
		public virtual bool AddUser(UserEntity user)
		{
			return false;
		}

		/// <summary>
		/// Saves a user.
		/// </summary>
		/// <returns>The result; <see cref="SaveDataRowResult.Error"/> when the data source keeps no users.</returns>
		public virtual SaveDataRowResult SaveUser(UserEntity user, bool isNew, string password, SaveUserOptions options, Guid[] groupIds, SaveUserElement elements)
		{
			return SaveDataRowResult.Error;
		}

		/// <summary>
		/// Deletes a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public virtual bool DeleteUser(Guid userId)
		{
			var user = this.GetUser(userId);
			return user != null && this.DeleteUser(user);
		}

		/// <summary>
		/// Deletes a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public virtual bool DeleteUser(UserEntity user)
		{
			return false;
		}

		/// <summary>
		/// Deletes users by login.
		/// </summary>
		/// <param name="logins">The logins.</param>
		/// <returns>The result.</returns>
		public virtual SaveDataRowResult DeleteUsers(string[] logins)
		{
			if (logins == null || logins.Length == 0)
			{
				return SaveDataRowResult.Ignored;
			}

			var users = this.GetAllUsers() ?? new UserEntity[0];
			foreach (string login in logins)
			{
				var user = users.FirstOrDefault(u => string.Equals(u.UserSecurity.Name, login, StringComparison.OrdinalIgnoreCase));
				if (user == null || !this.DeleteUser(user))
				{
					return SaveDataRowResult.Error;
				}
			}

			return SaveDataRowResult.Success;
		}

		/// <summary>
		/// Checks a user before it is saved.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns><c>true</c> when the user may be saved.</returns>
		public virtual bool ValidateUser(UserEntity user)
		{
			return user != null && this.ValidateUserName(user.UserSecurity.Name, true, false);
		}

		/// <summary>
		/// Checks a user name.
		/// </summary>
		/// <param name="userName">The user name.</param>
		/// <param name="allowDomain">Whether a domain may be given.</param>
		/// <param name="prompt">Whether the user is told of a problem.</param>
		/// <returns><c>true</c> when the name is valid.</returns>
		public virtual bool ValidateUserName(string userName, bool allowDomain, bool prompt)
		{
			if (string.IsNullOrWhiteSpace(userName))
			{
				return false;
			}

			if (!allowDomain && (userName.Contains("\\") || userName.Contains("@")))
			{
				return false;
			}

			return userName.IndexOfAny(new[] { '"', '\'', ';', '\0' }) < 0;
		}

		/// <summary>
		/// Checks a password against the one stored for a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="password">The password.</param>
		/// <returns><c>true</c> when it matches.</returns>
		public virtual bool ValidateUserPassword(UserEntity user, string password)
		{
			return false;
		}

		/// <summary>
		/// Changes the password of a user.
		/// </summary>
		/// <returns><c>true</c> when changed.</returns>
		public virtual bool ChangePassword(UserEntity user, SecureString oldPassword, SecureString newPassword, out string errorMessage)
		{
			errorMessage = "The password can't be changed on this data source.";
			return false;
		}

		/// <summary>
		/// Saves a new password for a user.
		/// </summary>
		/// <returns><c>true</c> when saved.</returns>
		public virtual bool SavePassword(UserEntity user, SecureString oldPassword, SecureString newPassword, out string errorMessage)
		{
			return this.ChangePassword(user, oldPassword, newPassword, out errorMessage);
		}

		/// <summary>
		/// Changes the password of a user; gives the new key the user's data is encrypted with.
		/// </summary>
		/// <returns><c>true</c> when changed.</returns>
		public virtual bool ChangeUserPassword(UserEntity user, SecureString newPassword, SecureString oldPassword, out string newEncryptionKey)
		{
			newEncryptionKey = null;
			string errorMessage;
			return this.ChangePassword(user, oldPassword, newPassword, out errorMessage);
		}

		/// <summary>
		/// Sets a new password for a user (administration).
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="newPassword">The new password.</param>
		/// <returns><c>true</c> when changed.</returns>
		public virtual bool ChangeUserPassword(UserEntity user, string newPassword)
		{
			return this.ChangeServerPassword(user, newPassword);
		}

		/// <summary>
		/// Sets a new password for the server login of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="newPassword">The new password.</param>
		/// <returns><c>true</c> when changed.</returns>
		public virtual bool ChangeServerPassword(UserEntity user, string newPassword)
		{
			return false;
		}

		/// <summary>
		/// Creates the server login of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns><c>true</c> when created.</returns>
		public virtual bool CreateServerLogin(UserEntity user)
		{
			return false;
		}

		/// <summary>
		/// Sends the login e-mail to a user.
		/// </summary>
		/// <param name="email">The e-mail address.</param>
		/// <returns><c>true</c> when sent.</returns>
		public virtual bool SendLoginEmail(string email)
		{
			return false;
		}

		/// <summary>
		/// Sets the connection overrides of the current user.
		/// </summary>
		/// <param name="connectionOverrides">The serialized overrides.</param>
		public virtual void SetConnectionOverrides(string connectionOverrides)
		{
			this.connectionOverrides = connectionOverrides;
			if (this.localUser != null)
			{
				this.localUser.UserAccount.ConnectionOverrides = connectionOverrides;
			}
		}

		/// <summary>
		/// Gets the hash of the current user's connection overrides.
		/// </summary>
		/// <returns>The hash, or null when there are none.</returns>
		public virtual string GetConnectionOverridesHash()
		{
			var user = this.GetCurrentUser();
			string overrides = user == null ? this.connectionOverrides : user.UserAccount.ConnectionOverrides;
			return string.IsNullOrEmpty(overrides) ? null : StringCipher.ComputeHash(overrides);
		}

		/// <summary>
		/// Sets a user setting of the current user.
		/// </summary>
		/// <param name="settingName">The setting.</param>
		/// <param name="value">The value.</param>
		public virtual void SetUserSetting(string settingName, bool value)
		{
			if (!string.IsNullOrEmpty(settingName))
			{
				this.userSettings[settingName] = value;
			}
		}

		/// <summary>
		/// Saves the user settings of the current user.
		/// </summary>
		public virtual void SaveUserSettings()
		{
			this.SaveCustomSecuritySettings();
		}

		/// <summary>
		/// Saves the custom security settings of the current user. The base keeps them in memory only.
		/// </summary>
		public virtual void SaveCustomSecuritySettings()
		{
			var customSecurity = CurrentUser2.CustomSecurity;
			var user = this.GetCurrentUser();
			if (customSecurity != null && user != null)
			{
				user.UserSecurity.CustomSecurity = customSecurity.ToXml();
			}
		}

		/// <summary>
		/// Caches an element read from the server.
		/// </summary>
		/// <param name="element">The element.</param>
		public virtual void CacheServerElement(ServerCacheElement element)
		{
		}

		#endregion

		#region Offline access

		/// <summary>
		/// Checks that offline credentials match the stored ones.
		/// </summary>
		/// <param name="securityInfo">The offline credentials.</param>
		/// <returns><c>true</c> when offline access is allowed.</returns>
		public virtual bool CheckOfflineAccess(SecurityInfo securityInfo)
		{
			return this.IsSecurityInfoAllowed(securityInfo);
		}

		/// <summary>
		/// Checks the offline password.
		/// </summary>
		/// <param name="securityInfo">The offline credentials.</param>
		/// <returns><c>true</c> when the password is right.</returns>
		public virtual bool CheckOfflinePassword(SecurityInfo securityInfo)
		{
			return this.IsSecurityInfoAllowed(securityInfo);
		}

		/// <summary>
		/// Checks that the data source may be used offline with these credentials.
		/// </summary>
		/// <param name="securityInfo">The offline credentials.</param>
		/// <returns><c>true</c> when allowed.</returns>
		public virtual bool ValidateOfflineAccess(SecurityInfo securityInfo)
		{
			return this.IsSecurityInfoAllowed(securityInfo);
		}

		/// <summary>
		/// Checks that stored offline credentials belong to the current offline user.
		/// </summary>
		/// <param name="securityInfo">The offline credentials.</param>
		/// <returns><c>true</c> when they do.</returns>
		internal virtual bool IsSecurityInfoAllowed(SecurityInfo securityInfo)
		{
			if (securityInfo == null || string.IsNullOrEmpty(securityInfo.OfflineHash))
			{
				return false;
			}

			if (!string.IsNullOrEmpty(CurrentUser2.OfflineUserName) && !string.Equals(securityInfo.OfflineUser, CurrentUser2.OfflineUserName, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			return string.IsNullOrEmpty(CurrentUser2.OfflineHash) || string.Equals(securityInfo.OfflineHash, CurrentUser2.OfflineHash, StringComparison.Ordinal);
		}

		#endregion

		#region Two-factor

		/// <summary>
		/// Gets the two-factor settings of a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The settings, or null.</returns>
		public virtual TwoFactorInfo GetTwoFactorInfo(Guid userId)
		{
			return null;
		}

		/// <summary>
		/// Saves the two-factor settings of a user.
		/// </summary>
		/// <param name="userInfoId">The user identifier.</param>
		/// <param name="twoFactorInfo">The settings.</param>
		/// <returns><c>true</c> when saved.</returns>
		public virtual bool SaveTwoFactorInfo(string userInfoId, TwoFactorInfo twoFactorInfo)
		{
			return false;
		}

		/// <summary>
		/// Marks the second factor of a user as connected or disconnected.
		/// </summary>
		/// <param name="id">The user identifier.</param>
		/// <param name="isDisconnected">Whether it is disconnected.</param>
		public virtual void UpdateTwoFactorStatus(string id, bool isDisconnected)
		{
		}

		#endregion

		#region Groups and roles

		/// <summary>
		/// Gets the groups.
		/// </summary>
		/// <returns>The groups.</returns>
		public virtual GroupInfoEntity[] GetGroups()
		{
			return new GroupInfoEntity[0];
		}

		/// <summary>
		/// Gets the groups of a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The groups.</returns>
		public virtual GroupInfoEntity[] GetGroups(Guid userId)
		{
			return new GroupInfoEntity[0];
		}

		/// <summary>
		/// Gets every group.
		/// </summary>
		/// <returns>The groups.</returns>
		public virtual GroupInfoEntity[] GetAllGroups()
		{
			return this.GetGroups() ?? new GroupInfoEntity[0];
		}

		/// <summary>
		/// Gets the group informations.
		/// </summary>
		/// <returns>The groups.</returns>
		public virtual GroupInfoEntity[] GetGroupInfos()
		{
			return this.GetAllGroups();
		}

		/// <summary>
		/// Gets the groups of a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The groups.</returns>
		public virtual GroupInfoEntity[] GetGroupInfosByUser(Guid userId)
		{
			return this.GetGroups(userId) ?? new GroupInfoEntity[0];
		}

		/// <summary>
		/// Gets the groups under a parent group.
		/// </summary>
		/// <param name="parentId">The parent group.</param>
		/// <returns>The groups.</returns>
		public virtual GroupInfoEntity[] GetGroupsByParent(Guid parentId)
		{
			return new GroupInfoEntity[0];
		}

		/// <summary>
		/// Gets the history of a group.
		/// </summary>
		/// <param name="groupId">The group.</param>
		/// <returns>The history.</returns>
		public virtual GroupInfoHistoryEntity[] GetGroupHistory(Guid groupId)
		{
			return new GroupInfoHistoryEntity[0];
		}

		/// <summary>
		/// Gets the groups a user belongs to.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The group identifiers.</returns>
		public virtual Guid[] GetUserGroupIds(Guid userId)
		{
			return (this.GetGroups(userId) ?? new GroupInfoEntity[0]).Select(group => group.ID).ToArray();
		}

		/// <summary>
		/// Gets the security groups of a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The security group identifiers.</returns>
		public virtual Guid[] GetSecurityIdsForUser(Guid userId)
		{
			return new Guid[0];
		}

		/// <summary>
		/// Saves a group.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <returns>The result.</returns>
		public virtual SaveDataRowResult SaveGroup(GroupInfoEntity group)
		{
			return SaveDataRowResult.Error;
		}

		/// <summary>
		/// Deletes a group.
		/// </summary>
		/// <param name="groupId">The group.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public virtual bool DeleteGroup(Guid groupId)
		{
			return false;
		}

		/// <summary>
		/// Deletes a group by number.
		/// </summary>
		/// <param name="id">The number of the group.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public virtual bool DeleteGroupById(int id)
		{
			var groups = this.GetAllGroups();
			return id >= 0 && id < groups.Length && this.DeleteGroup(groups[id].ID);
		}

		/// <summary>
		/// Gets the roles.
		/// </summary>
		/// <returns>The roles.</returns>
		public virtual RoleEntity[] GetRoles()
		{
			return new RoleEntity[0];
		}

		/// <summary>
		/// Saves a role and its members.
		/// </summary>
		/// <returns>The result.</returns>
		public virtual SaveDataRowResult SaveRole(RoleEntity role, Guid[] memberIds, SaveRoleElement elements)
		{
			return SaveDataRowResult.Error;
		}

		/// <summary>
		/// Deletes a role.
		/// </summary>
		/// <param name="role">The role.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public virtual bool DeleteRole(RoleEntity role)
		{
			return false;
		}

		/// <summary>
		/// Removes a role by number.
		/// </summary>
		/// <param name="id">The number of the role.</param>
		/// <returns><c>true</c> when removed.</returns>
		public virtual bool RemoveRoleById(int id)
		{
			var roles = this.GetRoles() ?? new RoleEntity[0];
			return id >= 0 && id < roles.Length && this.DeleteRole(roles[id]);
		}

		/// <summary>
		/// Assigns a role to a user or group (or removes its role when none is given).
		/// </summary>
		/// <param name="principalId">The user or group.</param>
		/// <param name="roleId">The role.</param>
		/// <returns><c>true</c> when assigned.</returns>
		public virtual bool AssignRole(Guid principalId, Guid? roleId)
		{
			return this.SaveUserRole(principalId, roleId);
		}

		/// <summary>
		/// Saves the role of a user.
		/// </summary>
		/// <param name="userId">The user.</param>
		/// <param name="roleId">The role.</param>
		/// <returns><c>true</c> when saved.</returns>
		public virtual bool SaveUserRole(Guid userId, Guid? roleId)
		{
			return false;
		}

		/// <summary>
		/// Gets, for each user given, whether it holds a role (read from the groups of the user).
		/// </summary>
		/// <param name="ownerId">The role.</param>
		/// <param name="users">The users.</param>
		/// <returns>The assignments.</returns>
		public virtual RoleAssignment[] GetRoleAssignments(Guid ownerId, UserEntity[] users)
		{
			string role = ownerId.ToString();
			return (users ?? new UserEntity[0])
				.Where(user => user != null)
				.Select(user => new RoleAssignment
				{
					RoleID = ownerId,
					UserID = user.ID,
					IsAssigned = user.Groups != null && user.Groups.Any(g => string.Equals(g, role, StringComparison.OrdinalIgnoreCase))
				})
				.ToArray();
		}

		/// <summary>
		/// Saves whether users hold a role: changes the groups of each user whose assignment changed and saves it.
		/// </summary>
		/// <param name="ownerId">The role.</param>
		/// <param name="assignments">The assignments.</param>
		/// <param name="users">The users.</param>
		public virtual void SaveRoleAssignments(Guid ownerId, RoleAssignment[] assignments, UserEntity[] users)
		{
			if (assignments == null || users == null)
			{
				return;
			}

			string role = ownerId.ToString();
			foreach (var assignment in assignments)
			{
				var user = users.FirstOrDefault(u => u != null && u.ID == assignment.UserID);
				if (user == null)
				{
					continue;
				}

				var groups = new List<string>(user.Groups ?? new string[0]);
				bool holds = groups.Any(g => string.Equals(g, role, StringComparison.OrdinalIgnoreCase));
				if (holds == assignment.IsAssigned)
				{
					continue;
				}

				if (assignment.IsAssigned)
				{
					groups.Add(role);
				}
				else
				{
					groups.RemoveAll(g => string.Equals(g, role, StringComparison.OrdinalIgnoreCase));
				}

				user.Groups = groups.ToArray();
				Guid[] groupIds = groups.Select(g => { Guid id; return Guid.TryParse(g, out id) ? id : Guid.Empty; }).Where(id => id != Guid.Empty).ToArray();
				this.SaveUser(user, false, null, null, groupIds, SaveUserElement.Server);
			}
		}

		/// <summary>
		/// Gets, for each user given, whether it belongs to a security group.
		/// </summary>
		/// <param name="securityGroupId">The security group.</param>
		/// <param name="users">The users.</param>
		/// <returns>The assignments.</returns>
		public virtual SecurityGroupAssignment[] GetSecurityGroupAssignments(Guid securityGroupId, UserEntity[] users)
		{
			return (users ?? new UserEntity[0])
				.Where(user => user != null)
				.Select(user => new SecurityGroupAssignment
				{
					SecurityGroupID = securityGroupId,
					UserID = user.ID,
					IsAssigned = (this.GetSecurityIdsForUser(user.ID) ?? new Guid[0]).Contains(securityGroupId)
				})
				.ToArray();
		}

		/// <summary>
		/// Saves whether users belong to a security group. The base keeps no security groups: nothing is saved.
		/// </summary>
		/// <param name="securityGroupId">The security group.</param>
		/// <param name="assignments">The assignments.</param>
		/// <param name="users">The users.</param>
		public virtual void SaveSecurityGroupAssignments(Guid securityGroupId, IEnumerable<SecurityGroupAssignment> assignments, UserEntity[] users)
		{
		}

		#endregion

		#region Repositories

		/// <summary>
		/// Gets the repositories.
		/// </summary>
		/// <param name="includeAll">Whether hidden repositories (and the default one) are included.</param>
		/// <returns>The repositories.</returns>
		public virtual RepositoryEntity[] GetRepositories(bool includeAll = false)
		{
			return new RepositoryEntity[0];
		}

		/// <summary>
		/// Reads the repositories of the SQL data source, all of them or the one of a name.
		/// </summary>
		/// <param name="name">The name, or null for all.</param>
		/// <returns>The repositories; none when the data source keeps none.</returns>
		protected virtual RepositoryEntity[] GetRepositories(string name)
		{
			var database = this.SqlParent;
			if (database == null)
			{
				return new RepositoryEntity[0];
			}

			string sql = string.Format("SELECT ID, Name, Description, ImageBytes, ImageName, IsAllowedOffline, RepositorySettings, CreationTime, LastChange FROM {0}Entities", database.SQLTablePrefix);
			var parameters = new List<IDbDataParameter>();
			if (name != null)
			{
				sql += " WHERE Name = @Name";
				parameters.Add(database.CreateParameter("Name", name));
			}

			DataTable table = database.ExecuteDataTable(sql + " ORDER BY Name", parameters.ToArray());
			var repositories = new List<RepositoryEntity>();
			if (table != null)
			{
				using (var reader = table.CreateDataReader())
				{
					while (reader.Read())
					{
						repositories.Add(RepositoryEntity.FromDataReader(reader));
					}
				}
			}

			return repositories.ToArray();
		}

		/// <summary>
		/// Gets a repository by name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The repository, or null.</returns>
		public virtual RepositoryEntity GetRepository(string name)
		{
			return (this.GetRepositories(true) ?? new RepositoryEntity[0]).FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Gets a repository by identifier.
		/// </summary>
		/// <param name="repositoryId">The identifier.</param>
		/// <returns>The repository, or null.</returns>
		public virtual RepositoryEntity GetRepositoryByGuid(string repositoryId)
		{
			Guid id;
			if (!Guid.TryParse(repositoryId, out id))
			{
				return null;
			}

			return (this.GetRepositories(true) ?? new RepositoryEntity[0]).FirstOrDefault(r => r.ID == id);
		}

		/// <summary>
		/// Gets the name of a repository.
		/// </summary>
		/// <param name="repositoryId">The identifier.</param>
		/// <returns>The name, or null.</returns>
		public virtual string GetRepositoryName(Guid repositoryId)
		{
			var repository = this.GetRepositoryByGuid(repositoryId.ToString());
			return repository == null ? null : repository.Name;
		}

		/// <summary>
		/// Gets the name of a repository by number.
		/// </summary>
		/// <param name="id">The number.</param>
		/// <returns>The name, or null.</returns>
		public virtual string GetRepositoryNameById(int id)
		{
			var repositories = this.GetRepositories(true) ?? new RepositoryEntity[0];
			return id >= 0 && id < repositories.Length ? repositories[id].Name : null;
		}

		/// <summary>
		/// Saves a repository.
		/// </summary>
		/// <param name="repository">The repository.</param>
		/// <returns>The result.</returns>
		public virtual SaveDataRowResult SaveRepository(RepositoryEntity repository)
		{
			return SaveDataRowResult.Error;
		}

		/// <summary>
		/// Deletes a repository.
		/// </summary>
		/// <param name="repositoryId">The repository.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public virtual bool DeleteRepository(Guid repositoryId)
		{
			return false;
		}

		/// <summary>
		/// Checks that the current user may use a repository.
		/// </summary>
		/// <param name="repositoryId">The repository.</param>
		/// <returns><c>true</c> when the user may use it.</returns>
		public virtual bool HasUserAccess(Guid repositoryId)
		{
			if (this.IsAdministrator)
			{
				return true;
			}

			return this.GetRepositoryByGuid(repositoryId.ToString()) != null;
		}

		/// <summary>
		/// Gets the repository assignments of roles.
		/// </summary>
		/// <returns>The assignments.</returns>
		public virtual RepositoryAssignmentEntity[] GetRepositoryAssignments(Guid principalId, RoleEntity[] roles)
		{
			return new RepositoryAssignmentEntity[0];
		}

		/// <summary>
		/// Gets the repository assignments of users.
		/// </summary>
		/// <returns>The assignments.</returns>
		public virtual RepositoryAssignmentEntity[] GetRepositoryUserAssignments(Guid principalId, UserEntity[] users)
		{
			return new RepositoryAssignmentEntity[0];
		}

		/// <summary>
		/// Saves the repository assignments of roles.
		/// </summary>
		public virtual void SaveRepositoryAssignments(Guid principalId, IEnumerable<RepositoryAssignmentEntity> assignments, RoleEntity[] roles)
		{
		}

		/// <summary>
		/// Saves the repository assignments of users.
		/// </summary>
		public virtual void SaveRepositoryUserAssignments(Guid principalId, IEnumerable<RepositoryAssignmentEntity> assignments, UserEntity[] users)
		{
		}

		#endregion

		#region Subscriptions

		/// <summary>
		/// Gets the notification subscriptions of a user.
		/// </summary>
		/// <param name="userId">The user.</param>
		/// <returns>The subscriptions.</returns>
		public virtual SubscriptionEntity[] GetSubscriptions(Guid userId)
		{
			return new SubscriptionEntity[0];
		}

		/// <summary>
		/// Saves notification subscriptions.
		/// </summary>
		/// <param name="subscriptions">The subscriptions.</param>
		/// <returns>One result a subscription.</returns>
		public virtual SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
		{
			return (subscriptions ?? new SubscriptionEntity[0]).Select(s => new SaveInfoItem { Result = SaveResult.Error }).ToArray();
		}

		#endregion

		#region Server

		/// <summary>
		/// Gets the version of the server.
		/// </summary>
		/// <returns>The version, or null.</returns>
		public virtual string GetServerVersion()
		{
			return null;
		}

		/// <summary>
		/// Gets the name of the server.
		/// </summary>
		/// <returns>The name, or null.</returns>
		public virtual string GetServerName()
		{
			return this.Parent == null ? null : this.Parent.Name;
		}

		/// <summary>
		/// Gets the identifier of the server.
		/// </summary>
		/// <returns>The identifier, or null.</returns>
		public virtual string GetServerIdentifier()
		{
			return null;
		}

		/// <summary>
		/// Gets the identifier of the online drive of the user.
		/// </summary>
		/// <returns>The identifier, or null.</returns>
		public virtual string GetOnlineDriveId()
		{
			return null;
		}

		#endregion

		#region Security provider

		/// <summary>
		/// Changes the security provider that encrypts the entries.
		/// </summary>
		/// <returns><c>true</c> when changed.</returns>
		public virtual bool ChangeSecurityProvider(ISecurityProviderHost security, ProviderSettings dataSourceSettings)
		{
			return false;
		}

		/// <summary>
		/// Changes the security provider that encrypts the entries.
		/// </summary>
		/// <returns><c>true</c> when changed.</returns>
		public virtual bool ChangeSecurityProvider(ConnectionIdResolver securityProvider, SecurityProviderConfigurationBase configuration)
		{
			return false;
		}

		#endregion

		#region Storage of users

		/// <summary>
		/// Checks whether the account of a user is stored.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="transaction">The transaction.</param>
		/// <returns><c>true</c> when it is.</returns>
		protected bool AccountExists(UserEntity user, IDbTransaction transaction)
		{
			var database = this.SqlParent;
			if (database == null || user == null)
			{
				return false;
			}

			var parameters = new IDbDataParameter[] { database.CreateParameter("ID", database.ToDbValue(user.UserAccount.ID, null)) };
			return database.ExecuteScalar<object>(string.Format("SELECT ID FROM {0}UserInfo WHERE ID = @ID", database.SQLTablePrefix), transaction, parameters) != null;
		}

		/// <summary>
		/// Saves (updates or inserts) the account of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="transaction">The transaction.</param>
		/// <returns><c>true</c> when the account was added, <c>false</c> when it was updated.</returns>
		protected bool SaveUser(UserEntity user, IDbTransaction transaction)
		{
			var database = this.SqlParent;
			if (database == null || user == null)
			{
				return false;
			}

			bool exists = this.AccountExists(user, transaction);
			var account = user.UserAccount;
			var parameters = new IDbDataParameter[]
			{
				database.CreateParameter("ID", database.ToDbValue(account.ID, null)),
				database.CreateParameter("NAME", (object)user.UserSecurity.Name ?? DBNull.Value),
				database.CreateParameter("FULLNAME", (object)account.FullName ?? DBNull.Value),
				database.CreateParameter("ISADMIN", user.UserSecurity.IsAdministrator),
				database.CreateParameter("EMAIL", (object)account.Email ?? DBNull.Value),
				database.CreateParameter("ISTEMPLATE", account.IsTemplate),
				database.CreateParameter("METADATA", user.GetMetaData().ToXml()),
				database.CreateParameter("MUSTCHANGEPASSWORD", account.UserMustChangePasswordAtNextLogon),
				database.CreateParameter("DATAMODIFICATION", DateTime.UtcNow),
				database.CreateParameter("DATAMODIFIER", (object)CurrentUser2.UserName2 ?? DBNull.Value)
			};

			string sql = exists
				? "UPDATE {0}UserInfo SET Name = @NAME, FullName = @FULLNAME, IsAdministrator = @ISADMIN, Email = @EMAIL, IsTemplate = @ISTEMPLATE, Data = @METADATA, MustChangePassword = @MUSTCHANGEPASSWORD, ModifiedDate = @DATAMODIFICATION, ModifiedBy = @DATAMODIFIER WHERE ID = @ID"
				: "INSERT INTO {0}UserInfo (ID, Name, FullName, IsAdministrator, Email, IsTemplate, Data, MustChangePassword, CreationDate, CreatedBy) VALUES (@ID, @NAME, @FULLNAME, @ISADMIN, @EMAIL, @ISTEMPLATE, @METADATA, @MUSTCHANGEPASSWORD, @DATAMODIFICATION, @DATAMODIFIER)";
			database.ExecuteCommand(string.Format(sql, database.SQLTablePrefix), transaction, parameters, -1);
			return !exists;
		}

		/// <summary>
		/// Inserts the security of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="transaction">The transaction.</param>
		protected void InsertUserSecurity(UserEntity user, IDbTransaction transaction)
		{
			var database = this.SqlParent;
			if (database == null || user == null)
			{
				return;
			}

			string sql = "INSERT INTO {0}USERSECURITY (ID, NAME, USERTYPE, ISADMIN, ISENABLED, CANADD, CANDELETE, CANEDIT, PROTECTCUSTOMSECURITY, SVRUSERTYPE, HASACCESSRDM, HASACCESSPVM, HASACCESSWEB, HASACCESSWEBLOGIN, HASACCESSLAUNCHER, DATAMODIFICATION, DATAMODIFIER) "
				+ "VALUES (@ID, @NAME, @USERTYPE, @ISADMIN, @ISENABLED, @CANADD, @CANDELETE, @CANEDIT, @PROTECTCUSTOMSECURITY, @SVRUSERTYPE, @HASACCESSRDM, @HASACCESSPVM, @HASACCESSWEB, @HASACCESSWEBLOGIN, @HASACCESSLAUNCHER, @DATAMODIFICATION, @DATAMODIFIER)";
			database.ExecuteCommand(string.Format(sql, database.SQLTablePrefix), transaction, this.CreateSecurityParameters(database, user), -1);
			if (user is RoleEntity)
			{
				// the user queries tell roles (1) from users (0) by the account's type
				database.ExecuteCommand(string.Format("UPDATE {0}UserInfo SET UserType = 1 WHERE ID = @ID", database.SQLTablePrefix), transaction, new IDbDataParameter[] { database.CreateParameter("ID", database.ToDbValue(user.ID, null)) }, -1);
			}
		}

		/// <summary>
		/// Saves (updates or inserts) the security of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="transaction">The transaction.</param>
		protected void SaveUserSecurity2(UserEntity user, IDbTransaction transaction)
		{
			var database = this.SqlParent;
			if (database == null || user == null)
			{
				return;
			}

			var exists = database.ExecuteScalar<object>(
				string.Format("SELECT ID FROM {0}USERSECURITY WHERE ID = @ID", database.SQLTablePrefix),
				transaction,
				new IDbDataParameter[] { database.CreateParameter("ID", database.ToDbValue(user.UserSecurity.ID, null)) }) != null;
			if (!exists)
			{
				this.InsertUserSecurity(user, transaction);
				return;
			}

			string sql = "UPDATE {0}USERSECURITY SET NAME = @NAME, USERTYPE = @USERTYPE, ISADMIN = @ISADMIN, ISENABLED = @ISENABLED, CANADD = @CANADD, CANDELETE = @CANDELETE, CANEDIT = @CANEDIT, "
				+ "PROTECTCUSTOMSECURITY = @PROTECTCUSTOMSECURITY, SVRUSERTYPE = @SVRUSERTYPE, HASACCESSRDM = @HASACCESSRDM, HASACCESSPVM = @HASACCESSPVM, HASACCESSWEB = @HASACCESSWEB, "
				+ "HASACCESSWEBLOGIN = @HASACCESSWEBLOGIN, HASACCESSLAUNCHER = @HASACCESSLAUNCHER, DATAMODIFICATION = @DATAMODIFICATION, DATAMODIFIER = @DATAMODIFIER WHERE ID = @ID";
			database.ExecuteCommand(string.Format(sql, database.SQLTablePrefix), transaction, this.CreateSecurityParameters(database, user), -1);
		}

		/// <summary>
		/// Saves (updates or inserts) the profile of a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="transaction">The transaction.</param>
		protected void SaveUserProfile2(UserEntity user, IDbTransaction transaction)
		{
			var database = this.SqlParent;
			if (database == null || user == null)
			{
				return;
			}

			var profile = user.UserProfile;
			var parameters = new IDbDataParameter[]
			{
				database.CreateParameter("ID", database.ToDbValue(profile.ID, null)),
				database.CreateParameter("USERID", database.ToDbValue(user.ID, null)),
				database.CreateParameter("FIRSTNAME", (object)profile.FirstName ?? DBNull.Value),
				database.CreateParameter("LASTNAME", (object)profile.LastName ?? DBNull.Value),
				database.CreateParameter("COMPANYNAME", (object)profile.CompanyName ?? DBNull.Value),
				database.CreateParameter("PHONE", (object)profile.Phone ?? DBNull.Value),
				database.CreateParameter("FAX", (object)profile.Fax ?? DBNull.Value),
				database.CreateParameter("ADDRESS", (object)profile.Address ?? DBNull.Value),
				database.CreateParameter("STATE", (object)profile.State ?? DBNull.Value),
				database.CreateParameter("COUNTRYCODE", (object)profile.CountryCode ?? DBNull.Value),
				database.CreateParameter("COUNTRYNAME", (object)profile.CountryName ?? DBNull.Value),
				database.CreateParameter("GRAVATAREMAIL", (object)profile.GravatarEmail ?? DBNull.Value),
				database.CreateParameter("CULTURE", (object)profile.Culture ?? DBNull.Value),
				database.CreateParameter("CREATIONDATE", DateTime.UtcNow)
			};

			var exists = database.ExecuteScalar<object>(
				string.Format("SELECT ID FROM {0}UserProfile WHERE ID = @ID", database.SQLTablePrefix),
				transaction,
				new IDbDataParameter[] { database.CreateParameter("ID", database.ToDbValue(profile.ID, null)) }) != null;
			string sql = exists
				? "UPDATE {0}UserProfile SET USERID = @USERID, FIRSTNAME = @FIRSTNAME, LASTNAME = @LASTNAME, COMPANYNAME = @COMPANYNAME, PHONE = @PHONE, FAX = @FAX, ADDRESS = @ADDRESS, STATE = @STATE, COUNTRYCODE = @COUNTRYCODE, COUNTRYNAME = @COUNTRYNAME, GRAVATAREMAIL = @GRAVATAREMAIL, CULTURE = @CULTURE WHERE ID = @ID"
				: "INSERT INTO {0}UserProfile (ID, USERID, FIRSTNAME, LASTNAME, COMPANYNAME, PHONE, FAX, ADDRESS, STATE, COUNTRYCODE, COUNTRYNAME, GRAVATAREMAIL, CULTURE, CREATIONDATE) VALUES (@ID, @USERID, @FIRSTNAME, @LASTNAME, @COMPANYNAME, @PHONE, @FAX, @ADDRESS, @STATE, @COUNTRYCODE, @COUNTRYNAME, @GRAVATAREMAIL, @CULTURE, @CREATIONDATE)";
			database.ExecuteCommand(string.Format(sql, database.SQLTablePrefix), transaction, parameters, -1);
		}

		/// <summary>
		/// Builds the parameters of the security of a user.
		/// </summary>
		/// <param name="database">The database.</param>
		/// <param name="user">The user.</param>
		/// <returns>The parameters.</returns>
		private IDbDataParameter[] CreateSecurityParameters(SqlDataSource2 database, UserEntity user)
		{
			var security = user.UserSecurity;
			return new IDbDataParameter[]
			{
				database.CreateParameter("ID", database.ToDbValue(security.ID, null)),
				database.CreateParameter("NAME", security.Name),
				database.CreateParameter("USERTYPE", (int)security.UserType),
				database.CreateParameter("ISADMIN", security.IsAdministrator),
				database.CreateParameter("ISENABLED", security.IsEnabled),
				database.CreateParameter("CANADD", security.CanAdd),
				database.CreateParameter("CANDELETE", security.CanDelete),
				database.CreateParameter("CANEDIT", security.CanEdit),
				database.CreateParameter("PROTECTCUSTOMSECURITY", (object)security.GetProtectCustomSecurity() ?? DBNull.Value),
				database.CreateParameter("SVRUSERTYPE", (int)security.ServerUserType),
				database.CreateParameter("HASACCESSRDM", security.HasAccessRDM),
				database.CreateParameter("HASACCESSPVM", security.HasAccessPVM),
				database.CreateParameter("HASACCESSWEB", security.HasAccessWeb),
				database.CreateParameter("HASACCESSWEBLOGIN", security.HasAccessWebLogin),
				database.CreateParameter("HASACCESSLAUNCHER", security.HasAccessLauncher),
				database.CreateParameter("DATAMODIFICATION", DateTime.UtcNow),
				database.CreateParameter("DATAMODIFIER", (object)CurrentUser2.UserName2 ?? DBNull.Value)
			};
		}

		#endregion

		#region User summary

		/// <summary>
		/// Summary of a user, for lists.
		/// </summary>
		private sealed class UserSummary : IUserSummary
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="UserSummary"/> class.
			/// </summary>
			/// <param name="user">The user.</param>
			public UserSummary(UserEntity user)
			{
				this.ID = user.ID;
				this.Name = user.UserSecurity.Name;
				this.FullName = user.UserAccount.FullName;
				this.Email = user.UserAccount.Email;
				this.IsAdministrator = user.UserSecurity.IsAdministrator;
				this.IsEnabled = user.UserSecurity.IsEnabled;
			}

			/// <inheritdoc />
			public Guid ID { get; private set; }

			/// <inheritdoc />
			public string Name { get; private set; }

			/// <inheritdoc />
			public string FullName { get; private set; }

			/// <inheritdoc />
			public string Email { get; private set; }

			/// <inheritdoc />
			public bool IsAdministrator { get; private set; }

			/// <inheritdoc />
			public bool IsEnabled { get; private set; }
		}

		#endregion
	}
}
