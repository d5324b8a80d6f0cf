using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A kind of automatic backup of the entries (online, file export, none...): whether it can run,
	/// where it writes and how a backup is queued or read back. The defaults describe no backup.
	/// </summary>
	public abstract class BackupDescriptor
	{
		/// <summary>
		/// Kind of backup described.
		/// </summary>
		public abstract BackupConnectionType BackupConnectionType { get; }

		/// <summary>
		/// Where the backups go.
		/// </summary>
		public virtual string CurrentLocation => string.Empty;

		/// <summary>
		/// Whether the backup is kept in a data source.
		/// </summary>
		public virtual bool HasDataSource => false;

		/// <summary>
		/// Whether the backup is turned on.
		/// </summary>
		public virtual bool IsBackupEnabled => BackupConnectionType != BackupConnectionType.None;

		/// <summary>
		/// Whether this kind of backup works here.
		/// </summary>
		public virtual bool IsBackupSupported => IsBackupEnabled;

		/// <summary>
		/// Whether the backups may only be read.
		/// </summary>
		public virtual bool IsReadOnly => false;

		/// <summary>
		/// Whether a backup can be made now.
		/// </summary>
		public virtual bool CanBackup()
		{
			return IsBackupEnabled && IsBackupSupported && !IsReadOnly;
		}

		/// <summary>
		/// Queues the backup of entries of a data source (<paramref name="connectionsXml"/>: the entries
		/// serialized). False when nothing was queued.
		/// </summary>
		public virtual bool QueueBackup(DataSourceBase dataSource, string connectionsXml, int entryCount, int itemCount, bool manualBackup)
		{
			return false;
		}

		/// <summary>
		/// Entries kept in a backup, or null when it can't be read.
		/// </summary>
		public virtual Connection[] TryLoadConnections(string connectionId, string connectionType)
		{
			return null;
		}
	}
}
