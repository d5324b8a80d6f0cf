/*
 * Connects the application to a server-hosted data source through a web API client: it logs in,
 * loads the data source settings, turns the encrypted entry payloads the server returns into
 * Connection objects, and sends saves, deletes and keep-alive calls back. Login keeps the accepted
 * credentials in SecureString fields, which later password checks and credential copies read.
 * Login also sets IsLogged, and that setter starts or stops a ten-minute keep-alive timer.
 * LoadSettings can stash entries that come with the settings, and the next GetConnections uses
 * them once instead of asking the server. Both methods store a version in IntelligentCacheID,
 * which is passed back on later entry requests, while IsCacheExpired and IsCacheStale compare
 * local cache identifiers and versions with values fetched from the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Security;
using System.Timers;
using System.Xml.Serialization;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	[Serializable]
	[XmlSerializerAssembly("Services.XmlSerializers")]
	public partial class RDMOConnectionDataSource : DataSourceBase, ICloudDataSource
	{
		public static string StaticTextOne;
		public static string StaticTextTwo;

		/// <summary>
		/// Created in the constructor with this instance; every server call in the class goes
		/// through it, via the Client property.
		/// </summary>
		private readonly RDMOWebApiClient clientWebApi;
		/// <summary>
		/// Enabled and disabled only through the IsLogged setter, so keep-alive calls run only
		/// while a login is active.
		/// </summary>
		private readonly System.Timers.Timer timerKeepAlive = new System.Timers.Timer();
		/// <summary>
		/// Entries that LoadSettings received together with the settings. GetConnections uses them
		/// once and then sets the field to null, so its following call queries the server.
		/// </summary>
		private RDMOConnectionInfo[] dataSourceSettingsConnectionData;
		/// <summary>
		/// Remembered after a successful login and cleared after any rejected one. Login reads it
		/// as a fallback, and VerifyPassword and CopyCredentialsTo read it too.
		/// </summary>
		private SecureString previousPassword;
		/// <summary>
		/// Set together with previousPassword on a successful login, but failures and Logoff do not
		/// clear it, so Login can still offer the last user name.
		/// </summary>
		private SecureString previousUserName;

		private String server;

		/// <summary>
		/// Eight bytes that are all zero mean "not known yet". IsCacheExpired overwrites the value
		/// with the server's version, and GetCurrentMaxVersion fetches it only while it is still
		/// unknown.
		/// </summary>
		private byte[] lastCurrentMaxVersion = new byte[8];

		/// <summary>
		/// An empty server URL falls back to the same default address that Server returns when it
		/// is unset; the fixed suffix is ensured on the base before the route is appended.
		/// </summary>
		private static string UpdateUrl(string serverUrl, string route)
		{
			if (string.IsNullOrEmpty(serverUrl))
			{
				serverUrl = StringTable.DecodeString(30631);
			}

			return serverUrl.EnsureTraillingString(StringTable.DecodeString(13449)) + route;
		}

		/// <summary>
		/// Opens a browser on the route built by UpdateUrl for the given server;
		/// LogCacheMessageDetail builds and opens exactly the same URL.
		/// </summary>
		public static void LogCacheMessage(string url)
		{
			UrlHelper.OpenUrl(UpdateUrl(url, StringTable.DecodeString(31558)));
		}

		public static void LogCacheMessageDetail(string url)
		{
			UrlHelper.OpenUrl(UpdateUrl(url, StringTable.DecodeString(31558)));
		}

		public RDMOConnectionDataSource()
		{
			// The timer only gets its interval and handler here; a System.Timers.Timer starts
			// disabled, so nothing fires until IsLogged becomes true.
			InitTimerKeepAlive();

			this.clientWebApi = new RDMOWebApiClient(this);
			this.SubscriptionType = RDMOSubscriptionType.None;
		}

		/// <summary>
		/// Simply the inverse of the base DisableLock flag; LockIfAllowed relies on it to decide
		/// whether to set IsLocked.
		/// </summary>
		public override bool AllowLock
		{
			get { return !DisableLock; }
		}

		public IRDMOClient Client
		{
			get { return this.clientWebApi; }
		}

		[XmlIgnore]
		public override Int32 DatabaseVersion
		{
			// Fixed at 1 and the setter ignores its value, so neither assignment nor serialization
			// can change the version this source reports.
			get { return 1; }
			set { }
		}

		/// <summary>
		/// Whether the server sends only the changes of the entries (its intelligent cache); otherwise every entry is sent.
		/// </summary>
		public override bool CachingEnabled
		{
			// Both conditions must hold: the base flag and the online caching type. With any other
			// CachingType the value is false whatever the base says.
			get { return base.CachingEnabled && this.CachingType == SessionCachingType.RemoteDesktopManagerOnline; }
		}

		public override DataSourceCategory DataSourceCategory
		{
			get { return DataSourceCategory.Cloud; }
		}

		public override DataSourceCategoryDetail DataSourceCategoryDetail
		{
			get { return DataSourceCategoryDetail.RemoteDesktopManagerOnline; }
		}

		public string DataSourceID { get; set; }
		public DataSourceInfoEntity DataSourceInfo { get; set; }
		public string DataSourceName { get; set; }

		public override DataSourceType DataSourceType
		{
			get { return DataSourceType.RemoteDesktopManagerOnline; }
		}

		public override DataSourceUsage DataSourceUsage
		{
			get { return DataSourceUsage.ReadWrite; }
		}

		public override string DBID
		{
			// Mirrors DataSourceID; the setter discards the value, so DBID can only be changed
			// through DataSourceID.
			get { return DataSourceID; }
			set { }
		}

		public override string Description
		{
			get
			{
				// Example: if PromptForUserName is true the prompt label is shown even when a user
				// name is stored; otherwise the stored user name is used, or an empty string when
				// there is none.
				string userNameDescription = string.Empty;
				if (this.PromptForUserName)
				{
					userNameDescription = LabelSource.lblPromptForUserName;
				}
				else if (!String.IsNullOrEmpty(this.UserName))
				{
					userNameDescription = this.UserName;
				}

				// The password itself never appears in the text; only the prompt label or a
				// "filled in" message is used.
				string passwordDescription = string.Empty;
				if (this.PromptForPassword)
				{
					passwordDescription = LabelSource.lblPromptForPassword;
				}
				else if (!String.IsNullOrEmpty(this.Password))
				{
					passwordDescription = Messages.PasswordFilledIn;
				}

				return String.Format(Messages.TeamConnectionDataSourceDescriptionFormat, base.Description, userNameDescription, passwordDescription);
			}
		}

		public string FileName { get; set; }

		public override bool IsAdvancedDataSource
		{
			get { return true; }
		}

		public override bool IsExpired
		{
			get
			{
				// An unknown data source, or one without an expiration date, counts as not
				// expired.
				if (this.DataSourceInfo == null)
				{
					return false;
				}

				if (this.DataSourceInfo?.LicenseExpiration == null)
				{
					return false;
				}

				// A past expiration date means expired only for a real subscription. Example: an
				// expiration of yesterday with SubscriptionType None returns false.
				if (this.DataSourceInfo?.LicenseExpiration < DateTime.Now)
				{
					return this.DataSourceInfo.SubscriptionType != SubscriptionProductType.None;
				}

				return false;
			}
		}

		[XmlIgnore]
		public override Boolean IsLogged
		{
			get { return base.IsLogged; }
			set { base.IsLogged = value;
				// The timer follows the login state, so logging off also stops the keep-alive
				// calls; XmlIgnore keeps the login state out of saved settings.
				this.timerKeepAlive.Enabled = value;
			}
		}

		public override bool IsUpgradeRequired
		{
			get { return false; }
		}

		/// <summary>
		/// Cleared at the start of each Login and filled by LoginInternal with the server's answer,
		/// which Login then reads to choose what to do.
		/// </summary>
		[XmlIgnore] public RDMOLoginEntity LoginInfo { get; private set; }

		[XmlIgnore]
		public string Password
		{
			get
			{
				// The password is stored only in encrypted form in SafePassword and is decrypted
				// with the fixed phrase on every read; an empty SafePassword gives an empty string
				// without trying to decrypt.
				if (string.IsNullOrEmpty(SafePassword))
				{
					return String.Empty;
				}

				return StringCipher.Decrypt(SafePassword, EncryptionPhrase());
			}
			set
			{
				// Null or empty input is stored as an empty string rather than encrypted, so the
				// getter's empty check stays true for it.
				if (string.IsNullOrEmpty(value))
				{
					SafePassword = String.Empty;
					return;
				}
				SafePassword = StringCipher.Encrypt(value, EncryptionPhrase());
			}
		}

		public bool PromptForPassword
		{
			// Just another name for the base AlwaysAskForPassword flag; setting either one changes
			// both.
			get { return this.AlwaysAskForPassword; }
			set { this.AlwaysAskForPassword = value; }
		}

		public bool PromptForUserName { get; set; }

		public ConnectionAttachmentDataSource RDMOAttachment
		{
			// A direct cast, which throws InvalidCastException if the base Attachment is not a
			// ConnectionAttachmentDataSource; CreateAttachment below returns that type. The same
			// holds for RDMOLog and RDMOSecurity.
			get { return (ConnectionAttachmentDataSource)Attachment; }
		}

		public ConnectionLogDataSource2 RDMOLog
		{
			get { return (ConnectionLogDataSource2)Log; }
		}

		public RdmoConnectionSource RDMOSecurity
		{
			get { return (RdmoConnectionSource)Security; }
		}

		/// <summary>
		/// The encrypted form of Password. Password is XmlIgnore, so this is the value that gets
		/// serialized, and it can only be read back with the same EncryptionPhrase.
		/// </summary>
		public String SafePassword { get; set; }

		public String Server
		{
			get
			{
				// An unset or empty value reads as the default address, so CopyTo writes that
				// default into the target as an explicit value.
				if (String.IsNullOrEmpty(this.server))
				{
					return StringTable.DecodeString(30631);
				}
				return this.server;
			}
			set { this.server = value; }
		}

		public RDMOSubscriptionType SubscriptionType { get; set; }

		public override bool SupportDataSourceInfoHtml
		{
			get { return true; }
		}

		public override bool SupportIntelligentCaching
		{
			get { return true; }
		}

		public override bool SupportLogOff
		{
			get { return true; }
		}

		public override bool SupportOfflineMode
		{
			get { return true; }
		}

		public override bool SupportPingOnline
		{
			get { return true; }
		}

		public override String TypeName
		{
			get { return StringTable.DecodeString(31503); }
		}

		/// <summary>
		/// With DefaultValue(false), XmlSerializer leaves this property out of the output when it
		/// is false.
		/// </summary>
		[DefaultValue(false)]
		public bool UseDefaultDaldevelOnlineCredentials { get; set; }

		public string UserName { get; set; }

		private static bool RunMultiThreaded
		{
			// When true, AddConnectionWithProvider relies on the batch conversion and decodes a
			// single entry by itself only when the batch left its Connection null.
			get { return !OptionManager.CurrentOption.DisableMultiThreadLoading; }
		}

		private static ProfilerScope SetAndGetConnectionQueryCache()
		{
			// The outer profiling scope; the parse and read scopes below are nested under it, and
			// their labels get an extra suffix when loading runs multi-threaded.
			return Profiler.Begin(StringTable.DecodeString(32471), true, ProfilerLevel.Normal);
		}

		private static ProfilerScope SetReadConnectionCache(ProfilerScope profiler)
		{
			return Profiler.Begin(StringTable.DecodeString(32380) + (RunMultiThreaded ? StringTable.DecodeString(32395) : string.Empty), profiler, false, false, ProfilerLevel.Normal);
		}

		private static ProfilerScope SetParsingConnectionCache(ProfilerScope profiler)
		{
			return Profiler.Begin(StringTable.DecodeString(32430) + (RunMultiThreaded ? StringTable.DecodeString(32395) : string.Empty), profiler, false, false, ProfilerLevel.Normal);
		}

		private static string EncryptionPhrase()
		{
			// Changing this phrase would make every stored SafePassword impossible to decrypt.
			return StringTable.DecodeString(32518);
		}

		public static RDMOConnectionInfo[] ToRdmoConnectionInfos(DataSourceBase source, Connection[] connections, ConnectionIdResolver secure)
		{
			// Converts each entry in order; a null element becomes a null result through
			// CreateRdmoConnectionInfo.
			return connections.Select(connection => CreateRdmoConnectionInfo(source, connection, secure)).ToArray();
		}

		public static ConnectionInfoEntity[] ToConnectionInfoEntities(DataSourceBase source, Connection[] connections, ConnectionIdResolver secure)
		{
			return connections.Select(connection => CreateConnectionInfoEntity(source, connection, secure)).ToArray();
		}

		/// <summary>
		/// Builds the upload form of an entry: Data holds the payload encrypted by the given
		/// provider, and MetaData holds the plain export string. The source must be a
		/// ConnectionContext2, or the cast throws.
		/// </summary>
		public static ConnectionInfoEntity CreateConnectionInfoEntity(DataSourceBase source, Connection connection, ConnectionIdResolver secure)
		{
			if (connection == null)
			{
				return null;
			}

			ConnectionInfoEntity connectionInfo = new ConnectionInfoEntity { ID = connection.ID };

			string connectionData = secure.EncryptConnection((ConnectionContext2)source, connection);

			connectionInfo.Data = connectionData;
			connectionInfo.MetaData = connection.GetExportString();
			connectionInfo.SecurityGroup = connection.SecurityGroup;
			return connectionInfo;
		}

		/// <summary>
		/// Same as CreateConnectionInfoEntity except for the result type and the metadata, which
		/// comes from GetRDMOnlineExportData instead of GetExportString.
		/// </summary>
		public static RDMOConnectionInfo CreateRdmoConnectionInfo(DataSourceBase source, Connection connection, ConnectionIdResolver secure)
		{
			if (connection == null)
			{
				return null;
			}
			RDMOConnectionInfo connectionInfo = new RDMOConnectionInfo { ID = connection.ID };

			string connectionData = secure.EncryptConnection((ConnectionContext2)source, connection);

			connectionInfo.Data = connectionData;
			connectionInfo.MetaData = connection.GetRDMOnlineExportData();
			connectionInfo.SecurityGroup = connection.SecurityGroup;
			return connectionInfo;
		}

		public static DataSourceSettingsEntity ToDataSourceSettingsEntity(DataSourceSettings settings)
		{
			// A null settings object gives an empty entity. Otherwise the offline flags are copied
			// as separate fields and the whole object is serialized into Settings, which
			// ToDataSourceSettings prefers when reading back.
			DataSourceSettingsEntity dataSourceSettingsEntity = new DataSourceSettingsEntity();

			if (settings == null)
			{
				return dataSourceSettingsEntity;
			}

			dataSourceSettingsEntity.AllowOfflineMode = settings.AllowOfflineMode;
			dataSourceSettingsEntity.OfflineModeExpiration = settings.OfflineModeExpiration;
			dataSourceSettingsEntity.Settings = ObjectSerializer.Serialize(settings);

			return dataSourceSettingsEntity;
		}

		public RDMOApplyLicenseResult ApplyLicense(string licenseSerial)
		{
			// Without a client the license is reported as failed without a server call.
			if (this.Client == null)
				return RDMOApplyLicenseResult.Failed;
			return this.Client.ApplyLicense(licenseSerial);
		}

		public override void CopyTo(DataSourceBase datasource)
		{
			// The base copy runs first; a target of any other type receives only the base fields.
			base.CopyTo(datasource);

			RDMOConnectionDataSource rdmoDS = datasource as RDMOConnectionDataSource;

			if (rdmoDS == null)
			{
				return;
			}

			rdmoDS.DataSourceID = this.DataSourceID;
			rdmoDS.DataSourceName = this.DataSourceName;
			// Copied through the Password property, so the value is decrypted here and encrypted
			// again into the target's SafePassword.
			rdmoDS.Password = this.Password;
			rdmoDS.UseDefaultDaldevelOnlineCredentials = this.UseDefaultDaldevelOnlineCredentials;
			rdmoDS.AlwaysAskForPassword = AlwaysAskForPassword;
			rdmoDS.PromptForUserName = this.PromptForUserName;
			rdmoDS.PromptForOfflineMode = this.PromptForOfflineMode;
			rdmoDS.CachingType = this.CachingType;
			rdmoDS.UserName = this.UserName;
			rdmoDS.Server = this.Server;
			rdmoDS.SubscriptionType = this.SubscriptionType;
			rdmoDS.PrivateVaultConnectionType = this.PrivateVaultConnectionType;
			rdmoDS.FileName = this.FileName;
		}

		/// <summary>
		/// Changes the given connections in place, each getting a fresh Guid, and returns the same
		/// array; null gives null.
		/// </summary>
		public override Connection[] AssignNewConnectionIds(Connection[] connections)
		{
			if (connections == null)
			{
				return null;
			}
			foreach (Connection connection in connections)
			{
				connection.ID = Guid.NewGuid();
			}
			return connections;
		}

		/// <summary>
		/// Clears the stored credentials only; the in-memory previousPassword and previousUserName
		/// kept from the last login stay as they are.
		/// </summary>
		public override void ClearCredentials()
		{
			base.ClearCredentials();
			this.Password = string.Empty;
			this.UserName = string.Empty;
		}

		public override bool DeleteConnection(Connection connection)
		{
			return this.Client.DeleteConnection(connection);
		}

		/// <summary>
		/// Removes the stored encrypted password and forces a prompt, so the next Login cannot sign
		/// in silently.
		/// </summary>
		public override void ResetPassword()
		{
			base.ResetPassword();
			this.SafePassword = string.Empty;
			this.AlwaysAskForPassword = true;
		}

		public override Connection[] GetConnections()
		{
			// Flow: check the network, take the entries stashed by LoadSettings or else query the
			// server, convert them into Connection objects, log counts, then reset the cache
			// entries.
			using (Profiler.Begin(StringTable.DecodeString(31583), true, ProfilerLevel.Normal))
			{
				List<CachedConnectionEntry> existingConnections;
				using (Profiler.Begin(StringTable.DecodeString(31622), true, ProfilerLevel.Normal))
				{
					// Throws OfflineModeException only when the network is down and the internet
					// check option is set; otherwise loading goes on.
					InternetCheck();
				}

				if (this.dataSourceSettingsConnectionData != null)
				{
					using (Profiler.Begin(StringTable.DecodeString(31649), true, ProfilerLevel.Normal))
					{
						//Cached response from the datasource settings query
						existingConnections = this.dataSourceSettingsConnectionData.Select(el => new CachedConnectionEntry
						{
							ConnectionInfo = el.ToConnectionInfoEntity()
						}).ToList();
						// Cleared here so the stashed response is used only once; the next call
						// goes to the server.
						this.dataSourceSettingsConnectionData = null;
					}
				}
				else
				{
					using (Profiler.Begin(StringTable.DecodeString(31724), true, ProfilerLevel.Normal))
					{
						// Passes the last version held so the server can mark entries as
						// unchanged. The returned Version is stored for the next request.
						ConnectionInfosEntity connectionInfos = this.Client.GetConnectionsEx(this.IntelligentCacheID);
						existingConnections = connectionInfos.Connections.Select(el => new CachedConnectionEntry
						{
							ConnectionInfo = el
						}).ToList();
						this.IntelligentCacheID = connectionInfos.Version;
					}
				}

				Logger.HandleError(Profiler.FormatMessage(StringTable.DecodeString(31783), existingConnections.Count), DebugLevel.ProfilerTime, false);

				List<Connection> connectionsToReturn = new List<Connection>();
				// Fills connectionsToReturn; entries that cannot be decoded are skipped, so the
				// returned count can be lower than existingConnections.Count.
				AddConnectionWithProvider(existingConnections, connectionsToReturn);

				Logger.HandleError(Profiler.FormatMessage(StringTable.DecodeString(31834), connectionsToReturn.Count), DebugLevel.ProfilerTime, false);
				Logger.HandleError(Profiler.FormatMessage(StringTable.DecodeString(31879), connectionsToReturn.Count(connection => connection.IntelligentCacheAction == IntelligentCacheAction.None)), DebugLevel.DetailedProfilerTime, false);
				if (this.CachingType == SessionCachingType.RemoteDesktopManagerOnline)
				{
					Logger.HandleError(Profiler.FormatMessage(StringTable.DecodeString(31920), connectionsToReturn.Count(connection => connection.IntelligentCacheAction == IntelligentCacheAction.Unchanged)), DebugLevel.DetailedProfilerTime, false);
				}

				// Drops each entry's data, info and Connection references once the returned list
				// holds the objects it needs.
				existingConnections.ForEach(el => el.Reset());
				return connectionsToReturn.ToArray();
			}
		}

		public DataTable GetDataSourcesTable(string server, string userName, string password)
		{
			// The table gets four columns, filled in the order ID, name, description and
			// subscription type from each data source.
			var dataTable = new DataTable();
			var id = dataTable.Columns.Add(StringTable.DecodeString(31977));
			var name = dataTable.Columns.Add(StringTable.DecodeString(32002));
			var description = dataTable.Columns.Add(StringTable.DecodeString(32031));
			var subscriptionType = dataTable.Columns.Add(StringTable.DecodeString(32074));

			RDMODataSourceInfo[] dataSources = new RDMODataSourceInfo[0];
			// The client is queried only when both the user name and the server are non-empty;
			// otherwise, or when the client returns null, the table has no rows. The server value
			// is used only for this check.
			if (!String.IsNullOrEmpty(userName))
			{
				if (!String.IsNullOrEmpty(server))
					dataSources = this.Client.GetDataSources(userName, password);
			}

			if (dataSources != null)
			{
				foreach (RDMODataSourceInfo dataSource in dataSources)
				{
					var row = dataTable.Rows.Add(dataSource.ID, dataSource.Name, dataSource.Description, dataSource.SubscriptionType);
				}
			}
			// Marks the added rows as unchanged, so the caller sees a table with no pending
			// changes.
			dataTable.AcceptChanges();

			return dataTable;
		}

		public override DataSourceSettings LoadSettings()
		{
			// Order matters here: the client is prepared and the network checked before any stash
			// is discarded and new data requested.
			this.Client.PrepareLogin();

			InternetCheck();

			this.dataSourceSettingsConnectionData = null;
			RDMODataSourceSettings dataSourceSettings = this.Client.GetDataSourceSettingsAndConnectionsEx(this.IntelligentCacheID);
			// Without settings the session is logged off but the remembered password is kept
			// (Logoff(false)), and loading fails with DataSourceException.
			if (dataSourceSettings == null)
			{
				this.Logoff(false);
				throw new DataSourceException();
			}

			if (this.Client != null)
			{
				// A cancelled login dialog also ends loading with DataSourceException.
				if (this.Client.UserCanceled)
					throw new DataSourceException();
			}

			if (dataSourceSettings.IncludeConnections)
			{
				Logger.HandleError(string.Format(StringTable.DecodeString(32127), dataSourceSettings.Connections.Length), DebugLevel.ProfilerTime, false);
				this.dataSourceSettingsConnectionData = dataSourceSettings.Connections;
				// Which server cache ID is kept depends on the caching type: the intelligent cache
				// ID for the online type, the plain connection cache ID otherwise. IsCacheExpired
				// later compares against the matching server value.
				ConnectionCacheID = this.CachingType == SessionCachingType.RemoteDesktopManagerOnline ? dataSourceSettings.IntelligentCacheID : dataSourceSettings.ConnectionCacheID;
				this.IntelligentCacheID = dataSourceSettings.Version;
			}

			return ToDataSourceSettings(dataSourceSettings);
		}

		public RDMOSubscriptionType GetSubscriptionType(string server, string userName, string password, string dataSourceID)
		{
			// Any missing input gives None without a server call. No data sources at all gives
			// Unlicensed, and an ID that matches none of them gives None.
			if (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(password) || String.IsNullOrEmpty(server) || String.IsNullOrEmpty(dataSourceID))
				return RDMOSubscriptionType.None;
			RDMODataSourceInfo[] dataSourcesArray = Client.GetDataSources(userName, password);
			if (dataSourcesArray.IsNullOrEmpty())
				return RDMOSubscriptionType.Unlicensed;
			foreach (RDMODataSourceInfo info in dataSourcesArray)
			{
				// IDs are compared as strings, ignoring case. Example: a Guid that prints in lower
				// case still matches the same ID given in upper case.
				if (String.Compare(info.ID.ToString(), dataSourceID, StringComparison.InvariantCultureIgnoreCase) == 0)
					return OnlineAccountService.ToSubscriptionType(info.SubscriptionType);
			}
			return RDMOSubscriptionType.None;
		}

		public RDMODriveDataSourceInfo[] GetDriveDataSources()
		{
			return this.Client.GetDriveDataSources();
		}

		public override List<string> GetFeatures()
		{
			// Each enabled flag adds one fixed key; SetFeatures reads the same three keys back.
			List<string> properties = new List<string>();
			if (this.RDMOAttachment.DataSourceAllowAttachments)
			{
				properties.Add(StringTable.DecodeString(32184));
			}
			if (this.RDMOLog.DataSourceAllowConnectionLogs)
			{
				properties.Add(StringTable.DecodeString(32237));
			}
			if (this.RDMOSecurity.DataSourceAllowSharing)
			{
				properties.Add(StringTable.DecodeString(32296));
			}
			return properties;
		}

		public override bool IsCacheExpired()
		{
			// Without a stored cache ID, one is taken from the local ConnectionsCache. A missing
			// cache, an empty CacheID or a cache in error state counts as expired.
			if (String.IsNullOrEmpty(this.ConnectionCacheID))
			{
				if (this.ConnectionsCache == null)
				{
					return true;
				}

				if (this.ConnectionsCache.CacheID == Guid.Empty)
				{
					return true;
				}

				if (this.ConnectionsCache.IsError)
				{
					return true;
				}

				this.ConnectionCacheID = this.ConnectionsCache.CacheID.ToString();
				this.IntelligentCacheID = this.ConnectionsCache.Version;
			}

			if (String.IsNullOrEmpty(this.ConnectionCacheID))
			{
				return true;
			}

			// The server version fetched here is kept in lastCurrentMaxVersion, so the next
			// IsCacheStale does not need to fetch it again.
			CacheValues values = this.Client.GetConnectionCacheIDAndVersion();
			lastCurrentMaxVersion = values.Version;
			if (this.CachingType == SessionCachingType.RemoteDesktopManagerOnline)
			{
				// The comparison ignores case and, like LoadSettings, uses the intelligent cache
				// ID for the online caching type and the connection cache ID otherwise.
				return !this.ConnectionCacheID.AreCaseInsensitiveEquals(values.IntelligentCacheID);
			}

			return !this.ConnectionCacheID.AreCaseInsensitiveEquals(values.ConnectionCacheID);

		}

		public override bool IsCacheStale()
		{
			// Only the online caching type uses the version check; a result is stale when
			// CompareArrays rejects the current max version. Every other case uses the base rule.
			if (this.CachingType == SessionCachingType.RemoteDesktopManagerOnline)
			{
				if (this.SupportIntelligentCaching)
				{
					var currentVersion = GetCurrentMaxVersion();
					return !CompareArrays(currentVersion);
				}
			}

			return base.IsCacheStale();
		}

		public override void LockIfAllowed()
		{
			base.LockIfAllowed();

			if (AllowLock)
			{
				this.IsLocked = true;
			}
		}

		public override void Login()
		{
			// A session that is already logged in is kept; no new server call is made.
			if (this.IsLogged)
			{
				return;
			}

			this.Client.PrepareLogin();

			bool doLoginModal = true;

			// Cleared so that a result from an earlier attempt cannot be read if this attempt ends
			// before a new login.
			this.LoginInfo = null;

			string userName = PathNormalizer.Normalize(this.UserName);
			string password = PathNormalizer.Normalize(this.Password);

			// With the shared account option, the account service's credentials replace the stored
			// ones. If that service cannot sign in, UserCanceled is set and Login returns without
			// throwing.
			if (this.UseDefaultDaldevelOnlineCredentials)
			{
				if (!OnlineAccountService.IsLogged)
				{
					if (!OnlineAccountService.TryLogin(!OptionManager.CurrentOption.RDMOAutomaticSignIn, false, RDMOLoginDialogSource.DaldevelOnline))
					{
						this.Client.UserCanceled = true;
						return;
					}
				}

				userName = OnlineAccountService.CurrentUserName;
				password = OnlineAccountService.CurrentPassword;
			}

			// A silent attempt is made when the shared account is used or no prompt is configured.
			// A Success or Expired answer means the dialog is not needed.
			if (this.UseDefaultDaldevelOnlineCredentials || (!this.AlwaysAskForPassword && !this.PromptForUserName))
			{
				this.LoginInternal(userName, password);

				if (this.LoginInfo.Result == RDMOLoginResult.Success || this.LoginInfo.Result == RDMOLoginResult.Expired)
					doLoginModal = false;
			}

			// Entered when the silent attempt was skipped or failed, or when a prompt is
			// configured; an empty user name falls back to the last accepted one.
			if (doLoginModal || this.AlwaysAskForPassword || this.PromptForUserName)
			{
				bool enablePasswordCaching = !DataSourceManager.CurrentSettings.DisableDataSourcePassword;
				if (string.IsNullOrEmpty(userName))
				{
					if (!previousUserName.IsNullOrEmpty())
					{
						userName = previousUserName.FromSecureString();
					}
				}

				if (doLoginModal)
				{
					// Password sources are tried in order: the shared account's password (only if
					// password caching is allowed and its user matches), then the last accepted
					// password, then the login dialog. Cancelling the dialog ends Login without an
					// exception.
					if (enablePasswordCaching && (OnlineAccountService.CurrentUserName == this.UserName) && OnlineAccountService.IsLogged && this.UseDefaultDaldevelOnlineCredentials)
					{
						password = OnlineAccountService.CurrentPassword;
					}
					else if (!previousPassword.IsNullOrEmpty())
					{
						password = previousPassword.FromSecureString();
					}
					else if (this.CheckOfflineMode(ref userName, ref password))
					{
						return;
					}
				}
			}

			// The second server attempt, made only when the silent one was skipped or failed.
			if (doLoginModal)
			{
				this.LoginInternal(userName, password);
			}

			OnlineAccountService.ShowLoginMessages(this.LoginInfo);

			switch (this.LoginInfo.Result)
			{
				case RDMOLoginResult.Success:
				case RDMOLoginResult.Expired:
					// Expired is treated as a login within a grace period: the password hash and
					// user name are stored for offline use and the session is marked logged in,
					// which starts the keep-alive timer.
					CurrentUser2.OfflineHash = StringCipher.GetHash(password);
					CurrentUser2.OfflineUserName = userName;
					this.Client.PersistHeader(this.LoginInfo);
					this.IsLogged = true;
					// Remembered for later fallback in Login, for VerifyPassword and for
					// CopyCredentialsTo.
					this.previousPassword = password.ToSecureString();
					this.previousUserName = userName.ToSecureString();

					if (this.LoginInfo.Result == RDMOLoginResult.Expired)
					{
						Diagnostics2.Dialogs.ShowWarning(Messages.YourRemoteDesktopManagerOnlineSubscriptionIsExpiredYouAreInGracePeriod);
					}
					// Loads the data source info, which updates the attachment, log and sharing
					// flags.
					this.RefreshDataSourceInfo();
					break;
				// Every failure clears the remembered password so a rejected one is not offered
				// again. Data source problems throw DataSourceException, and user account problems
				// throw LoginRejectedException.
				case RDMOLoginResult.Forbidden:
					this.previousPassword = null;
					Diagnostics2.Dialogs.ShowError(Messages.YourRemoteDesktopManagerOnlineDataSourceIsDisabled);
					throw new DataSourceException();
				case RDMOLoginResult.SubscriptionExpired:
					this.previousPassword = null;
					Diagnostics2.Dialogs.ShowError(Messages.YourRemoteDesktopManagerOnlineDataSourceSubscriptionIsExpiredOnlyTheOwnerCanConnect);
					throw new DataSourceException();
				case RDMOLoginResult.RdmOnlineLicenseInvalid:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.TheCurrentDataSourceSubscriptionIsInvalid, false);
					throw new DataSourceException();
				case RDMOLoginResult.MaxLicenseUsersExceeded:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.TooManyUsersConfiguredForTheCurrentRemoteDesktopManagerOnlineSubscription, false);
					throw new DataSourceException();
				case RDMOLoginResult.DisabledUser:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.TheUserIsDisabled, false);
					throw new LoginRejectedException();
				case RDMOLoginResult.LockedOut:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.TheUserIsLocked, false);
					throw new LoginRejectedException();
				case RDMOLoginResult.NotFound:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.TheUserIsNotFound, false);
					throw new LoginRejectedException();
				case RDMOLoginResult.NotApproved:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.TheUserIsNotApproved, false);
					throw new LoginRejectedException();
				case RDMOLoginResult.SubscriptionNotFound:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.InvalidOrDeletedDataSource, false);
					throw new DataSourceException();
				// Any other result, such as wrong credentials, is reported as an invalid user name
				// or password.
				default:
					this.previousPassword = null;
					this.IsLogged = false;
					Diagnostics2.Dialogs.LogError(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
					throw new LoginRejectedException();
			}
		}

		public override void Logoff(bool resetCredentials = true)
		{
			// Stops the keep-alive timer through the IsLogged setter and resets the web client.
			// Passing false keeps previousPassword, so the next Login can reuse it without asking.
			this.IsLogged = false;
			this.Client.ResetWebClient();
			if (resetCredentials)
			{
				this.previousPassword = null;
			}
		}

		public override void OnDataSourceEndEdit(DataSourceBase data)
		{
			base.OnDataSourceEndEdit(data);

			// A cache that is already dirty stays dirty whatever was edited.
			if (this.IsOfflineCacheDirty)
			{
				return;
			}

			RDMOConnectionDataSource onlineDataSource = data as RDMOConnectionDataSource;
			if (onlineDataSource == null)
			{
				return;
			}

			// The cache is marked dirty first and cleared again only if every compared field
			// matches. Example: when only Server differs, the method returns early and the cache
			// stays dirty.
			this.IsOfflineCacheDirty = true;

			if (onlineDataSource.PromptForPassword != this.PromptForPassword)
			{
				return;
			}

			if (onlineDataSource.PromptForUserName != this.PromptForUserName)
			{
				return;
			}

			if (DataSourceBase.AreCaseDifferent(onlineDataSource.DataSourceID, this.DataSourceID))
			{
				return;
			}

			if (DataSourceBase.AreCaseDifferent(onlineDataSource.SafePassword, this.SafePassword))
			{
				return;
			}

			if (DataSourceBase.AreCaseDifferent(onlineDataSource.Server, this.Server))
			{
				return;
			}


			if (DataSourceBase.AreCaseDifferent(onlineDataSource.UserName, this.UserName))
			{
				return;
			}

			this.IsOfflineCacheDirty = false;
		}

		public override bool IsServerOnline()
		{
			try
			{
				// Bypass mode reports online without any network call. Any exception counts as
				// offline after it is passed to Logger.IsRetryable, whose return value is not
				// used.
				if (String.IsNullOrEmpty(this.Server))
				{
					return false;
				}

				if (this.PingOnlineMethod == PingOnlineMethod.ByPassPing)
				{
					return true;
				}

				return ConnectionChecker.IsUrlReachable(this.Server);
			}
			catch (Exception ex)
			{
				Logger.IsRetryable(ex);
				return false;
			}
		}

		public override void LogoffWithoutCredentials()
		{
			base.LogoffWithoutCredentials();
			// Calls Logoff(false), so the remembered password survives this logoff.
			this.Logoff(false);
		}

		public override Boolean? SaveConnection(Connection connection)
		{
			using (Profiler.Begin(StringTable.DecodeString(32341), true, ProfilerLevel.Normal))
			{
				// The entry is encrypted with the current security provider. A null reply returns
				// null; on a failed save the message is shown, but Exists is still returned.
				var result = this.Client.SaveConnection(CreateConnectionInfoEntity(this, connection, SecurityProviderRegistry.CurrentSecurityProvider));

				if (result == null)
				{
					return null;
				}

				if (result.Result != SaveResult.Success)
				{
					OnlineAccountService.ShowSaveResultMessage(result.Result, result.ErrorMessage);
				}

				return result.Exists;
			}
		}

		public override void SaveConnectionOverride(String override_string)
		{
			ConnectionOverrideInfoEntity connectionOverride = new ConnectionOverrideInfoEntity();
			connectionOverride.Data = override_string;
			// GetValueOrDefault gives the type's default value when the current user has no
			// UserInfoID.
			connectionOverride.ID = CurrentUser2.UserInfoID.GetValueOrDefault();

			var result = this.Client.SaveConnectionOverride(connectionOverride);
		}

		public override Boolean SaveConnections(Connection[] connections)
		{
			// All entries are encrypted with the current security provider and sent in one call;
			// the method returns true only for SaveResult.Success.
			BaseResultEntity result = this.Client.SaveConnections(ToConnectionInfoEntities(this, connections, SecurityProviderRegistry.CurrentSecurityProvider));

			if (result.Result != SaveResult.Success)
			{
				OnlineAccountService.ShowSaveResultMessage(result.Result, result.ErrorMessage);
			}

			return (result.Result == SaveResult.Success);
		}

		public override void SaveSettings(DataSourceSettings settings)
		{
			// Sends both the offline fields and the full serialized settings built by
			// ToDataSourceSettingsEntity.
			BaseResultEntity result = this.Client.SaveDataSourceSettings(ToDataSourceSettingsEntity(settings));
		}

		public override void SetFeatures(List<string> capabilities)
		{
			// A null list leaves the flags unchanged. Otherwise each flag is set to true only if
			// its key is present, so a missing key turns that feature off.
			if (capabilities == null)
			{
				return;
			}

			if (this.RDMOAttachment != null)
			{
				this.RDMOAttachment.DataSourceAllowAttachments = capabilities.Contains(StringTable.DecodeString(32184));
			}

			if (this.RDMOLog != null)
			{
				this.RDMOLog.DataSourceAllowConnectionLogs = capabilities.Contains(StringTable.DecodeString(32237));
			}

			if (this.RDMOSecurity != null)
			{
				this.RDMOSecurity.DataSourceAllowSharing = capabilities.Contains(StringTable.DecodeString(32296));
			}
		}

		public override bool SupportsExport()
		{
			return true;
		}

		public override bool CanSaveAs(bool isLocked, Logger.UnlockAction genericUnlockAction = null)
		{
			return true;
		}

		internal void CopyCredentialsTo(DaldevelOnlineDriveConnectionDataSource dataSource)
		{
			// Only a logged-in session has remembered credentials to copy. The target is set to
			// use them directly, with no prompt and no shared account.
			if (!this.IsLogged)
			{
				return;
			}

			dataSource.Password = previousPassword.FromSecureString();
			dataSource.UserName = previousUserName.FromSecureString();
			((DataSourceBase)dataSource).AlwaysAskForPassword = false;
			dataSource.UseDefaultDaldevelOnlineCredentials = false;
		}

		public override ImageResource DashboardImageLarge
		{
			get { return DataSourceImages.rdmonline_48; }
		}

		public override ImageResource ImageLarge
		{
			get { return DataSourceImages.rdmonline_96; }
		}

		public override ImageResource ImageSmall
		{
			get { return DataSourceImages.rdmonline_32; }
		}

		private static DataSourceSettings ToDataSourceSettings(RDMODataSourceSettings databaseSettings)
		{
			// A null input gives default settings. A Settings string that deserializes wins;
			// otherwise the flags are copied field by field.
			if (databaseSettings == null)
			{
				return new DataSourceSettings();
			}

			if (!String.IsNullOrEmpty(databaseSettings.Settings))
			{
				DataSourceSettings com = ObjectSerializer.Deserialize<DataSourceSettings>(databaseSettings.Settings, false);
				if (com != null)
				{
					return com;
				}
			}

			DataSourceSettings dataSourceSettings = new DataSourceSettings
			{
				AllowLogCommentsEditing = databaseSettings.AllowLogCommentsEditing,
				AutoLockOnIdle = databaseSettings.AutoLockOnIdle,
				AutoLockOnMinimize = databaseSettings.AutoLockOnMinimize,
				AutoLockTimeOut = databaseSettings.AutoLockTimeOut,
				ConnectionUnsafePassword = databaseSettings.ConnectionUnsafePassword,
				DisableDragAndDrop = databaseSettings.DisableDragAndDrop,
				DisableToolPassword = databaseSettings.DisableToolPassword,
				DisableUserSpecificSettingsPassword = databaseSettings.DisableUserSpecificSettingsPassword,
				DisablePrivateVault = databaseSettings.DisablePrivateVault,
				DisableRdmAgentAndJump = databaseSettings.DisableRdmAgentAndJump,
				DisableDataSourcePassword = databaseSettings.DisableDataSourcePassword,
				ExcludedTypes = databaseSettings.ExcludedTypes,
				HideRegistration = databaseSettings.HideRegistration,
				EnableSynchronizationByNonAdministrators = databaseSettings.EnableSynchronizationByNonAdministrators,
				EnableConnectionAfterExpiration = databaseSettings.EnableConnectionAfterExpiration,
				CheckMinimalVersion = databaseSettings.CheckMinimalVersion,
				Serial = databaseSettings.Serial,
				JumpSerial = databaseSettings.JumpSerial,
				SystemMessage = databaseSettings.SystemMessage,
				RDMInstallerPath = databaseSettings.RDMInstallerPath,
				RDMMinimalVersion = databaseSettings.RDMMinimalVersion,
				PVMInstallerPath = databaseSettings.PVMInstallerPath,
				PVMMinimalVersion = databaseSettings.PVMMinimalVersion,
				AllowOfflineCaching = databaseSettings.AllowOfflineCaching,
				AllowOfflineMode = databaseSettings.AllowOfflineMode,
				AllowOfflineEdit = databaseSettings.AllowOfflineEdit,
				SecurityProviderName = databaseSettings.SecurityProviderName,
				SecurityProviderSettings = databaseSettings.SecurityProviderSettings,
				AllowAttachments = databaseSettings.AllowAttachments,
				AllowClipboardPassword = databaseSettings.AllowClipboardPassword,
				AllowConnectionLogs = databaseSettings.AllowConnectionLogs,
				AllowConnectionStates = databaseSettings.AllowConnectionStates,
				AllowLocalSpecificSettings = databaseSettings.AllowLocalSpecificSettings,
				AllowRevealPassword = databaseSettings.AllowRevealPassword,
				AllowSendKeyPassword = databaseSettings.AllowSendKeyPassword,
				AllowUserSpecificSettings = databaseSettings.AllowUserSpecificSettings,
				ForceApplicationPasswordWindows = databaseSettings.ForceApplicationPasswordWindows,
				DisableAutoUpdate = databaseSettings.DisableAutoUpdate,
				DisableSharedFavorites = databaseSettings.DisableSharedFavorites,
				DisableLocalPassword = databaseSettings.DisableLocalPassword,
				DisablePasswordVariable = databaseSettings.DisablePasswordVariable,
				AllowDatasourceUsernameVariable = databaseSettings.AllowDatasourceUsernameVariable,
				AllowDatasourceDomainVariable = databaseSettings.AllowDatasourceDomainVariable,
				AllowDatasourcePasswordVariable = databaseSettings.AllowDatasourcePasswordVariable,
				DisableSharedPassword = databaseSettings.DisableSharedPassword,
				OfflineModeExpiration = databaseSettings.OfflineModeExpiration,
				PasswordClipboard = databaseSettings.PasswordClipboard,
				PasswordHistory = databaseSettings.PasswordHistory,
				AllowCredentialRepositoryInPrivateVault = databaseSettings.AllowCredentialRepositoryInPrivateVault,
				ResolveCredentialsInOverview = databaseSettings.ResolveCredentialsInOverview,
				AllowRightsPropagationByRole = databaseSettings.AllowRightsPropagationByRole,
				UseLegacySecurity = databaseSettings.UseLegacySecurity
			};


			return dataSourceSettings;
		}

		protected override AttachmentDataSourceBase CreateAttachment()
		{
			return new ConnectionAttachmentDataSource();
		}

		protected override DataSourceInfoSection CreateSharing()
		{
			return new RdmoInfoSection();
		}

		protected override ConnectionInfo CreateLog()
		{
			return new ConnectionLogDataSource2();
		}

		protected override RepositoryBase CreateSecurity()
		{
			return new RdmoConnectionSource();
		}

		private static void InternetCheck()
		{
			// Being offline is an error only when the internet check option is set; otherwise the
			// caller goes on and the server call itself decides.
			if (!NetworkHelper.IsNetworkAvailable)
			{
				if (OptionManager.CurrentOption.DisableInternetCheck)
				{
					throw new OfflineModeException();
				}
			}
		}

		private static void LogInvalidConnection(CachedConnectionEntry el)
		{
			// Logs only in multi-threaded mode at ProfilerTime debug level, and only for entries
			// the batch conversion left without a Connection.
			if (RunMultiThreaded)
			{
				if (OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.ProfilerTime))
				{
					if (el.Connection == null)
					{
						// The preview comes from the entry's own Data, then from the server
						// payload, then from a fixed placeholder. Example: a 50-character payload
						// is cut to its first 20 characters plus a fixed suffix.
						string data = el.Data;
						if (string.IsNullOrEmpty(data))
						{
							data = el.ConnectionInfo.Data;
							if (string.IsNullOrEmpty(data))
							{
								data = StringTable.DecodeString(32595);
							}
						}
						data = data.Length < 20 ? data : data.Substring(0, 20) + StringTable.DecodeString(32612);
						Logger.HandleError(string.Format(StringTable.DecodeString(32619), el.ConnectionInfo.ID, data, (string.IsNullOrEmpty(el.Data) ? StringTable.DecodeString(32753) : StringTable.DecodeString(32730))), DebugLevel.ProfilerTime, false);
					}
				}
			}
		}

		private static ConnectionDebugInfo CreateDebugInfo(CachedConnectionEntry el)
		{
			// Object holds the entry itself, so the result of the batch conversion can be written
			// back to the right entry.
			return new ConnectionDebugInfo
			{
				ConnectionID = el.ConnectionInfo.ID,
				Value = el.ConnectionInfo.Data,
				Object = el,
				SecurityGroup = el.ConnectionInfo.SecurityGroup,
				AttachmentCount = el.ConnectionInfo.AttachmentCount,
				AttachmentPrivateCount = el.ConnectionInfo.AttachmentPrivateCount,
				TodoOpenCount = el.ConnectionInfo.TodoOpenCount,
				HandbookCount = el.ConnectionInfo.HandbookCount
			};
		}

		private void AddConnectionWithProvider(List<CachedConnectionEntry> connections, List<Connection> connectionsToReturn)
		{
			using (ProfilerScope profiler = SetAndGetConnectionQueryCache())
			using (ProfilerScope parseProfiler = SetParsingConnectionCache(profiler))
			using (ProfilerScope readProfiler = SetReadConnectionCache(profiler))
			{
				// All entries are first converted in one batch, and each Connection produced is
				// copied back to its entry before the per-entry loop.
				List<ConnectionDebugInfo> virtualEncryptedConnection = connections.Select(CreateDebugInfo).ToList();

				Connection[] connectionArray = ConnectionDebugInfo.ConvertConnectionStringAndApply(this, virtualEncryptedConnection);

				virtualEncryptedConnection.ForEach(el =>
				{
					((CachedConnectionEntry)el.Object).Connection = el.Connection;
				});

				foreach (CachedConnectionEntry connection in connections)
				{
					var rdmInfo = connection.ConnectionInfo;

					// An unchanged entry sent without data gets a stub Connection built from its
					// metadata: ID, security group, name, group and type only.
					if (string.IsNullOrEmpty(rdmInfo.Data) && rdmInfo.IntelligentCacheAction == IntelligentCacheAction.Unchanged)
					{
						//Only cached connection were retrieved and should be returned
						Connection connectionMiniAdd = new Connection();
						connectionMiniAdd.ID = rdmInfo.ID;
						connectionMiniAdd.SecurityGroup = rdmInfo.SecurityGroup;
						connectionMiniAdd.Name = rdmInfo.MetaData.Name;
						connectionMiniAdd.Group = rdmInfo.MetaData.Group;
						connectionMiniAdd.ConnectionType = rdmInfo.MetaData.ConnectionType;
						connectionMiniAdd.IntelligentCacheAction = rdmInfo.IntelligentCacheAction;
						connectionsToReturn.Add(connectionMiniAdd);
					}
					else
					{
						LogInvalidConnection(connection);

						// Entries that still cannot be decoded are skipped rather than returned
						// without data.
						if (!AddConnectionWithProvider(connection, parseProfiler, readProfiler))
						{
							continue;
						}
						Connection connectionObject = connection.Connection;
						// Server-side values replace those in the decoded payload. A shared
						// template keeps its own name instead of the metadata name.
						connectionObject.ID = rdmInfo.ID;
						connectionObject.SecurityGroup = rdmInfo.SecurityGroup;
						connectionObject.Group = rdmInfo.MetaData.Group;
						connectionObject.IntelligentCacheAction = rdmInfo.IntelligentCacheAction;
						if (!connectionObject.SharedTemplate)
						{
							connectionObject.Name = rdmInfo.MetaData.Name;
						}
						connectionsToReturn.Add(connectionObject);
					}
				}
			}
		}

		private byte[] GetCurrentMaxVersion()
		{
			// The server is asked only while no version is known. Example: the all-zero initial
			// value triggers GetMaxSessionVersion, and a null reply then returns eight zero bytes.
			if (lastCurrentMaxVersion == null || lastCurrentMaxVersion.SequenceEqual (new byte[8]))
			{
				lastCurrentMaxVersion = Client.GetMaxSessionVersion();
			}

			if (lastCurrentMaxVersion == null)
			{
				return new byte[8];
			}

			return lastCurrentMaxVersion;
		}

		private void RefreshDataSourceInfo()
		{
			// A null answer leaves the attachment, log and sharing flags as they were.
			this.DataSourceInfo = this.Client.GetDataSourceInfo();

			if (this.DataSourceInfo == null)
			{
				return;
			}

			this.RDMOAttachment.DataSourceAllowAttachments = this.DataSourceInfo.AllowAttachments;
			this.RDMOLog.DataSourceAllowConnectionLogs = this.DataSourceInfo.AllowConnectionLogs;
			this.RDMOSecurity.DataSourceAllowSharing = this.DataSourceInfo.AllowSharing;
		}

		private bool AddConnectionWithProvider(CachedConnectionEntry connection, ProfilerScope parseProfiler, ProfilerScope readProfiler)
		{
			// In single-threaded mode each entry is decoded here. In multi-threaded mode this
			// happens only when the batch left Connection null; otherwise the method returns true
			// at once.
			if (!RunMultiThreaded || connection.Connection == null)
			{
				bool invalidConnections = (connection.Connection == null) && OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.ProfilerTime);
				var ve = CreateDebugInfo(connection);

				// The read scope is paused before decrypting and resumed after it; the parse scope
				// is handled the same way around deserializing.
				readProfiler.Pause(false);
				ve.Decrypt(this, false);
				readProfiler.Resume();

				if (invalidConnections)
				{
					Logger.HandleError(string.Format(StringTable.DecodeString(32768), (string.IsNullOrEmpty(ve.Data) ? StringTable.DecodeString(32836) : StringTable.DecodeString(32823))), DebugLevel.ProfilerTime, false);
				}

				// An empty decrypted payload means the entry is skipped.
				if (string.IsNullOrEmpty(ve.Data))
				{
					return false;
				}

				parseProfiler.Pause(false);
				ve.Deserialize(false);
				((CachedConnectionEntry)ve.Object).Connection = ve.Connection;
				parseProfiler.Resume();

				if (invalidConnections)
				{
					Logger.HandleError(string.Format(StringTable.DecodeString(32849), (connection.Connection == null) ? StringTable.DecodeString(32836) : StringTable.DecodeString(32823)), DebugLevel.ProfilerTime, false);
				}

				// Deserialization that produced no Connection also means the entry is skipped.
				if (connection.Connection == null)
				{
					return false;
				}
			}
			return true;
		}

		private void InitTimerKeepAlive()
		{
			// 600000 ms is 10 minutes.
			this.timerKeepAlive.Interval = 600000.0;//10 minutes
			this.timerKeepAlive.Elapsed += this.TimerKeepAliveOnElapsed;
		}

		private void LoginInternal(string userName, string password)
		{
			// LoginInfo is assigned inside the callback, and Login reads LoginInfo.Result right
			// after this call, so the callback must have finished when ShowWaitProgress returns.
			Diagnostics2.Dialogs.ShowWaitProgress(Messages.ConnectingToRemoteDesktopManagerOnline, () =>
				this.LoginInfo = this.Client.Login(userName, password, this.DataSourceID), null);
		}

		/// <summary>
		/// Shows the login dialog on the main thread and returns true only when the user cancels
		/// it, which also sets UserCanceled and clears ConnectionService2.IsReady.
		/// </summary>
		private bool CheckOfflineMode(ref string userName, ref string password)
		{
			bool cancelled = false;
			string email = userName;
			string currentPassword = password;
			Diagnostics2.Dialogs.RunOnMainThread(() =>
			{
				CredentialsDialogResult loginInfo = Diagnostics2.Dialogs.ShowOnlineLoginDialog(email, currentPassword, RDMOLoginMode.Normal, true);
				// A null dialog result counts as neither OK nor cancel: the values passed in stay
				// as they were and false is returned.
				if (loginInfo != null)
				{
					if (!loginInfo.Canceled)
					{
						currentPassword = loginInfo.Password;
						email = loginInfo.Email;
						return;
					}

					this.Client.UserCanceled = true;
					ConnectionService2.IsReady = false;
					cancelled = true;
				}
			});
			// The ref parameters are written only after RunOnMainThread returns, so the dialog's
			// values reach the caller only if the delegate has run by then.
			userName = email;
			password = currentPassword;
			return cancelled;
		}

		private void TimerKeepAliveOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			// Elapsed fires on a timer thread; the keep-alive is moved to the main thread.
			Diagnostics2.Dialogs.RunOnMainThread(this.SendKeepAlive);
		}

		public override bool VerifyPassword()
		{
			// Allows up to three tries in the challenge-only dialog. A cancel returns false, and a
			// match with the last accepted password returns true.
			for (var i = 0; i < 3; i++)
			{
				var loginInfo = Diagnostics2.Dialogs.ShowOnlineLoginDialog(this.previousUserName.FromSecureString(), string.Empty, RDMOLoginMode.TotpChallengeOnly, false);

				if (loginInfo.Canceled)
				{
					return false;
				}

				if (loginInfo.Password == this.previousPassword.FromSecureString())
				{
					return true;
				}
			}

			return false;
		}

		private void SendKeepAlive()
		{
			// Nothing is sent while the application is closing or the network is down.
			if (AppRuntime.IsClosing || !NetworkHelper.IsNetworkAvailable)
			{
				return;
			}

			try
			{
				this.Client.KeepAlive();
			}
			catch (Exception ex)
			{
				// Exceptions whose message contains either of two fixed strings are ignored
				// without logging; any other failure is logged and then swallowed.
				if (ex.Message.Contains(StringTable.DecodeString(32912)))
				{
					return;
				}

				if (ex.Message.Contains(StringTable.DecodeString(32967)))
				{
					return;
				}

				Logger.HandleError(ex);
			}
		}

		/// <summary>
		/// Links one server entry with the Connection decoded from it during GetConnections; Reset
		/// clears all three values once loading has finished.
		/// </summary>
		private sealed class CachedConnectionEntry
		{
			public Connection Connection { get; set; }

			public ConnectionInfoEntity ConnectionInfo { get; set; }

			public string Data { get; private set; }

			public void Reset()
			{
				this.Data = string.Empty;
				this.ConnectionInfo = null;
				this.Connection = null;
			}
		}
	}
}
