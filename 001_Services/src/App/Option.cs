using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Options of the application, kept in the options file by <see cref="OptionManager"/> (xml serialization):
	/// preferences, defaults of new entries, registration and the list of data sources.
	/// </summary>
	[Serializable]
	public partial class Option
	{
		private ItemList<DataSourceBase> _dataSourceList = new ItemList<DataSourceBase>();
		private ItemList<Connection> _templates = new ItemList<Connection>();
		private List<string> _deleteOnStartUp = new List<string>();
		private List<string> _quickConnect = new List<string>();
		private List<CustomInstallationPath> _customInstallationPathList = new List<CustomInstallationPath>();
		private List<CustomInstallationPath> _executableOverrideList = new List<CustomInstallationPath>();
		private List<SearchItemParameters> _savedSearchItemParametersList = new List<SearchItemParameters>();
		private ProxySettings _defaultProxy = new ProxySettings();

		/// <summary>Gets or sets the user's settings of the reports (their style sheets).</summary>
		public ViewerReport[] ReportsArray { get; set; } = new ViewerReport[0];

		#region Preferences

		/// <summary>
		/// Allows several sessions of the same entry.
		/// </summary>
		public bool AllowMultipleConnectionPerSession { get; set; }

		/// <summary>
		/// Opens data sources whose database is not upgraded.
		/// </summary>
		public bool AllowNonUpgradedDataSource { get; set; }

		/// <summary>
		/// Folder of the application log; empty for the default one.
		/// </summary>
		public string ApplicationLogPath { get; set; }

		/// <summary>
		/// Focuses the tab of the session selected in the tree.
		/// </summary>
		public bool AutoFocusTabOnItemSelect { get; set; }

		/// <summary>
		/// Locks the application after a time without activity.
		/// </summary>
		public bool AutoLockOnIdle { get; set; }

		/// <summary>
		/// Locks the application when it is minimized.
		/// </summary>
		public bool AutoLockOnMinimize { get; set; }

		/// <summary>
		/// Locks the application when the computer sleeps.
		/// </summary>
		public bool AutoLockOnStandby { get; set; }

		/// <summary>
		/// Locks the application when the system session is locked.
		/// </summary>
		public bool AutoLockOnWindowsLock { get; set; }

		/// <summary>
		/// Minutes without activity before the application locks.
		/// </summary>
		public int AutoLockTimeOut { get; set; }

		/// <summary>
		/// Seconds between two refreshes of the entry states.
		/// </summary>
		public int AutoRefreshStateInterval { get; set; } = 60;

		/// <summary>
		/// Seconds between two sessions opened in a batch.
		/// </summary>
		public int BatchOpenWaitInterval { get; set; } = 1;

		/// <summary>
		/// Checks that the host answers before opening a session.
		/// </summary>
		public bool CheckForServerAvailability { get; set; }

		/// <summary>
		/// Checks for a new version at start-up.
		/// </summary>
		public bool CheckForUpdateAtStartup { get; set; } = true;

		/// <summary>
		/// Installs the next update without asking (set by the update check).
		/// </summary>
		public bool ForceUpdate { get; set; }

		/// <summary>
		/// Warns about opened sessions when the application closes.
		/// </summary>
		public bool CheckOpenedConnectionOnClose { get; set; } = true;

		/// <summary>
		/// Seconds before a copied password is cleared from the clipboard.
		/// </summary>
		public int ClearClipboardDelay { get; set; } = 30;

		/// <summary>
		/// Clears the entry filter when an entry is opened.
		/// </summary>
		public bool ClearFilterOnOpenConnection { get; set; }

		/// <summary>
		/// How entries are copied to the clipboard.
		/// </summary>
		public ClipboardCopyMethod ClipboardCopy { get; set; }

		/// <summary>
		/// Seconds a secure copy stays in the clipboard.
		/// </summary>
		public int ClipboardSecureCopyDelay { get; set; } = 30;

		/// <summary>
		/// Collapses the tree when the application closes.
		/// </summary>
		public bool CollapseOnClose { get; set; }

		/// <summary>
		/// How entries are built when they are loaded.
		/// </summary>
		public int ConnectionConstructorType { get; set; }

		/// <summary>
		/// Date the options were created.
		/// </summary>
		public DateTime CreationDate { get; set; } = DateTime.Today;

		/// <summary>
		/// Language of the user interface.
		/// </summary>
		public string CurrentLanguage { get; set; }

		/// <summary>
		/// Display mode of new data entries.
		/// </summary>
		public ConnectionDisplayMode DefaultDataEntryDisplayMode { get; set; }

		/// <summary>
		/// Application of new FTP entries.
		/// </summary>
		public FtpApplication DefaultFtpApplication { get; set; }

		/// <summary>
		/// Folder images are picked from.
		/// </summary>
		public string DefaultImagePath { get; set; }

		/// <summary>
		/// Browser of new LogMeIn entries.
		/// </summary>
		public WebBrowserApplication DefaultLogMeInApplication { get; set; }

		/// <summary>
		/// Hash of the default options file these options were made from.
		/// </summary>
		public string DefaultMD5Hash { get; set; }

		/// <summary>
		/// Opens new entries embedded (tabbed).
		/// </summary>
		public bool DefaultOpenEmbedded { get; set; } = true;

		/// <summary>
		/// Play list opened at start-up.
		/// </summary>
		public string DefaultPlayList { get; set; }

		/// <summary>
		/// Folder documents are saved to.
		/// </summary>
		public string DefaultSaveAsDocumentPath { get; set; }

		/// <summary>
		/// Folder of the templates.
		/// </summary>
		public string DefaultTemplatePath { get; set; }

		/// <summary>
		/// Client of new VNC entries.
		/// </summary>
		public VNCType DefaultVNCApplication { get; set; }

		/// <summary>
		/// Browser of new web entries.
		/// </summary>
		public WebBrowserApplication DefaultWebBrowserApplication { get; set; }

		/// <summary>
		/// Sends no usage data.
		/// </summary>
		public bool DisableAnalytics { get; set; }

		/// <summary>
		/// Never updates the application by itself.
		/// </summary>
		public bool DisableAutoUpdate { get; set; }

		/// <summary>
		/// Shows the default image of each entry type.
		/// </summary>
		public bool DisableCustomImages { get; set; }

		/// <summary>
		/// Hides the balloon shown while a typing macro runs.
		/// </summary>
		public bool DisableExecuteTypingMacroBalloon { get; set; }

		/// <summary>
		/// Does not check the internet connection.
		/// </summary>
		public bool DisableInternetCheck { get; set; }

		/// <summary>
		/// Loads the entries on one thread.
		/// </summary>
		public bool DisableMultiThreadLoading { get; set; }

		/// <summary>
		/// Leaves the window position of RDP sessions to the client.
		/// </summary>
		public bool DisableRDPWinposstr { get; set; }

		/// <summary>
		/// Leaves the stack trace out of error reports.
		/// </summary>
		public bool DisableStackTrace { get; set; }

		/// <summary>
		/// Types macros key by key.
		/// </summary>
		public bool DisableTypingMacroOptimization { get; set; }

		/// <summary>
		/// Hides the end of the free upgrade period notice.
		/// </summary>
		public bool DontShowFreeUpgradePeriodOver { get; set; }

		/// <summary>
		/// Suffix of the name of a duplicated entry.
		/// </summary>
		public string DuplicateEntrySuffix { get; set; } = " - Copy";

		/// <summary>
		/// Company given in error reports.
		/// </summary>
		public string ErrorCompany { get; set; }

		/// <summary>
		/// E-mail given in error reports.
		/// </summary>
		public string ErrorEmail { get; set; }

		/// <summary>
		/// Adds the diagnostic to error reports.
		/// </summary>
		public bool ErrorIncludeDiagnostic { get; set; } = true;

		/// <summary>
		/// Name given in error reports.
		/// </summary>
		public string ErrorName { get; set; }

		/// <summary>
		/// Uses localhost and a free port for tunnelled sessions.
		/// </summary>
		public DefaultBoolean ForceLocalhostWithDynamicPort { get; set; }

		/// <summary>
		/// Shows the session list at start-up.
		/// </summary>
		public bool ForceShowSessionListAtStartup { get; set; }

		/// <summary>
		/// Port of the browser extension link (0: default).
		/// </summary>
		public int HttpBrowserLinkerRDMPort { get; set; }

		/// <summary>
		/// Port of the browser extension link of the password vault application (0: default).
		/// </summary>
		public int HttpBrowserLinkerPVMPort { get; set; }

		/// <summary>
		/// Whether the browser extension link is not started.
		/// </summary>
		public bool DisableHttpLinker { get; set; }

		/// <summary>
		/// Whether LastPass sees the program as a desktop client (else as a mobile one).
		/// </summary>
		public bool LastPassIsDesktopMode { get; set; }

		/// <summary>
		/// Whether the Intel AMT web interface is reached over HTTP or HTTPS.
		/// </summary>
		public IntelAMTWebSecurityType AMTWebSecurityType { get; set; }

		/// <summary>
		/// The filter only searches the favorites.
		/// </summary>
		public bool IncludeOnlyFavoriteOnlyInFilter { get; set; }

		/// <summary>
		/// Packets sent to check that a VPN is up.
		/// </summary>
		public int IsOnlineVPNPacketCount { get; set; } = 1;

		/// <summary>
		/// Shows the credential entries in the session list.
		/// </summary>
		public bool LoadCredentialsInSessions { get; set; }

		/// <summary>
		/// Shows the session tools in the session list.
		/// </summary>
		public bool LoadSessionToolInSessions { get; set; }

		/// <summary>
		/// The data source location kept for the restart of the application.
		/// </summary>
		public DataSourceLocation DataSourceLocation { get; set; }

		/// <summary>
		/// Shows the sub entries in the tree.
		/// </summary>
		public bool LoadSubConnectionInTreeView { get; set; } = true;

		/// <summary>
		/// What to do when an entry needs a missing add-on.
		/// </summary>
		public MissingAddOnDirective MissingAddOnDirective { get; set; }

		/// <summary>
		/// Warns before opening many sessions at once.
		/// </summary>
		public bool MultiOpenConnectionWarning { get; set; } = true;

		/// <summary>
		/// Number of sessions from which the warning is shown.
		/// </summary>
		public int MultiOpenConnectionWarningCount { get; set; } = 10;

		/// <summary>
		/// Engine of the offline cache.
		/// </summary>
		public string OfflineEngineType { get; set; }

		/// <summary>
		/// Opens the sessions of shortcuts without prompt.
		/// </summary>
		public bool OpenSessionShortcutSilent { get; set; }

		/// <summary>
		/// Application version the options were last migrated to.
		/// </summary>
		public string OptionMigrationVersion { get; set; }

		/// <summary>
		/// Milliseconds between two pings of a continuous ping.
		/// </summary>
		public int PingContinuousWaitTime { get; set; } = 1000;

		/// <summary>
		/// Asks before opening the play list at start-up.
		/// </summary>
		public bool PlayListConfirmationAtStartup { get; set; } = true;

		/// <summary>
		/// Whether entries are available in the private vault.
		/// </summary>
		public PrivateVaultGlobalAvailability PrivateVaultGlobalAvailability { get; set; }

		/// <summary>
		/// Number of hosts kept in the quick connect list.
		/// </summary>
		public int QuickConnectMaxItem { get; set; } = 10;

		/// <summary>
		/// Prefix of the name of quick connect entries.
		/// </summary>
		public string QuickConnectPrefix { get; set; }

		/// <summary>
		/// Signs in the online service at start-up.
		/// </summary>
		public bool RDMOAutomaticSignIn { get; set; }

		/// <summary>
		/// Password of the online service (encrypted).
		/// </summary>
		public string RDMOPassword { get; set; }

		/// <summary>
		/// Synchronizes the data source list with the online service.
		/// </summary>
		public bool RDMOSyncDataSources { get; set; }

		/// <summary>
		/// Address of the online service.
		/// </summary>
		public string RDMOUrl { get; set; }

		/// <summary>
		/// User name of the online service.
		/// </summary>
		public string RDMOUserName { get; set; }

		/// <summary>
		/// Display mode of new RDP entries.
		/// </summary>
		public ConnectionDisplayMode RDPDisplayMode { get; set; }

		/// <summary>
		/// Monitor of new RDP entries.
		/// </summary>
		public int RDPDisplayMonitor { get; set; }

		/// <summary>
		/// Lets the RDP host ask the credentials.
		/// </summary>
		public bool RDPOpenPromptCredentialHandleByHost { get; set; }

		/// <summary>
		/// Screen sizing of new RDP entries.
		/// </summary>
		public RDPScreenSizingMode RDPScreenSizingMode { get; set; }

		/// <summary>
		/// Reconnects an opened session on double click.
		/// </summary>
		public bool ReconnectOnDoubleClick { get; set; }

		/// <summary>
		/// E-mail of the registration.
		/// </summary>
		public string RegistrationEmail { get; set; }

		/// <summary>
		/// Name of the registration.
		/// </summary>
		public string RegistrationName { get; set; }

		/// <summary>
		/// Serial of the registration.
		/// </summary>
		public string RegistrationSerial { get; set; }

		/// <summary>
		/// Shows the session pane.
		/// </summary>
		public bool ShowSessionSectionPane { get; set; }

		/// <summary>
		/// E-mail of the standard edition registration.
		/// </summary>
		public string StandardRegistrationEmail { get; set; }

		/// <summary>
		/// Seconds to wait at start-up.
		/// </summary>
		public int StartupDelay { get; set; }

		/// <summary>
		/// Minutes between two automatic synchronizations.
		/// </summary>
		public int SynchronizerAutomaticRefreshTimer { get; set; } = 60;

		/// <summary>
		/// Runs the synchronizers.
		/// </summary>
		public bool SynchronizerEnableExecution { get; set; } = true;

		/// <summary>
		/// Forces the automatic synchronization.
		/// </summary>
		public bool SynchronizerForceAutomaticRefresh { get; set; }

		/// <summary>
		/// Loads the entries through the loader manager.
		/// </summary>
		public bool UseConnectionLoaderManager { get; set; }

		/// <summary>
		/// Keeps the favorite folder list beside the application.
		/// </summary>
		public bool UseCurrentDirectoryForFavoriteFolderList { get; set; }

		/// <summary>
		/// Keeps the recent list beside the application.
		/// </summary>
		public bool UseCurrentDirectoryForMruList { get; set; }

		/// <summary>
		/// Keeps the offline cache beside the application.
		/// </summary>
		public bool UseCurrentDirectoryForOffline { get; set; }

		/// <summary>
		/// Keeps the play lists beside the application.
		/// </summary>
		public bool UseCurrentDirectoryForPlayList { get; set; }

		/// <summary>
		/// Uses the registration of the application settings.
		/// </summary>
		public bool UseDefaultRegistration { get; set; }

		/// <summary>
		/// Sorts the entries by name.
		/// </summary>
		public bool UseDefaultSort { get; set; } = true;

		/// <summary>
		/// Seconds to wait for an existing VPN session.
		/// </summary>
		public int VPNExistingSessionWaitTime { get; set; }

		/// <summary>
		/// Seconds to wait after a VPN is opened.
		/// </summary>
		public int VPNOpenedDelay { get; set; }

		/// <summary>
		/// Broadcast address of Wake-on-LAN packets.
		/// </summary>
		public string WakeOnLANBroadcastIPAddress { get; set; } = "255.255.255.255";

		/// <summary>
		/// Port of Wake-on-LAN packets.
		/// </summary>
		public int WakeOnLanPort { get; set; } = 9;

		/// <summary>
		/// Minimum level of the messages written to the application log.
		/// </summary>
		public DebugLevel DebugLevel { get; set; } = DebugLevel.Warning;

		/// <summary>
		/// Proxy the application goes through.
		/// </summary>
		public ProxySettings DefaultProxy
		{
			get { return _defaultProxy; }
			set { _defaultProxy = value ?? new ProxySettings(); }
		}

		/// <summary>
		/// Ids of the entry types that may not be used.
		/// </summary>
		public string[] RestrictedTypes { get; set; }

		#endregion

		#region Lists

		/// <summary>
		/// Data sources of the application.
		/// </summary>
		[XmlArray("DataSources")]
		[XmlArrayItem("DataSource")]
		public ItemList<DataSourceBase> DataSourceList
		{
			get { return _dataSourceList; }
			set { _dataSourceList = value ?? new ItemList<DataSourceBase>(); }
		}

		/// <summary>
		/// Data sources of the application, as an array.
		/// </summary>
		[XmlIgnore]
		public DataSourceBase[] DataSources => _dataSourceList.ToArray();

		/// <summary>
		/// Templates kept in the options.
		/// </summary>
		public ItemList<Connection> Templates
		{
			get { return _templates; }
			set { _templates = value ?? new ItemList<Connection>(); }
		}

		/// <summary>
		/// Files to delete at the next start.
		/// </summary>
		public List<string> DeleteOnStartUp
		{
			get { return _deleteOnStartUp; }
			set { _deleteOnStartUp = value ?? new List<string>(); }
		}

		/// <summary>
		/// Hosts recently used with quick connect.
		/// </summary>
		public List<string> QuickConnect
		{
			get { return _quickConnect; }
			set { _quickConnect = value ?? new List<string>(); }
		}

		/// <summary>
		/// Installation paths of the external applications.
		/// </summary>
		[XmlIgnore]
		public List<CustomInstallationPath> CustomInstallationPathList => _customInstallationPathList;

		/// <summary>
		/// Installation paths of the external applications (serialized form).
		/// </summary>
		[XmlArray("CustomInstallationPaths")]
		public CustomInstallationPath[] CustomInstallationPathArray
		{
			get { return _customInstallationPathList.ToArray(); }
			set { _customInstallationPathList = value == null ? new List<CustomInstallationPath>() : new List<CustomInstallationPath>(value); }
		}

		/// <summary>
		/// Executables replacing the default ones.
		/// </summary>
		[XmlIgnore]
		public List<CustomInstallationPath> ExecutableOverrideList => _executableOverrideList;

		/// <summary>
		/// Executables replacing the default ones (serialized form).
		/// </summary>
		[XmlArray("ExecutableOverrides")]
		public CustomInstallationPath[] ExecutableOverrideArray
		{
			get { return _executableOverrideList.ToArray(); }
			set { _executableOverrideList = value == null ? new List<CustomInstallationPath>() : new List<CustomInstallationPath>(value); }
		}

		/// <summary>
		/// The user's saved searches.
		/// </summary>
		[XmlIgnore]
		public List<SearchItemParameters> SavedSearchItemParametersList => _savedSearchItemParametersList;

		/// <summary>
		/// The user's saved searches (serialized form).
		/// </summary>
		[XmlArray("SavedSearches")]
		[XmlArrayItem("SavedSearch")]
		public SearchItemParameters[] SavedSearchItemParametersArray
		{
			get { return _savedSearchItemParametersList.ToArray(); }
			set { _savedSearchItemParametersList = value == null ? new List<SearchItemParameters>() : new List<SearchItemParameters>(value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Whether messages of <paramref name="level"/> are logged.
		/// </summary>
		public bool IsDebugLevelEnabled(DebugLevel level)
		{
			return level <= DebugLevel;
		}

		/// <summary>
		/// Same as <see cref="IsDebugLevelEnabled"/>.
		/// </summary>
		public bool DebugLevelEnabled(DebugLevel level)
		{
			return IsDebugLevelEnabled(level);
		}

		/// <summary>
		/// Same as <see cref="IsDebugLevelEnabled"/>.
		/// </summary>
		public bool HasDebugLevel(DebugLevel level)
		{
			return IsDebugLevelEnabled(level);
		}

		/// <summary>
		/// Same as <see cref="IsDebugLevelEnabled"/>.
		/// </summary>
		public bool IsDebugEnabled(DebugLevel level)
		{
			return IsDebugLevelEnabled(level);
		}

		/// <summary>
		/// Same as <see cref="IsDebugLevelEnabled"/>.
		/// </summary>
		public bool EnableDebug(DebugLevel level)
		{
			return IsDebugLevelEnabled(level);
		}

		/// <summary>
		/// Whether the entry type <paramref name="typeId"/> may be used.
		/// </summary>
		public bool IsTypeEnabled(string typeId)
		{
			return string.IsNullOrEmpty(typeId) || RestrictedTypes == null || !RestrictedTypes.Contains(typeId, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Whether the entry type <paramref name="typeId"/> is restricted by the options.
		/// </summary>
		public bool IsRestricted(string typeId)
		{
			return !IsTypeEnabled(typeId);
		}

		#endregion

		/// <summary>
		/// Proxy settings of the application.
		/// </summary>
		[Serializable]
		public class ProxySettings
		{
			/// <summary>
			/// How the application reaches the network.
			/// </summary>
			public ProxySettingType ProxySettingType { get; set; }

			/// <summary>
			/// Host name or address of the manual proxy.
			/// </summary>
			public string Address { get; set; }

			/// <summary>
			/// Port of the manual proxy (0: none given).
			/// </summary>
			public int Port { get; set; }

			/// <summary>
			/// Addresses reached without the proxy, one a line.
			/// </summary>
			public string BypassList { get; set; }

			/// <summary>
			/// Whether local addresses are reached without the proxy.
			/// </summary>
			public bool BypassOnLocal { get; set; }

			/// <summary>
			/// Whether the proxy is given the credentials below rather than those of the Windows session.
			/// </summary>
			public bool UseSpecificCredential { get; set; }

			/// <summary>
			/// Domain of the proxy credentials.
			/// </summary>
			public string Domain { get; set; }

			/// <summary>
			/// User name of the proxy credentials.
			/// </summary>
			public string UserName { get; set; }

			/// <summary>
			/// Password of the proxy credentials.
			/// </summary>
			public string Password { get; set; }
		}
	}
}
