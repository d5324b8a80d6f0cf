using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Common.Preferences
{
	/// <summary>
	/// Reads and saves the security groups of a data source.
	/// </summary>
	public interface IGroupDataAccess
	{
		/// <summary>Gets the groups as a table.</summary>
		DataTable GetGroupTable();

		/// <summary>Deletes a group.</summary>
		bool DeleteGroup(Guid groupId);

		/// <summary>Saves a group.</summary>
		bool SaveGroup(string name, Guid id, ISecurityFacade security);

		/// <summary>Gets the groups.</summary>
		GroupInfoEntity[] GetAllGroups();

		/// <summary>Gets the groups under a group.</summary>
		GroupInfoEntity[] GetChildGroups(Guid parentId);
	}
}
