namespace App
{
	/// <summary>
	/// The program's labels (buttons, captions, field names), in English.
	/// </summary>
	public static class LabelSource
	{
		private static readonly System.Lazy<System.Resources.ResourceManager> resourceManager =
			new System.Lazy<System.Resources.ResourceManager>(() => new App.TextResourceManager(typeof(LabelSource)));

		/// <summary>
		/// The resource manager holding these texts, by property name.
		/// </summary>
		public static System.Resources.ResourceManager ResourceManager
		{
			get { return resourceManager.Value; }
		}

		/// <summary>
		/// Buy
		/// </summary>
		public static string butBuy => "Buy";

		/// <summary>
		/// Cancel
		/// </summary>
		public static string butCancel => "Cancel";

		/// <summary>
		/// Configure
		/// </summary>
		public static string butConfigure => "Configure";

		/// <summary>
		/// Continue
		/// </summary>
		public static string butContinue => "Continue";

		/// <summary>
		/// Details
		/// </summary>
		public static string butDetails => "Details";

		/// <summary>
		/// No
		/// </summary>
		public static string butNo => "No";

		/// <summary>
		/// OK
		/// </summary>
		public static string butOk => "OK";

		/// <summary>
		/// Skip
		/// </summary>
		public static string butSkip => "Skip";

		/// <summary>
		/// Skip all
		/// </summary>
		public static string butSkipAll => "Skip all";

		/// <summary>
		/// &lt;?xml version="1.0" encoding="utf-8"?&gt; &lt;RDCMan schemaVersion="1"&gt;   &lt;version&gt;2.2&lt;/vers...
		/// </summary>
		public static string DataSource_RdcmanCast_EmptyFileContent =>
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
			"<RDCMan schemaVersion=\"1\">\r\n" +
			"  <version>2.2</version>\r\n" +
			"  <file>\r\n" +
			"    <properties>\r\n" +
			"      <name>New</name>\r\n" +
			"      <expanded>True</expanded>\r\n" +
			"    </properties>\r\n" +
			"  </file>\r\n" +
			"</RDCMan>\r\n";

		/// <summary>
		/// The file already exists.
		/// </summary>
		public static string FileAlreadyExist => "The file already exists.";

		/// <summary>
		/// Private key password
		/// </summary>
		public static string FrmLoginPrivateKeyPassword_WizardTitle => "Private key password";

		/// <summary>
		/// Drives that I plug in later
		/// </summary>
		public static string FrmSelectRDPDrives_DevicesThatIPlugInLater => "Drives that I plug in later";

		/// <summary>
		/// Disk drives
		/// </summary>
		public static string FrmSelectRDPDrives_DiskDrives => "Disk drives";

		/// <summary>
		/// Other supported Plug and Play (PnP) devices
		/// </summary>
		public static string FrmSelectRDPDrives_PlugAndPlayDevices => "Other supported Plug and Play (PnP) devices";

		/// <summary>
		/// Yes
		/// </summary>
		public static string butYes => "Yes";

		/// <summary>
		/// Yes to all
		/// </summary>
		public static string butYesToAll => "Yes to all";

		/// <summary>
		/// Data source type
		/// </summary>
		public static string gbDataSourceType => "Data source type";

		/// <summary>
		/// Enterprise edition
		/// </summary>
		public static string gbEnterpriseEdition => "Enterprise edition";

		/// <summary>
		/// Free edition
		/// </summary>
		public static string gbFreeEdition => "Free edition";

		/// <summary>
		/// Local data source
		/// </summary>
		public static string gbLocalDataSource => "Local data source";

		/// <summary>
		/// Allow attachments
		/// </summary>
		public static string lblAllowAttachments => "Allow attachments";

		/// <summary>
		/// Allow connection logs
		/// </summary>
		public static string lblAllowConnectionsLogs => "Allow connection logs";

		/// <summary>
		/// Allow offline
		/// </summary>
		public static string lblAllowOffline => "Allow offline";

