namespace App
{
	/// <summary>
	/// Labels of the server's log messages and e-mails, in English.
	/// </summary>
	public static partial class ApplicationLabels
	{
		/// <summary>
		/// Your e-mail address was changed from {0} to {1}.
		/// </summary>
		public static string Email_EmailChangedMessage => "Your e-mail address was changed from {0} to {1}.";

		/// <summary>
		/// E-mail address changed
		/// </summary>
		public static string Email_EmailChangedSubject => "E-mail address changed";

		/// <summary>
		/// You have been invited to Remote Desktop Manager Server
		/// </summary>
		public static string Email_InvitationSubject => "You have been invited to Remote Desktop Manager Server";

		/// <summary>
		/// Your password was changed. If you did not change it, contact your administrator.
		/// </summary>
		public static string Email_PasswordChangedMessage => "Your password was changed. If you did not change it, contact your administrator.";

		/// <summary>
		/// Password changed
		/// </summary>
		public static string Email_PasswordChangedSubject => "Password changed";

		/// <summary>
		/// Encryption keys exported
		/// </summary>
		public static string LogMessage_EncryptionKeysExported => "Encryption keys exported";

		/// <summary>
		/// Server upgraded
		/// </summary>
		public static string LogMessage_UpgradeServer => "Server upgraded";
	}
}
