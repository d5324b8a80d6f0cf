using System;

namespace App
{
	/// <summary>
	/// What the offline cache keeps of the current user.
	/// </summary>
	public static class OfflineCache
	{
		/// <summary>
		/// Groups of the current user, as last read from the data source.
		/// </summary>
		public static Guid[] GetUserGroupIds()
		{
			return UserSecurityCache.GetGroupIds() ?? new Guid[0];
		}
	}
}
