using System;
using System.Security;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The offline mode of the program: going offline on the encrypted cache of a data source, the offline
	/// state and the changes made offline that wait for the data source.
	/// </summary>
	public interface IOfflineModeService
	{
		/// <summary>Gets whether the current data source may go offline.</summary>
		bool IsOfflineAllowed { get; }

		/// <summary>Gets whether the current data source is online.</summary>
		bool IsOnline { get; }

		/// <summary>Gets whether changes made offline are sent back to the data source.</summary>
		bool IsSyncEnabled { get; }

		/// <summary>Gets whether the offline cache is read-only.</summary>
		bool IsReadOnly { get; }

		/// <summary>Gets the offline mode of the current data source.</summary>
		OfflineMode Mode { get; }

		/// <summary>Gets the password of the offline cache.</summary>
		SecureString Password { get; }

		/// <summary>Sets the current data source offline; true when it did.</summary>
		bool EnterOfflineMode(OfflineMode mode = OfflineMode.On);

		/// <summary>Sets what the offline cache may hold and its password; with save, the cache is written again with it.</summary>
		void ApplyOfflineSecurity(OfflineSecurity security, string password, bool save);

		/// <summary>Forgets the offline state (every data source back online, nothing pending).</summary>
		void ClearOfflineState();

		/// <summary>Opens the offline cache of a data source and sets it offline; false (and a message) when it can't.</summary>
		bool TryOpenOfflineItem(DataSourceBase item, Action<string> onMessage = null);

		/// <summary>Writes the offline cache of a data source from its entries.</summary>
		void RegisterOfflineItem(DataSourceBase item);

		/// <summary>Gets the file name of a data source's offline cache.</summary>
		string GetOfflineItemName(DataSourceBase item);

		/// <summary>Gets whether a data source can go offline.</summary>
		bool IsOfflineItemAvailable(DataSourceBase item);

		/// <summary>Gets whether a data source has an offline cache.</summary>
		bool IsItemCached(DataSourceBase item);

		/// <summary>Writes, or keeps while offline, the update of a connection log record.</summary>
		void ConfigureOfflineOptions(AuditAction action);

		/// <summary>Sets the credentials of an entry and keeps it in the offline cache.</summary>
		void SetConnectionCredentials(Connection connection, string userName, string password);

		/// <summary>Writes, or keeps while offline, the result of a session.</summary>
		void ApplyConnectionOptions(ConnectionResultEntry options);

		/// <summary>Calls back when a data source goes offline or online.</summary>
		void RegisterCallback(OfflineCallback callback);

		/// <summary>Writes, or keeps while offline, a detail request of an entry.</summary>
		void QueueOfflineData(ConnectionDetailLogRequest data);

		/// <summary>Writes, or keeps while offline, a log request of an entry.</summary>
		void AddSyncItem(ConnectionLogRequest syncItem);

		/// <summary>Writes, or keeps while offline, the end of a session.</summary>
		void ApplySyncOptions(ConnectionEndEvent syncOptions);

		/// <summary>Gets the offline status of a data source.</summary>
		OfflineStatus GetOfflineStatus(DataSourceBase item);

		/// <summary>Gets the repositories kept for offline use.</summary>
		RepositoryEntity[] GetRepositoryEntries();

		/// <summary>Sets a data source offline.</summary>
		void MarkItemOffline(DataSourceBase item);

		/// <summary>Gets whether changes made offline wait for the data source.</summary>
		bool HasPendingChanges();

		/// <summary>Sends the changes made offline to the data source.</summary>
		void FlushPendingChanges();

		/// <summary>Forgets the changes made offline.</summary>
		void ResetSyncState();

		/// <summary>Gets the name of a data source as shown, with its offline status.</summary>
		string GetItemDisplayName(DataSourceBase item);

		/// <summary>Gets the size in bytes of a data source's offline cache.</summary>
		long GetItemSize(DataSourceBase item);

		/// <summary>Gets whether a data source's offline cache is missing or older than its storage.</summary>
		bool IsItemStale(DataSourceBase item);

		/// <summary>Keeps the repositories for offline use.</summary>
		void ImportRepositoryEntries(RepositoryEntity[] entries);

		/// <summary>Sets the folder of the offline caches.</summary>
		void SetOfflineFolder(string folder);
	}
}
