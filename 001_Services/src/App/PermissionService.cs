namespace App
{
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
	}
}
