namespace App
{
	/// <summary>
	/// What is kept of the current user's permissions.
	/// </summary>
	public static class UserPermissionCache
	{
		/// <summary>
		/// Forgets the user and its groups; they are read again when next needed.
		/// </summary>
		public static void ResetState()
		{
			CurrentUser2.Reset();
			UserSecurityCache.Clear();
		}
	}
}
