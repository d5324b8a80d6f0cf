namespace App
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// The security groups of the current data source.
	/// </summary>
	public static class PermissionService
	{
		/// <summary>
		/// Gets the security groups of the current data source.
		/// </summary>
		/// <returns>The groups; none when the data source has no security groups.</returns>
		public static GroupInfoEntity[] GetSecurityGroups()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			var security = dataSource == null ? null : dataSource.Security;
			return (security == null ? null : security.GetGroupInfos()) ?? new GroupInfoEntity[0];
		}

		/// <summary>
		/// Gets whether the user may see an entry of the current data source.
		/// </summary>
		/// <param name="id">The id of the entry.</param>
		/// <returns><c>false</c> when the entry is not found or hidden by its security group.</returns>
		public static bool HasReadAccess(Guid id)
		{
			var connection = ConnectionService2.FindConnection(id);
			return connection != null && RightsService.CanView(connection, false);
		}

		/// <summary>
		/// Gets whether the user may change an entry of the current data source.
		/// </summary>
		/// <param name="id">The id of the entry.</param>
		/// <returns><c>false</c> when the entry is not found, hidden, or the user may not edit.</returns>
		public static bool HasWriteAccess(Guid id)
		{
			var connection = ConnectionService2.FindConnection(id);
			return connection != null && RightsService.CanView(connection, false) && RightsService.CanEdit(connection);
		}

		/// <summary>
		/// Gets whether the user may delete an entry of the current data source.
		/// </summary>
		/// <param name="id">The id of the entry.</param>
		/// <returns><c>false</c> when the entry is not found, hidden, or the user may not delete.</returns>
		public static bool HasDeleteAccess(Guid id)
		{
			var connection = ConnectionService2.FindConnection(id);
			return connection != null && RightsService.CanView(connection, false) && RightsService.CanDelete(connection, false);
		}

		/// <summary>
		/// Finds a folder of the current data source by its path ("Servers\\Linux") or, failing that, its name.
		/// </summary>
		/// <param name="name">The path or name of the folder.</param>
		/// <returns>The result; without entry when no folder has that path or name.</returns>
		public static ConnectionResult GetGroupByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return new ConnectionResult(null);
			}

			string path = ConnectionTracker.GetFormattedGroupLastIsNotSlash(name);
			var folders = (ConnectionService2.AllConnections2 ?? new Connection[0]).Where(c => c != null && c.ConnectionType == ConnectionType.Group).ToArray();
			var folder = folders.FirstOrDefault(c => string.Equals(ConnectionTracker.GetFormattedGroupLastIsNotSlash(c.GroupMain), path, StringComparison.OrdinalIgnoreCase))
				?? folders.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
			return new ConnectionResult(folder);
		}

		/// <summary>
		/// Puts entries of the current data source in a security group: the first of the groups when enabled,
		/// none when not.
		/// </summary>
		/// <param name="groups">The security groups; the first is given to the entries.</param>
		/// <param name="enabled">Whether the entries get the group (else their group is removed).</param>
		/// <param name="security">The custom security of the data source (its roles are not changed).</param>
		/// <param name="ids">The ids of the entries.</param>
		/// <param name="includeFolderEntries">Whether the entries inside the folders listed get the group too.</param>
		/// <param name="save">Whether the changed entries are saved in the current data source.</param>
		/// <param name="resetPermissions">Whether what is kept of the user's permissions is read again.</param>
		public static void ApplyGroupSecurity(GroupInfoEntity[] groups, bool enabled, CustomSecurity security, List<Guid> ids, bool includeFolderEntries, bool save, bool resetPermissions)
		{
			if (ids == null || ids.Count == 0)
			{
				return;
			}

			var group = enabled && groups != null && groups.Length > 0 && groups[0] != null ? groups[0].ID : Guid.Empty;
			var all = ConnectionService2.AllConnections2 ?? new Connection[0];
			var changed = new List<Connection>();
			foreach (var connection in all)
			{
				if (connection == null)
				{
					continue;
				}

				bool listed = ids.Contains(connection.ID);
				if (!listed && includeFolderEntries)
				{
					listed = ConnectionTracker.GetParents(connection, true, false).Any(p => ids.Contains(p.ID));
				}

				if (listed)
				{
					connection.SecurityGroup = group;
					changed.Add(connection);
				}
			}

			var dataSource = ConnectionService2.CurrentDataSource;
			if (save && dataSource != null)
			{
				foreach (var connection in changed)
				{
					dataSource.SaveConnection(connection);
				}
			}

			if (resetPermissions)
			{
				UserPermissionCache.ResetState();
			}
		}
	}
}
