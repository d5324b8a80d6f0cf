namespace App
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Threading.Tasks;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// The user logged on the current data source: identity, rights and offline credentials.
	/// </summary>
	public static class CurrentUser2
	{
		#region Fields

		/// <summary>
		/// Synchronizes the loading of the user.
		/// </summary>
		private static readonly object SyncRoot = new object();

		/// <summary>
		/// The user loaded from the data source.
		/// </summary>
		private static UserEntity currentUser;

		/// <summary>
		/// The data source the user was loaded from.
		/// </summary>
		private static DataSourceBase loadedFrom;

		/// <summary>
		/// The custom security of the user, read from its security.
		/// </summary>
		private static CustomSecurity customSecurity;

		/// <summary>
		/// The repositories the user can see.
		/// </summary>
		private static RepositoryEntity[] repositories;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the hash of the password kept for offline use.
		/// </summary>
		public static string OfflineHash { get; set; }

		/// <summary>
		/// Gets or sets the user name kept for offline use.
		/// </summary>
		public static string OfflineUserName { get; set; }

		/// <summary>
		/// Gets the identifier of the user, when one is loaded.
		/// </summary>
		public static Guid? UserInfoID
		{
			get
			{
				var user = currentUser;
				return user == null ? (Guid?)null : user.ID;
			}
		}

		/// <summary>
		/// Gets the context identifier sent with the SQL session (the user identifier as text).
		/// </summary>
		public static string UserInfoContext
		{
			get
			{
				var id = UserInfoID;
				return id.HasValue ? id.Value.ToString() : string.Empty;
			}
		}

		/// <summary>
		/// Gets the name of the operating system user (DOMAIN\user).
		/// </summary>
		public static string LoggedUserName
		{
			get
			{
				string domain = Environment.UserDomainName;
				return string.IsNullOrEmpty(domain) || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
					? Environment.UserName
					: domain + "\\" + Environment.UserName;
			}
		}

		/// <summary>
		/// Gets the name under which the current user acts, for logs and stamps.
		/// </summary>
		public static string CurrentUserInfoId
		{
			get
			{
				return LoggedUserName;
			}
		}

		/// <summary>
		/// Gets the login name of the user on the data source.
		/// </summary>
		public static string UserName
		{
			get
			{
				var user = currentUser;
				if (user != null && !string.IsNullOrEmpty(user.UserSecurity.Name))
				{
					return user.UserSecurity.Name;
				}

				var security = Security;
				if (security != null)
				{
					string name = security.CurrentUserName;
					if (!string.IsNullOrEmpty(name))
					{
						return name;
					}
				}

				return Environment.UserName;
			}
		}

		/// <summary>
		/// Gets the user name written in the "created by" and "modified by" stamps.
		/// </summary>
		public static string UserName2
		{
			get
			{
				return UserName;
			}
		}

		/// <summary>
		/// Gets the login name of the user.
		/// </summary>
		public static string LoginName
		{
			get
			{
				return UserName;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a user is loaded and enabled.
		/// </summary>
		public static bool IsActive
		{
			get
			{
				var user = currentUser;
				return user != null && user.UserSecurity.IsEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user is an administrator. Without user security everyone is.
		/// </summary>
		public static bool IsAdministrator
		{
			get
			{
				var user = currentUser;
				if (user != null)
				{
					return user.UserSecurity.IsAdministrator;
				}

				var security = Security;
				return security == null || !security.IsUserSecurityEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may change the password.
		/// </summary>
		public static bool IsChangePasswordAllowed
		{
			get
			{
				var user = currentUser;
				return user == null || user.UserAccount.IsChangePasswordAllowed;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user may export entries.
		/// </summary>
		public static bool CanExport
		{
			get
			{
				if (IsAdministrator)
				{
					return true;
				}

				var security = Security;
				return security != null && security.CanExportData;
			}
		}

		/// <summary>
		/// Gets a value indicating whether passwords are kept from being shown in clear text to this user.
		/// </summary>
		public static bool DisabledTextPassword
		{
			get
			{
				if (IsAdministrator)
				{
					return false;
				}

				var settings = ConnectionService2.Settings;
				return settings != null && !settings.AllowRevealPassword;
			}
		}

		/// <summary>
		/// Gets a value indicating whether passwords may be exported in clear text when no master password protects the export.
		/// </summary>
		public static bool AllowClearTextPasswordIfNoMasterPassword
		{
			get
			{
				return IsAdministrator;
			}
		}

		/// <summary>
		/// Gets the key the user's private values are encrypted with; null when the data source supplies none.
		/// </summary>
		public static string EncryptionKey { get; internal set; }

		/// <summary>
		/// Gets the language of the user.
		/// </summary>
		public static string Language
		{
			get
			{
				var user = currentUser;
				if (user != null && !string.IsNullOrEmpty(user.UserProfile.Culture))
				{
					return user.UserProfile.Culture;
				}

				return CultureInfo.CurrentUICulture.Name;
			}
		}

		/// <summary>
		/// Gets the custom security of the user.
		/// </summary>
		public static CustomSecurity CustomSecurity
		{
			get
			{
				var user = currentUser;
				if (user == null)
				{
					return null;
				}

				if (customSecurity == null)
				{
					customSecurity = user.UserSecurity.GetCustomSecurityObject() ?? new CustomSecurity();
				}

				return customSecurity;
			}
		}

		/// <summary>
		/// Gets the repositories the user can see.
		/// </summary>
		public static RepositoryEntity[] Repositories
		{
			get
			{
				if (repositories == null)
				{
					var security = Security;
					repositories = (security == null ? null : security.GetRepositories(false)) ?? new RepositoryEntity[0];
				}

				return repositories;
			}
		}

		/// <summary>
		/// Gets the users security of the current data source.
		/// </summary>
		private static RepositoryBase Security
		{
			get
			{
				var dataSource = loadedFrom ?? ConnectionService2.CurrentDataSource;
				return dataSource == null ? null : dataSource.Security;
			}
		}

		#endregion

		#region Loading

		/// <summary>
		/// Loads the user from a data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <returns><c>true</c> when a user was loaded.</returns>
		public static bool LoadUserInfo(DataSourceBase dataSource)
		{
			if (dataSource == null || dataSource.Security == null)
			{
				return false;
			}

			UserEntity user = dataSource.Security.GetCurrentUser();
			lock (SyncRoot)
			{
				loadedFrom = dataSource;
				currentUser = user;
				customSecurity = null;
				repositories = null;
			}

			return user != null;
		}

		/// <summary>
		/// Forgets the user and loads it again from a data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <returns><c>true</c> when a user was loaded.</returns>
		public static bool Reload(DataSourceBase dataSource)
		{
			if (dataSource != null && dataSource.Security != null)
			{
				dataSource.Security.ClearCachedUser();
			}

			Reset();
			return LoadUserInfo(dataSource);
		}

		/// <summary>
		/// Loads the user again from the current data source.
		/// </summary>
		public static void Refresh()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			Reload(dataSource);
		}

		/// <summary>
		/// Forgets the user.
		/// </summary>
		public static void Reset()
		{
			lock (SyncRoot)
			{
				currentUser = null;
				loadedFrom = null;
				customSecurity = null;
				repositories = null;
				EncryptionKey = null;
			}
		}

		/// <summary>
		/// Forgets the custom security read from the user; it is read again when next needed.
		/// </summary>
		internal static void ResetSettings()
		{
			customSecurity = null;
		}

		/// <summary>
		/// Gets the user loaded.
		/// </summary>
		/// <returns>The user, or null.</returns>
		public static UserEntity GetUserEntity()
		{
			return currentUser;
		}

		/// <summary>
		/// Loads the user from a data source and checks that it may log on.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <returns><c>true</c> when the user is known and enabled, or the data source has no user security.</returns>
		public static bool CheckCredentials(DataSourceBase dataSource)
		{
			if (dataSource == null)
			{
				return false;
			}

			var security = dataSource.Security;
			if (security == null || !security.IsUserSecurityEnabled)
			{
				Reset();
				loadedFrom = dataSource;
				return true;
			}

			if (!LoadUserInfo(dataSource))
			{
				return false;
			}

			return currentUser.UserSecurity.IsEnabled;
		}

		/// <summary>
		/// Checks that the user may use the data source in a mode.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="mode">The access mode.</param>
		/// <returns><c>true</c> when access is allowed.</returns>
		public static bool UserHasAccess(UserEntity user, UserHasAccessMode mode)
		{
			if (user == null)
			{
				var security = Security;
				return security == null || !security.IsUserSecurityEnabled;
			}

			if (!user.UserSecurity.IsEnabled)
			{
				return false;
			}

			if (mode == UserHasAccessMode.ReadOnly)
			{
				return true;
			}

			return user.UserSecurity.IsAdministrator || user.UserSecurity.HasAccessRDM;
		}

		/// <summary>
		/// Checks a user name and password against the offline credentials.
		/// </summary>
		/// <param name="userName">The user name.</param>
		/// <param name="password">The password.</param>
		/// <returns><c>true</c> when they match.</returns>
		public static bool HasValidOfflineCredentials(string userName, string password)
		{
			if (string.IsNullOrEmpty(OfflineHash) || string.IsNullOrEmpty(OfflineUserName))
			{
				return false;
			}

			if (!string.Equals(OfflineUserName, userName, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			return string.Equals(OfflineHash, StringCipher.ComputeHash(password ?? string.Empty), StringComparison.Ordinal);
		}

		#endregion

		#region Groups and rights

		/// <summary>
		/// Gets the security groups of a user.
		/// </summary>
		/// <param name="userId">The user.</param>
		/// <param name="includeRoles">Whether the groups of the user's roles count.</param>
		/// <returns>The group identifiers.</returns>
		public static Guid[] GetSecurityGroupIds(Guid userId, bool includeRoles)
		{
			var security = Security;
			if (security == null)
			{
				return new Guid[0];
			}

			var ids = new List<Guid>(security.GetSecurityIdsForUser(userId) ?? new Guid[0]);
			if (includeRoles)
			{
				ids.AddRange(security.GetUserGroupIds(userId) ?? new Guid[0]);
			}

			return ids.Distinct().ToArray();
		}

		/// <summary>
		/// Gets the groups a user belongs to.
		/// </summary>
		/// <param name="userId">The user.</param>
		/// <param name="includeSecurityGroups">Whether the user's security groups count.</param>
		/// <returns>The group identifiers.</returns>
		public static Guid[] GetUserGroupIds(Guid userId, bool includeSecurityGroups)
		{
			var security = Security;
			if (security == null)
			{
				return new Guid[0];
			}

			var ids = new List<Guid>(security.GetUserGroupIds(userId) ?? new Guid[0]);
			if (includeSecurityGroups)
			{
				ids.AddRange(security.GetSecurityIdsForUser(userId) ?? new Guid[0]);
			}

			return ids.Distinct().ToArray();
		}

		/// <summary>
		/// Gets the groups a user is a member of.
		/// </summary>
		/// <param name="userId">The user.</param>
		/// <param name="includeSecurityGroups">Whether the user's security groups count.</param>
		/// <returns>The group identifiers.</returns>
		public static Guid[] GetGroupMembershipID(Guid userId, bool includeSecurityGroups)
		{
			return GetUserGroupIds(userId, includeSecurityGroups);
		}

		/// <summary>
		/// Checks that a security group is open to the user: no group, or one of the user's groups.
		/// </summary>
		/// <param name="securityGroup">The security group of the item (a Guid or its text).</param>
		/// <param name="groupIds">The groups of the user.</param>
		/// <returns><c>true</c> when the item is open to the user.</returns>
		public static bool ContainsAnyGroup(object securityGroup, IEnumerable<Guid> groupIds)
		{
			Guid id = ToGroupId(securityGroup);
			if (id == Guid.Empty)
			{
				return true;
			}

			return groupIds != null && groupIds.Contains(id);
		}

		/// <summary>
		/// Checks that the user has the right given by a security group.
		/// </summary>
		/// <param name="securityGroup">The security group of the item (a Guid or its text).</param>
		/// <param name="groupIds">The groups of the user.</param>
		/// <returns><c>true</c> when the user may use the item.</returns>
		public static bool UserHasRight(object securityGroup, Guid[] groupIds)
		{
			return IsAdministrator || ContainsAnyGroup(securityGroup, groupIds);
		}

		/// <summary>
		/// Gets the name of a security group.
		/// </summary>
		/// <param name="securityGroup">The security group.</param>
		/// <param name="groups">The known groups.</param>
		/// <returns>The name, or an empty string.</returns>
		public static string GetSecurityGroupName(object securityGroup, GroupInfoEntity[] groups)
		{
			Guid id = ToGroupId(securityGroup);
			if (id == Guid.Empty || groups == null)
			{
				return string.Empty;
			}

			var group = groups.FirstOrDefault(g => g != null && g.ID == id);
			return group == null ? string.Empty : group.Name;
		}

		/// <summary>
		/// Resolves the security group a template names (by identifier or by name).
		/// </summary>
		/// <param name="templateSecurityGroup">The identifier or the name of the group.</param>
		/// <returns>The group identifier, or <see cref="Guid.Empty"/>.</returns>
		public static Guid ResolveSecurityGroup(string templateSecurityGroup)
		{
			if (string.IsNullOrEmpty(templateSecurityGroup))
			{
				return Guid.Empty;
			}

			Guid id;
			if (Guid.TryParse(templateSecurityGroup, out id))
			{
				return id;
			}

			var security = Security;
			var groups = security == null ? null : security.GetGroupInfos();
			if (groups == null)
			{
				return Guid.Empty;
			}

			var group = groups.FirstOrDefault(g => g != null && string.Equals(g.Name, templateSecurityGroup, StringComparison.OrdinalIgnoreCase));
			return group == null ? Guid.Empty : group.ID;
		}

		/// <summary>
		/// Reads a security group identifier; an empty or unreadable one means "no group".
		/// </summary>
		/// <param name="securityGroup">The identifier, as a Guid or as text.</param>
		/// <returns>The identifier, or <see cref="Guid.Empty"/>.</returns>
		private static Guid ToGroupId(object securityGroup)
		{
			if (securityGroup is Guid)
			{
				return (Guid)securityGroup;
			}

			Guid id;
			string text = securityGroup as string;
			return !string.IsNullOrEmpty(text) && Guid.TryParse(text, out id) ? id : Guid.Empty;
		}

		/// <summary>
		/// Checks that the user may edit an entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when the user may edit it.</returns>
		public static bool CanEdit(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}

			if (IsAdministrator)
			{
				return true;
			}

			var user = currentUser;
			if (user == null || !user.UserSecurity.CanEdit)
			{
				return false;
			}

			return CanView(connection);
		}

		/// <summary>
		/// Checks, in the background, that the user may see an entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns>The task giving the answer.</returns>
		public static Task<bool> CanViewAsync(Connection connection)
		{
			return Task.Run(() => CanView(connection));
		}

		/// <summary>
		/// Checks that the user may add entries to a group (folder).
		/// </summary>
		/// <param name="group">The group path.</param>
		/// <returns>The answer and, when refused, the reason.</returns>
		public static RightResult CanAddToGroup(string group)
		{
			if (IsAdministrator)
			{
				return new RightResult(true, null);
			}

			var user = currentUser;
			if (user == null || !user.UserSecurity.CanAdd)
			{
				return new RightResult(false, string.Format(CultureInfo.CurrentCulture, "{0}: {1}", group, Messages.AccessToTheDataSourceRefusedPleaseContactYourAdministrator));
			}

			return new RightResult(true, null);
		}

		/// <summary>
		/// Checks that the user may see an entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when the user may see it.</returns>
		private static bool CanView(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}

			if (IsAdministrator || ToGroupId(connection.SecurityGroup) == Guid.Empty)
			{
				return true;
			}

			var id = UserInfoID;
			if (!id.HasValue)
			{
				return false;
			}

			return ContainsAnyGroup(connection.SecurityGroup, GetSecurityGroupIds(id.Value, true));
		}

		#endregion

		#region States and entry helpers of the current user

		/// <summary>Gets a value indicating whether the user may edit entries (the user's own right).</summary>
		public static bool CanEditEntries => IsAdministrator || (currentUser != null && currentUser.UserSecurity.CanEdit);

		/// <summary>Gets a value indicating whether the user may see entries: an enabled user, or no user security.</summary>
		public static bool CanViewEntries => UserHasAccess(currentUser, UserHasAccessMode.ReadOnly);

		/// <summary>Gets a value indicating whether the user may delete entries.</summary>
		public static bool CanDelete => IsAdministrator || (currentUser != null && currentUser.UserSecurity.CanDelete);

		/// <summary>Gets a value indicating whether the user may open entries.</summary>
		public static bool CanConnect => UserHasAccess(currentUser, UserHasAccessMode.Normal);

		/// <summary>Gets a value indicating whether the user may import entries.</summary>
		public static bool CanImport => IsAdministrator || (Security != null && Security.CanImportData);

		/// <summary>Gets a value indicating whether the user may manage the users.</summary>
		public static bool CanManageUsers => IsAdministrator || (Security != null && Security.CanEditUser);

		/// <summary>Gets a value indicating whether the user may manage the user groups.</summary>
		public static bool CanManageGroups => IsAdministrator || (Security != null && Security.CanEditGroup);

		/// <summary>Gets a value indicating whether the user may manage the vaults (repositories).</summary>
		public static bool CanManageVaults => IsAdministrator || (Security != null && Security.CanManageRepositories);

		/// <summary>Gets a value indicating whether the user may manage the reports.</summary>
		public static bool CanManageReports => IsAdministrator;

		/// <summary>Gets a value indicating whether the user may manage the security.</summary>
		public static bool CanManageSecurity => IsAdministrator || (Security != null && Security.CanManageSecurity);

		/// <summary>Gets the security facade of the current data source, when it has one.</summary>
		public static ISecurityFacade Permissions => ConnectionService2.CurrentDataSource as ISecurityFacade;

		/// <summary>Gets the user security of the current data source.</summary>
		public static RepositoryBase ConnectionOptions => Security;

		/// <summary>Gets or sets the alias of the user.</summary>
		public static string Alias { get; set; }

		/// <summary>Gets or sets a value indicating whether the account is locked.</summary>
		public static bool IsLocked { get; set; }

		/// <summary>Gets or sets a value indicating whether a second factor is required.</summary>
		public static bool IsTwoFactorRequired { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may log on.</summary>
		public static bool IsLoginAllowed { get; set; }

		/// <summary>Gets or sets a value indicating whether the password has expired.</summary>
		public static bool IsPasswordExpired { get; set; }

		/// <summary>Gets or sets a value indicating whether the account is suspended.</summary>
		public static bool IsSuspended { get; set; }

		/// <summary>Gets or sets a value indicating whether the user only reads.</summary>
		public static bool IsReadOnly { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is hidden.</summary>
		public static bool IsHidden { get; set; }

		/// <summary>Gets or sets a value indicating whether the account expires soon.</summary>
		public static bool IsExpiring { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is a guest.</summary>
		public static bool IsGuest { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is a domain user.</summary>
		public static bool IsDomainUser { get; set; }

		/// <summary>Gets or sets a value indicating whether single sign-on is on.</summary>
		public static bool IsSsoEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is enrolled in multi-factor authentication.</summary>
		public static bool IsMfaEnrolled { get; set; }

		/// <summary>Gets or sets a value indicating whether the user was invited.</summary>
		public static bool IsInvited { get; set; }

		/// <summary>Gets or sets a value indicating whether the user was approved.</summary>
		public static bool IsApproved { get; set; }

		/// <summary>Gets or sets a value indicating whether an administrator disabled the user.</summary>
		public static bool IsDisabledByAdmin { get; set; }

		/// <summary>Gets or sets a value indicating whether notifications are on.</summary>
		public static bool IsNotificationsEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the user's actions are audited.</summary>
		public static bool IsAuditEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the user logs on automatically.</summary>
		public static bool IsAutoLogin { get; set; }

		/// <summary>Gets or sets a value indicating whether remote logon is allowed.</summary>
		public static bool IsRemoteLoginAllowed { get; set; }

		/// <summary>Gets or sets a value indicating whether the user comes from the cache.</summary>
		public static bool IsCached { get; set; }

		/// <summary>Gets an entry the user may see.</summary>
		public static ConnectionResult GetConnectionHandle(Connection connection)
		{
			return new ConnectionResult(CanView(connection) ? connection : null);
		}

		/// <summary>Gets an entry, by name, that the user may see.</summary>
		public static ConnectionResult FindConnectionHandle(string name)
		{
			return GetConnectionHandle(ConnectionService2.GetConnectionByName(name));
		}

		/// <summary>Gets the stored entry of an entry the user may see.</summary>
		public static ConnectionResult ResolveConnection(Connection connection)
		{
			return GetConnectionHandle(connection == null ? null : ConnectionService2.FindConnection(connection.ID) ?? connection);
		}

		/// <summary>Checks that the user may see every entry.</summary>
		public static bool ResolveConnection(Connection[] connections)
		{
			return connections != null && connections.All(c => ResolveConnection(c).Success);
		}

		/// <summary>Opens an entry, by name, that the user may open.</summary>
		public static ConnectionResult OpenConnectionByName(string name)
		{
			Connection connection = FindConnectionHandle(name).Connection;
			return new ConnectionResult(CanConnectTo(connection) && ConnectionService2.OpenConnection(connection, OpenConnectionMode.Default) != null ? connection : null);
		}

		/// <summary>Gets a copy of an entry the user may see.</summary>
		public static ConnectionResult GetConnectionCopy(Connection connection)
		{
			return new ConnectionResult(CanView(connection) ? ConnectionService2.CloneConnection(connection, true) : null);
		}

		/// <summary>Gets a copy of an entry, by name, that the user may see.</summary>
		public static ConnectionResult GetConnectionCopyByName(string name)
		{
			return GetConnectionCopy(ConnectionService2.GetConnectionByName(name));
		}

		/// <summary>Checks that the user may open an entry.</summary>
		public static bool CanConnectTo(Connection connection)
		{
			return CanConnect && CanView(connection);
		}

		/// <summary>Records that the user opened (<c>true</c>) or closed an entry.</summary>
		public static bool SetConnectionState(Connection connection, bool state)
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (connection == null || dataSource == null)
			{
				return false;
			}

			return state ? dataSource.State.SetConnectionStateAt(connection, UserName, DateTime.Now) : dataSource.State.MarkConnectionClosed(connection);
		}

		/// <summary>Checks that an entry is not private.</summary>
		public static bool IsConnectionShared(Connection connection)
		{
			return connection != null && !connection.IsPrivate;
		}

		/// <summary>Checks that the user may see an entry.</summary>
		public static bool IsConnectionReadable(Connection connection)
		{
			return CanView(connection);
		}

		/// <summary>Checks that a user is enabled.</summary>
		public static bool IsUserActive(UserEntity user)
		{
			return user != null && user.UserSecurity.IsEnabled;
		}

		/// <summary>Gets the folder and name of an entry.</summary>
		public static string GetConnectionPath(Connection connection)
		{
			return connection == null ? string.Empty : string.IsNullOrEmpty(connection.Group) ? connection.Name : connection.Group + "\\" + connection.Name;
		}

		/// <summary>Gets who created an entry.</summary>
		public static string GetConnectionOwner(Connection connection)
		{
			return connection == null ? string.Empty : connection.CreatedBy;
		}

		/// <summary>Joins the names of an entry and of the folders above it.</summary>
		public static string JoinConnectionNames(Connection connection, string separator)
		{
			return GetConnectionPath(connection).Replace("\\", separator);
		}

		/// <summary>Gets the second-factor settings of a user.</summary>
		public static TwoFactorInfo GetTwoFactorInfo(Guid userId)
		{
			return Security == null ? null : Security.GetTwoFactorHint(userId);
		}

		/// <summary>Gets the users as a table.</summary>
		public static System.Data.DataTable GetUserDataTable()
		{
			return Security == null ? null : Security.GetUsersTable();
		}

		/// <summary>Gets the names of the users.</summary>
		public static string[] GetUserNames()
		{
			return Security == null ? new string[0] : Security.GetUserNames();
		}

		/// <summary>Gets the description of an entry.</summary>
		public static string GetConnectionDescription(Connection connection)
		{
			return connection == null ? string.Empty : connection.Description;
		}

		/// <summary>Checks that offline credentials are kept.</summary>
		public static bool HasOfflineSession()
		{
			return !string.IsNullOrEmpty(OfflineHash);
		}

		/// <summary>Checks that a logon target is one of the items, ignoring case when asked.</summary>
		public static bool ValidateLoginTarget(string target, bool ignoreCase, IEnumerable<string> items)
		{
			return items != null && items.Contains(target, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
		}

		/// <summary>Checks a user's password.</summary>
		public static bool VerifyUserPassword(UserEntity user, string password)
		{
			return user != null && Security != null && Security.ValidatePassword(user, password);
		}

		/// <summary>Checks a code against the second-factor settings.</summary>
		public static bool VerifyTwoFactorCode(string code, TwoFactorInfo twoFactorInfo)
		{
			return twoFactorInfo != null && !string.IsNullOrEmpty(code) && code == twoFactorInfo.ValidationCode;
		}

		/// <summary>Keeps (or forgets) the offline credentials.</summary>
		public static void UpdateOfflineState(string value, bool enabled)
		{
			OfflineHash = enabled ? value : null;
		}

		/// <summary>Gets the account kinds of the server's users.</summary>
		public static ServerUserType[] GetServerUserTypes()
		{
			ISecurityFacade permissions = Permissions;
			return permissions == null ? new ServerUserType[0] : permissions.GetServerUserTypes();
		}

		/// <summary>Saves the users' logon names.</summary>
		public static SaveDataRowResult SaveUserRows(string[] rows)
		{
			SecurityDataSourceFacade facade = Permissions as SecurityDataSourceFacade;
			return facade == null ? SaveDataRowResult.Ignored : facade.SaveUserLogins(rows);
		}

		/// <summary>Checks that a user may log on.</summary>
		public static bool CanUserLogin(UserEntity user)
		{
			return UserHasAccess(user, UserHasAccessMode.Normal);
		}

		/// <summary>Enables or disables a user and sets whether it is an administrator.</summary>
		public static bool TryUpdateUser(string userName, bool isEnabled, bool isAdministrator)
		{
			UserEntity user = Security == null ? null : Security.GetUsers().FirstOrDefault(u => string.Equals(u.UserSecurity.Name, userName, StringComparison.OrdinalIgnoreCase));
			if (user == null)
			{
				return false;
			}

			user.UserSecurity.IsEnabled = isEnabled;
			user.UserSecurity.IsAdministrator = isAdministrator;
			return Security.SaveUser(user, false, null, null, null, SaveUserElement.All) != SaveDataRowResult.Error;
		}

		#endregion

		#region Nested types

		/// <summary>
		/// The session of the user.
		/// </summary>
		public static class Session
		{
			/// <summary>
			/// Gets the name under which the current user acts.
			/// </summary>
			public static string CurrentUserInfoId
			{
				get
				{
					return CurrentUser2.CurrentUserInfoId;
				}
			}
		}

		/// <summary>
		/// Answer to a rights question, with the reason of a refusal.
		/// </summary>
		public sealed class RightResult
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="RightResult"/> class.
			/// </summary>
			/// <param name="result">Whether the action is allowed.</param>
			/// <param name="message">The reason of a refusal.</param>
			public RightResult(bool result, string message)
			{
				this.Result = result;
				this.Message = message;
			}

			/// <summary>Gets a value indicating whether the action is allowed.</summary>
			public bool Result { get; private set; }

			/// <summary>Gets the reason of a refusal.</summary>
			public string Message { get; private set; }

			/// <inheritdoc />
			public override string ToString()
			{
				return this.Message ?? string.Empty;
			}
		}

		#endregion
	}
}
