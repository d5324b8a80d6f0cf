namespace App
{
	/// <summary>
	/// Labels of the application's enums, add-on kinds, installation paths and log messages, in English.
	/// </summary>
	public static partial class ApplicationLabels
	{
		private static readonly System.Lazy<System.Resources.ResourceManager> resourceManager =
			new System.Lazy<System.Resources.ResourceManager>(() => new App.TextResourceManager(typeof(ApplicationLabels)));

		/// <summary>
		/// The resource manager holding these texts, by property name.
		/// </summary>
		public static System.Resources.ResourceManager ResourceManager
		{
			get { return resourceManager.Value; }
		}

		/// <summary>
		/// Application tool
		/// </summary>
		public static string AddOnType_ApplicationTool => "Application tool";

		/// <summary>
		/// Data entry
		/// </summary>
		public static string AddOnType_DataEntry => "Data entry";

		/// <summary>
		/// Data source
		/// </summary>
		public static string AddOnType_DataSource => "Data source";

		/// <summary>
		/// Import
		/// </summary>
		public static string AddOnType_Import => "Import";

		/// <summary>
		/// Session
		/// </summary>
		public static string AddOnType_Session => "Session";

		/// <summary>
		/// Session tool
		/// </summary>
		public static string AddOnType_SessionTool => "Session tool";

		/// <summary>
		/// VPN
		/// </summary>
		public static string AddOnType_VPN => "VPN";

		/// <summary>
		/// Enterprise
		/// </summary>
		public static string ApplicationEdition_Enterprise => "Enterprise";

		/// <summary>
		/// Free
		/// </summary>
		public static string ApplicationEdition_Free => "Free";

		/// <summary>
		/// Cisco VPN client
		/// </summary>
		public static string CiscoVPNInstallationPathLabel => "Cisco VPN client";

		/// <summary>
		/// Citrix Workspace
		/// </summary>
		public static string CitrixInstallationPathApplicationName => "Citrix Workspace";

		/// <summary>
		/// Citrix ICA client
		/// </summary>
		public static string CitrixInstallationPathLabel => "Citrix ICA client";

		/// <summary>
		/// Open session
		/// </summary>
		public static string ConnectionDefaultMessage_OpenSession => "Open session";

		/// <summary>
		/// (quick connect)
		/// </summary>
		public static string ConnectionDefaultMessage_OpenSessionQuickConnect => " (quick connect)";

		/// <summary>
		/// Connection string viewed
		/// </summary>
		public static string ConnectionLogMessage_ConnectionStringViewed => "Connection string viewed";

		/// <summary>
		/// Password viewed
		/// </summary>
		public static string ConnectionLogMessage_PasswordViewed => "Password viewed";

		/// <summary>
		/// Typing macro executed
		/// </summary>
		public static string ConnectionLogMessage_TypingMacroExecuted => "Typing macro executed";

		/// <summary>
		/// My default private key
		/// </summary>
		public static string CreateMyDefaultPrivateKey_MyDefaultPrivateKey => "My default private key";

		/// <summary>
		/// My default
		/// </summary>
		public static string CredentialSourceMode_MyDefault => "My default";

		/// <summary>
		/// HP Remote Graphics Software (RGS)
		/// </summary>
		public static string HpRGSInstallationPathLabel => "HP Remote Graphics Software (RGS)";

		/// <summary>
		/// Applications
		/// </summary>
		public static string InstallationPathApplicationsGroup => "Applications";

		/// <summary>
		/// Duo Security
		/// </summary>
		public static string LastPassTwoFactorAuthenticationType_Duo => "Duo Security";

		/// <summary>
		/// LastPass Authenticator
		/// </summary>
		public static string LastPassTwoFactorAuthenticationType_LastPassAuthenticator => "LastPass Authenticator";

		/// <summary>
		/// Toopher
		/// </summary>
		public static string LastPassTwoFactorAuthenticationType_Toopher => "Toopher";

		/// <summary>
		/// Copied the domain to the clipboard
		/// </summary>
		public static string LogMessage_CopiedDomainToClipboard => "Copied the domain to the clipboard";

		/// <summary>
		/// Copied the password to the clipboard
		/// </summary>
		public static string LogMessage_CopiedPasswordToClipboard => "Copied the password to the clipboard";

		/// <summary>
		/// Copied the serial to the clipboard
		/// </summary>
		public static string LogMessage_CopiedSerialToClipboard => "Copied the serial to the clipboard";

		/// <summary>
		/// Copied the user name to the clipboard
		/// </summary>
		public static string LogMessage_CopiedUsernameToClipboard => "Copied the user name to the clipboard";

		/// <summary>
		/// Copied {0} to the clipboard
		/// </summary>
		public static string LogMessage_CopiedXToClipboard => "Copied {0} to the clipboard";

		/// <summary>
		/// The domain was read in PowerShell
		/// </summary>
		public static string LogMessage_DomainWasReadInPowerShell => "The domain was read in PowerShell";

		/// <summary>
		/// The password was read in PowerShell
		/// </summary>
		public static string LogMessage_PasswordWasReadInPowerShell => "The password was read in PowerShell";

		/// <summary>
		/// Supplied the user name and password to the web login
		/// </summary>
		public static string LogMessage_SuppliedUsernamePasswordToWebLogin => "Supplied the user name and password to the web login";

		/// <summary>
		/// Synchronization added the entry {0}
		/// </summary>
		public static string LogMessage_SyncAddedConnectionX => "Synchronization added the entry {0}";

		/// <summary>
		/// Synchronization deleted the entry {0}
		/// </summary>
		public static string LogMessage_SyncDeletedConnectionX => "Synchronization deleted the entry {0}";

		/// <summary>
		/// Synchronization moved the entry {0} to {1}
		/// </summary>
		public static string LogMessage_SyncMovedConnectionXToY => "Synchronization moved the entry {0} to {1}";

		/// <summary>
		/// Used by the entry {0} (destination: {1})
		/// </summary>
		public static string LogMessage_UsedByConnectionXDestinationY => "Used by the entry {0} (destination: {1})";

		/// <summary>
		/// Used the user name and password for the login
		/// </summary>
		public static string LogMessage_UsedUsernamePasswordForLogin => "Used the user name and password for the login";

		/// <summary>
		/// Used the user name and password in the web login
		/// </summary>
		public static string LogMessage_UsedUsernamePasswordInWebLogin => "Used the user name and password in the web login";

		/// <summary>
		/// The user name was read in PowerShell
		/// </summary>
		public static string LogMessage_UsernameWasReadInPowerShell => "The user name was read in PowerShell";

		/// <summary>
		/// Microsoft Remote Desktop client (mstsc)
		/// </summary>
		public static string MstscInstallationPathLabel => "Microsoft Remote Desktop client (mstsc)";

		/// <summary>
		/// Disabled
		/// </summary>
		public static string OfflineMode_Disabled => "Disabled";

		/// <summary>
		/// RealVNC viewer
		/// </summary>
		public static string RealVNCInstallationPathLabel => "RealVNC viewer";

		/// <summary>
		/// RealVNC viewer plus
		/// </summary>
		public static string RealVNCPlusInstallationPathLabel => "RealVNC viewer plus";

		/// <summary>
		/// Skype
		/// </summary>
		public static string SkypeInstallationPathLabel => "Skype";

		/// <summary>
		/// SonicWall VPN client
		/// </summary>
		public static string SonicWallVPNInstallationPathLabel => "SonicWall VPN client";

		/// <summary>
		/// TightVNC viewer
		/// </summary>
		public static string TightVNCInstallationPathLabel => "TightVNC viewer";

		/// <summary>
		/// UltraVNC viewer
		/// </summary>
		public static string UltraVNCInstallationPathLabel => "UltraVNC viewer";
	}
}
