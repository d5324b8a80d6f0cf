namespace App
{
	using System;
	using System.Collections.Generic;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Shortcuts to the session of the user logged on the current data source.
	/// </summary>
	public static class UserSession
	{
		/// <summary>
		/// Gets the login name of the user.
		/// </summary>
		public static string CurrentUserId
		{
			get
			{
				return CurrentUser2.UserName;
			}
		}

		/// <summary>
		/// Gets the name of the operating system user.
		/// </summary>
		public static string CurrentUserInfoId
		{
			get
			{
				return CurrentUser2.CurrentUserInfoId;
			}
		}

		/// <summary>
		/// Gets the identifier of the user, when one is loaded.
		/// </summary>
		public static Guid? UserInfoID
		{
			get
			{
				return CurrentUser2.UserInfoID;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the user is an administrator.
		/// </summary>
		public static bool IsAdministrator
		{
			get
			{
				return CurrentUser2.IsAdministrator;
			}
		}

		/// <summary>
		/// Gets the custom security of the user.
		/// </summary>
		public static CustomSecurity CustomSecurity
		{
			get
			{
				return CurrentUser2.CustomSecurity ?? new CustomSecurity();
			}
		}

		/// <summary>
		/// Checks that a security group is open to the user.
		/// </summary>
		/// <param name="securityGroup">The security group of the item.</param>
		/// <param name="groupIds">The groups of the user.</param>
		/// <returns><c>true</c> when the item is open to the user.</returns>
		public static bool ContainsAnyGroup(object securityGroup, IEnumerable<Guid> groupIds)
		{
			return CurrentUser2.ContainsAnyGroup(securityGroup, groupIds);
		}

		/// <summary>
		/// Checks that the user may change the status (lock) of an entry: administrators, or when the entry
		/// is not locked by someone else and the user may edit it.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when the user may change the status.</returns>
		public static bool CanEditStatus(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}

			if (CurrentUser2.IsAdministrator)
			{
				return true;
			}

			if (!string.IsNullOrEmpty(connection.StatusLockedBy)
				&& !string.Equals(connection.StatusLockedBy, CurrentUserInfoId, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			return CurrentUser2.CanEdit(connection);
		}

		/// <summary>
		/// Forgets the loaded user; it is loaded again when next needed.
		/// </summary>
		public static void Invalidate()
		{
			CurrentUser2.Reset();
		}
	}
}
