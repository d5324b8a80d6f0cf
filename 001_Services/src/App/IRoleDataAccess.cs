using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// Reads and saves the roles of a data source.
	/// </summary>
	public interface IRoleDataAccess
	{
		/// <summary>Gets whether the role exists.</summary>
		bool HasRole(RoleEntity role);

		/// <summary>Gets the names of the roles.</summary>
		string[] GetRoleNames();

		/// <summary>Gets the roles.</summary>
		RoleEntity[] GetRoles();

		/// <summary>Keeps the names that are roles.</summary>
		string[] FilterRoleNames(string[] roleNames);

		/// <summary>Saves a role and its members.</summary>
		SaveDataRowResult SaveRole(RoleEntity role, Guid[] memberIds, SaveRoleElement element);
	}
}
