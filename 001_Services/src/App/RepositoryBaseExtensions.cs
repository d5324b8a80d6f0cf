namespace App
{
	using System;

	/// <summary>
	/// Questions about one user asked of a data source's users (the repository's own <c>IsAdministrator</c>
	/// is about the current user).
	/// </summary>
	public static class RepositoryBaseExtensions
	{
		/// <summary>
		/// Checks whether a user is an administrator of the data source.
		/// </summary>
		/// <param name="security">The users of the data source.</param>
		/// <param name="userId">The user.</param>
		/// <returns><c>true</c> when the user exists and is an administrator.</returns>
		public static bool IsAdministrator(this RepositoryBase security, Guid userId)
		{
			var user = security.GetUser(userId);
			return user != null && user.UserSecurity.IsAdministrator;
		}
	}
}
