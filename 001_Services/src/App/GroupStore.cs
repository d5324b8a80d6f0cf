using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The security groups of the current data source, through its users security.
	/// </summary>
	public static class GroupStore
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
		/// Gets the groups as a table (ID, Name).
		/// </summary>
		/// <returns>The table.</returns>
		public static DataTable GetGroupTable()
		{
			var table = new DataTable("Groups");
			table.Columns.Add("ID", typeof(Guid));
			table.Columns.Add("Name", typeof(string));
			foreach (var group in GetAllGroups())
			{
				table.Rows.Add(group.ID, group.Name);
			}

			return table;
		}

		/// <summary>
		/// Deletes a group.
		/// </summary>
		/// <param name="groupId">The group identifier.</param>
		/// <returns><c>true</c> when deleted.</returns>
		public static bool DeleteGroup(Guid groupId)
		{
			var security = Security;
			return security != null && security.DeleteGroup(groupId);
		}

		/// <summary>
		/// Saves a group under a name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="id">The group identifier.</param>
		/// <param name="security">The security facade of the caller.</param>
		/// <returns><c>true</c> when added or updated; <c>false</c> when another group has the name.</returns>
		public static bool SaveGroup(string name, Guid id, ISecurityFacade security)
		{
			var groups = Security;
			if (groups == null)
			{
				return false;
			}

			var result = groups.SaveGroup(new GroupInfoEntity { ID = id, Name = name });
			return result == SaveDataRowResult.Saved || result == SaveDataRowResult.Updated;
		}

		/// <summary>
		/// Gets the groups of the current data source.
		/// </summary>
		/// <returns>The groups, none without users security.</returns>
		public static GroupInfoEntity[] GetAllGroups()
		{
			var security = Security;
			return (security == null ? null : security.GetAllGroups()) ?? new GroupInfoEntity[0];
		}

		/// <summary>
		/// Gets the groups under a group.
		/// </summary>
		/// <param name="parentId">The parent group identifier.</param>
		/// <param name="recursive">Whether the groups under those are given too.</param>
		/// <returns>The groups.</returns>
		public static GroupInfoEntity[] GetChildGroups(Guid parentId, bool recursive)
		{
			var security = Security;
			var children = (security == null ? null : security.GetGroupsByParent(parentId)) ?? new GroupInfoEntity[0];
			if (!recursive)
			{
				return children;
			}

			var groups = new List<GroupInfoEntity>();
			foreach (var child in children.Where(c => c.ID != parentId))
			{
				groups.Add(child);
				groups.AddRange(GetChildGroups(child.ID, true));
			}

			return groups.ToArray();
		}
	}
}
