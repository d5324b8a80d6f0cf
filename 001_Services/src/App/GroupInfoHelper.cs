namespace App
{
	using System.Linq;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// Questions about the groups of the current data source.
	/// </summary>
	public static class GroupInfoHelper
	{
		/// <summary>
		/// Tells whether a group is stored in the current data source.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool Exists(GroupInfoEntity group)
		{
			if (group == null)
			{
				return false;
			}

			var dataSource = ConnectionService2.CurrentDataSource;
			var security = dataSource == null ? null : dataSource.Security;
			var groups = security == null ? null : security.GetAllGroups();
			return groups != null && groups.Any(g => g != null && g.ID == group.ID);
		}

		/// <summary>
		/// Tells whether a group is new (not stored yet).
		/// </summary>
		/// <param name="group">The group.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsNew(GroupInfoEntity group)
		{
			return group != null && !Exists(group);
		}
	}
}
