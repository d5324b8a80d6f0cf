namespace App
{
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// The security groups of the current data source.
	/// </summary>
	public static class SecurityGroupProvider
	{
		/// <summary>
		/// Gets the security groups of the current data source.
		/// </summary>
		/// <returns>The groups; none when the data source does not support security groups (the local data source).</returns>
		public static GroupInfoEntity[] GetSecurityGroups()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			var security = dataSource == null ? null : dataSource.Security;
			return (security == null || !security.SupportsGroups ? null : security.GetGroupInfos()) ?? new GroupInfoEntity[0];
		}
	}
}
