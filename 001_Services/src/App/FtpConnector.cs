namespace App
{
	using Rebex.Net;

	/// <summary>
	/// FTP and SFTP sessions of entries and data sources.
	/// </summary>
	public sealed partial class FtpConnector
	{
		/// <summary>
		/// Answers the questions of a keyboard-interactive SSH login: those the login password did not answer are asked to
		/// the user.
		/// </summary>
		public static void OnSshAuthenticationRequest(object sender, SshAuthenticationRequestEventArgs e)
		{
			foreach (SshAuthenticationRequestItem item in e.Items)
			{
				if (string.IsNullOrEmpty(item.Response))
				{
					item.Response = item.IsSecret ? Diagnostics2.Dialogs.ShowPasswordInput(item.Prompt, null) : Diagnostics2.Dialogs.UserPrompt(item.Prompt, null);
				}
			}
		}
	}
}
