using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The users of the current data source, through its users security.
	/// </summary>
	public static class UserStore
	{
		/// <summary>
		/// Gets the users security of the current data source.
		/// </summary>
		private static RepositoryBase Security
		{
			get
			{
				var dataSource = ConnectionService2.CurrentDataSource;
				return dataSource == null ? null : dataSource.Security;
			}
		}

		/// <summary>
		/// Gets the users of the current data source as a table.
		/// </summary>
		/// <returns>The table, empty without a data source.</returns>
		public static DataTable GetUserTable()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			return (dataSource == null ? null : dataSource.GetUserTable()) ?? new DataTable();
		}

		/// <summary>
		/// Deletes a user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public static bool DeleteUser(UserEntity user)
		{
			var security = Security;
			return security != null && user != null && security.DeleteUser(user);
		}

		/// <summary>
		/// Gets the users of the current data source.
		/// </summary>
		/// <param name="loadAll">Whether the user templates are given too.</param>
		/// <returns>The users, none without users security.</returns>
		public static UserEntity[] GetUsers(bool loadAll = true)
		{
			var security = Security;
			var users = (security == null ? null : security.GetAllUsers()) ?? new UserEntity[0];
			return loadAll ? users : users.Where(u => !u.UserAccount.IsTemplate).ToArray();
		}

		/// <summary>
		/// Gets the name of a user.
		/// </summary>
		/// <param name="userId">The user identifier.</param>
		/// <returns>The name, or null when no user has the identifier.</returns>
		public static string GetUserName(Guid userId)
		{
			var security = Security;
			var user = security == null ? null : security.GetUser(userId);
			return user == null ? null : user.UserSecurity.Name;
		}

		/// <summary>
		/// Gets the names of the users (templates left out) with their identifiers.
		/// </summary>
		/// <returns>The names and identifiers.</returns>
		public static List<KeyValuePair<string, Guid>> GetUserLookup()
		{
			return GetUsers(false).Select(u => new KeyValuePair<string, Guid>(u.UserSecurity.Name, u.ID)).ToList();
		}

		/// <summary>
		/// Saves a user.
		/// </summary>
		/// <returns>The result, an error without users security.</returns>
		public static SaveDataRowResult SaveUser(UserEntity user, bool isNew, string password, RepositoryBase.SaveUserOptions options, Guid[] groupIds, SaveUserElement element)
		{
			var security = Security;
			return security == null ? SaveDataRowResult.Error : security.SaveUser(user, isNew, password, options, groupIds, element);
		}

		/// <summary>
		/// Sets a new password for the user of a name.
		/// </summary>
		/// <param name="userName">The user name.</param>
		/// <param name="password">The new password.</param>
		/// <param name="security">The security facade of the caller.</param>
		/// <returns><c>true</c> when changed; <c>false</c> when no user has the name.</returns>
		public static bool ChangeUserPassword(string userName, string password, ISecurityFacade security)
		{
			var users = Security;
			var user = GetUsers().FirstOrDefault(u => string.Equals(u.UserSecurity.Name, userName, StringComparison.OrdinalIgnoreCase));
			return user != null && users.ChangeUserPassword(user, password);
		}
	}
}
