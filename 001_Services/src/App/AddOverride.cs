namespace App
{
	/// <summary>
	/// SQL that saves the connection overrides of the current user.
	/// </summary>
	public static class AddOverride
	{
		/// <summary>
		/// The statement; {0} is the table prefix. Parameters: pUser (the overrides), pUserHash (their hash),
		/// pUserInfoId (the user).
		/// </summary>
		public const string Query = "UPDATE {0}UserAccount SET ConnectionOverrides = @pUser, ConnectionOverridesHash = @pUserHash WHERE ID = @pUserInfoId";
	}
}
