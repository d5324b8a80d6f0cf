namespace App
{
	/// <summary>
	/// Fixed names used by the security providers.
	/// </summary>
	public static partial class Resources
	{
		/// <summary>
		/// The name under which the shared password is kept in the password cache.
		/// </summary>
		public static string PasswordCacheKeyName => "SharedPasswordSecurityProvider.Passphrase";
	}
}
