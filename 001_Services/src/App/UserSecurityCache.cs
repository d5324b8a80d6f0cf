namespace App
{
	using System;

	/// <summary>
	/// The security groups of the current user, kept for when the data source is offline.
	/// </summary>
	public static class UserSecurityCache
	{
		/// <summary>
		/// The groups read last.
		/// </summary>
		private static Guid[] groupIds = new Guid[0];

		/// <summary>
		/// Gets the security groups of the current user: read from the data source when it answers, else the ones read last.
		/// </summary>
		/// <returns>The group identifiers.</returns>
		public static Guid[] GetGroupIds()
		{
			var id = CurrentUser2.UserInfoID;
			if (id.HasValue && !AppRuntime.IsOffline)
			{
				try
				{
					groupIds = CurrentUser2.GetSecurityGroupIds(id.Value, true);
				}
				catch (Exception ex)
				{
					Logger.HandleError(ex);
				}
			}

			return groupIds;
		}

		/// <summary>
		/// Forgets the groups kept.
		/// </summary>
		internal static void Clear()
		{
			groupIds = new Guid[0];
		}
	}
}
