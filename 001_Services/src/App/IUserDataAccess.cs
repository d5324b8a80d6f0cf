using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// Reads and saves the users of a data source.
	/// </summary>
	public interface IUserDataAccess
	{
		/// <summary>Gets the users as a table.</summary>
		DataTable GetUserTable();

		/// <summary>Deletes a user.</summary>
		bool DeleteUser(UserEntity user);

		/// <summary>Gets the users; templates only when all are asked.</summary>
		UserEntity[] GetUsers(bool loadAll = true);

		/// <summary>Gets the name of a user.</summary>
		string GetUserName(Guid userId);

		/// <summary>Gets the names of the users with their identifiers.</summary>
		List<KeyValuePair<string, Guid>> GetUserLookup();

		/// <summary>Saves a user.</summary>
		SaveDataRowResult SaveUser(UserEntity user, bool isNew, string password, RepositoryBase.SaveUserOptions options, Guid[] groupIds, SaveUserElement element);

		/// <summary>Sets a new password for a user.</summary>
		bool ChangeUserPassword(string userName, string password, ISecurityFacade security);
	}
}
