using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The current user's rights, states and user-scoped entry helpers.
	/// </summary>
	public interface IUserSession
	{
		/// <inheritdoc cref="CurrentUser2.CanEditEntries"/>
		bool CanEdit { get; }

		/// <inheritdoc cref="CurrentUser2.CanDelete"/>
		bool CanDelete { get; }

		/// <inheritdoc cref="CurrentUser2.CanConnect"/>
		bool CanConnect { get; }

		/// <inheritdoc cref="CurrentUser2.CanViewEntries"/>
		bool CanView { get; }

		/// <inheritdoc cref="CurrentUser2.CanExport"/>
		bool CanExport { get; }

		/// <inheritdoc cref="CurrentUser2.CanImport"/>
		bool CanImport { get; }

		/// <inheritdoc cref="CurrentUser2.CanManageUsers"/>
		bool CanManageUsers { get; }

		/// <inheritdoc cref="CurrentUser2.CanManageGroups"/>
		bool CanManageGroups { get; }

		/// <inheritdoc cref="CurrentUser2.CanManageVaults"/>
		bool CanManageVaults { get; }

		/// <inheritdoc cref="CurrentUser2.CanManageReports"/>
		bool CanManageReports { get; }

		/// <inheritdoc cref="CurrentUser2.CanManageSecurity"/>
		bool CanManageSecurity { get; }

		/// <summary>Gets the name of the current data source's security.</summary>
		string SecurityName { get; }

		/// <inheritdoc cref="CurrentUser2.UserName2"/>
		string Hostname { get; }

		/// <inheritdoc cref="CurrentUser2.CustomSecurity"/>
		CustomSecurity SecurityPolicy { get; }

		/// <inheritdoc cref="CurrentUser2.Permissions"/>
		ISecurityFacade Permissions { get; }

		/// <inheritdoc cref="CurrentUser2.IsLocked"/>
		bool IsLocked { get; }

		/// <inheritdoc cref="CurrentUser2.IsAdministrator"/>
		bool IsAdministrator { get; }

		/// <inheritdoc cref="CurrentUser2.IsChangePasswordAllowed"/>
		bool IsChangePasswordAllowed { get; }

		/// <inheritdoc cref="CurrentUser2.IsTwoFactorRequired"/>
		bool IsTwoFactorRequired { get; }

		/// <inheritdoc cref="CurrentUser2.IsLoginAllowed"/>
		bool IsLoginAllowed { get; }

		/// <inheritdoc cref="CurrentUser2.IsPasswordExpired"/>
		bool IsPasswordExpired { get; }

		/// <inheritdoc cref="CurrentUser2.IsSuspended"/>
		bool IsSuspended { get; }

		/// <inheritdoc cref="CurrentUser2.IsReadOnly"/>
		bool IsReadOnly { get; }

		/// <inheritdoc cref="CurrentUser2.IsHidden"/>
		bool IsHidden { get; }

		/// <inheritdoc cref="CurrentUser2.IsExpiring"/>
		bool IsExpiring { get; }

		/// <inheritdoc cref="CurrentUser2.IsGuest"/>
		bool IsGuest { get; }

		/// <inheritdoc cref="CurrentUser2.IsDomainUser"/>
		bool IsDomainUser { get; }

		/// <inheritdoc cref="CurrentUser2.IsSsoEnabled"/>
		bool IsSsoEnabled { get; }

		/// <inheritdoc cref="CurrentUser2.IsMfaEnrolled"/>
		bool IsMfaEnrolled { get; }

		/// <inheritdoc cref="CurrentUser2.IsInvited"/>
		bool IsInvited { get; }

		/// <inheritdoc cref="CurrentUser2.IsApproved"/>
		bool IsApproved { get; }

		/// <inheritdoc cref="CurrentUser2.IsDisabledByAdmin"/>
		bool IsDisabledByAdmin { get; }

		/// <inheritdoc cref="CurrentUser2.IsNotificationsEnabled"/>
		bool IsNotificationsEnabled { get; }

		/// <inheritdoc cref="CurrentUser2.IsAuditEnabled"/>
		bool IsAuditEnabled { get; }

		/// <inheritdoc cref="CurrentUser2.IsAutoLogin"/>
		bool IsAutoLogin { get; }

		/// <inheritdoc cref="CurrentUser2.IsRemoteLoginAllowed"/>
		bool IsRemoteLoginAllowed { get; }

		/// <inheritdoc cref="CurrentUser2.OfflineHash"/>
		string CachedOfflineHash { get; set; }

		/// <inheritdoc cref="CurrentUser2.OfflineUserName"/>
		string CachedOfflineUserName { get; set; }

		/// <inheritdoc cref="CurrentUser2.IsCached"/>
		bool IsCached { get; }

		/// <inheritdoc cref="CurrentUser2.ConnectionOptions"/>
		RepositoryBase ConnectionOptions { get; }

		/// <inheritdoc cref="CurrentUser2.UserInfoID"/>
		Guid? UserKey { get; }

		/// <inheritdoc cref="CurrentUser2.Alias"/>
		string Alias { get; }

		/// <inheritdoc cref="CurrentUser2.GetConnectionHandle"/>
		ConnectionResult GetConnectionHandle(Connection connection);

		/// <inheritdoc cref="CurrentUser2.FindConnectionHandle"/>
		ConnectionResult FindConnectionHandle(string name);

		/// <inheritdoc cref="CurrentUser2.ResolveConnection"/>
		ConnectionResult ResolveConnection(Connection connection);

		/// <inheritdoc cref="CurrentUser2.ResolveConnection"/>
		bool ResolveConnection(Connection[] connections);

		/// <inheritdoc cref="CurrentUser2.OpenConnectionByName"/>
		ConnectionResult OpenConnectionByName(string name);

		/// <inheritdoc cref="CurrentUser2.GetConnectionCopy"/>
		ConnectionResult GetConnectionCopy(Connection connection);

		/// <inheritdoc cref="CurrentUser2.GetConnectionCopyByName"/>
		ConnectionResult GetConnectionCopyByName(string name);

		/// <inheritdoc cref="CurrentUser2.CanConnectTo"/>
		bool CanConnectTo(Connection connection);

		/// <inheritdoc cref="CurrentUser2.SetConnectionState"/>
		bool SetConnectionState(Connection connection, bool state);

		/// <inheritdoc cref="CurrentUser2.IsConnectionShared"/>
		bool IsConnectionShared(Connection connection);

		/// <inheritdoc cref="CurrentUser2.IsConnectionReadable"/>
		bool IsConnectionReadable(Connection connection);

		/// <inheritdoc cref="CurrentUser2.IsUserActive"/>
		bool IsUserActive(UserEntity user);

		/// <inheritdoc cref="CurrentUser2.GetUserEntity"/>
		UserEntity GetCurrentUser();

		/// <inheritdoc cref="CurrentUser2.GetConnectionPath"/>
		string GetConnectionPath(Connection connection);

		/// <inheritdoc cref="CurrentUser2.GetConnectionOwner"/>
		string GetConnectionOwner(Connection connection);

		/// <inheritdoc cref="CurrentUser2.GetSecurityGroupName"/>
		string BuildGroupPath(string groupId, GroupInfoEntity[] groups);

		/// <inheritdoc cref="CurrentUser2.GetSecurityGroupName"/>
		string BuildGroupPath(Guid groupId, GroupInfoEntity[] groups);

		/// <inheritdoc cref="CurrentUser2.JoinConnectionNames"/>
		string JoinConnectionNames(Connection connection, string separator = ", ");

		/// <inheritdoc cref="CurrentUser2.GetTwoFactorInfo"/>
		Daldevel.RemoteDesktopManager.Business.TwoFactorInfo GetTwoFactorInfo(Guid userId);

		/// <inheritdoc cref="CurrentUser2.GetSecurityGroupIds"/>
		Guid[] GetAccessibleIds(Guid userId);

		/// <inheritdoc cref="CurrentUser2.GetUserDataTable"/>
		DataTable GetUserDataTable();

		/// <inheritdoc cref="CurrentUser2.GetUserNames"/>
		string[] GetUserNames();

		/// <inheritdoc cref="CurrentUser2.GetConnectionDescription"/>
		string GetConnectionDescription(Connection connection);

		/// <inheritdoc cref="CurrentUser2.HasOfflineSession"/>
		bool HasOfflineSession();

		/// <inheritdoc cref="CurrentUser2.ValidateLoginTarget"/>
		bool ValidateLoginTarget(string target, bool option, IEnumerable<string> items);

		/// <inheritdoc cref="CurrentUser2.VerifyUserPassword"/>
		bool VerifyUserPassword(UserEntity user, string password);

		/// <inheritdoc cref="CurrentUser2.VerifyTwoFactorCode"/>
		bool VerifyTwoFactorCode(string code, TwoFactorInfo twoFactorInfo);

		/// <inheritdoc cref="CurrentUser2.UpdateOfflineState"/>
		void UpdateOfflineState(string value, bool enabled);

		/// <inheritdoc cref="CurrentUser2.GetServerUserTypes"/>
		ServerUserType[] GetServerUserTypes();

		/// <inheritdoc cref="CurrentUser2.SaveUserRows"/>
		SaveDataRowResult SaveUserRows(string[] rows);

		/// <inheritdoc cref="CurrentUser2.CanUserLogin"/>
		bool CanUserLogin(UserEntity user);

		/// <inheritdoc cref="CurrentUser2.UserHasAccess"/>
		bool CheckUserAccess(UserEntity user, UserHasAccessMode mode);

		/// <inheritdoc cref="CurrentUser2.TryUpdateUser"/>
		bool TryUpdateUser(string userName, bool firstOption, bool secondOption);
	}
}
