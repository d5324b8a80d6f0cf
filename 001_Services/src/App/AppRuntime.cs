using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// State of the running program: offline mode of the data sources and their offline cache (one XML
	/// file of entries per data source), the cached password, and the events raised when a data source or
	/// its session changes.
	/// </summary>
	public static class AppRuntime
	{
		/// <summary>Called when a data source changed.</summary>
		public delegate void SettingsChangedHandler(DataSourceBase dataSource);

		private static readonly object stateLock = new object();
		private static readonly HashSet<string> offlineSources = new HashSet<string>();
		private static readonly HashSet<string> failedLoads = new HashSet<string>();
		private static readonly HashSet<string> dirtyCaches = new HashSet<string>();
		private static readonly Dictionary<string, DataSourceSettings> settingsCache = new Dictionary<string, DataSourceSettings>();
		private static readonly Dictionary<string, string> cachedPasswords = new Dictionary<string, string>();
		private static string cachedPassword;
		private static string offlineUserKey;
		private static bool isSyncingChanges;
		private static Timer monitor;
		private static readonly List<AuditAction> pendingLogs = new List<AuditAction>();
		private static OfflineSecurity offlineSecurity = OfflineSecurity.ReadWrite;
		private static string offlinePassword;
		private static string offlineFolder;

		/// <summary>Raised when a data source was updated.</summary>
		public static event SettingsChangedHandler DataSourceUpdated;

		/// <summary>Raised when the session of a data source changed (online/offline).</summary>
		public static event SettingsChangedHandler SessionChanged;

		#region State

		private static string KeyOf(DataSourceBase dataSource)
		{
			return dataSource == null ? string.Empty : Convert.ToString(dataSource.ID);
		}

		/// <summary>Whether the program is closing.</summary>
		public static bool IsClosing => AppEnvironment.IsClosing;

		/// <summary>Whether the program runs as a macOS application.</summary>
		public static bool IsMacApp => Environment.OSVersion.Platform == PlatformID.MacOSX;

		/// <summary>Whether the program runs as a kiosk (no local changes allowed).</summary>
		public static bool IsKiosk => AppConfiguration.Policy.Kiosk;

		/// <summary>Whether the current data source is offline.</summary>
		public static bool IsOffline
		{
			get
			{
				lock (stateLock)
					return offlineSources.Contains(KeyOf(ConnectionService2.CurrentDataSource));
			}
		}

		/// <summary>Whether the current data source is offline.</summary>
		public static bool IsOfflineMode => IsOffline;

		/// <summary>Whether the offline mode is restricted (read-only).</summary>
		public static bool IsRestricted => IsOffline && !CanEditOffline;

		/// <summary>Whether entries can be changed while offline.</summary>
		public static bool CanEditOffline => AppConfiguration.Policy.OfflineMode != OfflineMode.RestrictedOffline && AppConfiguration.Policy.OfflineMode != OfflineMode.Disabled;

		/// <summary>Whether the offline cache of the logged user may be changed (a user session is known and the policy allows editing offline).</summary>
		public static bool HasAllowableOfflineSessionID => CanEditOffline && CurrentUser2.UserInfoID.HasValue;

		/// <summary>Whether overrides may be saved when restricted.</summary>
		public static bool AllowOverridesWhenRestricted => CanEditOffline;

		/// <summary>Whether the current user is connected through a role.</summary>
		public static bool IsRoleConnection => false;

		/// <summary>Whether the current user is a web access user.</summary>
		public static bool IsWebAccessUser => false;

		/// <summary>Whether offline changes are being sent to the data source.</summary>
		public static bool IsSyncingChanges => isSyncingChanges;

		/// <summary>Whether to go back online when a VPN goes offline.</summary>
		public static bool KeepAliveGoOnlineWhenVPNGoOffline => IsOffline;

		/// <summary>The key of the offline user (user and machine).</summary>
		public static string OfflineUserKey
		{
			get
			{
				if (offlineUserKey == null)
					offlineUserKey = Environment.UserName + "@" + Environment.MachineName;
				return offlineUserKey;
			}
		}

		/// <summary>The cached password of the current session.</summary>
		public static string CachedPassword => cachedPassword;

		/// <summary>The name of the cache policy.</summary>
		public static string CachePolicyName => AppConfiguration.Policy.OfflineMode.ToString();

		/// <summary>The value of the cache policy.</summary>
		public static int CachePolicyValue => (int)AppConfiguration.Policy.OfflineMode;

		#endregion

		#region Offline mode

		/// <summary>The offline mode of a data source.</summary>
		public static OfflineMode GetOfflineMode(DataSourceBase dataSource)
		{
			if (dataSource == null)
				return OfflineMode.None;
			lock (stateLock)
				return offlineSources.Contains(KeyOf(dataSource)) ? OfflineMode.Offline : dataSource.OfflineMode;
		}

		/// <summary>Whether the policy allows an offline mode.</summary>
		public static bool IsOfflineModeAvailable(OfflineMode mode)
		{
			OfflineMode policy = AppConfiguration.Policy.OfflineMode;
			return policy != OfflineMode.Disabled && policy != OfflineMode.NotAllowed;
		}

		/// <summary>Whether the policy supports an offline mode.</summary>
		public static bool SupportsOfflineMode(OfflineMode mode)
		{
			return IsOfflineModeAvailable(mode);
		}

		/// <summary>Whether the user's cache settings allow an offline mode.</summary>
		public static bool UseUserCacheSettings(OfflineMode mode)
		{
			return IsOfflineModeAvailable(mode);
		}

		/// <summary>Whether a data source's cache settings allow an offline mode.</summary>
		public static bool UseUserCacheSettings(DataSourceBase dataSource, OfflineMode mode)
		{
			return HasOfflineMode(dataSource, mode);
		}

		/// <summary>Whether a data source supports an offline mode.</summary>
		public static bool HasOfflineMode(DataSourceBase dataSource, OfflineMode mode)
		{
			return dataSource != null && dataSource.SupportOfflineMode && dataSource.OfflineMode != OfflineMode.Disabled && IsOfflineModeAvailable(mode);
		}

		/// <summary>Whether a data source can go offline (it supports it and has a cache).</summary>
		public static bool CanGoOffline(DataSourceBase dataSource)
		{
			return HasOfflineMode(dataSource, OfflineMode.Offline) && HasOfflineCache(dataSource);
		}

		/// <summary>Whether a data source must be reached (it is online).</summary>
		public static bool RequiresConnection(DataSourceBase dataSource)
		{
			return GetOfflineMode(dataSource) != OfflineMode.Offline;
		}

		/// <summary>Sets a data source offline or online.</summary>
		public static void SetOfflineMode(DataSourceBase dataSource, bool offline)
		{
			bool changed;
			lock (stateLock)
				changed = offline ? offlineSources.Add(KeyOf(dataSource)) : offlineSources.Remove(KeyOf(dataSource));
			if (changed)
			{
				Logger.HandleError(string.Format("{0} is now {1}", dataSource == null ? string.Empty : dataSource.Name, offline ? "offline" : "online"), DebugLevel.Information, false);
				SessionChanged?.Invoke(dataSource);
			}
		}

		/// <summary>Sets a data source offline; with <paramref name="loadCache"/> its cached entries are loaded.</summary>
		public static void GoOffline(DataSourceBase dataSource, bool loadCache)
		{
			SetOfflineMode(dataSource, true);
			if (loadCache && dataSource == ConnectionService2.CurrentDataSource)
				RefreshData();
		}

		/// <summary>Sets the current data source offline when it can; true when it did.</summary>
		public static bool TrySwitchToOffline()
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (!CanGoOffline(dataSource))
				return false;
			GoOffline(dataSource, true);
			return true;
		}

		/// <summary>Sets the current data source back online and sends the entries and logs changed offline.</summary>
		public static void KeepAliveGoOnline()
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || RequiresConnection(dataSource))
				return;
			SetOfflineMode(dataSource, false);
			FlushPendingChanges();
		}

		/// <summary>Clears the state kept for a data source; with <paramref name="offline"/> it stays offline.</summary>
		public static void Reset(DataSourceBase dataSource, bool offline)
		{
			lock (stateLock)
			{
				failedLoads.Remove(KeyOf(dataSource));
				settingsCache.Remove(KeyOf(dataSource));
			}
			SetOfflineMode(dataSource, offline);
		}

		/// <summary>Writes that a data source failed to load.</summary>
		public static void RegisterLoadFailure(DataSourceBase dataSource)
		{
			lock (stateLock)
				failedLoads.Add(KeyOf(dataSource));
		}

		/// <summary>Called once a data source is loaded: it is online again and its failures are cleared.</summary>
		public static void OnDataSourceLoaded(DataSourceBase dataSource)
		{
			lock (stateLock)
				failedLoads.Remove(KeyOf(dataSource));
			DataSourceUpdated?.Invoke(dataSource);
		}

		/// <summary>Keeps whether a data source must save its offline cache.</summary>
		public static void UpdateOfflineSave(DataSourceBase dataSource, bool dirty)
		{
			lock (stateLock)
			{
				if (dirty)
					dirtyCaches.Add(KeyOf(dataSource));
				else
					dirtyCaches.Remove(KeyOf(dataSource));
			}
		}

		/// <summary>Forgets the authentication cached for a data source.</summary>
		public static void ClearDataSourceAuthentication(DataSourceBase dataSource)
		{
			lock (stateLock)
				cachedPasswords.Remove(KeyOf(dataSource));
			cachedPassword = null;
		}

		/// <summary>Starts checking, every minute, whether an offline data source can go back online.</summary>
		public static void StartMonitoring()
		{
			if (monitor != null)
				return;
			monitor = new Timer(_ =>
			{
				if (IsOffline && !IsClosing && System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
					KeepAliveGoOnline();
			}, null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
		}

		#endregion

		#region Offline cache

		/// <summary>Path of the offline cache file of a data source: its offline file beside the data source's own
		/// files (the caches folder is emptied at exit), or in the offline folder when one is set.</summary>
		public static string GetCacheFilePath(DataSourceBase dataSource)
		{
			if (offlineFolder == null)
				return AppDirectories.GetEntryOfflineFolder(dataSource);
			return Path.Combine(offlineFolder, KeyOf(dataSource) + ".xml");
		}

		/// <summary>Whether a data source has an offline cache.</summary>
		public static bool HasOfflineCache(DataSourceBase dataSource)
		{
			return dataSource != null && File.Exists(GetCacheFilePath(dataSource));
		}

		/// <summary>
		/// Loads the entries of a data source's offline cache, decrypted with the offline password; throws
		/// <see cref="CryptographicException"/> when the password is wrong.
		/// </summary>
		public static IEnumerable<Connection> LoadCachedConnections(DataSourceBase dataSource)
		{
			return ReadCache(dataSource, CacheKey);
		}

		/// <summary>The key of the offline cache: the offline password, else the offline user's key.</summary>
		private static string CacheKey => string.IsNullOrEmpty(offlinePassword) ? OfflineUserKey : offlinePassword;

		private static Connection[] ReadCache(DataSourceBase dataSource, string key)
		{
			string path = GetCacheFilePath(dataSource);
			if (!File.Exists(path))
				return new Connection[0];
			lock (stateLock)
			{
				string xml = StringCipher.Decrypt(File.ReadAllText(path), key, OfflineUserKey);
				using (StringReader reader = new StringReader(xml))
					return (Connection[])new XmlSerializer(typeof(Connection[])).Deserialize(reader);
			}
		}

		private static void WriteCache(DataSourceBase dataSource, IEnumerable<Connection> connections)
		{
			string path = GetCacheFilePath(dataSource);
			lock (stateLock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (StringWriter writer = new StringWriter())
				{
					new XmlSerializer(typeof(Connection[])).Serialize(writer, connections.ToArray());
					File.WriteAllText(path, StringCipher.Encrypt(writer.ToString(), CacheKey, OfflineUserKey));
				}
				dirtyCaches.Remove(KeyOf(dataSource));
			}
		}

		private static void Upsert(DataSourceBase dataSource, Connection connection, bool remove)
		{
			if (dataSource == null || connection == null)
				return;
			List<Connection> connections = LoadCachedConnections(dataSource).Where(c => c.ID != connection.ID).ToList();
			if (!remove)
				connections.Add(connection);
			WriteCache(dataSource, connections);
		}

		/// <summary>Saves the given entries as the offline cache of the current data source.</summary>
		public static void SaveOfflineConnections(IEnumerable<IConnectionEntry> entries, bool replace)
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || entries == null)
				return;
			Connection[] connections = entries.OfType<Connection>().ToArray();
			if (replace)
				WriteCache(dataSource, connections);
			else
				foreach (Connection connection in connections)
					Upsert(dataSource, connection, false);
		}

		/// <summary>Saves an entry into a data source's offline cache.</summary>
		public static void SaveOfflineConnection(Connection connection, DataSourceBase dataSource)
		{
			Upsert(dataSource, connection, false);
		}

		/// <summary>Adds an entry to a data source's offline cache.</summary>
		public static void AddOfflineConnection(Connection connection, DataSourceBase dataSource)
		{
			Upsert(dataSource, connection, false);
		}

		/// <summary>Marks an entry as changed while offline; it is sent when the data source is back online.</summary>
		public static void MarkModified(Connection connection, DataSourceBase dataSource)
		{
			Upsert(dataSource, connection, false);
			UpdateOfflineSave(dataSource, true);
		}

		/// <summary>Saves the offline cache of the current data source from its entries.</summary>
		public static void SaveOfflineState()
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || !HasOfflineMode(dataSource, OfflineMode.Cache) || ConnectionService2.AllConnections == null)
				return;
			WriteCache(dataSource, ConnectionService2.AllConnections);
		}

		/// <summary>Drops the cached entries of a data source so they are read again.</summary>
		public static void InvalidateCache(DataSourceBase dataSource)
		{
			lock (stateLock)
				settingsCache.Remove(KeyOf(dataSource));
			UpdateOfflineSave(dataSource, true);
		}

		/// <summary>Reloads the entries of the current data source.</summary>
		public static void RefreshData()
		{
			ConnectionService2.RefreshSource();
		}

		/// <summary>Sends the entries changed offline to the data source.</summary>
		private static void SyncChanges(DataSourceBase dataSource)
		{
			bool dirty;
			lock (stateLock)
				dirty = dirtyCaches.Contains(KeyOf(dataSource));
			if (!dirty || !HasOfflineCache(dataSource))
				return;
			isSyncingChanges = true;
			try
			{
				dataSource.SaveConnections(LoadCachedConnections(dataSource).ToArray());
				UpdateOfflineSave(dataSource, false);
			}
			catch (Exception ex)
			{
				Logger.HandleError(ex);
			}
			finally
			{
				isSyncingChanges = false;
			}
		}

		#endregion

		#region Entries

		/// <summary>Keeps a new entry in the offline cache of the current data source.</summary>
		public static void AddConnection(Connection connection, DataSourceBase dataSource)
		{
			KeepInCache(connection, dataSource);
		}

		/// <summary>Keeps a changed entry in the offline cache of the current data source.</summary>
		public static void UpdateConnection(Connection connection, DataSourceBase dataSource)
		{
			KeepInCache(connection, dataSource);
		}

		/// <summary>Keeps a loaded entry in the offline cache of the current data source.</summary>
		public static void RegisterConnection(Connection connection, DataSourceBase dataSource)
		{
			KeepInCache(connection, dataSource);
		}

		/// <summary>Keeps an entry saved to a data source in its offline cache.</summary>
		public static void PostConnection(Connection connection, DataSourceBase dataSource)
		{
			KeepInCache(connection, dataSource);
		}

		private static void KeepInCache(Connection connection, DataSourceBase dataSource)
		{
			dataSource = dataSource ?? ConnectionService2.CurrentDataSource;
			if (HasOfflineMode(dataSource, OfflineMode.Cache))
				Upsert(dataSource, connection, false);
			if (!RequiresConnection(dataSource))
				UpdateOfflineSave(dataSource, true);
		}

		/// <summary>Removes a deleted entry from the offline cache and writes it to the log.</summary>
		public static void LogConnectionDeleted(DataSourceBase dataSource, Connection connection)
		{
			if (HasOfflineCache(dataSource))
				Upsert(dataSource, connection, true);
			Logger.OnConnectionDeleted(connection);
		}

		/// <summary>The entries of a data source's session: the offline cache when offline.</summary>
		public static List<IConnectionEntry> GetSessionEntries(DataSourceBase dataSource)
		{
			return LoadCachedConnections(dataSource).OfType<IConnectionEntry>().ToList();
		}

		/// <summary>The security groups of the current data source, from the offline cache.</summary>
		public static Connection[] GetSecurityGroups()
		{
			return LoadCachedConnections(ConnectionService2.CurrentDataSource).Where(c => c.ConnectionType == ConnectionType.Group).ToArray();
		}

		/// <summary>
		/// Keeps the serialized overrides of the current data source's entries; they are written beside
		/// its offline cache so they apply offline too.
		/// </summary>
		public static void UpdateConnectionOverrides(string overrides)
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || !HasOfflineMode(dataSource, OfflineMode.Cache))
				return;
			string path = Path.ChangeExtension(GetCacheFilePath(dataSource), ".overrides");
			lock (stateLock)
			{
				if (string.IsNullOrEmpty(overrides))
				{
					if (File.Exists(path))
						File.Delete(path);
					return;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, overrides);
			}
		}

		/// <summary>The settings of a data source (kept for offline use; offline, the storage is not reached: none when
		/// none were kept).</summary>
		public static DataSourceSettings LoadSettings(DataSourceBase dataSource)
		{
			lock (stateLock)
			{
				DataSourceSettings settings;
				if (!RequiresConnection(dataSource))
					return settingsCache.TryGetValue(KeyOf(dataSource), out settings) ? settings : null;
			}
			DataSourceSettings loaded = dataSource.LoadSettings();
			lock (stateLock)
				settingsCache[KeyOf(dataSource)] = loaded;
			return loaded;
		}

		/// <summary>The settings of a data source read with its credentials.</summary>
		public static DataSourceSettings GetDBManagerWithDSCredential(DataSourceBase dataSource)
		{
			return LoadSettings(dataSource);
		}

		#endregion

		#region Passwords

		/// <summary>Keeps a password for the session of a user.</summary>
		public static void CachePassword(string password, string userKey)
		{
			cachedPassword = password;
			lock (stateLock)
				cachedPasswords[userKey ?? string.Empty] = password;
		}

		/// <summary>Whether a password is kept for a user.</summary>
		public static bool HasCachedPassword(string userKey, string dataSourceId)
		{
			lock (stateLock)
				return cachedPasswords.ContainsKey(userKey ?? string.Empty);
		}

		#endregion

		#region Offline mode service

		/// <summary>Whether the current data source may go offline (the policy and the offline security allow it).</summary>
		public static bool IsOfflineAllowed => offlineSecurity != OfflineSecurity.Disabled && HasOfflineMode(ConnectionService2.CurrentDataSource, OfflineMode.Offline);

		/// <summary>Whether the current data source is online.</summary>
		public static bool IsOnline => !IsOffline;

		/// <summary>Whether changes made offline are kept and sent back to the data source.</summary>
		public static bool IsSyncEnabled => offlineSecurity == OfflineSecurity.ReadWrite && CanEditOffline;

		/// <summary>Whether the offline cache is read-only.</summary>
		public static bool IsReadOnly => offlineSecurity != OfflineSecurity.ReadWrite || IsRestricted;

		/// <summary>The offline mode of the current data source.</summary>
		public static OfflineMode Mode => GetOfflineMode(ConnectionService2.CurrentDataSource);

		/// <summary>The password of the offline cache (null when the offline user's key is used).</summary>
		public static SecureString Password => string.IsNullOrEmpty(offlinePassword) ? null : offlinePassword.ToSecureString();

		/// <summary>Sets the current data source offline when the mode asks it and it can; true when it is offline.</summary>
		public static bool EnterOfflineMode(OfflineMode mode)
		{
			if (mode == OfflineMode.Online || mode == OfflineMode.Disabled || !IsOfflineAllowed)
				return false;
			return TrySwitchToOffline();
		}

		/// <summary>
		/// Sets what the offline cache may hold and its password. With <paramref name="save"/>, the cache of the
		/// current data source is written again with the new password (deleted when the cache is disabled).
		/// </summary>
		public static void ApplyOfflineSecurity(OfflineSecurity security, string password, bool save)
		{
			string oldKey = CacheKey;
			lock (stateLock)
			{
				offlineSecurity = security;
				offlinePassword = password;
			}
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (!save || !HasOfflineCache(dataSource))
				return;
			if (security == OfflineSecurity.Disabled)
				File.Delete(GetCacheFilePath(dataSource));
			else
				WriteCache(dataSource, ReadCache(dataSource, oldKey));
		}

		/// <summary>Sets every data source back online and forgets the changes and logs kept offline.</summary>
		public static void ClearOfflineState()
		{
			List<string> keys;
			lock (stateLock)
				keys = offlineSources.ToList();
			foreach (DataSourceBase dataSource in DataSourceManager.DataSources ?? new DataSourceBase[0])
				if (keys.Contains(KeyOf(dataSource)))
					SetOfflineMode(dataSource, false);
			lock (stateLock)
				offlineSources.Clear();
			ResetSyncState();
		}

		/// <summary>
		/// Opens the offline cache of a data source and sets it offline. False, with a message, when it has no
		/// cache or the offline password is wrong.
		/// </summary>
		public static bool TryOpenOfflineItem(DataSourceBase item, Action<string> onMessage)
		{
			if (!HasOfflineCache(item))
			{
				onMessage?.Invoke(string.Format("{0} has no offline cache.", GetItemDisplayName(item)));
				return false;
			}
			try
			{
				LoadCachedConnections(item);
			}
			catch (CryptographicException)
			{
				onMessage?.Invoke(string.Format("The offline cache of {0} can't be opened: the password is wrong.", GetItemDisplayName(item)));
				return false;
			}
			GoOffline(item, item == ConnectionService2.CurrentDataSource);
			return true;
		}

		/// <summary>Writes the offline cache of a data source from its entries (nothing when the cache is disabled).</summary>
		public static void RegisterOfflineItem(DataSourceBase item)
		{
			if (item == null || offlineSecurity == OfflineSecurity.Disabled)
				return;
			WriteCache(item, item.GetConnections() ?? new Connection[0]);
		}

		/// <summary>The file name of a data source's offline cache.</summary>
		public static string GetOfflineItemName(DataSourceBase item)
		{
			return Path.GetFileName(GetCacheFilePath(item));
		}

		/// <summary>Whether a data source can go offline.</summary>
		public static bool IsOfflineItemAvailable(DataSourceBase item)
		{
			return offlineSecurity != OfflineSecurity.Disabled && CanGoOffline(item);
		}

		/// <summary>Whether a data source has an offline cache.</summary>
		public static bool IsItemCached(DataSourceBase item)
		{
			return HasOfflineCache(item);
		}

		/// <summary>Sets the credentials of an entry; it is kept in the offline cache and sent when back online.</summary>
		public static void SetConnectionCredentials(Connection connection, string userName, string password)
		{
			if (connection == null)
				return;
			connection.UserName = userName;
			connection.SetPassword(password);
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (RequiresConnection(dataSource))
				KeepInCache(connection, dataSource);
			else
				MarkModified(connection, dataSource);
		}

		/// <summary>Writes the update of a connection log record, or keeps it while offline.</summary>
		public static void ConfigureOfflineOptions(AuditAction action)
		{
			LogOrQueue(action);
		}

		/// <summary>Writes the result of a session, or keeps it while offline.</summary>
		public static void ApplyConnectionOptions(ConnectionResultEntry options)
		{
			LogOrQueue(options);
		}

		/// <summary>Writes a detail request of an entry, or keeps it while offline.</summary>
		public static void QueueOfflineData(ConnectionDetailLogRequest data)
		{
			LogOrQueue(data);
		}

		/// <summary>Writes a log request of an entry, or keeps it while offline.</summary>
		public static void AddSyncItem(ConnectionLogRequest syncItem)
		{
			LogOrQueue(syncItem);
		}

		/// <summary>Writes the end of a session, or keeps it while offline.</summary>
		public static void ApplySyncOptions(ConnectionEndEvent syncOptions)
		{
			LogOrQueue(syncOptions);
		}

		private static void LogOrQueue(AuditAction entry)
		{
			if (entry == null)
				return;
			if (RequiresConnection(ConnectionService2.CurrentDataSource))
			{
				WriteLog(ConnectionService2.CurrentDataSource, entry);
				return;
			}
			lock (stateLock)
				pendingLogs.Add(entry);
		}

		private static void WriteLog(DataSourceBase dataSource, AuditAction entry)
		{
			SqlConnectionLogProvider log = dataSource == null ? null : dataSource.Log;
			if (log != null && log.CanSaveLogs)
				log.UpdateConnectionLog(entry);
			else
				Logger.LogConnectionEntry(entry, false);
		}

		/// <summary>Calls back when a data source goes offline or online.</summary>
		public static void RegisterCallback(OfflineCallback callback)
		{
			if (callback != null)
				SessionChanged += dataSource => callback(dataSource, !RequiresConnection(dataSource));
		}

		/// <summary>The offline status of a data source.</summary>
		public static OfflineStatus GetOfflineStatus(DataSourceBase item)
		{
			if (!RequiresConnection(item))
			{
				lock (stateLock)
					return dirtyCaches.Contains(KeyOf(item)) ? OfflineStatus.Modified : OfflineStatus.Offline;
			}
			return HasOfflineCache(item) ? OfflineStatus.Cached : OfflineStatus.NotCached;
		}

		private static string RepositoriesPath(DataSourceBase dataSource)
		{
			return Path.ChangeExtension(GetCacheFilePath(dataSource), ".repositories");
		}

		/// <summary>The repositories of the current data source kept for offline use.</summary>
		public static RepositoryEntity[] GetRepositoryEntries()
		{
			string path = RepositoriesPath(ConnectionService2.CurrentDataSource);
			if (!File.Exists(path))
				return new RepositoryEntity[0];
			lock (stateLock)
				return JsonConvert.DeserializeObject<RepositoryEntity[]>(StringCipher.Decrypt(File.ReadAllText(path), CacheKey, OfflineUserKey));
		}

		/// <summary>Keeps the repositories of the current data source allowed offline, encrypted beside its cache.</summary>
		public static void ImportRepositoryEntries(RepositoryEntity[] entries)
		{
			string path = RepositoriesPath(ConnectionService2.CurrentDataSource);
			RepositoryEntity[] kept = (entries ?? new RepositoryEntity[0]).Where(r => r != null && r.IsAllowedOffline).ToArray();
			lock (stateLock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, StringCipher.Encrypt(JsonConvert.SerializeObject(kept), CacheKey, OfflineUserKey));
			}
		}

		/// <summary>Sets a data source offline or online.</summary>
		public static void MarkItemOffline(DataSourceBase item, bool offline)
		{
			SetOfflineMode(item, offline);
		}

		/// <summary>Whether entries or logs changed offline wait for the current data source.</summary>
		public static bool HasPendingChanges()
		{
			lock (stateLock)
				return pendingLogs.Count > 0 || dirtyCaches.Contains(KeyOf(ConnectionService2.CurrentDataSource));
		}

		/// <summary>Sends the entries and logs changed offline to the current data source, once it is online.</summary>
		public static void FlushPendingChanges()
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || !RequiresConnection(dataSource))
				return;
			SyncChanges(dataSource);
			AuditAction[] logs;
			lock (stateLock)
			{
				logs = pendingLogs.ToArray();
				pendingLogs.Clear();
			}
			foreach (AuditAction log in logs)
				WriteLog(dataSource, log);
		}

		/// <summary>Forgets the entries and logs changed offline.</summary>
		public static void ResetSyncState()
		{
			lock (stateLock)
			{
				pendingLogs.Clear();
				dirtyCaches.Clear();
			}
			isSyncingChanges = false;
		}

		/// <summary>The name of a data source, with "(offline)" when it is offline.</summary>
		public static string GetItemDisplayName(DataSourceBase item)
		{
			if (item == null)
				return string.Empty;
			return RequiresConnection(item) ? item.Name : item.Name + " (offline)";
		}

		/// <summary>The size in bytes of a data source's offline cache.</summary>
		public static long GetItemSize(DataSourceBase item)
		{
			return HasOfflineCache(item) ? new FileInfo(GetCacheFilePath(item)).Length : 0;
		}

		/// <summary>Whether a data source's offline cache is missing or older than its storage.</summary>
		public static bool IsItemStale(DataSourceBase item)
		{
			return !HasOfflineCache(item) || item.IsCacheStale();
		}

		/// <summary>Sets the folder of the offline caches (null: the default one).</summary>
		public static void SetOfflineFolder(string folder)
		{
			offlineFolder = string.IsNullOrEmpty(folder) ? null : folder;
		}

		#endregion
	}
}