		/// <summary>
		/// Allow sharing
		/// </summary>
		public static string lblAllowSharing => "Allow sharing";

		/// <summary>
		/// The application is ready
		/// </summary>
		public static string lblApplicationIsReady => "The application is ready";

		/// <summary>
		/// Attachments size
		/// </summary>
		public static string lblAttachmentsSize => "Attachments size";

		/// <summary>
		/// Backup configured
		/// </summary>
		public static string lblBackupConfigured => "Backup configured";

		/// <summary>
		/// Bad key
		/// </summary>
		public static string lblBadKey => "Bad key";

		/// <summary>
		/// Basic subscription
		/// </summary>
		public static string lblBasicSubscription => "Basic subscription";

		/// <summary>
		/// Checked out
		/// </summary>
		public static string lblCheckedOut => "Checked out";

		/// <summary>
		/// Current version
		/// </summary>
		public static string lblCurrentVersion => "Current version";

		/// <summary>
		/// Daldevel Online Drive
		/// </summary>
		public static string lblDaldevelOnlineDrive => "Daldevel Online Drive";

		/// <summary>
		/// Database
		/// </summary>
		public static string lblDatabase => "Database";

		/// <summary>
		/// Database ID
		/// </summary>
		public static string lblDatabaseID => "Database ID";

		/// <summary>
		/// Data source configuration
		/// </summary>
		public static string lblDataSourceConfig => "Data source configuration";

		/// <summary>
		/// Data source ID
		/// </summary>
		public static string lblDataSourceID => "Data source ID";

		/// <summary>
		/// Data source name
		/// </summary>
		public static string lblDataSourceName => "Data source name";

		/// <summary>
		/// Data source settings
		/// </summary>
		public static string lblDataSourceSettings => "Data source settings";

		/// <summary>
		/// Decryption error, maybe a bad cipher
		/// </summary>
		public static string lblDecryptionErrorMaybeBadCipher => "Decryption error, maybe a bad cipher";

		/// <summary>
		/// Decryption error, maybe a bad key
		/// </summary>
		public static string lblDecryptionErrorMaybeBadKey => "Decryption error, maybe a bad key";

		/// <summary>
		/// Default
		/// </summary>
		public static string lblDefault => "Default";

		/// <summary>
		/// Default template
		/// </summary>
		public static string lblDefaultTemplate => "Default template";

		/// <summary>
		/// Description
		/// </summary>
		public static string lblDescription => "Description";

		/// <summary>
		/// .NET runtime: {0}
		/// </summary>
		public static string lblDotNetRunTimeLabel => ".NET runtime: {0}";

		/// <summary>
		/// Downloading {0} KB of {1} KB
		/// </summary>
		public static string lblDownloadingXKbOfYKb => "Downloading {0} KB of {1} KB";

		/// <summary>
		/// Employee
		/// </summary>
		public static string lblEmployee => "Employee";

		/// <summary>
		/// Enter the password
		/// </summary>
		public static string lblEnterPassword => "Enter the password";

		/// <summary>
		/// Enterprise subscription
		/// </summary>
		public static string lblEnterpriseSubscription => "Enterprise subscription";

		/// <summary>
		/// entries
		/// </summary>
		public static string lblEntriesCountLabel => "entries";

		/// <summary>
		/// entry
		/// </summary>
		public static string lblEntryCountLabel => "entry";

		/// <summary>
		/// Expiration
		/// </summary>
		public static string lblExpiration => "Expiration";

		/// <summary>
		/// Expired
		/// </summary>
		public static string lblExpired => "Expired";

		/// <summary>
		/// This feature is not supported
		/// </summary>
		public static string lblFeatureNotSupported => "This feature is not supported";

		/// <summary>
		/// Free subscription
		/// </summary>
		public static string lblFreeSubscription => "Free subscription";

		/// <summary>
		/// Free upgrade until {0}
		/// </summary>
		public static string lblFreeUpgradeUntilX => "Free upgrade until {0}";

