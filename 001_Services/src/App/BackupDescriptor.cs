using System;
using System.IO;
using System.Linq;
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
		/// Whether there is a current data source to back up.
		/// </summary>
		public virtual bool HasDataSource => DataSourceManager.CurrentDataSource != null;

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

		/// <summary>
		/// Writes a backup file of a data source in its folder under <see cref="CurrentLocation"/>, named by the
		/// time and the suffix, then removes the oldest files ending with <paramref name="extension"/> past the
		/// <paramref name="kept"/> newest. False when the folder can't be written.
		/// </summary>
		protected bool WriteBackupFile(DataSourceBase dataSource, string suffix, string extension, string content, int kept)
		{
			string folder = Path.Combine(this.CurrentLocation, dataSource.ID.ToString());
			try
			{
				Directory.CreateDirectory(folder);
				File.WriteAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + suffix + extension), content);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Logger.HandleError(e);
				return false;
			}
			foreach (FileInfo old in new DirectoryInfo(folder).GetFiles("*" + extension).OrderByDescending(f => f.Name).Skip(kept))
			{
				old.Delete();
			}
			return true;
		}
	}
}
