/*
 * Exposes the application's offline-mode features (mode and security settings, cached and offline
 * items, repository entries, pending changes and sync data) through the IOfflineModeService and
 * IConnectionType contracts by forwarding every call to the static AppRuntime. The class keeps no
 * fields, so all instances behave alike, and each result reflects AppRuntime at the moment of the
 * call. Arguments, defaults and return values pass through unchanged, except in MarkItemOffline,
 * which adds a fixed flag. DisplayName is the only property that does not read AppRuntime.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;

using App;

namespace App
{
    public sealed class OfflineModeService : IOfflineModeService, IConnectionType
    {
        /// <summary>
        /// The constructor is empty because no instance state is stored.
        /// </summary>
        public OfflineModeService()
        {
        }

        /// <summary>
        /// Each status property below reads AppRuntime on every get with no caching, so two reads
        /// can differ if the runtime state changes in between.
        /// </summary>
        public bool IsOfflineAllowed
        {
            get
            {
                return AppRuntime.IsOfflineAllowed;
            }
        }

        public bool IsOnline
        {
            get
            {
                return AppRuntime.IsOnline;
            }
        }

        public bool IsSyncEnabled
        {
            get
            {
                return AppRuntime.IsSyncEnabled;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return AppRuntime.IsReadOnly;
            }
        }

        public OfflineMode Mode
        {
            get
            {
                return AppRuntime.Mode;
            }
        }
        /// <summary>
        /// Hands back whatever SecureString AppRuntime.Password returns; this class neither copies
        /// nor disposes it.
        /// </summary>
        public System.Security.SecureString Password
        {
            get
            {
                return AppRuntime.Password;
            }
        }

        /// <summary>
        /// Decodes the label from StringTable on each read rather than storing it.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(950954);
            }
        }

        /// <summary>
        /// A call with no argument requests OfflineMode.On, and the bool result is AppRuntime's
        /// answer, passed back as is.
        /// </summary>
        public bool EnterOfflineMode(OfflineMode mode = OfflineMode.On)
        {
            return AppRuntime.EnterOfflineMode(mode);
        }

        /// <summary>
        /// The password arrives as a plain string and is forwarded unchanged together with the save
        /// flag.
        /// </summary>
        public void ApplyOfflineSecurity(OfflineSecurity security, string password, bool save)
        {
            AppRuntime.ApplyOfflineSecurity(security, password, save);
        }
        public void ClearOfflineState()
        {
           AppRuntime.ClearOfflineState();

        }

        /// <summary>
        /// onMessage may be omitted, in which case null is handed to AppRuntime as the callback.
        /// </summary>
        public bool TryOpenOfflineItem(DataSourceBase item, Action<string> onMessage = null)
        {
            return AppRuntime.TryOpenOfflineItem(item, onMessage);
        }
        public void RegisterOfflineItem(DataSourceBase item)
        {
            AppRuntime.RegisterOfflineItem(item);

        }
        public string GetOfflineItemName(DataSourceBase item)
        {
            return AppRuntime.GetOfflineItemName(item);

        }
        public bool IsOfflineItemAvailable(DataSourceBase item)
        {
            return AppRuntime.IsOfflineItemAvailable(item);
        }
        public bool IsItemCached(DataSourceBase item)
        {
            return AppRuntime.IsItemCached(item);
        }
        public void ConfigureOfflineOptions(AuditAction action)
        {
            AppRuntime.ConfigureOfflineOptions(action);
        }
        public void SetConnectionCredentials(Connection connection, string userName, string password)
        {
            AppRuntime.SetConnectionCredentials(connection, userName, password);
        }
        public void ApplyConnectionOptions(ConnectionResultEntry options)
        {
            AppRuntime.ApplyConnectionOptions(options);
        }
        public void RegisterCallback(OfflineCallback callback)
        {
            AppRuntime.RegisterCallback(callback);
        }
        public void QueueOfflineData(ConnectionDetailLogRequest data)
        {
            AppRuntime.QueueOfflineData(data);
        }
        public void AddSyncItem(ConnectionLogRequest syncItem)
        {
            AppRuntime.AddSyncItem(syncItem);
        }
        public void ApplySyncOptions(ConnectionEndEvent syncOptions)
        {
            AppRuntime.ApplySyncOptions(syncOptions);
        }
        public OfflineStatus GetOfflineStatus(DataSourceBase item)
        {
            return AppRuntime.GetOfflineStatus(item);
        }
        public RepositoryEntity[] GetRepositoryEntries()
        {
            return AppRuntime.GetRepositoryEntries();
        }
        /// <summary>
        /// Always passes true as the second argument, so callers of this class cannot supply any
        /// other value for it.
        /// </summary>
        public void MarkItemOffline(DataSourceBase item)
        {
            AppRuntime.MarkItemOffline(item, true);

        }
        public bool HasPendingChanges()
        {
            return AppRuntime.HasPendingChanges();
        }
        public void FlushPendingChanges()
        {
            AppRuntime.FlushPendingChanges();
        }
        public void ResetSyncState()
        {
            AppRuntime.ResetSyncState();
        }
        public string GetItemDisplayName(DataSourceBase item)
        {
            return AppRuntime.GetItemDisplayName(item);
        }
        public long GetItemSize(DataSourceBase item)
        {
            return AppRuntime.GetItemSize(item);
        }
        public bool IsItemStale(DataSourceBase item)
        {
            return AppRuntime.IsItemStale(item);
        }
        public void ImportRepositoryEntries(RepositoryEntity[] entries)
        {
            AppRuntime.ImportRepositoryEntries(entries);
        }
        public void SetOfflineFolder(string folder)
        {
            AppRuntime.SetOfflineFolder(folder);
        }
    }
}
