namespace App
{
	using System.Linq;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// Questions about the roles of the current data source.
	/// </summary>
	public static class RoleHelper
	{
		/// <summary>
		/// Tells whether a role is stored in the current data source.
		/// </summary>
		/// <param name="role">The role.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool Exists(RoleEntity role)
		{
			if (role == null)
			{
				return false;
			}

			var dataSource = ConnectionService2.CurrentDataSource;
			var security = dataSource == null ? null : dataSource.Security;
			var roles = security == null ? null : security.GetRoles();
			return roles != null && roles.Any(r => r != null && r.ID == role.ID);
		}
	}
}