		/// <summary>
		/// Group/Folder
		/// </summary>
		public static string lblGroupFolder => "Group/Folder";

		/// <summary>
		/// Group policy settings
		/// </summary>
		public static string lblGroupPolicySettings => "Group policy settings";

		/// <summary>
		/// The certificate security provider encrypts the data with the public key of a certificate; the certificate w...
		/// </summary>
		public static string lblHelp_CertificateSecurityProvider =>
			"The certificate security provider encrypts the data with the public key of a certificate; the certificate with its private key is required on every computer that opens the data source.";

		/// <summary>
		/// The shared password security provider encrypts the data with a password shared by every user of the data so...
		/// </summary>
		public static string lblHelp_SharedPasswordSecurityProvider =>
			"The shared password security provider encrypts the data with a password shared by every user of the data source; the password is requested when the data source is opened.";

		/// <summary>
		/// Host
		/// </summary>
		public static string lblHost => "Host";

		/// <summary>
		/// Integrated security
		/// </summary>
		public static string lblIntegratedSecurity => "Integrated security";

		/// <summary>
		/// Invalid key size specified
		/// </summary>
		public static string lblInvalidKeySizeSpecified => "Invalid key size specified";

		/// <summary>
		/// Invalid password
		/// </summary>
		public static string lblInvalidPassword => "Invalid password";

		/// <summary>
		/// Administrator
		/// </summary>
		public static string lblIsAdministrator => "Administrator";

		/// <summary>
		/// Enabled
		/// </summary>
		public static string lblIsEnabled => "Enabled";

		/// <summary>
		/// Owner
		/// </summary>
		public static string lblIsOwner => "Owner";

		/// <summary>
		/// Locked (edit)
		/// </summary>
		public static string lblLockedEdit => "Locked (edit)";

		/// <summary>
		/// Login type
		/// </summary>
		public static string lblLoginType => "Login type";

		/// <summary>
		/// Machine name
		/// </summary>
		public static string lblMachineName => "Machine name";

		/// <summary>
		/// MB
		/// </summary>
		public static string lblMB => "MB";

		/// <summary>
		/// {0} {1}
		/// </summary>
		public static string lblMemoryUsageValue => "{0} {1}";

		/// <summary>
		/// Name
		/// </summary>
		public static string lblName => "Name";

		/// <summary>
		/// No
		/// </summary>
		public static string lblNo => "No";

		/// <summary>
		/// No expiration
		/// </summary>
		public static string lblNoExpirationSubscriptionLicense => "No expiration";

		/// <summary>
		/// Offline mode
		/// </summary>
		public static string lblOfflineMode => "Offline mode";

		/// <summary>
		/// Please don't specify the executable name, only its folder.
		/// </summary>
		public static string lblPleaseDontSpecifyExecutableName => "Please don't specify the executable name, only its folder.";

		/// <summary>
		/// Please enter the password
		/// </summary>
		public static string lblPleaseEnterThePassword => "Please enter the password";

		/// <summary>
		/// Professional subscription
		/// </summary>
		public static string lblProfessionalSubscription => "Professional subscription";

		/// <summary>
		/// Prompt for password
		/// </summary>
		public static string lblPromptForPassword => "Prompt for password";

		/// <summary>
		/// Prompt for user name
		/// </summary>
		public static string lblPromptForUserName => "Prompt for user name";

		/// <summary>
		/// Repository
		/// </summary>
		public static string lblRepository => "Repository";

		/// <summary>
		/// Requires a password
		/// </summary>
		public static string lblRequiresPassword => "Requires a password";

		/// <summary>
		/// Running since {0}
		/// </summary>
		public static string lblRunningSinceValue => "Running since {0}";

		/// <summary>
		/// Schema
		/// </summary>
		public static string lblSchema => "Schema";

		/// <summary>
		/// Serial
		/// </summary>
		public static string lblSerial => "Serial";

		/// <summary>
		/// Server
		/// </summary>
		public static string lblServer => "Server";

