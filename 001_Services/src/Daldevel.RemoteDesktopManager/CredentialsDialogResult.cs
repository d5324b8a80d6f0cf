namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer to a log in dialog of the online services.
	/// </summary>
	public class CredentialsDialogResult
	{
		/// <summary>
		/// True when the dialog was canceled.
		/// </summary>
		public bool Canceled { get; set; }

		/// <summary>
		/// Email (user name).
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// True when the user signs in automatically next time.
		/// </summary>
		public bool AutomaticSignIn { get; set; }
	}
}
