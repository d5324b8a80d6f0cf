namespace App
{
	/// <summary>
	/// The program's messages (errors, questions, progress texts), in English.
	/// </summary>
	public static class Messages
	{
		private static readonly System.Lazy<System.Resources.ResourceManager> resourceManager =
			new System.Lazy<System.Resources.ResourceManager>(() => new App.TextResourceManager(typeof(Messages)));

		/// <summary>
		/// The resource manager holding these texts, by property name.
		/// </summary>
		public static System.Resources.ResourceManager ResourceManager
		{
			get { return resourceManager.Value; }
		}

		/// <summary>
		/// A database upgrade is required, connect to the data source with an administrator account to upgrade it.
		/// </summary>
		public static string ADatabaseUpgradeIsRequiredConnectTo =>
			"A database upgrade is required, connect to the data source with an administrator account to upgrade it.\r\n" +
			"\r\n";

		/// <summary>
		/// A database upgrade is required. If you don't upgrade, the data source will not be available. Upgrade now?
		/// </summary>
		public static string ADatabaseUpgradeIsRequiredIfYouDontUpgradeTheDataSourceWillNotBeAvailableUpgradeNow =>
			"A database upgrade is required. If you don't upgrade, the data source will not be available. Upgrade now?";

		/// <summary>
		/// An unexpected error has occurred, please check the execution log.
		/// </summary>
		public static string AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog => "An unexpected error has occurred, please check the execution log.";

		/// <summary>
		/// A SQL Server login exists for this user. Do you want to delete the SQL login {0}?
		/// </summary>
		public static string ASqlServerLoginExistsForThisUserDoWantTodeleteSqlLoginX => "A SQL Server login exists for this user. Do you want to delete the SQL login {0}?";

		/// <summary>
		/// Access denied.
		/// </summary>
		public static string AccessDenied => "Access denied.";

		/// <summary>
		/// This feature is only accessible in the 32-bit version of the application.
		/// </summary>
		public static string AccessIn32BitOnly => "This feature is only accessible in the 32-bit version of the application.";

		/// <summary>
		/// Access only available in 32-bit mode.
		/// </summary>
		public static string AccessOnlyIn32Bit => "Access only available in 32-bit mode.";

		/// <summary>
		/// Access to the data source was refused, please contact your administrator.
		/// </summary>
		public static string AccessToTheDataSourceRefusedPleaseContactYourAdministrator => "Access to the data source was refused, please contact your administrator.";

		/// <summary>
		/// An update was found but your free upgrade period is expired. Do you want to continue?
		/// </summary>
		public static string AnUpdateWasFoundBuYourFreeUpgradePeriodIsExpiredDo => "An update was found but your free upgrade period is expired. Do you want to continue?";

		/// <summary>
		/// The application requires the .NET Framework 4.6 or later.
		/// </summary>
		public static string ApplicationRequiredDotNetFramework46 => "The application requires the .NET Framework 4.6 or later.";

		/// <summary>
		/// Authentication in progress...
		/// </summary>
		public static string AuthenticationInProgress => "Authentication in progress...";

		/// <summary>
		/// Azure Active Directory authentication with SQL Server failed.
		/// </summary>
		public static string AzureActiveDirectoryAuthenticationWithSqlServerFailed => "Azure Active Directory authentication with SQL Server failed.";

		/// <summary>
		/// The backup failed.
		/// </summary>
		public static string BackupFailed => "The backup failed.";

		/// <summary>
		/// The action can't be run on this entry.
		/// </summary>
		public static string BatchActionCouldNotBeExecuted => "The action can't be run on this entry.";

		/// <summary>
		/// Can't do the selected action on a session linked to the credential entry {0} while in offline mode.
		/// </summary>
		public static string CantDoTheSelectedActionOnASessionLinkedToTheCredentialEntryXWhileInOfflineMode =>
			"Can't do the selected action on a session linked to the credential entry {0} while in offline mode.";

		/// <summary>
		/// Can't do the selected action on {0} while in offline mode.
		/// </summary>
		public static string CantDoTheSelectedActionOnXWhileInOfflineMode => "Can't do the selected action on {0} while in offline mode.";

		/// <summary>
		/// Can't open a session using the credential entry {0} in offline mode when a check out is required.
		/// </summary>
		public static string CantOpenASessionUsingTheCredentialEntryXInOfflineModeWhenACheckOutIsRequired =>
			"Can't open a session using the credential entry {0} in offline mode when a check out is required.";

		/// <summary>
		/// Can't open {0} in offline mode when a check out is required.
		/// </summary>
		public static string CantOpenXInOfflineModeWhenACheckOutIsRequired => "Can't open {0} in offline mode when a check out is required.";

		/// <summary>
		/// Clipboard
		/// </summary>
		public static string ClipboardNotification => "Clipboard";

		/// <summary>
		/// Closing the Cisco VPN connection...
		/// </summary>
		public static string ClosingCiscoVPNConnection => "Closing the Cisco VPN connection...";

		/// <summary>
		/// Closing the SonicWall VPN connection...
		/// </summary>
		public static string ClosingSonicWallVPNConnection => "Closing the SonicWall VPN connection...";

		/// <summary>
		/// Closing the VPN connection...
		/// </summary>
		public static string ClosingVPNConnection => "Closing the VPN connection...";

		/// <summary>
		/// The VPN {0} is still open. Do you want to close it?
		/// </summary>
		public static string ConfirmCloseVPN => "The VPN {0} is still open. Do you want to close it?";

		/// <summary>
		/// You are about to open {0} sessions. Do you want to continue?
		/// </summary>
		public static string ConfirmOpenMultiSessions => "You are about to open {0} sessions. Do you want to continue?";

		/// <summary>
		/// Connecting to Remote Desktop Manager Online...
		/// </summary>
		public static string ConnectingToRemoteDesktopManagerOnline => "Connecting to Remote Desktop Manager Online...";

		/// <summary>
		/// Connecting to Remote Desktop Manager Server...
		/// </summary>
		public static string ConnectingToRemoteDesktopManagerServer => "Connecting to Remote Desktop Manager Server...";

		/// <summary>
		/// The connection failed.
		/// </summary>
		public static string ConnectionFailed => "The connection failed.";

		/// <summary>
		/// The connection was lost, attempting to reestablish the connection.
		/// </summary>
		public static string ConnectionLostAttemptingReestablishConnection => "The connection was lost, attempting to reestablish the connection.";

		/// <summary>
		/// The connection failed due to a mismatch of users during the authentication process (requested: {0}, returne...
		/// </summary>
		public static string ConnectionFailedDueToMismatchOfUsersDuringTheAuthenticationProcess =>
			"The connection failed due to a mismatch of users during the authentication process (requested: {0}, returned: {1}).";

		/// <summary>
		/// Connection refused: the data source refuses connections from the Mac PVM client.
		/// </summary>
		public static string ConnectionRefusedTheDataSourceRefusesConnectionsFromTheMacPVMClient => "Connection refused: the data source refuses connections from the Mac PVM client.";

		/// <summary>
		/// Connection refused: the data source refuses connections from the Mac RDM client.
		/// </summary>
		public static string ConnectionRefusedTheDataSourceRefusesConnectionsFromTheMacRDMClient => "Connection refused: the data source refuses connections from the Mac RDM client.";

		/// <summary>
		/// Connection successful.
		/// </summary>
		public static string ConnectionSuccessful => "Connection successful.";

		/// <summary>
		/// Copyright (c) 2006-{0} Daldevel. All rights reserved.
		/// </summary>
		public static string ConsoleManagerCopyright => "Copyright (c) 2006-{0} Daldevel. All rights reserved.";

		/// <summary>
		/// The data source was not found.
		/// </summary>
		public static string ConsoleManagerDataSourceNotFound => "The data source was not found.";

		/// <summary>
		/// This command is only available in the Enterprise edition.
		/// </summary>
		public static string ConsoleManagerEnterpriseOnly => "This command is only available in the Enterprise edition.";

		/// <summary>
		/// Usage: RemoteDesktopManager [file | rdmurl://... | switches]    file                          Opens the ent...
		/// </summary>
		public static string ConsoleManagerHelpMessage =>
			"Usage: RemoteDesktopManager [file | rdmurl://... | switches]\r\n" +
			"\r\n" +
			"  file                          Opens the entries saved in the file.\r\n" +
			"  rdmurl://...                  Opens the entry named by the link.\r\n" +
			"  /restart                      Restarts the application.\r\n" +
			"  /debug                        Accepted for compatibility (no effect).\r\n" +
			"  /forceupdate                  Checks for a new version and installs it.\r\n" +
			"\r\n" +
			"Console switches:\r\n" +
			"  /enterpriseDataSourceId:<id>  Data source to use.\r\n" +
			"  /department:<name>            Department of the data source.\r\n" +
			"  /sessionId:<id>[;<id>...]     Entries to open (or to act on).\r\n" +
			"  /filter:<text>                Opens the entries matching the filter.\r\n" +
			"  /filterTarget:<target>        Where the filter applies.\r\n" +
			"  /tabTitle:<title>             Title of the tab of the opened entry.\r\n" +
			"  /openTemplate:<id>            Opens a new entry from the template (needs /hostname).\r\n" +
			"  /hostname:<host>              Host of the entry opened from a template.\r\n" +
			"  /port:<port>                  Port of the entry opened from a template.\r\n" +
			"  /username:<name>              User name of the entry opened from a template.\r\n" +
			"  /domain:<domain>              Domain of the entry opened from a template.\r\n" +
			"  /password:<password>          Password of the entry opened from a template.\r\n" +
			"  /newPassword:<password>       Changes the password of the entry given by /sessionId.\r\n" +
			"  /registrationName:<name>      Registers the application with this name\r\n" +
			"  /registrationSerial:<serial>  and this serial number.\r\n" +
			"  /close, /c                    Closes the entries given by /sessionId.\r\n" +
			"  /closevpn                     Closes the VPN of the entries given by /sessionId.\r\n" +
			"  /closeonterminate             Closes the application when the opened entries end.";

		/// <summary>
		/// Invalid data source id.
		/// </summary>
		public static string ConsoleManagerInvalidDataSourceId => "Invalid data source id.";

		/// <summary>
		/// Invalid parameters.
		/// </summary>
		public static string ConsoleManagerInvalidParameters => "Invalid parameters.";

		/// <summary>
		/// Invalid serial number specified.
		/// </summary>
		public static string ConsoleManagerInvalidSerialNumberSpecified => "Invalid serial number specified.";

		/// <summary>
		/// Invalid session id specified.
		/// </summary>
		public static string ConsoleManagerInvalidSessionIdSpecified => "Invalid session id specified.";

		/// <summary>
		/// No action specified.
		/// </summary>
		public static string ConsoleManagerNoActionSpecified => "No action specified.";

		/// <summary>
		/// Opening session {0}...
		/// </summary>
		public static string ConsoleManagerOpeningSessionX => "Opening session {0}...";

		/// <summary>
		/// Password changed for {0}.
		/// </summary>
		public static string ConsoleManagerPasswordChangedForX => "Password changed for {0}.";

		/// <summary>
		/// Registration successful.
		/// </summary>
		public static string ConsoleManagerRegistrationSuccessful => "Registration successful.";

		/// <summary>
		/// The application is unable to execute the automatic update.
		/// </summary>
		public static string ConsoleManagerTheApplicationIsUnableToExecuteTheAutoUpdate => "The application is unable to execute the automatic update.";

		/// <summary>
		/// The host name must be specified.
		/// </summary>
		public static string ConsoleManagerTheHostNameMustBeSpecified => "The host name must be specified.";

		/// <summary>
		/// The new registration name must be specified.
		/// </summary>
		public static string ConsoleManagerTheNewRegistrationNameMustBeSpecified => "The new registration name must be specified.";

		/// <summary>
		/// The new registration serial number must be specified.
		/// </summary>
		public static string ConsoleManagerTheNewRegistrationSerialNumberMustBeSpecified => "The new registration serial number must be specified.";

		/// <summary>
		/// The password can't be changed for {0}.
		/// </summary>
		public static string ConsoleManagerThePpasswordCantBeChangedForX => "The password can't be changed for {0}.";

		/// <summary>
		/// This command can only be used with an {0} edition.
		/// </summary>
		public static string ConsoleManagerThisCommandCanOnlyBeUsedWithAnXEdition => "This command can only be used with an {0} edition.";

		/// <summary>
		/// Unable to find the template.
		/// </summary>
		public static string ConsoleManagerUnableToFindTheTemplate => "Unable to find the template.";

		/// <summary>
		/// Could not find the controls of the logon form.
		/// </summary>
		public static string CouldNotFindTheControls => "Could not find the controls of the logon form.";

		/// <summary>
		/// Could not load the HTML document.
		/// </summary>
		public static string CouldNotLoadTheHTMLDocument => "Could not load the HTML document.";

		/// <summary>
		/// Daldevel Server is not responding.
		/// </summary>
		public static string DVLSNotResponding => "Daldevel Server is not responding.";

		/// <summary>
		/// The data source {1} requires version {0} or older of the application.
		/// </summary>
		public static string DataSourceMaximalVersionCheckFailed => "The data source {1} requires version {0} or older of the application.";

		/// <summary>
		/// The database already exists.
		/// </summary>
		public static string DatabaseAlreadyExists => "The database already exists.";

		/// <summary>
		/// The database upgrade was successful.
		/// </summary>
		public static string DatabaseUpgradeSuccessful => "The database upgrade was successful.";

		/// <summary>
		/// Do you want to connect in offline mode?
		/// </summary>
		public static string DoYouWantToConnectInOfflineMode => "Do you want to connect in offline mode?";

		/// <summary>
		/// Do you want to import the new Remote Desktop Manager Online data source configuration?
		/// </summary>
		public static string DoYouWantToImportTheNewRemoteDesktopManagerOnlineDataSourceConfiguration => "Do you want to import the new Remote Desktop Manager Online data source configuration?";

		/// <summary>
		/// Do you want to import the session in the current group?
		/// </summary>
		public static string DoYouWantToImportTheSessionInTheCurrentGroup => "Do you want to import the session in the current group?";

		/// <summary>
		/// Do you want to open the VPN?
		/// </summary>
		public static string DoYouWantToOpenTheVPN => "Do you want to open the VPN?";

		/// <summary>
		/// Do you want to quit?
		/// </summary>
		public static string DoYouWantToQuit => "Do you want to quit?";

		/// <summary>
		/// Downloading the attachment...
		/// </summary>
		public static string DownloadingAttachment => "Downloading the attachment...";

		/// <summary>
		/// Downloading the document...
		/// </summary>
		public static string DownloadingDocument => "Downloading the document...";

		/// <summary>
		/// The add-on {0} uses the id {1}, which is already used by another add-on.
		/// </summary>
		public static string DuplicateAddOnID => "The add-on {0} uses the id {1}, which is already used by another add-on.";

		/// <summary>
		/// Sign in to the server to review your account.
		/// </summary>
		public static string EmailNotificationUrlText => "Sign in to the server to review your account.";

		/// <summary>
		/// The entry has no web address.
		/// </summary>
		public static string EmptyWebBrowserURL => "The entry has no web address.";

		/// <summary>
		/// The encryption keys were exported to the file {0}.
		/// </summary>
		public static string EncryptionKeyExportedToFileX => "The encryption keys were exported to the file {0}.";

		/// <summary>
		/// Enterprise and Professional Remote Desktop Manager Online databases are only supported in the {0} edition.
		/// </summary>
		public static string EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition =>
			"Enterprise and Professional Remote Desktop Manager Online databases are only supported in the {0} edition.";

		/// <summary>
		/// Error: an unknown error has occurred with the Daldevel terminal.
		/// </summary>
		public static string ErrorAnUnknownErrorHasOccuredWithTheDaldevelTerminal => "Error: an unknown error has occurred with the Daldevel terminal.";

		/// <summary>
		/// Error while saving.
		/// </summary>
		public static string ErrorInSave => "Error while saving.";

		/// <summary>
		/// Error: the key file was not found or access was denied.
		/// </summary>
		public static string ErrorKeyFileNotFoundOrDenied => "Error: the key file was not found or access was denied.";

		/// <summary>
		/// Error {0} encountered while validating the server's certificate.
		/// </summary>
		public static string ErrorXxEncounteredWhileValidatingServerSCertificate => "Error {0} encountered while validating the server's certificate.";

		/// <summary>
		/// Error: password authentication denied.
		/// </summary>
		public static string ErrorPasswordAuthenticationDenied => "Error: password authentication denied.";

		/// <summary>
		/// Error: unable to establish the connection. Please make sure your connection settings are valid.
		/// </summary>
		public static string ErrorUnableToEstablishTheConnectionPleaseMakeSureYourConnectionSettingsAreValid =>
			"Error: unable to establish the connection. Please make sure your connection settings are valid.";

		/// <summary>
		/// Error: unable to establish the tunnel connection. Please make sure your connection settings are valid.
		/// </summary>
		public static string ErrorUnableToEstablishTheTunnelConnectionPleaseMakeSureYourConnectionSettingsAreValid =>
			"Error: unable to establish the tunnel connection. Please make sure your connection settings are valid.";

		/// <summary>
		/// Executing the macro for {0}...
		/// </summary>
		public static string ExecutingMacroForX => "Executing the macro for {0}...";

		/// <summary>
		/// Expires in {0} days
		/// </summary>
		public static string ExpireInXDays => "Expires in {0} days";

		/// <summary>
		/// The external profile file {0} no longer exists.
		/// </summary>
		public static string ExternalProfileFileXNoLongerExists => "The external profile file {0} no longer exists.";

		/// <summary>
		/// FIPS must be enabled.
		/// </summary>
		public static string FIPSMustBeEnabled => "FIPS must be enabled.";

		/// <summary>
		/// Failed to connect to Daldevel Cloud.
		/// </summary>
		public static string FailedToConnectToDaldevelCloud => "Failed to connect to Daldevel Cloud.";

		/// <summary>
		/// Failed to create the schema.
		/// </summary>
		public static string FailedToCreateSchema => "Failed to create the schema.";

		/// <summary>
		/// Fatal error. Please make sure your connection settings are valid.
		/// </summary>
		public static string FatalErrorPleaseMakeSureYourConnectionSettingsAreValid => "Fatal error. Please make sure your connection settings are valid.";

		/// <summary>
		/// A host name is required with a template.
		/// </summary>
		public static string HostNameRequiredWithTemplate => "A host name is required with a template.";

		/// <summary>
		/// IIS must be installed to access this feature.
		/// </summary>
		public static string IISMustBeInstalledToAccessThisFeature => "IIS must be installed to access this feature.";

		/// <summary>
		/// Import the RDP content
		/// </summary>
		public static string ImportRDPcontent => "Import the RDP content";

		/// <summary>
		/// Imported
		/// </summary>
		public static string Imported => "Imported";

		/// <summary>
		/// Imported {0} new data source(s).
		/// </summary>
		public static string ImportedXNewDataSources => "Imported {0} new data source(s).";

		/// <summary>
		/// Importing...
		/// </summary>
		public static string Importing => "Importing...";

		/// <summary>
		/// Initial startup delay...
		/// </summary>
		public static string InitialStartupDelay => "Initial startup delay...";

		/// <summary>
		/// Initializing the data source...
		/// </summary>
		public static string InitializingDataSource => "Initializing the data source...";

		/// <summary>
		/// Intel AMT: sending the command X...
		/// </summary>
		public static string IntelAMTSendingCommand =>
			"Intel AMT: sending the command {0}...";

		/// <summary>
		/// Internet is not available.
		/// </summary>
		public static string InternetIsNotAvailable => "Internet is not available.";

		/// <summary>
		/// Invalid or deleted data source.
		/// </summary>
		public static string InvalidOrDeletedDataSource => "Invalid or deleted data source.";

		/// <summary>
		/// Invalid password entered.
		/// </summary>
		public static string InvalidPasswordEntered => "Invalid password entered.";

		/// <summary>
		/// Invalid remote desktop session.
		/// </summary>
		public static string InvalidRemoteDesktopSession => "Invalid remote desktop session.";

		/// <summary>
		/// Invalid user name or password, please verify your credentials.
		/// </summary>
		public static string InvalidUserNameOrPasswordPleaseVerifyYourCredentials => "Invalid user name or password, please verify your credentials.";

		/// <summary>
		/// Invalid Google Authenticator code.
		/// </summary>
		public static string LastPassExceptionMessage_InvalidGoogleAuthenticatorCode =>
			"Invalid Google Authenticator code.";

		/// <summary>
		/// Invalid LastPass password.
		/// </summary>
		public static string LastPassExceptionMessage_InvalidPasword =>
			"Invalid LastPass password.";

		/// <summary>
		/// LastPass returned an invalid response.
		/// </summary>
		public static string LastPassExceptionMessage_InvalidResponse =>
			"LastPass returned an invalid response.";

		/// <summary>
		/// Invalid LastPass user name.
		/// </summary>
		public static string LastPassExceptionMessage_InvalidUserName =>
			"Invalid LastPass user name.";

		/// <summary>
		/// Invalid YubiKey code.
		/// </summary>
		public static string LastPassExceptionMessage_InvalidYubikeyCode =>
			"Invalid YubiKey code.";

		/// <summary>
		/// LastPass returned an error.
		/// </summary>
		public static string LastPassExceptionMessage_OtherError =>
			"LastPass returned an error.";

		/// <summary>
		/// Out-of-band authentication failed.
		/// </summary>
		public static string LastPassExceptionMessage_OutOfBandAuthenticationFailed =>
			"Out-of-band authentication failed.";

		/// <summary>
		/// Out-of-band authentication is required.
		/// </summary>
		public static string LastPassExceptionMessage_OutOfBandAuthenticationRequired =>
			"Out-of-band authentication is required.";

		/// <summary>
		/// LastPass returned an unknown error.
		/// </summary>
		public static string LastPassExceptionMessage_UnknownError =>
			"LastPass returned an unknown error.";

		/// <summary>
		/// LastPass returned an unknown response.
		/// </summary>
		public static string LastPassExceptionMessage_UnknownResponseSchema =>
			"LastPass returned an unknown response.";

		/// <summary>
		/// This LastPass feature is not supported.
		/// </summary>
		public static string LastPassExceptionMessage_UnsupportedFeature =>
			"This LastPass feature is not supported.";

		/// <summary>
		/// Unable to reach the LastPass server.
		/// </summary>
		public static string LastPassExceptionMessage_WebException =>
			"Unable to reach the LastPass server.";

		/// <summary>
		/// Do you want to link to the RDP file or import its content?
		/// </summary>
		public static string LinkRDPOrImportContent => "Do you want to link to the RDP file or import its content?";

		/// <summary>
		/// Link to the RDP file
		/// </summary>
		public static string LinkToRDPfile => "Link to the RDP file";

		/// <summary>
		/// Loading sessions from the data source {0}...
		/// </summary>
		public static string LoadingSessionsFromDataSourceX => "Loading sessions from the data source {0}...";

		/// <summary>
		/// Locked by:
		/// </summary>
		public static string LockedBy => "Locked by: ";

		/// <summary>
		/// The MAC address must contain 6 bytes separated by a colon: {0}
		/// </summary>
		public static string MACAddressMustContain6BytesSeparatedByColonX => "The MAC address must contain 6 bytes separated by a colon: {0}";

		/// <summary>
		/// The MAC address could not be detected: the host doesn't answer.
		/// </summary>
		public static string MacAddressCouldNotBeDetected => "The MAC address could not be detected: the host doesn't answer.";

		/// <summary>
		/// {0} (Database: {1}, Connection: {2})
		/// </summary>
		public static string MySQLConnectionDataSourceDescriptionFormat => "{0} (Database: {1}, Connection: {2})";

		/// <summary>
		/// Unable to save the user in the database: the login or email is already used in {0}.
		/// </summary>
		public static string MySQLUnableToSaveTheUserInTheDatabase => "Unable to save the user in the database: the login or email is already used in {0}.";

		/// <summary>
		/// You need to configure the two-factor authentication for this data source.
		/// </summary>
		public static string NeedConfigureTwoFactorForDataSource => "You need to configure the two-factor authentication for this data source.";

		/// <summary>
		/// A new version is available.
		/// </summary>
		public static string NewVersionAvailable => "A new version is available.";

		/// <summary>
		/// A new version is available. Do you want to get more information?
		/// </summary>
		public static string NewVersionAvailableGetInformation => "A new version is available. Do you want to get more information?";

		/// <summary>
		/// No companies found.
		/// </summary>
		public static string NoCompaniesFound =>
			"No companies found.";

		/// <summary>
		/// No data source configuration found to import.
		/// </summary>
		public static string NoDataSourceConfigurationFoundToImport => "No data source configuration found to import.";

		/// <summary>
		/// No Internet connection detected.
		/// </summary>
		public static string NoInternetDetected => "No Internet connection detected.";

		/// <summary>
		/// No logon form was found on the page.
		/// </summary>
		public static string NoLogonFormFound => "No logon form was found on the page.";

		/// <summary>
		/// No machines found.
		/// </summary>
		public static string NoMachinesFound =>
			"No machines found.";

		/// <summary>
		/// No new computer found.
		/// </summary>
		public static string NoNewComputerFound => "No new computer found.";

		/// <summary>
		/// No parameter was given.
		/// </summary>
		public static string NullParameter => "No parameter was given.";

		/// <summary>
		/// Nothing to copy to the clipboard.
		/// </summary>
		public static string NothingToCopyToTtheClipboard => "Nothing to copy to the clipboard.";

		/// <summary>
		/// Only RDP and RDM files are supported.
		/// </summary>
		public static string OnlyRDPAndRDMFileSupported => "Only RDP and RDM files are supported.";

		/// <summary>
		/// Only RDP and VNC files are supported.
		/// </summary>
		public static string OnlyRDPAndVNCFileSupported => "Only RDP and VNC files are supported.";

		/// <summary>
		/// Opening the Cisco VPN connection...
		/// </summary>
		public static string OpeningCiscoVPNConnection => "Opening the Cisco VPN connection...";

		/// <summary>
		/// Opening the SonicWall VPN connection...
		/// </summary>
		public static string OpeningSonicWallVPNConnection => "Opening the SonicWall VPN connection...";

		/// <summary>
		/// Opening the VPN connection...
		/// </summary>
		public static string OpeningVPNConnection => "Opening the VPN connection...";

		/// <summary>
		/// Overwrite the file
		/// </summary>
		public static string OverwriteTheFile => "Overwrite the file";

		/// <summary>
		/// The PasswordBox log on failed for an unknown reason.
		/// </summary>
		public static string PasswordBoxExceptionMessage_FailedForAnUnknownReason => "The PasswordBox log on failed for an unknown reason.";

		/// <summary>
		/// PasswordBox refused the e-mail or password.
		/// </summary>
		public static string PasswordBoxExceptionMessage_InvalidCredentials => "PasswordBox refused the e-mail or password.";

		/// <summary>
		/// PasswordBox gave an invalid response.
		/// </summary>
		public static string PasswordBoxExceptionMessage_InvalidResponse => "PasswordBox gave an invalid response.";

		/// <summary>
		/// The PasswordBox vault is not open.
		/// </summary>
		public static string PasswordBoxIsNotRunning => "The PasswordBox vault is not open.";

		/// <summary>
		/// Password filled in.
		/// </summary>
		public static string PasswordFilledIn => "Password filled in.";

		/// <summary>
		/// Pasted
		/// </summary>
		public static string Pasted => "Pasted";

		/// <summary>
		/// Pinging the host to check the VPN...
		/// </summary>
		public static string PingForVPN => "Pinging the host to check the VPN...";

		/// <summary>
		/// Pinging host
		/// </summary>
		public static string PingingHostSpace => "Pinging host ";

		/// <summary>
		/// Please check the provided AWS credentials.
		/// </summary>
		public static string PleaseCheckTheProvidedAWSCredentials => "Please check the provided AWS credentials.";

		/// <summary>
		/// Please install PowerShell.
		/// </summary>
		public static string PleaseInstallPowerShell => "Please install PowerShell.";

		/// <summary>
		/// Please install VMware vSphere PowerCLI.
		/// </summary>
		public static string PleaseInstallVMwareVSpherePowerCLI => "Please install VMware vSphere PowerCLI.";

		/// <summary>
		/// The two-factor authentication is activated on the server and can't be configured client side.
		/// </summary>
		public static string RDMSTwoFactorActivatedNotAllowedClientSide =>
			"The two-factor authentication is activated on the server and can't be configured client side.";

		/// <summary>
		/// You can't configure the email two-factor authentication: no email server is configured on the server.
		/// </summary>
		public static string RDMSTwoFactorYouCantConfigureEmail =>
			"You can't configure the email two-factor authentication: no email server is configured on the server.";

		/// <summary>
		/// You can't configure the SMS two-factor authentication: no SMS provider is configured on the server.
		/// </summary>
		public static string RDMSTwoFactorYouCantConfigureSMS =>
			"You can't configure the SMS two-factor authentication: no SMS provider is configured on the server.";

		/// <summary>
		/// The user is not approved on the server.
		/// </summary>
		public static string RDMSUserIsNotApproved => "The user is not approved on the server.";

		/// <summary>
		/// Run the database breaking change scripts?
		/// </summary>
		public static string RunDatabaseBreakingChangeScripts => "Run the database breaking change scripts?";

		/// <summary>
		/// The S3 bucket was not found.
		/// </summary>
		public static string S3BucketNotFound => "The S3 bucket was not found.";

		/// <summary>
		/// The S3 file was not found. Do you want to create it?
		/// </summary>
		public static string S3FileNotFoundDoYouWantUsToCreateIt => "The S3 file was not found. Do you want to create it?";

		/// <summary>
		/// Invalid S3 bucket name.
		/// </summary>
		public static string S3InvalidBucketName => "Invalid S3 bucket name.";

		/// <summary>
		/// {0} (Database: {1}, Login: {2})
		/// </summary>
		public static string SQLServerConnectionDataSourceDescriptionFormat => "{0} (Database: {1}, Login: {2})";

		/// <summary>
		/// {0} (Database: {1})
		/// </summary>
		public static string SQLiteConnectionDataSourceDescriptionFormat => "{0} (Database: {1})";

		/// <summary>
		/// Saving the attachment...
		/// </summary>
		public static string SavingAttachment => "Saving the attachment...";

		/// <summary>
		/// Scanning port
		/// </summary>
		public static string ScanningPortSpace => "Scanning port ";

		/// <summary>
		/// The schema dump failed with the error:{0}{1}
		/// </summary>
		public static string SchemaDumpFailedWithErrorXXY => "The schema dump failed with the error:{0}{1}";

		/// <summary>
		/// Security {0}
		/// </summary>
		public static string SecurityX => "Security {0}";

		/// <summary>
		/// Select a host
		/// </summary>
		public static string SelectHost => "Select a host";

		/// <summary>
		/// This serial number is blacklisted.
		/// </summary>
		public static string SerialIsBlackListed => "This serial number is blacklisted.";

		/// <summary>
		/// The server certificate does not chain up to a trusted root authority.
		/// </summary>
		public static string ServerCertificateDoesNotChainUpToATrustedRootAuthority => "The server certificate does not chain up to a trusted root authority.";

		/// <summary>
		/// The server certificate has been revoked.
		/// </summary>
		public static string ServerCertificateHasBeenRevoked => "The server certificate has been revoked.";

		/// <summary>
		/// The server certificate has expired or is not valid yet.
		/// </summary>
		public static string ServerCertificateHasExpiredOrIsNotValidYet => "The server certificate has expired or is not valid yet.";

		/// <summary>
		/// The server certificate is malformed.
		/// </summary>
		public static string ServerCertificateIsMalformed => "The server certificate is malformed.";

		/// <summary>
		/// The server certificate was issued by an unknown authority.
		/// </summary>
		public static string ServerCertificateWasIssuedByAnUnknownAuthority => "The server certificate was issued by an unknown authority.";

		/// <summary>
		/// The server certificate was issued by an untrusted authority.
		/// </summary>
		public static string ServerCertificateWasIssuedByAnUntrustedAuthority => "The server certificate was issued by an untrusted authority.";

		/// <summary>
		/// The server hostname does not match the certificate.
		/// </summary>
		public static string ServerHostnameDoesNotMatchTheCertificate => "The server hostname does not match the certificate.";

		/// <summary>
		/// Skip the file
		/// </summary>
		public static string SkipTheFile => "Skip the file";

		/// <summary>
		/// Sorry, your license is only valid for versions released before {0}.
		/// </summary>
		public static string SorryYourLicenseIsOnlyValidForAnOlderVersion => "Sorry, your license is only valid for versions released before {0}.";

		/// <summary>
		/// The synchronization can only be started by an administrator.
		/// </summary>
		public static string SynchronizationCanOnlyBeStartedByAnAdministrator => "The synchronization can only be started by an administrator.";

		/// <summary>
		/// The synchronization is only supported in the Enterprise edition.
		/// </summary>
		public static string SynchronizationIsOnlySupportedInTheEnterpriseEdition => "The synchronization is only supported in the Enterprise edition.";

		/// <summary>
		/// Synchronizing...
		/// </summary>
		public static string Synchronizing => "Synchronizing...";

		/// <summary>
		/// {0} (Name: {1}, Password: {2})
		/// </summary>
		public static string TeamConnectionDataSourceDescriptionFormat => "{0} (Name: {1}, Password: {2})";

		/// <summary>
		/// Thank you! Your free upgrade period will end on {0}.
		/// </summary>
		public static string ThankYouYourFreeUpgradePeriodWillEndOnX => "Thank you! Your free upgrade period will end on {0}.";

		/// <summary>
		/// Thank you! Your free upgrade period will end with your subscription.
		/// </summary>
		public static string ThankYouYourFreeUpgradePeriodWillEndWithYourSubscription => "Thank you! Your free upgrade period will end with your subscription.";

		/// <summary>
		/// The access rights are configured in the Daldevel Master Console.
		/// </summary>
		public static string TheAccessRightsAreConfiguredInDaldevelMasterConsole => "The access rights are configured in the Daldevel Master Console.";

		/// <summary>
		/// The credential entry {0} is currently checked out by {1}.
		/// </summary>
		public static string TheCredentialEntryXIsCurrentlyCheckedOutByY => "The credential entry {0} is currently checked out by {1}.";

		/// <summary>
		/// The credential entry {0} requires a check out.
		/// </summary>
		public static string TheCredentialEntryXRequiresACheckOut => "The credential entry {0} requires a check out.";

		/// <summary>
		/// The current data source subscription is invalid.
		/// </summary>
		public static string TheCurrentDataSourceSubscriptionIsInvalid => "The current data source subscription is invalid.";

		/// <summary>
		/// The data source is offline.
		/// </summary>
		public static string TheDataSourceIsOffline => "The data source is offline.";

		/// <summary>
		/// The data source is offline. Do you want to connect in offline mode?
		/// </summary>
		public static string TheDataSourceIsOfflineDoYouWantToConnectInOfflineMode => "The data source is offline. Do you want to connect in offline mode?";

		/// <summary>
		/// The data source {0} can't be loaded with an expired trial.
		/// </summary>
		public static string TheDataSourceXCantBeLoadedWithAnExpiredTrial => "The data source {0} can't be loaded with an expired trial.";

		/// <summary>
		/// The database file name is required.
		/// </summary>
		public static string TheDatabaseFilenameIsRequired => "The database file name is required.";

		/// <summary>
		/// The database password is invalid.
		/// </summary>
		public static string TheDatabasePasswordIsInvalid => "The database password is invalid.";

		/// <summary>
		/// The entered master key is invalid.
		/// </summary>
		public static string TheEnteredMasterkeyIsInvalid => "The entered master key is invalid.";

		/// <summary>
		/// The file {0} already exists in the destination folder. What do you want to do with it?
		/// </summary>
		public static string TheFileXAlreadyExistsInTheDestinationFolderWhatWillYouDoWithIt => "The file {0} already exists in the destination folder. What do you want to do with it?";

		/// <summary>
		/// The file {0} is empty or invalid.
		/// </summary>
		public static string TheFileXisEmptyOrInvalid => "The file {0} is empty or invalid.";

		/// <summary>
		/// The group already exists.
		/// </summary>
		public static string TheGroupAlreadyExists => "The group already exists.";

		/// <summary>
		/// The host is unreachable on port {0}.
		/// </summary>
		public static string TheHostIsUnreachableOnPortX => "The host is unreachable on port {0}.";

		/// <summary>
		/// Intel AMT is only available in the X.
		/// </summary>
		public static string TheIntelAMTIsOnlyAvailableInTheXEdition =>
			"Intel AMT is only available in the {0}.";

		/// <summary>
		/// The name &quot;{0}&quot; already exists. Do you want to override it?
		/// </summary>
		public static string TheNameXAlreadyExistsDoYouWantToOverrideIt => "The name \"{0}\" already exists. Do you want to override it?";

		/// <summary>
		/// The user was created, but the password can't be set because the login already exists.
		/// </summary>
		public static string ThePasswordCantBeSetBecauseLoginAlreadyExistsButCreated => "The user was created, but the password can't be set because the login already exists.";

		/// <summary>
		/// The user was created, but the password can't be set: the login already exists.
		/// </summary>
		public static string ThePasswordCantBeSetLoginAlreadyExistsButCreated => "The user was created, but the password can't be set: the login already exists.";

		/// <summary>
		/// The password is required.
		/// </summary>
		public static string ThePasswordIsRequired => "The password is required.";

		/// <summary>
		/// The repository already exists.
		/// </summary>
		public static string TheRepositoryAlreadyExists => "The repository already exists.";

		/// <summary>
		/// The session {0} already exists. Please select an action.
		/// </summary>
		public static string TheSessionXAlreadyExistsPleaseSelectAnAction => "The session {0} already exists. Please select an action.";

		/// <summary>
		/// The session {0} is currently checked out by {1}.
		/// </summary>
		public static string TheSessionXIsCurrentlyCheckedOutByY => "The session {0} is currently checked out by {1}.";

		/// <summary>
		/// The session {0} requires a check out.
		/// </summary>
		public static string TheSessionXRequiresACheckOut => "The session {0} requires a check out.";

		/// <summary>
		/// The user is disabled.
		/// </summary>
		public static string TheUserIsDisabled => "The user is disabled.";

		/// <summary>
		/// The user is locked.
		/// </summary>
		public static string TheUserIsLocked => "The user is locked.";

		/// <summary>
		/// The user is not approved.
		/// </summary>
		public static string TheUserIsNotApproved => "The user is not approved.";

		/// <summary>
		/// The user was not found.
		/// </summary>
		public static string TheUserIsNotFound => "The user was not found.";

		/// <summary>
		/// The user name is invalid, use the Windows authentication.
		/// </summary>
		public static string TheUserNameIsInvalidUseTheWindowsAuthentication => "The user name is invalid, use the Windows authentication.";

		/// <summary>
		/// The user name must be a valid email.
		/// </summary>
		public static string TheUserNameMustBeAValidEmail => "The user name must be a valid email.";

		/// <summary>
		/// The item {0} was not found in the vault.
		/// </summary>
		public static string TheVaultItemWasNotFound => "The item {0} was not found in the vault.";

		/// <summary>
		/// This play list name already exists. Overwrite it?
		/// </summary>
		public static string ThisPlayListNameAlreadyExistsOverwriteIt => "This play list name already exists. Overwrite it?";

		/// <summary>
		/// This session can't be opened with the status {0}.
		/// </summary>
		public static string ThisSessionCantBeOpenedWithTheStatus => "This session can't be opened with the status {0}.";

		/// <summary>
		/// Too many users are configured for the current Remote Desktop Manager Online subscription.
		/// </summary>
		public static string TooManyUsersConfiguredForTheCurrentRemoteDesktopManagerOnlineSubscription => "Too many users are configured for the current Remote Desktop Manager Online subscription.";

		/// <summary>
		/// Your trial expires in {0} days.
		/// </summary>
		public static string TrialExpireInXDaysTrayNotifier => "Your trial expires in {0} days.";

		/// <summary>
		/// Trying to reach the host on port {0}...
		/// </summary>
		public static string TryingToReachHostOnPortX => "Trying to reach the host on port {0}...";

		/// <summary>
		/// The two-factor configuration succeeded.
		/// </summary>
		public static string TwoFactorConfigurationSuccessed => "The two-factor configuration succeeded.";

		/// <summary>
		/// Unable to access the database. Please check your VPN connection.
		/// </summary>
		public static string UnableToAccessDatabaseCheckVPN => "Unable to access the database. Please check your VPN connection.";

		/// <summary>
		/// Unable to add the session: you have reached the maximum allowed for your subscription.
		/// </summary>
		public static string UnableToAddTheSessionYouHaveReachedTheMaximumAllowedForYourSubscription => "Unable to add the session: you have reached the maximum allowed for your subscription.";

		/// <summary>
		/// Unable to add the user: no password specified.
		/// </summary>
		public static string UnableToAddTheUserNoPasswordSpecified => "Unable to add the user: no password specified.";

		/// <summary>
		/// Unable to complete the operation: a restart is pending.
		/// </summary>
		public static string UnableToCompleteOperationPendingRestart => "Unable to complete the operation: a restart is pending.";

		/// <summary>
		/// Unable to connect, verify your settings.
		/// </summary>
		public static string UnableToConnectVerifyYourSettings => "Unable to connect, verify your settings.";

		/// <summary>
		/// Unable to connect the Cisco VPN.
		/// </summary>
		public static string UnableToConnectCiscoVPN => "Unable to connect the Cisco VPN.";

		/// <summary>
		/// Unable to connect the Cisco VPN: the profile is not specified.
		/// </summary>
		public static string UnableToConnectCiscoVPNProfileNotSpecified => "Unable to connect the Cisco VPN: the profile is not specified.";

		/// <summary>
		/// Unable to connect the Cisco VPN with the arguments:
		/// </summary>
		public static string UnableToConnectCiscoVPNWithArguments => "Unable to connect the Cisco VPN with the arguments: ";

		/// <summary>
		/// Unable to connect the SonicWall VPN.
		/// </summary>
		public static string UnableToConnectSonicWallVPN => "Unable to connect the SonicWall VPN.";

		/// <summary>
		/// Unable to connect the SonicWall VPN: the profile parameter is missing.
		/// </summary>
		public static string UnableToConnectSonicWallVPNMissingProfileParameter => "Unable to connect the SonicWall VPN: the profile parameter is missing.";

		/// <summary>
		/// Unable to connect to the data source: the path is invalid.
		/// </summary>
		public static string UnableToConnectToTheDataSourceThePathIsInvalid => "Unable to connect to the data source: the path is invalid.";

		/// <summary>
		/// Unable to connect to the database.
		/// </summary>
		public static string UnableToConnectToTheDatabaseCrLfCrLf => "Unable to connect to the database.\r\n\r\n";

		/// <summary>
		/// Unable to connect to the server: the native client is not installed.
		/// </summary>
		public static string UnableToConnectToTheServerNativeClientNotInstalled => "Unable to connect to the server: the native client is not installed.";

		/// <summary>
		/// Unable to connect the VPN with the parameter:
		/// </summary>
		public static string UnableToConnectVPNWithParameter => "Unable to connect the VPN with the parameter: ";

		/// <summary>
		/// Unable to create the database.
		/// </summary>
		public static string UnableToCreateDatabaseCrLfCrLf => "Unable to create the database.\r\n\r\n";

		/// <summary>
		/// Unable to decrypt the data.
		/// </summary>
		public static string UnableToDecryptTheData => "Unable to decrypt the data.";

		/// <summary>
		/// Unable to delete the role.
		/// </summary>
		public static string UnableToDeleteTheRoleCrLfCrLf => "Unable to delete the role.\r\n\r\n";

		/// <summary>
		/// Unable to delete the user.
		/// </summary>
		public static string UnableToDeleteTheUserCrLfCrLf => "Unable to delete the user.\r\n\r\n";

		/// <summary>
		/// Unable to delete the user: {0}
		/// </summary>
		public static string UnableToDeleteTheUserX => "Unable to delete the user: {0}";

		/// <summary>
		/// Unable to deserialize the Dropbox content:
		/// </summary>
		public static string UnableToDeserializeTheDropboxContentCrLfX => "Unable to deserialize the Dropbox content:\r\n";

		/// <summary>
		/// Unable to detect the host availability.
		/// </summary>
		public static string UnableToDetectTheHostAvailability => "Unable to detect the host availability.";

		/// <summary>
		/// Unable to disconnect the Cisco VPN.
		/// </summary>
		public static string UnableToDisconnectCiscoVPN => "Unable to disconnect the Cisco VPN.";

		/// <summary>
		/// Unable to disconnect the SonicWall VPN.
		/// </summary>
		public static string UnableToDisconnectSonicWallVPN => "Unable to disconnect the SonicWall VPN.";

		/// <summary>
		/// Unable to disconnect the VPN with rasdial.
		/// </summary>
		public static string UnableToDisconnectVPNWithRasdial => "Unable to disconnect the VPN with rasdial.";

		/// <summary>
		/// Unable to execute the macro.
		/// </summary>
		public static string UnableToExecuteTheMacroCrLfCrLf => "Unable to execute the macro.\r\n\r\n";

		/// <summary>
		/// Unable to export the host list.
		/// </summary>
		public static string UnableToExportHostList => "Unable to export the host list.";

		/// <summary>
		/// Unable to find a valid serial in the online serial vault.
		/// </summary>
		public static string UnableToFindAValidSerialInTheOnlineSerialVault => "Unable to find a valid serial in the online serial vault.";

		/// <summary>
		/// Unable to find a window containing the title {0}. Do you want to continue?
		/// </summary>
		public static string UnableToFindAWindowContainingTheTitleX => "Unable to find a window containing the title {0}. Do you want to continue?";

		/// <summary>
		/// Unable to find the certificate with the thumbprint {0}.
		/// </summary>
		public static string UnableToFindCertificateThumbprint => "Unable to find the certificate with the thumbprint {0}.";

		/// <summary>
		/// Unable to find the NoMachine executable.
		/// </summary>
		public static string UnableToFindNoMachineExecutable => "Unable to find the NoMachine executable.";

		/// <summary>
		/// Unable to find the application.
		/// </summary>
		public static string UnableToFindTheApplication => "Unable to find the application.";

		/// <summary>
		/// Unable to find the application with the default configuration.
		/// </summary>
		public static string UnableToFindTheApplicationWithDefault => "Unable to find the application with the default configuration.";

		/// <summary>
		/// Unable to find the downloaded setup.
		/// </summary>
		public static string UnableToFindTheDownloadedSetup => "Unable to find the downloaded setup.";

		/// <summary>
		/// Unable to find the embedded {0}.
		/// </summary>
		public static string UnableToFindTheEmbeddedX => "Unable to find the embedded {0}.";

		/// <summary>
		/// Unable to find the path.
		/// </summary>
		public static string UnableToFindThePath => "Unable to find the path.";

		/// <summary>
		/// Unable to find the selected template.
		/// </summary>
		public static string UnableToFindTheSelectedTemplate => "Unable to find the selected template.";

		/// <summary>
		/// Unable to find the {0} application, make sure it's installed.
		/// </summary>
		public static string UnableToFindTheXApplicationMakeSureItSInstalled => "Unable to find the {0} application, make sure it's installed.";

		/// <summary>
		/// Unable to import the file {0}.
		/// </summary>
		public static string UnableToImportTheFileX => "Unable to import the file {0}.";

		/// <summary>
		/// Unable to initialize the security provider.
		/// </summary>
		public static string UnableToInitializeTheSecurityProvider => "Unable to initialize the security provider.";

		/// <summary>
		/// Unable to load the LastPass entry. Has it been deleted?
		/// </summary>
		public static string UnableToLoadLastPassEntryHasItBeenDeleted =>
			"Unable to load the LastPass entry. Has it been deleted?";

		/// <summary>
		/// Unable to load the 1Password entry. Has it been deleted?
		/// </summary>
		public static string UnableToLoadOnePasswordEntryHasItBeenDeleted =>
			"Unable to load the 1Password entry. Has it been deleted?";

		/// <summary>
		/// Unable to load the option file.
		/// </summary>
		public static string UnableToLoadOptionFile => "Unable to load the option file.";

		/// <summary>
		/// Unable to load the PasswordBox entry, has it been deleted?
		/// </summary>
		public static string UnableToLoadPasswordBoxEntryHasItBeenDeleted => "Unable to load the PasswordBox entry, has it been deleted?";

		/// <summary>
		/// Unable to load the data.
		/// </summary>
		public static string UnableToLoadTheData => "Unable to load the data.";

		/// <summary>
		/// Unable to load the SQLite data source: the saved master key is invalid.
		/// </summary>
		public static string UnableToLoadTheSQLiteDataSourceTheSavedMasterKeyIsInvalid => "Unable to load the SQLite data source: the saved master key is invalid.";

		/// <summary>
		/// Unable to open the communication session. Continue?
		/// </summary>
		public static string UnableToOpenCommunicationSessionContinue => "Unable to open the communication session. Continue?";

		/// <summary>
		/// Unable to open the encrypted file.
		/// </summary>
		public static string UnableToOpenEncryptedFile => "Unable to open the encrypted file.";

		/// <summary>
		/// Unable to open the 1Password data folder.
		/// </summary>
		public static string UnableToOpenOnePasswordDataFolder =>
			"Unable to open the 1Password data folder.";

		/// <summary>
		/// Unable to open the URL.
		/// </summary>
		public static string UnableToOpenTheUrl => "Unable to open the URL.";

		/// <summary>
		/// Unable to open the VPN. Continue?
		/// </summary>
		public static string UnableToOpenVPNContinue => "Unable to open the VPN. Continue?";

		/// <summary>
		/// Unable to register the Standard edition.
		/// </summary>
		public static string UnableToRegisterStandardEdition => "Unable to register the Standard edition.";

		/// <summary>
		/// Unable to rename the {0} list.
		/// </summary>
		public static string UnableToRenameXList => "Unable to rename the {0} list.";

		/// <summary>
		/// Unable to resolve the host name.
		/// </summary>
		public static string UnableToResolveHostName => "Unable to resolve the host name.";

		/// <summary>
		/// Unable to retrieve {0}.
		/// </summary>
		public static string UnableToRetrieveX => "Unable to retrieve {0}.";

		/// <summary>
		/// Unable to save: access denied.
		/// </summary>
		public static string UnableToSaveAccessDenied => "Unable to save: access denied.";

		/// <summary>
		/// Unable to save: the item already exists.
		/// </summary>
		public static string UnableToSaveAlreadyExists => "Unable to save: the item already exists.";

		/// <summary>
		/// Unable to save the connection overrides.
		/// </summary>
		public static string UnableToSaveConnectionOverridesCrLfCrLf => "Unable to save the connection overrides.\r\n\r\n";

		/// <summary>
		/// Unable to save the entry.
		/// </summary>
		public static string UnableToSaveEntry => "Unable to save the entry.";

		/// <summary>
		/// Unable to save: invalid data.
		/// </summary>
		public static string UnableToSaveInvalidData => "Unable to save: invalid data.";

		/// <summary>
		/// Unable to save: the license is expired.
		/// </summary>
		public static string UnableToSaveLicenseExpired => "Unable to save: the license is expired.";

		/// <summary>
		/// Unable to save: locked by another process.
		/// </summary>
		public static string UnableToSaveLockedByAnotherProcess => "Unable to save: locked by another process.";

		/// <summary>
		/// Unable to save: the item was not found.
		/// </summary>
		public static string UnableToSaveNotFound => "Unable to save: the item was not found.";

		/// <summary>
		/// Unable to save the personal connections.
		/// </summary>
		public static string UnableToSavePersonalConnectionsCrLfCrLf => "Unable to save the personal connections.\r\n\r\n";

		/// <summary>
		/// Unable to save the document, error code:
		/// </summary>
		public static string UnableToSaveTheDocumentErrorCode => "Unable to save the document, error code: ";

		/// <summary>
		/// Unable to save the document: the maximum attachment size is reached.
		/// </summary>
		public static string UnableToSaveTheDocumentMaximumAttachmentSizeReached => "Unable to save the document: the maximum attachment size is reached.";

		/// <summary>
		/// Unable to save the file, the directory does not exist.
		/// </summary>
		public static string UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf => "Unable to save the file, the directory does not exist.\r\n\r\n";

		/// <summary>
		/// Unable to save the group.
		/// </summary>
		public static string UnableToSaveTheGroupCrLfCrLf => "Unable to save the group.\r\n\r\n";

		/// <summary>
		/// Unable to save the user.
		/// </summary>
		public static string UnableToSaveTheUser => "Unable to save the user.";

		/// <summary>
		/// Unable to save the user in the database.
		/// </summary>
		public static string UnableToSaveTheUserInTheDatabaseCrLfCrLf => "Unable to save the user in the database.\r\n\r\n";

		/// <summary>
		/// Unable to save the to-do.
		/// </summary>
		public static string UnableToSaveToDo => "Unable to save the to-do.";

		/// <summary>
		/// Unable to save the two-factor configuration.
		/// </summary>
		public static string UnableToSaveTwoFactor => "Unable to save the two-factor configuration.";

		/// <summary>
		/// Unable to save the user.
		/// </summary>
		public static string UnableToSaveUser => "Unable to save the user.";

		/// <summary>
		/// Unable to save the user: the login email is already used.
		/// </summary>
		public static string UnableToSaveUserDuplicateLoginEmail => "Unable to save the user: the login email is already used.";

		/// <summary>
		/// Unable to save the {0} list.
		/// </summary>
		public static string UnableToSaveXList => "Unable to save the {0} list.";

		/// <summary>
		/// Unable to update: another instance of the application is running.
		/// </summary>
		public static string UnableToUpdateOtherInstanceRunning => "Unable to update: another instance of the application is running.";

		/// <summary>
		/// Unable to validate your AuthAnvil code.
		/// </summary>
		public static string UnableToValidateYourAuthAnvilCode => "Unable to validate your AuthAnvil code.";

		/// <summary>
		/// Unable to validate your email code.
		/// </summary>
		public static string UnableToValidateYourEmailCode => "Unable to validate your email code.";

		/// <summary>
		/// Unable to validate your Google Authenticator code.
		/// </summary>
		public static string UnableToValidateYourGoogleAuthenticator => "Unable to validate your Google Authenticator code.";

		/// <summary>
		/// Unable to validate your RADIUS passcode.
		/// </summary>
		public static string UnableToValidateYourRadiusPassCode => "Unable to validate your RADIUS passcode.";

		/// <summary>
		/// Unable to validate your SafeNet code.
		/// </summary>
		public static string UnableToValidateYourSafeNetCode => "Unable to validate your SafeNet code.";

		/// <summary>
		/// Unable to validate your SMS code.
		/// </summary>
		public static string UnableToValidateYourSmsCode => "Unable to validate your SMS code.";

		/// <summary>
		/// Unable to validate your YubiKey.
		/// </summary>
		public static string UnableToValidateYourYubikey => "Unable to validate your YubiKey.";

		/// <summary>
		/// Unknown error
		/// </summary>
		public static string UnknownError => "Unknown error";

		/// <summary>
		/// Upgrading the database...
		/// </summary>
		public static string UpgradingDatabase => "Upgrading the database...";

		/// <summary>
		/// Uploading the document...
		/// </summary>
		public static string UploadingDocument => "Uploading the document...";

		/// <summary>
		/// The user {0} has not been granted access rights to the repository {1}. Please contact your system administr...
		/// </summary>
		public static string UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator =>
			"The user {0} has not been granted access rights to the repository {1}. Please contact your system administrator.";

		/// <summary>
		/// Using the connection string: {0}
		/// </summary>
		public static string UsingConnectionStringX => "Using the connection string: {0}";

		/// <summary>
		/// Your version is up to date.
		/// </summary>
		public static string VersionIsUpToDate => "Your version is up to date.";

		/// <summary>
		/// Your version is up to date. Do you want to see more downloads?
		/// </summary>
		public static string VersionIsUpToDateMoreDownload => "Your version is up to date. Do you want to see more downloads?";

		/// <summary>
		/// Wake-on-LAN failed. Please verify your settings.
		/// </summary>
		public static string WakeOnLANFailedPleaseVerifyYourSettings => "Wake-on-LAN failed. Please verify your settings.";

		/// <summary>
		/// The Windows authentication is disabled.
		/// </summary>
		public static string WindowsAuthenticationIsDisabled => "The Windows authentication is disabled.";

		/// <summary>
		/// {0} cannot be opened at this time.
		/// </summary>
		public static string XCannotBeOpenedAtThisTime => "{0} cannot be opened at this time.";

		/// <summary>
		/// {0} connection(s) were {1}
		/// </summary>
		public static string XConnectionsWereY => "{0} connection(s) were {1}";

		/// <summary>
		/// {0} were ignored
		/// </summary>
		public static string XWereIgnored => "{0} were ignored";

		/// <summary>
		/// {0} were overwritten
		/// </summary>
		public static string XWereOverwrites => "{0} were overwritten";

		/// <summary>
		/// {0} were skipped
		/// </summary>
		public static string XWereSkipped => "{0} were skipped";

		/// <summary>
		/// You must select a valid two-factor device.
		/// </summary>
		public static string YouMustSelectAValid2FADevice => "You must select a valid two-factor device.";

		/// <summary>
		/// You need a Google Authenticator account to log on. Do you want to configure it?
		/// </summary>
		public static string YouNeedToHaveAGoogleAuthenticatorAccountToLogonDoYouWantToConfigureIt => "You need a Google Authenticator account to log on. Do you want to configure it?";

		/// <summary>
		/// Your Daldevel Server {0} is no longer supported. The minimal supported version is {1}.
		/// </summary>
		public static string YourDaldevelServerXIsNoLongerSupportedTheMinimalSupportedVersionIsY => "Your Daldevel Server {0} is no longer supported. The minimal supported version is {1}.";

		/// <summary>
		/// Your database is already up to date.
		/// </summary>
		public static string YourDatabaseIsAlreadyUpToDate => "Your database is already up to date.";

		/// <summary>
		/// Your database schema was sent to us for analysis. Thank you.
		/// </summary>
		public static string YourDatabaseSchemaWasSentToUsForAnalysisThankYou => "Your database schema was sent to us for analysis. Thank you.";

		/// <summary>
		/// Your license will expire in {0} days.
		/// </summary>
		public static string YourLicenseWillExpireInDays => "Your license will expire in {0} days.";

		/// <summary>
		/// Your Remote Desktop Manager Online data source is disabled.
		/// </summary>
		public static string YourRemoteDesktopManagerOnlineDataSourceIsDisabled => "Your Remote Desktop Manager Online data source is disabled.";

		/// <summary>
		/// Your Remote Desktop Manager Online data source subscription is expired, only the owner can connect.
		/// </summary>
		public static string YourRemoteDesktopManagerOnlineDataSourceSubscriptionIsExpiredOnlyTheOwnerCanConnect =>
			"Your Remote Desktop Manager Online data source subscription is expired, only the owner can connect.";

		/// <summary>
		/// Your Remote Desktop Manager Online subscription is expired, you are in the grace period.
		/// </summary>
		public static string YourRemoteDesktopManagerOnlineSubscriptionIsExpiredYouAreInGracePeriod => "Your Remote Desktop Manager Online subscription is expired, you are in the grace period.";

		/// <summary>
		/// Your Remote Desktop Manager Server subscription is expired.
		/// </summary>
		public static string YourRemoteDesktopManagerServerSubscriptionIsExpired => "Your Remote Desktop Manager Server subscription is expired.";

		/// <summary>
		/// Your Remote Desktop Manager Server subscription is expired, you are in the grace period.
		/// </summary>
		public static string YourRemoteDesktopManagerServerSubscriptionIsExpiredYouAreInGracePeriod => "Your Remote Desktop Manager Server subscription is expired, you are in the grace period.";

		/// <summary>
		/// Your serial number is no longer valid. Do you want to enter a new serial number?
		/// </summary>
		public static string YourSerialNumberIsNoLongerValidDoYouWantToEnterANewSerialNumber => "Your serial number is no longer valid. Do you want to enter a new serial number?";

		/// <summary>
		/// Your serial number is not valid. The application will now close.
		/// </summary>
		public static string YourSerialNumberIsNotValidTheApplicationWillNowClose => "Your serial number is not valid. The application will now close.";

		/// <summary>
		/// Your underlying database has inconsistency issues.
		/// </summary>
		public static string YourUnderlyingDatabaseHasInconsistencyIssues => "Your underlying database has inconsistency issues.";

		/// <summary>
		/// Your underlying database has inconsistency issues. Fix it?
		/// </summary>
		public static string YourUnderlyingDatabaseHasInconsistencyIssuesFixIT => "Your underlying database has inconsistency issues. Fix it?";

		/// <summary>
		/// Your validation code is {0}
		/// </summary>
		public static string YourValidationCodeIsX => "Your validation code is {0}";

		/// <summary>
		/// Your {0} serial number is now applied.
		/// </summary>
		public static string YourXSerialNumberIsNowApplied => "Your {0} serial number is now applied.";
	}
}
