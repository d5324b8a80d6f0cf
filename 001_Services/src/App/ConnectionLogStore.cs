using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The records of the connection log of the current data source.
	/// </summary>
	public static class ConnectionLogStore
	{
		/// <summary>
		/// Gets the connection log of the current data source.
		/// </summary>
		private static SqlConnectionLogProvider Log
		{
			get
			{
				var dataSource = ConnectionService2.CurrentDataSource;
				return dataSource == null ? null : dataSource.Log;
			}
		}

		/// <summary>
		/// Adds a record; it takes the identifier of the record (a new one when it has none).
		/// </summary>
		/// <param name="connectionLog">The record.</param>
		public static void AddConnectionLog(ConnectionLogEntity connectionLog)
		{
			var log = Log;
			if (log == null || connectionLog == null)
			{
				return;
			}

			if (connectionLog.ID == Guid.Empty)
			{
				connectionLog.ID = Guid.NewGuid();
			}

			var connection = new Connection { Name = connectionLog.ConnectionName, Group = connectionLog.GroupName, Url = connectionLog.HostName };
			connection.ID = connectionLog.ConnectionID ?? Guid.Empty;
			var entry = new ConnectionResultEntry(connection, log.Parent.ID.ToString(), connectionLog.RepositoryID.HasValue ? connectionLog.RepositoryID.ToString() : null, connectionLog.Message, connectionLog.ConnectionUsername, connectionLog.ID, connectionLog.Comment)
			{
				Prompt = connectionLog.Prompt,
				SupportClose = connectionLog.SupportClose ?? false,
				IsEmbedded = connectionLog.IsEmbedded ?? false
			};
			if (connectionLog.StartDateTime.HasValue)
			{
				entry.StartDateTime = connectionLog.StartDateTime.Value;
				entry.StartDateTimeUtc = connectionLog.StartDateTime.Value.ToUniversalTime();
			}

			log.WriteConnectionLog(entry, (ConnectionLogMessage)connectionLog.MessageType);
		}

		/// <summary>
		/// Updates the status, comment and closing comment of a record.
		/// </summary>
		/// <param name="connectionLog">The record.</param>
		public static void UpdateConnectionLog(ConnectionLogEntity connectionLog)
		{
			var log = Log;
			if (log != null && connectionLog != null)
			{
				log.UpdateConnectionLogStatus(connectionLog);
			}
		}

		/// <summary>
		/// Closes a record: its end (now when it has none), closing mode and comment.
		/// </summary>
		/// <param name="connectionLog">The record.</param>
		public static void CloseConnectionLog(ConnectionLogEntity connectionLog)
		{
			var log = Log;
			if (log == null || connectionLog == null)
			{
				return;
			}

			DateTime end = connectionLog.EndDateTime ?? DateTime.Now;
			var action = new ExtendedLogEntry
			{
				ResultID = connectionLog.ID,
				StartDateTime = connectionLog.StartDateTime ?? end,
				EndDateTime = end,
				EndDateTimeUtc = end.ToUniversalTime(),
				CloseMode = (LogConnectionClosedMode)(connectionLog.CloseMode ?? (int)LogConnectionClosedMode.Active),
				ClosePrompt = connectionLog.ClosePrompt
			};
			log.UpdateConnectionLog(action);
			connectionLog.EndDateTime = end;
		}

		/// <summary>
		/// Deletes the records of the record's entry that started when it did.
		/// </summary>
		/// <param name="connectionLog">The record.</param>
		public static void DeleteConnectionLog(ConnectionLogEntity connectionLog)
		{
			var log = Log;
			if (log != null && connectionLog != null)
			{
				log.DeleteConnectionLogs(new DeleteConnectionLogFilter { ConnectionID = connectionLog.ConnectionID, StartDate = connectionLog.StartDateTime, EndDate = connectionLog.StartDateTime });
			}
		}

		/// <summary>
		/// Updates a record of the entry's recent ones, or adds it.
		/// </summary>
		/// <param name="connectionLog">The record.</param>
		public static void SaveConnectionLog(ConnectionLogEntity connectionLog)
		{
			var log = Log;
			if (log == null || connectionLog == null)
			{
				return;
			}

			var recent = connectionLog.ConnectionID.HasValue ? log.GetRecentConnectionLogsByConnection(connectionLog.ConnectionID.Value) : null;
			if (connectionLog.ID != Guid.Empty && recent != null && recent.Any(r => r.ID == connectionLog.ID))
			{
				UpdateConnectionLog(connectionLog);
			}
			else
			{
				AddConnectionLog(connectionLog);
			}
		}
	}
}
