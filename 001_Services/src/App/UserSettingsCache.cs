namespace App
{
	/// <summary>
	/// What is kept of the current user's settings.
	/// </summary>
	public static class UserSettingsCache
	{
		/// <summary>
		/// Forgets the user's custom security settings; they are read again from the user when next needed.
		/// </summary>
		public static void ResetState()
		{
			CurrentUser2.ResetSettings();
		}
	}
}
