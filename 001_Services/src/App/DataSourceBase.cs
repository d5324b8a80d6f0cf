using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
	/// <summary>
	/// Base of every data source: the definition kept in the options file (id, name, flags, offline and
	/// caching settings) and the operations the services call on the storage behind it.
	/// </summary>
	[XmlInclude(typeof(XmlConnectionDataSource))]
	[XmlInclude(typeof(SQLiteConnectionDataSource))]
	[XmlInclude(typeof(MySQLConnectionDataSource))]
	[XmlInclude(typeof(MariaDBConnectionDataSource))]
	[XmlInclude(typeof(SQLServerConnectionDataSource))]
	[XmlInclude(typeof(RDMSConnectionDataSource))]
	[XmlInclude(typeof(RDMOConnectionDataSource))]
	[XmlInclude(typeof(DropBoxConnectionDataSource))]
	[XmlInclude(typeof(FtpConnectionDataSource))]
	[XmlInclude(typeof(SFTPConnectionDataSource))]
	[XmlInclude(typeof(WebDavConnectionDataSource))]
	[XmlInclude(typeof(S3ConnectionDataSource))]
	[XmlInclude(typeof(GoogleDriveConnectionDataSource))]
	[XmlInclude(typeof(WebConnectionDataSource))]
	[XmlInclude(typeof(AddOnConnectionDataSource))]
	[XmlInclude(typeof(DaldevelOnlineDriveConnectionDataSource))]
	public abstract class DataSourceBase : IDisposable, ConnectionContext2
	{
		#region Constants

		/// <summary>
		/// Version stamp of an empty cache (no entry ever loaded).
		/// </summary>
		public static readonly byte[] EmptyVersion = new byte[8];

		/// <summary>
		/// Version stamp of the root of the entry tree.
		/// </summary>
		public static readonly byte[] RootVersion = { 0, 0, 0, 0, 0, 0, 0, 1 };

		/// <summary>
		/// Server feature telling that the entries must always be reloaded completely.
		/// </summary>
		public const string FullReloadFeature = "FullReload";

		/// <summary>
		/// State given to an entry whose session is closed.
		/// </summary>
		public static readonly ConnectionState ClosedState = ConnectionState.Closed;

		/// <summary>
		/// State given while a data source or session is being opened.
		/// </summary>
		public static readonly ConnectionState OpeningState = ConnectionState.Connecting;

		#endregion

		#region Fields

		/// <summary>
		/// Entry type the password of the data source is stored with.
		/// </summary>
		protected string _passwordEntryType = string.Empty;

		private Guid _id = Guid.NewGuid();
		private string _name = string.Empty;
		private int _updateCount;
		private bool _isLogged;
		private bool _isReadOnly;
		private int _databaseVersion;
		private string _dbid;
		private OfflineMode _offlineMode = OfflineMode.Disabled;
		private DataSourceSettings _settings;
		private DataSourceUserSettings _userSettings;
		private FilterSettings _filters;
		private AttachmentDataSourceBase _attachment;
		private SqlConnectionLogProvider _log;
		private RepositoryBase _security;
		private ConnectionStatePolicyBase _state;
		private NodeBase _todo;
		private int _entryReadDepth;
		private readonly List<string> _features = new List<string>();

		#endregion

		#region Definition (saved in the options file)

		/// <summary>
		/// Unique id of the data source definition.
		/// </summary>
		public Guid ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Name shown to the user.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value ?? string.Empty; }
		}

		/// <summary>
		/// Id of the database behind the data source (shared by every definition pointing to it).
		/// </summary>
		public virtual string DBID
		{
			get { return _dbid; }
			set { _dbid = value; }
		}

		/// <summary>
		/// Whether this data source is opened at start-up.
		/// </summary>
		public bool IsDefault { get; set; }

		/// <summary>
		/// Id of the entry selected last.
		/// </summary>
		public string SelectedID { get; set; }

		/// <summary>
		/// Asks the password every time the data source is opened.
		/// </summary>
		public bool AlwaysAskForPassword { get; set; }

		/// <summary>
		/// Prompts before switching to offline mode.
		/// </summary>
		public bool PromptForOfflineMode { get; set; } = true;

		/// <summary>
		/// The user already answered the offline mode prompt.
		/// </summary>
		public bool HasVerifiedPromptForOfflineMode { get; set; }

		/// <summary>
		/// Disables the lock of the application on this data source.
		/// </summary>
		public bool DisableLock { get; set; }

		/// <summary>
		/// Whether the data source is locked (application lock).
		/// </summary>
		public bool IsLocked { get; set; }

		/// <summary>
		/// The offline cache holds changes not sent to the storage yet.
		/// </summary>
		public bool IsOfflineCacheDirty { get; set; }

		/// <summary>
		/// How the data source checks that its server is online.
		/// </summary>
		public PingOnlineMethod PingOnlineMethod { get; set; }

		/// <summary>
		/// Where the private vault of the user is kept.
		/// </summary>
		public PrivateVaultConnectionType PrivateVaultConnectionType { get; set; }

		/// <summary>
		/// File of the private vault, when it is kept in a file.
		/// </summary>
		public string PrivateVaultFileName { get; set; }

		/// <summary>
		/// Whether the private vault asks for its master key password.
		/// </summary>
		public bool PrivateVaultPromptForMasterKeyPassword { get; set; }

		/// <summary>
		/// How the private vault behaves when it can't reach its storage.
		/// </summary>
		public OfflineMode PrivateVaultConnectionMode { get; set; }

		/// <summary>
		/// Id of the data source keeping the user's personal (private vault) entries.
		/// </summary>
		public Guid PersonalDataSourceID { get; set; }

		/// <summary>
		/// Where the sessions are cached.
		/// </summary>
		public SessionCachingType CachingType { get; set; }

		/// <summary>
		/// Same as <see cref="CachingType"/>.
		/// </summary>
		[XmlIgnore]
		public SessionCachingType SessionCachingType
		{
			get { return CachingType; }
			set { CachingType = value; }
		}

		/// <summary>
		/// Same as <see cref="CachingType"/>.
		/// </summary>
		[XmlIgnore]
		public SessionCachingType SessionCaching => CachingType;

		/// <summary>
		/// Id of the connection cache last loaded.
		/// </summary>
		public string ConnectionCacheID { get; set; }

		/// <summary>
		/// Version stamp of the intelligent cache last loaded.
		/// </summary>
		public byte[] IntelligentCacheID { get; set; }

		/// <summary>
		/// Token of the cache on the server.
		/// </summary>
		public string CacheToken { get; set; }

		/// <summary>
		/// Version stamp of the cached entries.
		/// </summary>
		public byte[] CacheVersion { get; set; }

		/// <summary>
		/// Refresh interval (seconds) of the entries, 0 when disabled.
		/// </summary>
		public int AutoRefreshInterval { get; set; }

		/// <summary>
		/// Where the automatic backup goes.
		/// </summary>
		public BackupConnectionType BackupConnectionType { get; set; }

		/// <summary>
		/// Name of the online backup data source.
		/// </summary>
		public string OnlineBackupDataSourceName { get; set; }

		/// <summary>
		/// Name of the repository selected at login.
		/// </summary>
		public string RepositoryNameSelected { get; set; }

		/// <summary>
		/// Id of the repository kept by the storage layer.
		/// </summary>
		public string PersistenceLayerID { get; set; }

		/// <summary>
		/// Last system message shown to the user.
		/// </summary>
		public string LastSystemMessage { get; set; }

		/// <summary>
		/// Version stamp shown at the lock screen.
		/// </summary>
		public string VersionStamp { get; set; }

		/// <summary>
		/// Yubikey used to unlock the data source.
		/// </summary>
		public string Yubikey { get; set; }

		/// <summary>
		/// Google Authenticator key used to unlock the data source.
		/// </summary>
		public string GoogleAuthenticator { get; set; }

		/// <summary>
		/// Duo account used to unlock the data source.
		/// </summary>
		public string Duo { get; set; }

		/// <summary>
		/// Unlocks the data source with the fingerprint reader.
		/// </summary>
		public bool ProtectWithFingerprint { get; set; }

		/// <summary>
		/// Whether custom images are allowed on the entries (default: the application setting).
		/// </summary>
		public DefaultBoolean AllowCustomImage { get; set; }

		/// <summary>
		/// How passwords in clear text may be shown.
		/// </summary>
		public ClearTextPasswordMode ClearTextPasswordMode { get; set; }

		/// <summary>
		/// Offline mode of the data source.
		/// </summary>
		public virtual OfflineMode OfflineMode
		{
			get { return _offlineMode; }
			set { _offlineMode = value; }
		}

		/// <summary>
		/// Version of the database schema.
		/// </summary>
		[XmlIgnore]
		public virtual int DatabaseVersion
		{
			get { return _databaseVersion; }
			set { _databaseVersion = value; }
		}

		/// <summary>
		/// Filters applied to the entry list.
		/// </summary>
		[XmlIgnore]
		public FilterSettings Filters
		{
			get { return _filters ?? (_filters = new FilterSettings()); }
			set { _filters = value; }
		}

		#endregion

		#region Runtime state

		/// <summary>
		/// Whether the user is logged on the data source.
		/// </summary>
		[XmlIgnore]
		public virtual bool IsLogged
		{
			get { return _isLogged; }
			set { _isLogged = value; }
		}

		/// <summary>
		/// The data source may only be read.
		/// </summary>
		[XmlIgnore]
		public virtual bool IsReadOnly
		{
			get { return _isReadOnly; }
			set { _isReadOnly = value; }
		}

		/// <summary>
		/// The user cancelled the last login prompt.
		/// </summary>
		[XmlIgnore]
		public virtual bool UserCancelled { get; set; }

		/// <summary>
		/// State of the data source connection.
		/// </summary>
		[XmlIgnore]
		public ConnectionState ConnectionStatus { get; set; } = ConnectionState.Closed;

		/// <summary>
		/// Store of the states of the entries (sessions opened, check-outs); one that never enables states when the data source keeps none.
		/// </summary>
		[XmlIgnore]
		public ConnectionStatePolicyBase State
		{
			get
			{
				if (_state == null)
				{
					_state = CreateCacheModel() ?? CreateStatePolicy() ?? CreateWellKnownConstantsInstance() ?? new NoConnectionStatePolicy();
					if (_state != null)
					{
						_state.Parent = this;
					}
				}
				return _state;
			}
			set
			{
				_state = value;
				if (_state != null)
				{
					_state.Parent = this;
				}
			}
		}

		/// <summary>
		/// The data source works offline (on its local cache).
		/// </summary>
		[XmlIgnore]
		public bool IsOffline => OfflineMode == OfflineMode.Offline || OfflineMode == OfflineMode.WorkOffline;

		/// <summary>
		/// Same as <see cref="IsOffline"/>.
		/// </summary>
		[XmlIgnore]
		public bool IsOfflineMode => IsOffline;

		/// <summary>
		/// The data source is switching back online.
		/// </summary>
		[XmlIgnore]
		public bool IsGoingOnline { get; protected set; }

		/// <summary>
		/// The entries are being loaded.
		/// </summary>
		[XmlIgnore]
		public bool IsLoading { get; protected set; }

		/// <summary>
		/// The definition is being changed (<see cref="BeginUpdate"/>).
		/// </summary>
		[XmlIgnore]
		public bool IsUpdating => _updateCount > 0;

		/// <summary>
		/// The definition must be removed from the list at the next start.
		/// </summary>
		[XmlIgnore]
		public bool MustBeRemoved { get; set; }

		/// <summary>
		/// Repository the user works in.
		/// </summary>
		[XmlIgnore]
		public RepositoryEntity Repository { get; set; }

		/// <summary>
		/// Two factor settings of the user.
		/// </summary>
		[XmlIgnore]
		public TwoFactorInfo TwoFactorInfo { get; set; }

		/// <summary>
		/// Whether a two factor authentication is configured.
		/// </summary>
		[XmlIgnore]
		public bool IsTwoFactorConfigured => TwoFactorInfo != null && TwoFactorInfo.IsConfigured;

		/// <summary>
		/// Whether the two factor authentication is enabled.
		/// </summary>
		[XmlIgnore]
		public bool IsTwoFactorEnabled => IsTwoFactorConfigured;

		/// <summary>
		/// Settings of the current user on this data source (kept with the options when the data source has
		/// no security of its own).
		/// </summary>
		public DataSourceUserSettings UserSettings
		{
			get { return _userSettings ?? (_userSettings = new DataSourceUserSettings()); }
			set { _userSettings = value; }
		}

		/// <summary>
		/// Attachment store of the data source.
		/// </summary>
		[XmlIgnore]
		public AttachmentDataSourceBase Attachment
		{
			get
			{
				if (_attachment == null)
				{
					_attachment = CreateAttachment() ?? CreateRdmsAttachment() ?? CreateAttachmentStore()
						?? CreateAbstractCacheManagerInstance() ?? CreateSchemaProvider();
					if (_attachment != null)
					{
						_attachment.Parent = this;
					}
				}
				return _attachment;
			}
		}

		private HandbookProviderBase _handbook;

		/// <summary>
		/// Handbook pages (documentation of the entries) of the data source; null when it keeps none.
		/// </summary>
		[XmlIgnore]
		public HandbookProviderBase Handbook
		{
			get
			{
				if (_handbook == null)
				{
					_handbook = CreateHandbookProvider() ?? CreateSecurityModel();
					if (_handbook != null)
					{
						_handbook.Parent = this;
					}
				}
				return _handbook;
			}
		}

		/// <summary>
		/// Connection log of the data source.
		/// </summary>
		[XmlIgnore]
		public SqlConnectionLogProvider Log
		{
			get
			{
				if (_log == null)
				{
					_log = (CreateLog() ?? CreateRdmsLog() ?? CreateConnectionInfo()
						?? CreateHealthCheckInstance() ?? CreateSchemaHelper()) as SqlConnectionLogProvider;
					if (_log != null)
					{
						_log.Parent = this;
					}
				}
				return _log;
			}
		}

		/// <summary>
		/// Users, roles and rights of the data source.
		/// </summary>
		[XmlIgnore]
		public RepositoryBase Security
		{
			get
			{
				if (_security == null)
				{
					_security = CreateSecurity() ?? CreateRdmsSecurity() ?? CreateSchemaUpgrader();
					if (_security != null)
					{
						_security.Parent = this;
					}
				}
				return _security;
			}
			protected set
			{
				_security = value;
				if (_security != null)
				{
					_security.Parent = this;
				}
			}
		}

		/// <summary>
		/// Todo list (and other entry side data) of the data source.
		/// </summary>
		[XmlIgnore]
		public NodeBase Todo
		{
			get
			{
				if (_todo == null)
				{
					_todo = CreateEntryModel() ?? CreateNode() ?? CreateWellKnownSecurityGroupTemplatesInstance() ?? CreateTransactionHelper();
					if (_todo != null && _todo.Parent == null)
					{
						_todo.Parent = this;
					}
				}
				return _todo;
			}
		}

		#endregion

		#region Description (overridden by each kind)

		/// <summary>
		/// Kind of storage.
		/// </summary>
		[XmlIgnore]
		public abstract DataSourceType DataSourceType { get; }

		/// <summary>
		/// Name of the kind of storage.
		/// </summary>
		[XmlIgnore]
		public abstract string TypeName { get; }

		/// <summary>
		/// Key naming the kind of storage in files and logs.
		/// </summary>
		[XmlIgnore]
		public string TypeKey => DataSourceType.ToString();

		/// <summary>
		/// Sub type (add-on data sources).
		/// </summary>
		[XmlIgnore]
		public virtual string SubTypeValue => string.Empty;

		/// <summary>
		/// Description shown in the data source list.
		/// </summary>
		[XmlIgnore]
		public virtual string Description => TypeName;

		/// <summary>
		/// Usage of the data source.
		/// </summary>
		[XmlIgnore]
		public virtual DataSourceUsage DataSourceUsage => DataSourceUsage.Connection;

		/// <summary>
		/// Category the data source is listed under.
		/// </summary>
		[XmlIgnore]
		public virtual DataSourceCategory DataSourceCategory => DataSourceCategory.Other;

		/// <summary>
		/// Finer category of the data source.
		/// </summary>
		[XmlIgnore]
		public virtual DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.Undefined;

		/// <summary>
		/// Small image of the kind of storage.
		/// </summary>
		[XmlIgnore]
		public virtual ImageResource ImageSmall => null;

		/// <summary>
		/// Large image of the kind of storage.
		/// </summary>
		[XmlIgnore]
		public virtual ImageResource ImageLarge => null;

		/// <summary>
		/// Image of the dashboard.
		/// </summary>
		[XmlIgnore]
		public virtual ImageResource DashboardImageLarge => ImageLarge;

		/// <summary>
		/// Time of the storage, in UTC.
		/// </summary>
		[XmlIgnore]
		public virtual DateTime CurrentUtcTime => DateTime.UtcNow;

		#endregion

		#region Capabilities

		/// <summary>Whether the data source has users, rights and server side features.</summary>
		[XmlIgnore] public virtual bool IsAdvancedDataSource => false;
		/// <summary>Whether the database must be upgraded before use.</summary>
		[XmlIgnore] public virtual bool IsUpgradeRequired => false;
		/// <summary>Whether the licence or subscription of the data source expired.</summary>
		[XmlIgnore] public virtual bool IsExpired => false;
		/// <summary>Whether the application may be locked on this data source.</summary>
		[XmlIgnore] public virtual bool AllowLock => !DisableLock;
		/// <summary>Default of <see cref="AllowCustomImage"/> for new entries.</summary>
		[XmlIgnore] public virtual bool AllowCustomImageDefaultValue => true;
		/// <summary>Whether the history of the data source settings is kept.</summary>
		[XmlIgnore] public virtual bool AllowDataSourceSettingsHistory => false;
		/// <summary>Whether the users log in with Active Directory.</summary>
		[XmlIgnore] public virtual bool AuthenticationWithActiveDirectory => false;
		/// <summary>Whether the users log in with Azure AD.</summary>
		[XmlIgnore] public virtual bool AuthenticationWithAzureAD => false;
		/// <summary>Whether the server backs the data up.</summary>
		[XmlIgnore] public virtual bool BackupEnabled => false;
		/// <summary>Whether the entries are cached locally.</summary>
		[XmlIgnore] public virtual bool CachingEnabled => SupportOfflineMode && OfflineMode != OfflineMode.Disabled && OfflineMode != OfflineMode.NotAllowed;
		/// <summary>Whether the entries are refreshed automatically.</summary>
		[XmlIgnore] public virtual bool IsAutoRefreshSupported => false;
		/// <summary>Whether the server backup can be run from the client.</summary>
		[XmlIgnore] public virtual bool IsServerBackupSupported => false;
		/// <summary>Whether the data source has settings stored with it.</summary>
		[XmlIgnore] public virtual bool SupportsDataSourceSettings => IsAdvancedDataSource;
		/// <summary>Whether the data source info is shown as html.</summary>
		[XmlIgnore] public virtual bool SupportDataSourceInfoHtml => false;
		/// <summary>Whether root folders are created on the fly.</summary>
		[XmlIgnore] public virtual bool SupportDynamicRootCreation => false;
		/// <summary>Whether expiring entries are notified.</summary>
		[XmlIgnore] public virtual bool SupportEntryExpiringNotification => false;
		/// <summary>Whether handbook page summaries are served.</summary>
		[XmlIgnore] public virtual bool SupportHandbookPageSummaries => false;
		/// <summary>Whether only changed entries are reloaded.</summary>
		[XmlIgnore] public virtual bool SupportIntelligentCaching => false;
		/// <summary>Whether the user may log off.</summary>
		[XmlIgnore] public virtual bool SupportLogOff => false;
		/// <summary>Whether the data source works offline.</summary>
		[XmlIgnore] public virtual bool SupportOfflineMode => false;
		/// <summary>Where the data source caches its sessions.</summary>
		public virtual SessionCachingType CachingMode { get; set; }

		/// <summary>
		/// Keeps <paramref name="connection"/> in the data source's offline cache: true when replaced, false when added,
		/// null when the data source keeps no cache.
		/// </summary>
		public virtual bool? CanCacheConnection(Connection connection)
		{
			return null;
		}

		/// <summary>Whether the server is pinged before use.</summary>
		[XmlIgnore] public virtual bool SupportPingOnline => false;
		/// <summary>Whether remote commands go through the data source.</summary>
		[XmlIgnore] public virtual bool SupportRemoteCommandsThroughDataSource => false;
		/// <summary>Whether user settings roam with the data source.</summary>
		[XmlIgnore] public virtual bool SupportRoamingSettings => false;
		/// <summary>Whether the server cache can be reset.</summary>
		[XmlIgnore] public virtual bool SupportServerCacheReset => false;
		/// <summary>Whether time based access is enforced.</summary>
		[XmlIgnore] public virtual bool SupportTimeBasedAccess => false;
		/// <summary>Whether the login token can be validated.</summary>
		[XmlIgnore] public virtual bool SupportValidateToken => false;
		/// <summary>Whether virtual folders are supported.</summary>
		[XmlIgnore] public virtual bool SupportVirtualFolders => false;
		/// <summary>Whether the data source can be packed (compacted).</summary>
		[XmlIgnore] public virtual bool SupportPackDataSource => false;
		/// <summary>Whether the database diagnostic is available.</summary>
		[XmlIgnore] public virtual bool SupportDatabaseDiagnostic => false;
		/// <summary>Whether the database can be backed up.</summary>
		[XmlIgnore] public virtual bool SupportBackup => false;
		/// <summary>Whether the indexes can be rebuilt.</summary>
		[XmlIgnore] public virtual bool IsIndexRebuildSupported => false;
		/// <summary>Whether the data source settings are supported.</summary>
		[XmlIgnore] public virtual bool IsDataSourceSettingsSupported => SupportsDataSourceSettings;
		/// <summary>Whether a licence is needed to use the data source.</summary>
		[XmlIgnore] public virtual bool RequiresLicense => IsAdvancedDataSource;
		/// <summary>Whether the paid edition is needed to use the data source: an advanced data source shared by users;
		/// a local one (a database file whose users are not kept, as SQLite) runs in the free edition, its paid features
		/// (logs, history) checking the edition themselves. An online data source is checked against its subscription
		/// when it loads (<c>ConnectionService2.ValidateSubscription</c>).</summary>
		[XmlIgnore] public virtual bool RequiresPaidEdition => IsAdvancedDataSource && !(Security != null && Security.IsLocal) && DataSourceType != DataSourceType.RemoteDesktopManagerOnline;
		/// <summary>Whether the entries come sorted from the storage.</summary>
		[XmlIgnore] public virtual bool IsPreSorted => false;

		#endregion

		#region Factories

		/// <summary>Creates the attachment store.</summary>
		protected virtual AttachmentDataSourceBase CreateAttachment() { return null; }
		/// <summary>Creates the attachment store of a server data source.</summary>
		protected virtual AttachmentDataSourceBase CreateRdmsAttachment() { return null; }
		/// <summary>Creates the attachment store of a database data source.</summary>
		protected virtual AttachmentDataSourceBase CreateAttachmentStore() { return null; }
		/// <summary>Creates the attachment store of a database data source.</summary>
		protected virtual AttachmentDataSourceBase CreateAbstractCacheManagerInstance() { return null; }
		/// <summary>Creates the attachment store of a local database.</summary>
		protected virtual AttachmentDataSourceBase CreateSchemaProvider() { return null; }

		/// <summary>Creates the connection log.</summary>
		protected virtual ConnectionInfo CreateLog() { return null; }
		/// <summary>Creates the connection log of a server data source.</summary>
		protected virtual ConnectionInfo CreateRdmsLog() { return null; }
		/// <summary>Creates the connection log of a database data source.</summary>
		protected virtual ConnectionInfo CreateConnectionInfo() { return null; }
		/// <summary>Creates the connection log of a database data source.</summary>
		protected virtual ConnectionInfo CreateHealthCheckInstance() { return null; }
		/// <summary>Creates the connection log of a local database.</summary>
		protected virtual ConnectionInfo CreateSchemaHelper() { return null; }

		/// <summary>Creates the users and rights provider.</summary>
		protected virtual RepositoryBase CreateSecurity() { return null; }
		/// <summary>Creates the users and rights provider of a server data source.</summary>
		protected virtual RepositoryBase CreateRdmsSecurity() { return null; }
		/// <summary>Creates the users and rights provider of a database data source.</summary>
		protected virtual RepositoryBase CreateSchemaUpgrader() { return new RepositoryBase(); }

		/// <summary>Creates the connection state policy.</summary>
		protected virtual ConnectionStatePolicyBase CreateCacheModel() { return null; }
		/// <summary>Creates the connection state policy of a database data source.</summary>
		protected virtual ConnectionStatePolicyBase CreateStatePolicy() { return null; }
		/// <summary>Creates the connection state policy of a database data source.</summary>
		protected virtual ConnectionStatePolicyBase CreateWellKnownConstantsInstance() { return null; }

		/// <summary>Creates the handbook provider.</summary>
		protected virtual HandbookProviderBase CreateSecurityModel() { return null; }
		/// <summary>Creates the handbook provider of a database data source.</summary>
		protected virtual HandbookProviderBase CreateHandbookProvider() { return null; }
		/// <summary>Creates the handbook provider of a database data source.</summary>
		protected virtual HandbookProviderBase CreateHistoryManagerInstance() { return null; }

		/// <summary>Creates the info section shown for the data source.</summary>
		protected virtual DataSourceInfoSection CreateStorageModel() { return null; }
		/// <summary>Creates the sharing info section.</summary>
		protected virtual DataSourceInfoSection CreateSharing() { return null; }
		/// <summary>Creates the info section of a database data source.</summary>
		protected virtual DataSourceInfoSection CreateInfoSection() { return null; }
		/// <summary>Creates the info section of a database data source.</summary>
		protected virtual DataSourceInfoSection CreateImportManagerInstance() { return null; }
		/// <summary>Creates the info section of a local database.</summary>
		protected virtual DataSourceInfoSection CreateDataReaderHelper() { return null; }

		/// <summary>Creates the root node of the entry model.</summary>
		protected virtual NodeBase CreateEntryModel() { return null; }
		/// <summary>Creates the root node of a database data source.</summary>
		protected virtual NodeBase CreateNode() { return null; }
		/// <summary>Creates the root node of a database data source.</summary>
		protected virtual NodeBase CreateWellKnownSecurityGroupTemplatesInstance() { return null; }
		/// <summary>Creates the root node of a local database.</summary>
		protected virtual NodeBase CreateTransactionHelper() { return null; }

		/// <summary>
		/// Creates the operation copying the storage of this data source elsewhere, or null when unsupported.
		/// </summary>
		public virtual DataSourceCopyOperation CreateCopyOperation()
		{
			return null;
		}

		#endregion

		#region Host view

		/// <summary>
		/// How remote commands of the entries are run by default.
		/// </summary>
		public RemoteCommandMode RemoteCommandMode { get; set; }

		/// <summary>
		/// Version stamp of the cached entries.
		/// </summary>
		[XmlIgnore]
		public byte[] CacheHash => CacheVersion;

		/// <summary>
		/// State of the local cache, for the logs.
		/// </summary>
		[XmlIgnore]
		public string CacheState
		{
			get
			{
				if (!CachingEnabled)
				{
					return "Disabled";
				}
				return string.Format("{0}{1} ({2})", OfflineMode, IsOfflineCacheDirty ? ", dirty" : string.Empty, CachingType);
			}
		}

		/// <summary>
		/// Whether a second factor is needed to open the data source.
		/// </summary>
		[XmlIgnore]
		public bool IsTwoFactorRequired
		{
			get
			{
				if (!string.IsNullOrEmpty(Yubikey) || !string.IsNullOrEmpty(GoogleAuthenticator) || !string.IsNullOrEmpty(Duo))
				{
					return true;
				}
				var settings = _settings;
				return settings != null && settings.ForceDataSourceTwoFactor;
			}
		}

		/// <summary>
		/// Entries every user may see.
		/// </summary>
		public virtual Connection[] GetAlwaysGrantedConnections()
		{
			return GetNonSecureConnections() ?? new Connection[0];
		}

		/// <summary>
		/// Settings of the data source.
		/// </summary>
		public DataSourceSettings GetDBManagerWithDSCredential()
		{
			return GetDataSourceSettings();
		}

		/// <summary>
		/// Opens the data source.
		/// </summary>
		public bool OpenDBConnection()
		{
			return Open();
		}

		#endregion

		#region Errors

		/// <summary>
		/// Handles an error met while working with the storage: a lost connection switches the data source
		/// offline when it may; other errors are logged (and shown when <paramref name="showError"/> is set).
		/// True when the error was handled and the caller may go on.
		/// </summary>
		public virtual bool HandleException(Exception ex, bool showError = false)
		{
			if (ex == null)
			{
				return true;
			}
			if (CheckConnectionIsReset(ex, true) && SupportOfflineMode && OfflineMode == OfflineMode.PendingOffline)
			{
				return true;
			}
			if (showError)
			{
				Logger.ShowError(ex);
			}
			else
			{
				Logger.LogError(ex);
			}
			return false;
		}

		/// <summary>
		/// Same as <see cref="HandleException"/>, for the errors met while saving the repository settings.
		/// </summary>
		public bool HandleExceptionInSaveRepositorySettingTransations(Exception ex, bool showError)
		{
			return HandleException(ex, showError);
		}

		/// <summary>
		/// Whether <paramref name="ex"/> means that the connection to the storage was lost. When it does and
		/// <paramref name="goOffline"/> is set, the data source waits to switch offline.
		/// </summary>
		public bool CheckConnectionIsReset(Exception ex, bool goOffline)
		{
			var isReset = false;
			for (var current = ex; current != null && !isReset; current = current.InnerException)
			{
				isReset = current is System.Net.Sockets.SocketException
					|| current is System.Net.WebException
					|| current is TimeoutException
					|| current is IOException && current.Message.IndexOf("connection", StringComparison.OrdinalIgnoreCase) >= 0;
			}

			if (isReset && goOffline && SupportOfflineMode && OfflineMode != OfflineMode.Disabled && OfflineMode != OfflineMode.NotAllowed)
			{
				OfflineMode = OfflineMode.PendingOffline;
				ConnectionStatus = ConnectionState.Broken;
			}
			return isReset;
		}

		/// <summary>
		/// Message shown for an error of the storage.
		/// </summary>
		public virtual string GetErrorMessage(Exception ex, bool showPopup = true)
		{
			if (ex == null)
			{
				return null;
			}
			var message = ex.Message;
			if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message) && ex.InnerException.Message != message)
			{
				message = message + Environment.NewLine + ex.InnerException.Message;
			}
			return message;
		}

		#endregion

		#region Life cycle

		/// <summary>
		/// Starts a batch of changes to the definition.
		/// </summary>
		public void BeginUpdate()
		{
			_updateCount++;
		}

		/// <summary>
		/// Ends a batch of changes to the definition.
		/// </summary>
		public void EndUpdate()
		{
			if (_updateCount > 0)
			{
				_updateCount--;
			}
		}

		/// <summary>
		/// Gives a new definition its default values.
		/// </summary>
		public virtual void InitializeDefaults()
		{
			if (_id == Guid.Empty)
			{
				_id = Guid.NewGuid();
			}
			OfflineMode = SupportOfflineMode ? OfflineMode.ReadWrite : OfflineMode.Disabled;
		}

		/// <summary>
		/// Opens the data source (logs on).
		/// </summary>
		public virtual bool Open()
		{
			ConnectionStatus = ConnectionState.Connecting;
			try
			{
				// a storage held offline or that does not answer is not logged on: the load offers the offline cache
				if (!CanGoOnline())
				{
					ConnectionStatus = ConnectionState.Broken;
					return false;
				}
				Login();
				ConnectionStatus = IsLogged ? ConnectionState.Open : ConnectionState.Closed;
				return IsLogged;
			}
			catch (Exception ex) when (ex is LicenseException || ex is DataSourceException && !(ex is GoOfflineException))
			{
				// logon refused or given up (user name, password, second factor, server), as the data source reported
				ConnectionStatus = ConnectionState.Broken;
				return false;
			}
			catch
			{
				ConnectionStatus = ConnectionState.Broken;
				throw;
			}
		}

		/// <summary>
		/// Closes the data source.
		/// </summary>
		public virtual void Close()
		{
			Logoff(false);
			ConnectionStatus = ConnectionState.Closed;
		}

		/// <summary>
		/// Logs on the storage.
		/// </summary>
		public virtual void Login()
		{
			IsLogged = true;
		}

		/// <summary>
		/// Logs off; the credentials are forgotten when <paramref name="clearCredentials"/> is set.
		/// </summary>
		public virtual void Logoff(bool clearCredentials)
		{
			IsLogged = false;
			if (clearCredentials)
			{
				ClearCredentials();
			}
			ClearLoginState();
		}

		/// <summary>
		/// Logs off and forgets the credentials.
		/// </summary>
		public virtual void LogoffWithoutCredentials()
		{
			Logoff(true);
		}

		/// <summary>
		/// Forgets the credentials of the data source.
		/// </summary>
		public virtual void ClearCredentials()
		{
		}

		/// <summary>
		/// Forgets what the last login found.
		/// </summary>
		public virtual void ClearLoginState()
		{
			TwoFactorInfo = null;
		}

		/// <summary>
		/// Closes the connection to the storage.
		/// </summary>
		public virtual void ClearConnection()
		{
			ConnectionStatus = ConnectionState.Closed;
		}

		/// <summary>
		/// Forgets what is known of the server.
		/// </summary>
		public virtual void ClearCachedServerInfo()
		{
		}

		/// <summary>
		/// Empties the client cache.
		/// </summary>
		public virtual void ClearClientCache()
		{
			CacheVersion = null;
			CacheToken = null;
		}

		/// <summary>
		/// Empties the cache of the data source.
		/// </summary>
		public void ClearCache()
		{
			ClearClientCache();
			ConnectionCacheID = null;
			IntelligentCacheID = null;
			IsOfflineCacheDirty = false;
		}

		/// <summary>
		/// Resets the data source to its closed state.
		/// </summary>
		public void Reset()
		{
			ClearConnection();
			ClearCache();
			IsLogged = false;
			UserCancelled = false;
		}

		/// <summary>
		/// Keeps the session with the server alive.
		/// </summary>
		public virtual void RefreshSession()
		{
		}

		/// <summary>
		/// Whether the session with the storage is busy.
		/// </summary>
		public bool IsSessionBusy()
		{
			return IsLoading || IsUpdating;
		}

		/// <summary>
		/// Whether the data source is connected to its storage.
		/// </summary>
		public bool IsConnected()
		{
			return IsLogged && OfflineMode != OfflineMode.Offline && OfflineMode != OfflineMode.PendingOffline;
		}

		/// <summary>
		/// Whether the data source may go online (and load from its storage): it is not held offline and its
		/// storage answers.
		/// </summary>
		public bool CanGoOnline()
		{
			return OfflineMode != OfflineMode.Offline && (!SupportPingOnline || Ping());
		}

		/// <summary>
		/// Whether the data source switches offline by itself when the storage can't be reached.
		/// </summary>
		[XmlIgnore]
		public bool AutoGoOffline => SupportOfflineMode && !PromptForOfflineMode && OfflineMode != OfflineMode.Disabled && OfflineMode != OfflineMode.NotAllowed;

		/// <summary>
		/// Checks that the storage answers.
		/// </summary>
		public virtual bool Ping()
		{
			return IsServerOnline();
		}

		/// <summary>
		/// Resolves the state the data source starts in.
		/// </summary>
		public virtual bool ResolveDataSourceState()
		{
			return true;
		}

		/// <summary>
		/// Locks the data source.
		/// </summary>
		public virtual void LockDataSource()
		{
			if (AllowLock)
			{
				IsLocked = true;
			}
		}

		/// <summary>
		/// Locks the data source when its settings allow it.
		/// </summary>
		public virtual void LockIfAllowed()
		{
			LockDataSource();
		}

		/// <summary>
		/// Reads the lock state again.
		/// </summary>
		public virtual bool RefreshLockState()
		{
			return IsLocked;
		}

		/// <summary>
		/// Whether the second factor of the login is done.
		/// </summary>
		public virtual bool CheckTwoFactorCompleted()
		{
			return true;
		}

		/// <summary>
		/// Resets the password of the data source.
		/// </summary>
		public virtual void ResetPassword()
		{
			ClearCredentials();
		}

		/// <summary>
		/// Asks the password again at the next login.
		/// </summary>
		public virtual void ResetPasswordPrompt()
		{
			AlwaysAskForPassword = true;
		}

		/// <summary>
		/// Removes the password of the data source.
		/// </summary>
		public void RemoveDataSourcePassword()
		{
			ClearCredentials();
			AlwaysAskForPassword = false;
		}

		/// <summary>
		/// Updates the user name of the data source.
		/// </summary>
		public virtual void UpdateUserName(string userName)
		{
		}

		/// <summary>
		/// Reads the user's rights again.
		/// </summary>
		public void UpdateUsersRights()
		{
			DataSourceSecurityService.ClearCache(this);
		}

		/// <summary>
		/// Releases the resources of the data source.
		/// </summary>
		public virtual void Dispose()
		{
			_attachment = null;
			_log = null;
			_security = null;
			_state = null;
		}

		#endregion

		#region Offline

		/// <summary>
		/// Puts the data source back in its configured offline mode.
		/// </summary>
		public virtual void ResetOfflineMode()
		{
			if (OfflineMode == OfflineMode.Offline || OfflineMode == OfflineMode.PendingOffline)
			{
				OfflineMode = SupportOfflineMode ? OfflineMode.ReadWrite : OfflineMode.Disabled;
			}
			IsGoingOnline = false;
		}

		/// <summary>
		/// Computes the offline mode from the settings of the data source.
		/// </summary>
		public virtual void UpdateOfflineModeState()
		{
			if (!SupportOfflineMode)
			{
				OfflineMode = OfflineMode.Disabled;
				return;
			}
			var settings = GetDataSourceSettings();
			if (settings != null && !settings.AllowOfflineMode && OfflineMode != OfflineMode.Offline)
			{
				OfflineMode = OfflineMode.Disabled;
			}
		}

		/// <summary>
		/// Copies the dirty state of the offline cache from another definition of this data source.
		/// </summary>
		public virtual void RefreshOfflineCacheDirty(DataSourceBase dataSource)
		{
			if (dataSource != null && dataSource != this)
			{
				IsOfflineCacheDirty = dataSource.IsOfflineCacheDirty;
			}
		}

		/// <summary>
		/// Gives another definition the dirty state of this one.
		/// </summary>
		public virtual void UpdateOfflineCacheDirtyState(DataSourceBase dataSource)
		{
			if (dataSource != null && dataSource != this)
			{
				dataSource.IsOfflineCacheDirty = IsOfflineCacheDirty;
			}
		}

		/// <summary>
		/// Whether the cached entries are older than the storage.
		/// </summary>
		public virtual bool IsCacheStale()
		{
			return CachingEnabled && HasServerChanges();
		}

		/// <summary>
		/// Whether the cache passed its life time.
		/// </summary>
		public virtual bool IsCacheExpired()
		{
			return IsCacheStale();
		}

		/// <summary>
		/// Whether the cache is older than the server.
		/// </summary>
		public virtual bool IsCacheOutdated()
		{
			return IsCacheStale();
		}

		/// <summary>
		/// Whether the server has changes not loaded yet.
		/// </summary>
		public virtual bool HasServerChanges()
		{
			return false;
		}

		/// <summary>
		/// Whether a cache reset must be proposed to the user.
		/// </summary>
		public virtual bool ShouldPromptCacheReset(bool silent, Logger.PromptOptions options)
		{
			return false;
		}

		/// <summary>
		/// Whether <paramref name="version"/> is the version of the cached entries.
		/// </summary>
		protected bool CompareArrays(byte[] version)
		{
			return ArraysEqual(CacheVersion, version);
		}

		/// <summary>
		/// Whether <paramref name="version"/> is the version of the cached entries.
		/// </summary>
		protected bool IsCurrentVersion(byte[] version)
		{
			return ArraysEqual(CacheVersion ?? EmptyVersion, version ?? EmptyVersion);
		}

		/// <summary>
		/// Value to store a version in a database.
		/// </summary>
		protected static object ToBinaryValue(byte[] value)
		{
			if (value == null)
			{
				return DBNull.Value;
			}
			return value;
		}

		/// <summary>
		/// Reads a version from a database value.
		/// </summary>
		protected static byte[] ToByteArray(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return EmptyVersion;
			}
			var bytes = value as byte[];
			if (bytes != null)
			{
				return bytes;
			}
			if (value is long)
			{
				var result = BitConverter.GetBytes((long)value);
				if (BitConverter.IsLittleEndian)
				{
					Array.Reverse(result);
				}
				return result;
			}
			return Encoding.UTF8.GetBytes(Convert.ToString(value));
		}

		private static bool ArraysEqual(byte[] a, byte[] b)
		{
			if (a == null || b == null)
			{
				return a == b;
			}
			return a.SequenceEqual(b);
		}

		#endregion

		#region Settings

		/// <summary>
		/// Settings of the data source.
		/// </summary>
		[XmlIgnore]
		public DataSourceSettings Settings => GetDataSourceSettings();

		/// <summary>
		/// Settings of the data source (from the storage).
		/// </summary>
		public virtual DataSourceSettings GetDataSourceSettings()
		{
			if (_settings == null)
			{
				_settings = LoadSettings() ?? new DataSourceSettings();
			}
			return _settings;
		}

		/// <summary>
		/// Reads the settings from the storage.
		/// </summary>
		public virtual DataSourceSettings LoadSettings()
		{
			return _settings;
		}

		/// <summary>
		/// Saves the settings of the data source.
		/// </summary>
		public virtual void SaveSettings(DataSourceSettings settings)
		{
			_settings = settings;
		}

		/// <summary>
		/// Saves the settings in the storage.
		/// </summary>
		public virtual void SaveDataSourceSettings(DataSourceSettings settings)
		{
			SaveSettings(settings);
		}

		/// <summary>
		/// Makes <paramref name="settings"/> the settings in use.
		/// </summary>
		public void ApplySettings(DataSourceSettings settings)
		{
			_settings = settings;
			UpdateOfflineModeState();
		}

		/// <summary>
		/// Upgrades the settings to the current version.
		/// </summary>
		public virtual void Upgrade(DataSourceSettings settings)
		{
			_settings = settings;
		}

		/// <summary>
		/// Saves the entries and the settings together.
		/// </summary>
		public virtual bool SaveConnectionsAndSettings(Connection[] connections, DataSourceSettings settings)
		{
			SaveSettings(settings);
			return SaveConnections(connections);
		}

		/// <summary>
		/// History of the data source settings.
		/// </summary>
		public virtual DataSourceSettingHistoryEntity[] GetDataSourceSettingHistory()
		{
			return new DataSourceSettingHistoryEntity[0];
		}

		/// <summary>
		/// Settings saved in one history entry.
		/// </summary>
		public virtual string GetDataSourceSettingData(int historyID)
		{
			return null;
		}

		/// <summary>
		/// Settings saved in one history entry, as text.
		/// </summary>
		public virtual string GetDataSourceSettingText(int id)
		{
			return GetDataSourceSettingData(id);
		}

		/// <summary>
		/// Roaming setting of the data source.
		/// </summary>
		public virtual string GetRoamingSetting(UserRoamingSettingType type, string uuid)
		{
			return null;
		}

		/// <summary>
		/// Saves a roaming setting of the data source.
		/// </summary>
		public virtual void SaveRoamingSetting(UserRoamingSettingType type, string uuid, string value)
		{
		}

		/// <summary>
		/// Roaming setting of the current user.
		/// </summary>
		public virtual string GetUserRoamingSetting(UserRoamingSettingType type, string dataSourceId)
		{
			return GetRoamingSetting(type, dataSourceId);
		}

		/// <summary>
		/// Saves a roaming setting of the current user.
		/// </summary>
		public virtual void SaveUserRoamingSetting(UserRoamingSettingType type, string dataSourceId, string value)
		{
			SaveRoamingSetting(type, dataSourceId, value);
		}

		/// <summary>
		/// Copies the definition (settings only) to another data source.
		/// </summary>
		public virtual void CopySettingsTo(DataSourceBase dataSource)
		{
			if (dataSource == null)
			{
				return;
			}
			dataSource.AlwaysAskForPassword = AlwaysAskForPassword;
			dataSource.PromptForOfflineMode = PromptForOfflineMode;
			dataSource.DisableLock = DisableLock;
			dataSource.PingOnlineMethod = PingOnlineMethod;
			dataSource.AutoRefreshInterval = AutoRefreshInterval;
			dataSource.BackupConnectionType = BackupConnectionType;
			dataSource.OnlineBackupDataSourceName = OnlineBackupDataSourceName;
			dataSource.Yubikey = Yubikey;
			dataSource.GoogleAuthenticator = GoogleAuthenticator;
			dataSource.Duo = Duo;
			dataSource.ProtectWithFingerprint = ProtectWithFingerprint;
			dataSource.ClearTextPasswordMode = ClearTextPasswordMode;
			dataSource.CachingType = CachingType;
		}

		/// <summary>
		/// Copies the whole definition to another data source.
		/// </summary>
		public virtual void CopyTo(DataSourceBase dataSource)
		{
			if (dataSource == null)
			{
				return;
			}
			dataSource.ID = ID;
			dataSource.Name = Name;
			dataSource.DBID = DBID;
			dataSource.IsDefault = IsDefault;
			dataSource.OfflineMode = OfflineMode;
			dataSource.IsOfflineCacheDirty = IsOfflineCacheDirty;
			dataSource.ConnectionCacheID = ConnectionCacheID;
			dataSource.IntelligentCacheID = IntelligentCacheID;
			dataSource.RepositoryNameSelected = RepositoryNameSelected;
			CopySettingsTo(dataSource);
		}

		/// <summary>
		/// Called when the definition was edited by the user.
		/// </summary>
		public virtual void OnDataSourceEndEdit(DataSourceBase dataSource)
		{
			if (dataSource != null && dataSource != this)
			{
				dataSource.CopySettingsTo(this);
			}
		}

		#endregion

		#region Entries

		/// <summary>
		/// Loads the entries from the storage (the kinds of data sources override this or <see cref="GetConnections"/>).
		/// </summary>
		public virtual Connection[] LoadConnections()
		{
			if (_entryReadDepth > 0)
			{
				return new Connection[0];
			}
			_entryReadDepth++;
			try
			{
				return GetConnections();
			}
			finally
			{
				_entryReadDepth--;
			}
		}

		/// <summary>
		/// Entries of the data source (the kinds of data sources override this or <see cref="LoadConnections"/>).
		/// </summary>
		public virtual Connection[] GetConnections()
		{
			if (_entryReadDepth > 0)
			{
				return new Connection[0];
			}
			_entryReadDepth++;
			try
			{
				return LoadConnections();
			}
			finally
			{
				_entryReadDepth--;
			}
		}

		/// <summary>
		/// Entries of the data source, read without the cache.
		/// </summary>
		public virtual Connection[] GetConnections2()
		{
			return GetConnections();
		}

		/// <summary>
		/// Entries that hold no secret.
		/// </summary>
		public virtual Connection[] GetNonSecureConnections()
		{
			return GetConnections();
		}

		/// <summary>
		/// Saves one entry; null when nothing was done.
		/// </summary>
		public virtual bool? SaveConnection(Connection connection)
		{
			return SaveConnectionEntry(connection);
		}

		/// <summary>
		/// Saves one entry record (a data source saving its entries one record at a time); null when nothing was done.
		/// </summary>
		public virtual bool? SaveConnectionEntry(Connection connection)
		{
			return null;
		}

		/// <summary>
		/// Saves several entries.
		/// </summary>
		public virtual bool SaveConnections(Connection[] connections)
		{
			var documentSource = this as DataSourceBase3;
			if (documentSource != null)
			{
				return documentSource.SaveConnections(connections) != false;
			}
			return SaveEachConnection(connections);
		}

		/// <summary>
		/// Saves the entries one by one. False when one was not saved.
		/// </summary>
		protected bool SaveEachConnection(Connection[] connections)
		{
			if (connections == null)
			{
				return false;
			}
			var result = true;
			foreach (var connection in connections)
			{
				result &= SaveConnection(connection) != false;
			}
			return result;
		}

		/// <summary>
		/// Deletes one entry.
		/// </summary>
		public virtual bool DeleteConnection(Connection connection)
		{
			return false;
		}

		/// <summary>
		/// Whether an entry with this number exists.
		/// </summary>
		public virtual bool ExistsById(int connectionId)
		{
			return false;
		}

		/// <summary>
		/// Gives new ids to entries about to be imported.
		/// </summary>
		public virtual Connection[] AssignNewConnectionIds(Connection[] connections)
		{
			if (connections != null)
			{
				foreach (var connection in connections)
				{
					connection.ID = Guid.NewGuid();
				}
			}
			return connections;
		}

		/// <summary>
		/// Prepares entries to be imported in this data source.
		/// </summary>
		public Connection[] PrepareForImport(Connection[] connections)
		{
			return AssignNewConnectionIds(connections);
		}

		/// <summary>
		/// Whether an entry may be opened.
		/// </summary>
		public virtual bool IsConnectionAllowed(Connection connection)
		{
			return true;
		}

		/// <summary>
		/// Whether an entry waits for approval; null when unknown.
		/// </summary>
		public virtual bool? IsConnectionPending(Connection connection)
		{
			return false;
		}

		/// <summary>
		/// Whether an entry type is supported.
		/// </summary>
		public virtual bool IsEntryTypeSupported(int typeId)
		{
			return true;
		}

		/// <summary>
		/// Saves the local override of an entry.
		/// </summary>
		public virtual void SaveConnectionOverride(string overrideData)
		{
			SaveConnectionOverrideData(overrideData);
		}

		/// <summary>
		/// Saves the local override data of an entry.
		/// </summary>
		public virtual void SaveConnectionOverrideData(string data)
		{
		}

		/// <summary>
		/// Saves the local overrides of the entries (serialized).
		/// </summary>
		public void SaveConnectionOverrides(string overrides)
		{
			SaveConnectionOverride(overrides);
		}

		/// <summary>
		/// Password of an entry as the data source stores it (not resolved through credential links).
		/// </summary>
		public string GetClearTextPassword(Connection connection)
		{
			return connection == null ? null : ConnectionHandlerRegistry.GetPassword(connection, false);
		}

		/// <summary>
		/// Adds <paramref name="connection"/> to the list, or replaces the entry with its id. True when added.
		/// </summary>
		public static bool AddOrUpdateConnection(List<Connection> connections, Connection connection)
		{
			if (connections == null || connection == null)
			{
				return false;
			}
			var index = connections.FindIndex(c => c != null && c.ID == connection.ID);
			if (index >= 0)
			{
				connections[index] = connection;
				return false;
			}
			connections.Add(connection);
			return true;
		}

		/// <summary>
		/// Applies the pending change of <paramref name="connection"/> to the list.
		/// </summary>
		public static void ApplyConnectionChange(List<Connection> connections, Connection connection)
		{
			if (connections == null || connection == null)
			{
				return;
			}
			if (connection.IntelligentCacheAction == IntelligentCacheAction.Delete || connection.IntelligentCacheAction == IntelligentCacheAction.Deleted)
			{
				RemoveConnection(connections, connection);
			}
		}

		/// <summary>
		/// Removes the entry with the id of <paramref name="connection"/>. True when one was there.
		/// </summary>
		public static bool RemoveConnection(List<Connection> connections, Connection connection)
		{
			if (connections == null || connection == null)
			{
				return false;
			}
			return connections.RemoveAll(c => c != null && c.ID == connection.ID) > 0;
		}

		/// <summary>
		/// Removes the entry with the id of <paramref name="connection"/>, to delete it or to make room for its new
		/// version (which the caller adds). True when one was there.
		/// </summary>
		protected bool ReplaceAndRemoveConnection(List<Connection> connections, Connection connection)
		{
			return RemoveConnection(connections, connection);
		}

		#endregion

		#region Server

		/// <summary>
		/// Runs a remote command through the data source. Only the data sources whose server runs remote
		/// commands (<see cref="SupportRemoteCommandsThroughDataSource"/>) do it.
		/// </summary>
		public virtual TResult RunRemoteCommand<TResult, TValue>(string subVerb, ConnectionContext connection, TValue value)
		{
			throw new NotSupportedException(string.Format("The data source {0} ({1}) does not run remote commands.", Name, TypeName));
		}

		/// <summary>
		/// Runs a batch of remote commands through the data source (see <see cref="RunRemoteCommand{TResult, TValue}"/>).
		/// </summary>
		public virtual void RunRemoteCommandBatch(RemoteCommandBatch batch)
		{
			throw new NotSupportedException(string.Format("The data source {0} ({1}) does not run remote commands.", Name, TypeName));
		}

		/// <summary>
		/// Whether the server answers.
		/// </summary>
		public virtual bool IsServerOnline()
		{
			return IsServerReachable();
		}

		/// <summary>
		/// Whether the server can be reached.
		/// </summary>
		public virtual bool IsServerReachable()
		{
			return PingServer();
		}

		/// <summary>
		/// Whether the user may log in.
		/// </summary>
		public virtual bool IsLoginAllowed()
		{
			return true;
		}

		/// <summary>
		/// Whether the data source holds a valid licence.
		/// </summary>
		public virtual bool HasValidLicense()
		{
			return !IsExpired;
		}

		/// <summary>
		/// Checks the password of the user.
		/// </summary>
		public virtual bool VerifyPassword()
		{
			return true;
		}

		/// <summary>
		/// Whether the user has a private vault.
		/// </summary>
		public virtual bool HasPrivateVault()
		{
			return false;
		}

		/// <summary>
		/// Data source holding the user's private vault: the vault file when the private vault is kept in a
		/// file of its own, else this data source.
		/// </summary>
		public DataSourceBase CreatePrivateVaultDataSource()
		{
			if (HasPrivateVault() && !string.IsNullOrEmpty(PrivateVaultFileName))
			{
				var vault = new XmlConnectionDataSource();
				vault.Name = Name;
				vault.FileName = PrivateVaultFileName;
				vault.IsReadOnly = IsReadOnly;
				return vault;
			}
			return this;
		}

		/// <summary>
		/// Features of the server.
		/// </summary>
		public virtual List<string> GetFeatures()
		{
			return new List<string>(_features);
		}

		/// <summary>
		/// Sets the features of the server.
		/// </summary>
		public virtual void SetFeatures(List<string> features)
		{
			_features.Clear();
			if (features != null)
			{
				_features.AddRange(features);
			}
		}

		/// <summary>
		/// Whether the server has a feature.
		/// </summary>
		public bool SupportsFeature(string feature)
		{
			var features = GetFeatures();
			return features != null && features.Any(f => string.Equals(f, feature, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Whether the storage supports transactions.
		/// </summary>
		public virtual bool SupportsTransactions()
		{
			return false;
		}

		/// <summary>
		/// Whether the entries may be exported.
		/// </summary>
		public virtual bool SupportsExport()
		{
			return true;
		}

		/// <summary>
		/// Public keys of the server.
		/// </summary>
		public virtual byte[][] GetPublicKeys()
		{
			return new byte[0][];
		}

		/// <summary>
		/// Version stamps of the storage.
		/// </summary>
		public virtual byte[][] GetVersionBytes()
		{
			return new byte[0][];
		}

		/// <summary>
		/// Version of the server, as text.
		/// </summary>
		public virtual string GetServerVersionText()
		{
			return DatabaseVersion.ToString();
		}

		/// <summary>
		/// Version of the storage, for reports.
		/// </summary>
		public string GetVersionString()
		{
			return string.Format("{0} {1}", TypeName, GetServerVersionText());
		}

		/// <summary>
		/// Location of the storage (file, server).
		/// </summary>
		public virtual string GetLocation()
		{
			return string.Empty;
		}

		/// <summary>
		/// Key of the storage object.
		/// </summary>
		public virtual string GetObjectKey()
		{
			return ID.ToString();
		}

		/// <summary>
		/// Users table of the storage.
		/// </summary>
		public virtual DataTable GetUserTable()
		{
			return new DataTable();
		}

		/// <summary>
		/// Diagnostic report of the data source.
		/// </summary>
		public virtual string GetDiagnosticsReport()
		{
			var sb = new StringBuilder();
			sb.AppendLine(string.Format("Name: {0}", Name));
			sb.AppendLine(string.Format("Type: {0}", TypeName));
			sb.AppendLine(string.Format("ID: {0}", ID));
			sb.AppendLine(string.Format("Offline mode: {0}", OfflineMode));
			sb.AppendLine(string.Format("Logged: {0}", IsLogged));
			sb.AppendLine(string.Format("Read only: {0}", IsReadOnly));
			sb.AppendLine(string.Format("Location: {0}", GetLocation()));

			var section = CreateStorageModel() ?? CreateSharing() ?? CreateInfoSection() ?? CreateImportManagerInstance() ?? CreateDataReaderHelper();
			if (section != null)
			{
				section.Parent = this;
				try
				{
					sb.Append(section);
				}
				catch (Exception ex)
				{
					sb.AppendLine(string.Format("Details unavailable: {0}", ex.Message));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Ids of the security groups of the data source.
		/// </summary>
		public Guid[] GetSecurityGroupIDs()
		{
			return GetSecurityGroups().Select(g => g.ID).ToArray();
		}

		/// <summary>
		/// Security groups of the data source (the group entries).
		/// </summary>
		public Connection[] GetSecurityGroups()
		{
			var connections = GetConnections() ?? new Connection[0];
			return connections.Where(c => c != null && c.ConnectionType == ConnectionType.Group).ToArray();
		}

		/// <summary>
		/// Backup job of the server.
		/// </summary>
		public virtual BackupJobEntity GetBackupJob()
		{
			return null;
		}

		/// <summary>
		/// Logs of a backup job.
		/// </summary>
		public virtual BackupLogEntity[] GetBackupLogs(BackupJobEntity job)
		{
			return new BackupLogEntity[0];
		}

		/// <summary>
		/// Runs a backup job on the server.
		/// </summary>
		public virtual BaseResultEntity RunBackupJob(BackupJobEntity job)
		{
			return null;
		}

		/// <summary>
		/// Upgrades the database to the current version.
		/// </summary>
		public virtual bool UpgradeDatabase(bool setProperties, Logger.ProgressHandler progressHandler = null)
		{
			return !IsUpgradeRequired;
		}

		/// <summary>
		/// Whether the data source may be saved under another name.
		/// </summary>
		public virtual bool CanSaveAs(bool prompt, Logger.UnlockAction unlockAction)
		{
			return false;
		}

		#endregion

		#region Storage specific operations

		/// <summary>Whether the data source needs its default settings before use.</summary>
		[XmlIgnore] public virtual bool DefaultSettingsRequired => false;

		/// <summary>
		/// Prepares the storage for use. False when it can't be used.
		/// </summary>
		public virtual bool Initialize()
		{
			return true;
		}

		/// <summary>
		/// Handles an error met while loading the entries. True when handled.
		/// </summary>
		public virtual bool HandleLoadException(Exception ex)
		{
			return false;
		}

		/// <summary>
		/// Checks entries before they are saved; null when nothing is to check.
		/// </summary>
		public virtual bool? ValidateConnections(Connection[] connections)
		{
			return null;
		}

		/// <summary>
		/// Moves the database to its expected place. True when moved.
		/// </summary>
		public virtual bool MoveDatabase()
		{
			return false;
		}

		/// <summary>
		/// Computes the path of the database file.
		/// </summary>
		public virtual void GenerateDatabasePath()
		{
		}

		/// <summary>
		/// Path shown for the storage.
		/// </summary>
		public virtual string GetDisplayPath()
		{
			return GetLocation();
		}

		/// <summary>
		/// Label of the storage version.
		/// </summary>
		public virtual string GetVersionLabel()
		{
			return GetServerVersionText();
		}

		/// <summary>
		/// Exports the database; returns the file written.
		/// </summary>
		public virtual string ExportDatabase()
		{
			return null;
		}

		/// <summary>
		/// Removes every entry from the storage.
		/// </summary>
		public virtual void ClearData()
		{
			ClearCache();
		}

		/// <summary>
		/// Forgets the credentials of the database login.
		/// </summary>
		public virtual void ClearCredentials2()
		{
			ClearCredentials();
		}

		/// <summary>
		/// Forgets the credentials of the database file.
		/// </summary>
		public virtual void ClearCredentials3()
		{
			ClearCredentials();
		}

		/// <summary>
		/// Resets the credentials to their saved values.
		/// </summary>
		public virtual void ResetCredentials()
		{
			ClearCredentials();
		}

		/// <summary>
		/// Turns off the security of this instance (local use).
		/// </summary>
		public virtual void DisableInstanceSecurity()
		{
		}

		/// <summary>
		/// Marks the offline cache as to be rebuilt.
		/// </summary>
		public virtual void InvalidateOfflineCache()
		{
			IsOfflineCacheDirty = true;
			CacheVersion = null;
		}

		/// <summary>
		/// Applies the offline mode of the settings.
		/// </summary>
		public virtual void UpdateOfflineMode()
		{
			UpdateOfflineModeState();
		}

		/// <summary>
		/// Whether offline credentials are kept.
		/// </summary>
		public virtual bool CreateOfflineCredentialProvider()
		{
			return SupportOfflineMode;
		}

		/// <summary>
		/// Serializes a value stored as binary.
		/// </summary>
		public virtual byte[] ConvertObjectToBytes(object value)
		{
			if (value == null)
			{
				return null;
			}
			var bytes = value as byte[];
			return bytes ?? Encoding.UTF8.GetBytes(Convert.ToString(value));
		}

		/// <summary>
		/// Reads a value stored as binary.
		/// </summary>
		public virtual object ConvertBytesToObject(byte[] value)
		{
			return value;
		}

		/// <summary>
		/// Applies the lock.
		/// </summary>
		public virtual void ApplyLock()
		{
			LockDataSource();
		}

		/// <summary>
		/// Locks the storage.
		/// </summary>
		public virtual void Lock()
		{
			LockDataSource();
		}

		/// <summary>
		/// Unlocks the storage. True when unlocked.
		/// </summary>
		public virtual bool Unlock()
		{
			IsLocked = false;
			return true;
		}

		/// <summary>
		/// Asks the login. True when the user gave one.
		/// </summary>
		public virtual bool PromptLogin()
		{
			return !UserCancelled;
		}

		/// <summary>
		/// Checks that the server answers.
		/// </summary>
		public virtual bool PingServer()
		{
			return true;
		}

		/// <summary>
		/// Names of the indexes of the database.
		/// </summary>
		public virtual string[] GetIndexNames()
		{
			return new string[0];
		}

		/// <summary>
		/// Rebuilds one index. True when done.
		/// </summary>
		public virtual bool RebuildIndex(int index)
		{
			return false;
		}

		#endregion

		#region Comparison helpers

		/// <summary>
		/// Whether two values differ, case included.
		/// </summary>
		public static bool AreCaseDifferent(string a, string b)
		{
			return !string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.Ordinal);
		}

		/// <summary>
		/// Whether two values differ, case ignored.
		/// </summary>
		public static bool AreDifferent(string a, string b)
		{
			return !string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Whether a setting changed.
		/// </summary>
		public static bool HasValueChanged(string oldValue, string newValue)
		{
			return AreDifferent(oldValue, newValue);
		}

		/// <summary>
		/// Whether two settings differ.
		/// </summary>
		public static bool IsDifferent(string a, string b)
		{
			return AreDifferent(a, b);
		}

		/// <summary>
		/// Whether two secrets differ.
		/// </summary>
		public static bool IsDifferent(SecureString a, SecureString b)
		{
			return !string.Equals(ToText(a), ToText(b), StringComparison.Ordinal);
		}

		/// <summary>
		/// Whether a secret changed.
		/// </summary>
		public static bool HasValueChanged(SecureString oldValue, SecureString newValue)
		{
			return IsDifferent(oldValue, newValue);
		}

		/// <summary>
		/// Whether two secrets differ.
		/// </summary>
		public static bool AreDifferent(SecureString a, SecureString b)
		{
			return IsDifferent(a, b);
		}

		/// <summary>
		/// Whether two secrets differ.
		/// </summary>
		public static bool AreCaseDifferent(SecureString a, SecureString b)
		{
			return IsDifferent(a, b);
		}

		private static string ToText(SecureString value)
		{
			if (value == null || value.Length == 0)
			{
				return string.Empty;
			}
			var pointer = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(value);
			try
			{
				return System.Runtime.InteropServices.Marshal.PtrToStringUni(pointer);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pointer);
			}
		}

		/// <summary>
		/// Whether two paths name different files.
		/// </summary>
		public static bool IsDifferentPath(string a, string b)
		{
			if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
			{
				return !string.Equals(a, b);
			}
			return !string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Whether two paths name different files.
		/// </summary>
		public static bool FileNotEquals(string a, string b)
		{
			return IsDifferentPath(a, b);
		}

		#endregion

		#region Copy operation

		/// <summary>
		/// Copies the storage of a data source to another place.
		/// </summary>
		public abstract class DataSourceCopyOperation
		{
			/// <summary>
			/// Data source copied.
			/// </summary>
			public DataSourceBase Datasource { get; protected set; }

			/// <summary>
			/// Where the storage is.
			/// </summary>
			public string Source { get; set; }

			/// <summary>
			/// Where the storage goes.
			/// </summary>
			public string Destination { get; set; }

			/// <summary>
			/// The destination exists: the user must confirm before it is overwritten.
			/// </summary>
			public bool ConfirmOverwrite { get; protected set; }

			/// <summary>
			/// Whether the destination exists.
			/// </summary>
			public bool DestinationExists => !string.IsNullOrEmpty(Destination) && File.Exists(Destination);

			/// <summary>
			/// Creates an operation for <paramref name="dataSource"/>.
			/// </summary>
			protected DataSourceCopyOperation(DataSourceBase dataSource)
			{
				Datasource = dataSource;
			}

			/// <summary>
			/// Creates an operation.
			/// </summary>
			protected DataSourceCopyOperation()
			{
			}

			/// <summary>
			/// Prepares the copy: checks whether the destination must be overwritten.
			/// </summary>
			public virtual void Execute()
			{
				ConfirmOverwrite = DestinationExists;
				var directory = string.IsNullOrEmpty(Destination) ? null : Path.GetDirectoryName(Destination);
				if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}

			/// <summary>
			/// Puts the copied data source back in its configured offline mode.
			/// </summary>
			public void ResetOfflineMode()
			{
				if (Datasource != null)
				{
					Datasource.ResetOfflineMode();
				}
			}
		}

		#endregion

		/// <summary>
		/// Name of the data source.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