		/// <summary>
		/// Server URL
		/// </summary>
		public static string lblServerUrl => "Server URL";

		/// <summary>
		/// Service type
		/// </summary>
		public static string lblServiceType => "Service type";

		/// <summary>
		/// Sessions
		/// </summary>
		public static string lblSessions => "Sessions";

		/// <summary>
		/// Subscription
		/// </summary>
		public static string lblSubscription => "Subscription";

		/// <summary>
		/// supported
		/// </summary>
		public static string lblSupported => "supported";

		/// <summary>
		/// Tags
		/// </summary>
		public static string lblTags => "Tags";

		/// <summary>
		/// Target version
		/// </summary>
		public static string lblTargetVersion => "Target version";

		/// <summary>
		/// The certificate for {0} couldn't be found. Do you want to continue?
		/// </summary>
		public static string lblTheCertificateForXCouldntBeFoundDoYouWantToContinue => "The certificate for {0} couldn't be found. Do you want to continue?";

		/// <summary>
		/// The certificate for {0} couldn't be verified. Do you want to continue?
		/// </summary>
		public static string lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue => "The certificate for {0} couldn't be verified. Do you want to continue?";

		/// <summary>
		/// Trial
		/// </summary>
		public static string lblTrial => "Trial";

		/// <summary>
		/// Unable to find the application
		/// </summary>
		public static string lblUnableToFindApplication => "Unable to find the application";

		/// <summary>
		/// Unable to find the application with the default configuration
		/// </summary>
		public static string lblUnableToFindApplicationWithDefaultConfiguration => "Unable to find the application with the default configuration";

		/// <summary>
		/// Unknown
		/// </summary>
		public static string lblUnknown => "Unknown";

		/// <summary>
		/// User name
		/// </summary>
		public static string lblUserName => "User name";

		/// <summary>
		/// Users
		/// </summary>
		public static string lblUsers => "Users";

		/// <summary>
		/// User settings
		/// </summary>
		public static string lblUserSettings => "User settings";

		/// <summary>
		/// Website
		/// </summary>
		public static string lblWebsite => "Website";

		/// <summary>
		/// {0} of {1} {2}
		/// </summary>
		public static string lblXofYZ => "{0} of {1} {2}";

		/// <summary>
		/// Yes
		/// </summary>
		public static string lblYes => "Yes";

		/// <summary>
		/// Discover the logon forms
		/// </summary>
		public static string mnuAutoDiscoverAutofill => "Discover the logon forms";

		/// <summary>
		/// Find the logon forms automatically
		/// </summary>
		public static string mnuAutomaticAutofill => "Find the logon forms automatically";

		/// <summary>
		/// Convert to PuTTY
		/// </summary>
		public static string mnuConvertDaldevelTerminalToPuttyRebex => "Convert to PuTTY";

		/// <summary>
		/// Convert iTerm to terminal
		/// </summary>
		public static string mnuConvertITermToSsh => "Convert iTerm to terminal";

		/// <summary>
		/// Convert PuTTY to terminal
		/// </summary>
		public static string mnuConvertPuttyRebexToDaldevelTerminal => "Convert PuTTY to terminal";

		/// <summary>
		/// Convert to iTerm
		/// </summary>
		public static string mnuConvertSshToITerm => "Convert to iTerm";

		/// <summary>
		/// Run an AppleScript
		/// </summary>
		public static string mnuCustomAppleScript => "Run an AppleScript";

		/// <summary>
		/// Detect the MAC addresses
		/// </summary>
		public static string mnuDetectMacAddresses => "Detect the MAC addresses";

		/// <summary>
		/// My data source information
		/// </summary>
		public static string mnuMyDataSourceInfo => "My data source information";

		/// <summary>
		/// Names of the data source kinds.
		/// </summary>
		public static class DataSource
		{
			/// <summary>
			/// SFTP (classic)
			/// </summary>
			public static string ClassicSFTP => "SFTP (classic)";
		}
	}
}
