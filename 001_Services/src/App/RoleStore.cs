using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The roles of the current data source, through its users security.
	/// </summary>
	public static class RoleStore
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
		/// Gets whether the role exists.
		/// </summary>
		/// <param name="role">The role.</param>
		/// <returns><c>true</c> when a role has its identifier.</returns>
		public static bool HasRole(RoleEntity role)
		{
			return role != null && GetRoles().Any(r => r.ID == role.ID);
		}

		/// <summary>
		/// Gets the names of the roles.
		/// </summary>
		/// <returns>The names.</returns>
		public static string[] GetRoleNames()
		{
			return GetRoles().Select(r => r.UserSecurity.Name).ToArray();
		}

		/// <summary>
		/// Gets the roles of the current data source.
		/// </summary>
		/// <returns>The roles, none without users security.</returns>
		public static RoleEntity[] GetRoles()
		{
			var security = Security;
			return (security == null ? null : security.GetRoles()) ?? new RoleEntity[0];
		}

		/// <summary>
		/// Keeps the names that are roles.
		/// </summary>
		/// <param name="roleNames">The names.</param>
		/// <returns>The names of existing roles.</returns>
		public static string[] FilterRoleNames(string[] roleNames)
		{
			if (roleNames == null)
			{
				return new string[0];
			}

			var names = GetRoleNames();
			return roleNames.Where(n => names.Contains(n, StringComparer.OrdinalIgnoreCase)).ToArray();
		}

		/// <summary>
		/// Saves a role and its members.
		/// </summary>
		/// <returns>The result, an error without users security.</returns>
		public static SaveDataRowResult SaveRole(RoleEntity role, Guid[] memberIds, SaveRoleElement element)
		{
			var security = Security;
			return security == null ? SaveDataRowResult.Error : security.SaveRole(role, memberIds, element);
		}
	}
}
