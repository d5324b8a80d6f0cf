namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// What the user gave when asked for a password alone (a file or database password), or that the question was cancelled.
	/// </summary>
	public class PasswordDialogResult
	{
		/// <summary>Gets or sets whether the question was cancelled.</summary>
		public bool Cancel { get; set; }

		/// <summary>Gets or sets the password given.</summary>
		public string Password { get; set; }
	}
}
