namespace App
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// The names a server's user administration calls the users, roles, groups and repositories by.
	/// </summary>
	public partial class RepositoryBase
	{
		/// <summary>Checks that the current user may use a repository (or the entity of one).</summary>
		public bool HasAccessRight(Guid securityEntityId)
		{
			return this.HasUserAccess(securityEntityId);
		}

		/// <summary>Checks that the current user may use an entity, in its repository when one is given.</summary>
		public bool HasAccessRight(Guid securityEntityId, Guid? repositoryId)
		{
			return this.HasUserAccess(repositoryId ?? securityEntityId);
		}

		/// <summary>Checks that the current user may manage a role.</summary>
		public bool HasAccessRight(RoleEntity role)
		{
			return role != null && this.CanEditRole;
		}

		/// <summary>Checks that the current user may manage a user.</summary>
		public bool HasAccessRight(UserEntity user)
		{
			return user != null && this.CanEditUser;
		}

		/// <summary>Checks that the current user may delete a user.</summary>
		public bool HasOwnerDelegation(UserEntity user)
		{
			return user != null && this.CanDeleteUser;
		}

		/// <summary>Gets the groups the current user sees.</summary>
		public GroupInfoEntity[] GetGroupsAccessibleToLoggedUser()
		{
			return this.GetGroups();
		}

		/// <summary>Gets the users the current user sees.</summary>
		public UserEntity[] GetUsersAccessibleToLoggedUser()
		{
			return this.GetUsers();
		}

		/// <summary>Gets the names of the users.</summary>
		public string[] GetUsersName()
		{
			return this.GetUserNames();
		}

		/// <summary>Gets the groups a user belongs to.</summary>
		public Guid[] GetUserAssignedGroupIds(Guid userId)
		{
			return this.GetUserGroupIds(userId);
		}

		/// <summary>Gets the notification subscriptions of a user.</summary>
		public SubscriptionEntity[] GetUserSubscription(Guid userId)
		{
			return this.GetSubscriptions(userId);
		}

		/// <summary>Gets the two-factor settings of a user, or null.</summary>
		public TwoFactorInfo GetTwoFactorHint(Guid userId)
		{
			return this.GetTwoFactorInfo(userId);
		}

		/// <summary>Saves the two-factor settings of a user.</summary>
		public bool SetTwoFactorHint(string userId, TwoFactorInfo info)
		{
			return this.SaveTwoFactorInfo(userId, info);
		}

		/// <summary>Checks a password against the one stored for a user.</summary>
		public bool ValidatePassword(UserEntity user, string password)
		{
			return this.ValidateUserPassword(user, password);
		}

		/// <summary>Checks that a user may log on: the password need not be changed first.</summary>
		public bool CheckPasswordisExpired(UserEntity user)
		{
			return user != null && !user.UserAccount.UserMustChangePasswordAtNextLogon;
		}

		/// <summary>Gets the repository assignments of a user, through the roles given.</summary>
		public RepositoryAssignmentEntity[] GetUserAssignmentRepositories(Guid userId, RoleEntity[] roles)
		{
			return this.GetRepositoryAssignments(userId, roles);
		}

		/// <summary>Gets the repository assignments of a group, for the users given.</summary>
		public RepositoryAssignmentEntity[] GetGroupAssignmentRepositories(Guid groupId, UserEntity[] users)
		{
			return this.GetRepositoryUserAssignments(groupId, users);
		}

		/// <summary>Gets which of the users given hold a role.</summary>
		public RoleAssignment[] GetRoleAssignmentRepositories(Guid roleId, UserEntity[] users)
		{
			return this.GetRoleAssignments(roleId, users);
		}

		/// <summary>Gets which of the users given belong to a security group.</summary>
		public SecurityGroupAssignment[] GetSecurityGroupAssignmentRepositories(Guid securityGroupId, UserEntity[] users)
		{
			return this.GetSecurityGroupAssignments(securityGroupId, users);
		}

		/// <summary>Saves the repository assignments of a security group, through the roles given.</summary>
		public void AddSecurityGroupAccess(Guid securityGroupId, IEnumerable<RepositoryAssignmentEntity> repositories, RoleEntity[] roles)
		{
			this.SaveRepositoryAssignments(securityGroupId, repositories, roles);
		}

		/// <summary>Saves the repository assignments of a user.</summary>
		public void AddUserAccess(Guid userId, IEnumerable<RepositoryAssignmentEntity> repositories, UserEntity[] users)
		{
			this.SaveRepositoryUserAssignments(userId, repositories, users);
		}

		/// <summary>Saves which of the users given hold a role.</summary>
		public void AddRoleAccess(Guid roleId, RoleAssignment[] assignments, UserEntity[] users)
		{
			this.SaveRoleAssignments(roleId, assignments, users);
		}

		/// <summary>Saves which of the users given belong to a security group.</summary>
		public void AddVaultAccess(Guid securityGroupId, IEnumerable<SecurityGroupAssignment> assignments, UserEntity[] users)
		{
			this.SaveSecurityGroupAssignments(securityGroupId, assignments, users);
		}

		/// <summary>
		/// Archives a user (disables it) or brings it back, and saves it.
		/// </summary>
		public void SetUserArchived(string userId, bool isArchived)
		{
			Guid id;
			UserEntity user = Guid.TryParse(userId, out id) ? this.GetUser(id) : null;
			if (user == null || user.UserSecurity.IsEnabled == !isArchived)
			{
				return;
			}

			user.UserSecurity.IsEnabled = !isArchived;
			Guid[] groupIds = (user.Groups ?? new string[0]).Select(g => { Guid group; return Guid.TryParse(g, out group) ? group : Guid.Empty; }).Where(g => g != Guid.Empty).ToArray();
			this.SaveUser(user, false, null, null, groupIds, SaveUserElement.Server);
		}

		/// <summary>
		/// Sets data source settings given as "Name=Value" and saves them.
		/// </summary>
		/// <returns><see cref="SaveDataRowResult.Error"/> when a setting is unknown or its value can't be read.</returns>
		public SaveDataRowResult SaveDataSourceSettings(string[] settings)
		{
			if (this.Parent == null || settings == null)
			{
				return SaveDataRowResult.Error;
			}

			DataSourceSettings dataSourceSettings = this.Parent.GetDataSourceSettings();
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(dataSourceSettings);
			try
			{
				foreach (string setting in settings.Where(s => !string.IsNullOrEmpty(s)))
				{
					int separator = setting.IndexOf('=');
					PropertyDescriptor property = separator > 0 ? properties.Find(setting.Substring(0, separator).Trim(), true) : null;
					if (property == null || property.IsReadOnly)
					{
						return SaveDataRowResult.Error;
					}

					property.SetValue(dataSourceSettings, property.Converter.ConvertFromInvariantString(setting.Substring(separator + 1)));
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException)
			{
				return SaveDataRowResult.Error;
			}

			this.Parent.SaveDataSourceSettings(dataSourceSettings);
			return SaveDataRowResult.DataSaved;
		}
	}
}
