using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using App;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Connection log of a data source: sessions opened and closed, messages, history of the entries.
	/// The defaults keep nothing; each kind of data source writes to its own tables or server.
	/// </summary>
	public abstract class SqlConnectionLogProvider : ConnectionInfo
	{
		/// <summary>
		/// Data source the log belongs to.
		/// </summary>
		public DataSourceBase Parent { get; set; }

		#region Capabilities

		/// <summary>Whether the log is written.</summary>
		public virtual bool IsEnabled => false;
		/// <summary>Whether the log can be reached.</summary>
		public virtual bool IsAvailable => IsEnabled;
		/// <summary>Whether the data source has a log.</summary>
		public virtual bool IsSupported => IsEnabled;
		/// <summary>Whether the logs can be exported to a file.</summary>
		public virtual bool IsFileExportEnabled => false;
		/// <summary>Whether the user may read the logs.</summary>
		public virtual bool CanReadLogs => IsEnabled;
		/// <summary>Whether the user may write the logs.</summary>
		public virtual bool CanSaveLogs => IsEnabled;
		/// <summary>Whether the user may delete the logs.</summary>
		public virtual bool CanDeleteLogs => false;
		/// <summary>Whether the user may export the logs.</summary>
		public virtual bool CanExportLogs => IsFileExportEnabled;
		/// <summary>Whether the server events are logged.</summary>
		public virtual bool CanLogServerEvents => false;
		/// <summary>Whether the login attempts can be read.</summary>
		public virtual bool CanQueryLogins => false;
		/// <summary>Whether sessions are logged.</summary>
		public virtual bool CanWriteConnectionLogs => CanSaveLogs;
		/// <summary>Whether the changes made to the entries are logged.</summary>
		public bool CanRegisterActions => IsEnabled && CanSaveLogs;
		/// <summary>Whether several records are written at once.</summary>
		public virtual bool SupportsBatchInsert => false;
		/// <summary>Whether the history of the entries is kept.</summary>
		public virtual bool SupportsConnectionHistory => false;
		/// <summary>Whether sessions are logged.</summary>
		public virtual bool SupportsConnectionLog => IsEnabled;
		/// <summary>Whether sessions are logged.</summary>
		public virtual bool SupportsConnectionLogs => SupportsConnectionLog;
		/// <summary>Whether logs can be filtered by dates.</summary>
		public virtual bool SupportsDateRange => false;
		/// <summary>Whether logs can be filtered.</summary>
		public virtual bool SupportsFiltering => false;
		/// <summary>Whether the history of the entries is kept.</summary>
		public virtual bool SupportsHistory => SupportsConnectionHistory;
		/// <summary>Whether messages are logged.</summary>
		public virtual bool SupportsLogMessages => false;
		/// <summary>Whether the server log can be read.</summary>
		public virtual bool SupportsServerLog => false;
		/// <summary>Whether logs are read as a stream.</summary>
		public virtual bool SupportsStreaming => false;
		/// <summary>Whether logs are written in transactions.</summary>
		public virtual bool SupportsTransactions => false;
		/// <summary>Whether records can be updated.</summary>
		public virtual bool SupportsUpdates => false;

		#endregion

		#region Reading

		/// <summary>Sessions of an entry that may still be opened.</summary>
		public ConnectionLogEntity[] GetActiveSessions(Guid connectionId)
		{
			return GetRecentConnectionLogsByConnection(connectionId) ?? new ConnectionLogEntity[0];
		}

		/// <summary>Logs matching a filter.</summary>
		public virtual ConnectionLogEntity[] GetConnectionLogs(LogFilter filter)
		{
			return new ConnectionLogEntity[0];
		}

		/// <summary>Administration logs matching a filter.</summary>
		public virtual ConnectionLogEntity[] GetAdministrationLogs(LogAdministrationFilter filter)
		{
			return new ConnectionLogEntity[0];
		}

		/// <summary>Last logs.</summary>
		public virtual ConnectionLogEntity[] GetRecentConnectionLogs()
		{
			return new ConnectionLogEntity[0];
		}

		/// <summary>Last logs of an entry.</summary>
		public virtual ConnectionLogEntity[] GetRecentConnectionLogsByConnection(Guid connectionId)
		{
			return new ConnectionLogEntity[0];
		}

		/// <summary>Server messages matching a filter.</summary>
		public virtual LogMessageEntity[] GetLogMessages(LogServerFilter filter)
		{
			return new LogMessageEntity[0];
		}

		/// <summary>Login attempts matching a filter.</summary>
		public virtual LoginAttemptEntity[] GetLoginAttempts(LoginAttemptFilterEntity filter)
		{
			return new LoginAttemptEntity[0];
		}

		/// <summary>Recorded sessions matching a filter.</summary>
		public virtual SessionRecordingEpisodeEntity[] GetSessionRecordingEpisodes(SessionRecordingFilter filter)
		{
			return new SessionRecordingEpisodeEntity[0];
		}

		/// <summary>History of every entry.</summary>
		public virtual ConnectionHistoryEntity[] GetAllConnectionHistory()
		{
			return new ConnectionHistoryEntity[0];
		}

		/// <summary>History of an entry.</summary>
		public virtual ConnectionHistoryEntity[] GetConnectionHistory(Guid connectionId)
		{
			return new ConnectionHistoryEntity[0];
		}

		/// <summary>Entry saved in a history record.</summary>
		public virtual string GetHistoryData(Guid connectionId, int historyId)
		{
			return null;
		}

		/// <summary>Values the log filter offers.</summary>
		public virtual string[] GetConnectionLogValues()
		{
			return new string[0];
		}

		/// <summary>Values the administration log filter offers.</summary>
		public virtual string[] GetAdministrationLogValues()
		{
			return new string[0];
		}

		/// <summary>Values the message log filter offers.</summary>
		public virtual string[] GetLogMessageValues()
		{
			return new string[0];
		}

		/// <summary>Values the log filter offers.</summary>
		public virtual string[] GetLogFilterValues()
		{
			return GetConnectionLogValues();
		}

		#endregion

		#region Writing

		/// <summary>Records the start of an action on an entry (an impersonation).</summary>
		public virtual void LogConnectionStart(ConnectionLogArgs args)
		{
			if (args != null)
			{
				LogConnectionMessage(args, ConnectionLogMessage.Impersonate);
			}
		}

		/// <summary>Records the end of an action on an entry (an impersonation).</summary>
		public virtual void LogConnectionEnd(ConnectionLogRequest2 args)
		{
			if (args != null)
			{
				LogConnectionMessage(args, ConnectionLogMessage.StopImpersonate);
			}
		}

		/// <summary>Records an entry of the log by its kind: a session request, its detail, result or end, or else a message of a kind.</summary>
		public void WriteConnectionLog(ConnectionEntry entry, ConnectionLogMessage messageType)
		{
			if (entry is ConnectionResultEntry)
				LogConnectionMessage((ConnectionResultEntry)entry);
			else if (entry is ConnectionEndEvent)
				LogConnectionMessage((ConnectionEndEvent)entry);
			else if (entry is ConnectionDetailLogRequest)
				LogConnectionMessage((ConnectionDetailLogRequest)entry);
			else if (entry is ConnectionLogRequest)
				LogConnectionMessage((ConnectionLogRequest)entry);
			else if (entry != null)
				LogConnectionMessage(entry, messageType);
		}

		/// <summary>Records a session.</summary>
		protected virtual void LogConnectionMessage(ConnectionLogRequest request)
		{
		}

		/// <summary>Records the detail of a session.</summary>
		protected virtual void LogConnectionMessage(ConnectionDetailLogRequest request)
		{
		}

		/// <summary>Records the end of a session.</summary>
		protected virtual void LogConnectionMessage(ConnectionEndEvent request)
		{
		}

		/// <summary>Records the result of a session.</summary>
		protected virtual void LogConnectionMessage(ConnectionResultEntry request)
		{
		}

		/// <summary>Records a message about an entry.</summary>
		protected virtual void LogConnectionMessage(ConnectionEntry entry, ConnectionLogMessage messageType)
		{
		}

		/// <summary>Adds a record to the connection log.</summary>
		public void AddConnectionLog(ConnectionLogEntry entry)
		{
			WriteLog(entry);
		}

		/// <summary>Adds a message to the server log.</summary>
		public void AddLogMessage(LogMessage message)
		{
			WriteLog(message);
		}

		/// <summary>Gets the messages of the server log that match a filter.</summary>
		public LogMessageEntity[] GetServerLogMessages(LogServerFilter filter)
		{
			return GetLogMessages(filter);
		}

		/// <summary>Writes a log record.</summary>
		protected virtual void WriteLog(ConnectionLogEntry entry)
		{
		}

		/// <summary>Writes a server message.</summary>
		protected virtual void WriteLog(LogMessage message)
		{
		}

		/// <summary>Updates a log record.</summary>
		public virtual void UpdateConnectionLog(AuditAction action)
		{
		}

		/// <summary>Updates the status of a log record.</summary>
		public virtual void UpdateConnectionLogStatus(ConnectionLogEntity entity)
		{
		}

		#endregion

		#region Purge

		/// <summary>Deletes the logs matching a filter.</summary>
		public virtual bool DeleteConnectionLogs(DeleteConnectionLogFilter filter)
		{
			return false;
		}

		/// <summary>Exports the logs matching a filter to a file.</summary>
		public virtual bool ExportConnectionLogs(DeleteConnectionLogFilter filter, string filePath)
		{
			return false;
		}

		/// <summary>Deletes the whole history.</summary>
		public virtual void PurgeHistory()
		{
		}

		/// <summary>Deletes the history older than a date.</summary>
		public virtual void PurgeHistory(DateTime date)
		{
		}

		/// <summary>Deletes the history of an entry.</summary>
		public virtual void PurgeHistory(Guid connectionId)
		{
		}

		/// <summary>Deletes a part of the history of an entry.</summary>
		public virtual void PurgeHistory(Guid connectionId, int value)
		{
		}

		/// <summary>Deletes the logs older than a date.</summary>
		public virtual void PurgeLogs(DateTime date)
		{
		}

		/// <summary>Deletes the session logs.</summary>
		public virtual void PurgeSessionLogs()
		{
		}

		/// <summary>Deletes the session logs of an entry.</summary>
		public virtual void PurgeSessionLogs(Guid connectionId)
		{
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Turns a text into a LIKE pattern: % around it, the LIKE wildcards escaped.
		/// </summary>
		protected virtual string WrapWithWildcards(string text, bool escapePipe = true, bool escape = true)
		{
			if (string.IsNullOrEmpty(text))
			{
				return "%";
			}
			var builder = new StringBuilder(text.Length + 2);
			builder.Append('%');
			foreach (var c in text)
			{
				if (escape && (c == '%' || c == '_' || c == '['))
				{
					builder.Append('[').Append(c).Append(']');
				}
				else if (escapePipe && c == '|')
				{
					builder.Append("[|]");
				}
				else
				{
					builder.Append(c);
				}
			}
			builder.Append('%');
			return builder.ToString();
		}

		/// <summary>
		/// Reads server messages from a table: each column goes to the property of the same name.
		/// </summary>
		public static LogMessageEntity[] ToLogMessageEntities(DataTable table)
		{
			if (table == null)
			{
				return new LogMessageEntity[0];
			}
			var properties = typeof(LogMessageEntity).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToArray();
			var result = new LogMessageEntity[table.Rows.Count];
			for (var i = 0; i < table.Rows.Count; i++)
			{
				var row = table.Rows[i];
				var entity = new LogMessageEntity();
				foreach (DataColumn column in table.Columns)
				{
					var property = properties.FirstOrDefault(p => string.Equals(p.Name, column.ColumnName, StringComparison.OrdinalIgnoreCase));
					var value = row[column];
					if (property == null || value == null || value == DBNull.Value)
					{
						continue;
					}
					var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
					if (type == typeof(Guid))
					{
						value = value is Guid ? value : new Guid(value.ToString());
					}
					else if (type.IsEnum)
					{
						value = value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
					}
					else if (!type.IsInstanceOfType(value))
					{
						value = Convert.ChangeType(value, type);
					}
					property.SetValue(entity, value, null);
				}
				result[i] = entity;
			}
			return result;
		}

		#endregion
	}
}
