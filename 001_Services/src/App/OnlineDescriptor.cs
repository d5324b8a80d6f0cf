using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Backups kept by the online account service: the entries are serialized and sent to the account of the
	/// logged-in user.
	/// </summary>
	public class OnlineDescriptor : BackupDescriptor
	{
		/// <summary>Gets the kind of backup.</summary>
		public override BackupConnectionType BackupConnectionType
		{
			get { return BackupConnectionType.Online; }
		}

		/// <summary>Gets whether the user is logged in to the online account.</summary>
		public override bool IsBackupSupported
		{
			get { return OnlineAccountService.IsLogged; }
		}

		/// <summary>Sends a backup of the entries (serialized) of a data source to the online account.</summary>
		public override bool QueueBackup(DataSourceBase dataSource, string connectionsXml, int entryCount, int itemCount, bool manualBackup)
		{
			if (dataSource == null || string.IsNullOrEmpty(connectionsXml))
			{
				return false;
			}
			string content = connectionsXml;
			RDMOSaveBackupResult result = OnlineAccountService.SaveBackup(dataSource, content, entryCount, itemCount, manualBackup);
			return result != RDMOSaveBackupResult.DataNotValid && result != RDMOSaveBackupResult.Unauthorized;
		}

		/// <summary>Reads the entries of a backup (the backup's number) of a data source (by name).</summary>
		public override Connection[] TryLoadConnections(string connectionId, string connectionType)
		{
			int backupId;
			if (!int.TryParse(connectionId, out backupId))
			{
				return null;
			}
			return OnlineAccountService.RestoreBackupConnections(connectionType, backupId);
		}
	}
}
