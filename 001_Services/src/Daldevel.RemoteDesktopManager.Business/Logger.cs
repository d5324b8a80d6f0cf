using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using App;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// The program's log. Every message goes to standard error, prefixed with its level; a message is
	/// written when its level is at or below <see cref="MinimumLevel"/> (errors are always written).
	/// </summary>
	public class Logger
	{
		private static readonly object writeLock = new object();
		private static DebugLevel minimumLevel = DebugLevel.Warning;

		#region Nested types

		/// <summary>
		/// Where the output of a long work (a database upgrade) goes: a progress handler, a file, or the
		/// log when neither is set.
		/// </summary>
		public class LogKey
		{
			/// <summary>Receives the output lines.</summary>
			public ProgressHandler Handler { get; set; }

			/// <summary>File the output lines are appended to.</summary>
			public string Path { get; set; }

			/// <summary>An output that goes to a progress handler.</summary>
			public static implicit operator LogKey(ProgressHandler handler)
			{
				return new LogKey { Handler = handler };
			}
		}

		/// <summary>Where the output of a check goes (see <see cref="LogKey"/>).</summary>
		public class OutputContext : LogKey
		{
		}

		/// <summary>Options of a prompt shown while logging.</summary>
		public sealed class PromptOptions
		{
			/// <summary>Whether the prompt may be shown.</summary>
			public bool AllowPrompt { get; set; } = true;
		}

		/// <summary>Receives progress messages of a long work.</summary>
		public delegate void ProgressHandler(string message);

		/// <summary>Unlocks something before it is saved; true when unlocked.</summary>
		public delegate bool UnlockAction();

		#endregion

		/// <summary>The most verbose level written; errors are always written.</summary>
		public static DebugLevel MinimumLevel
		{
			get { return minimumLevel; }
			set { minimumLevel = value; }
		}

		#region Writing

		/// <summary>Writes a message to standard error when its level is on.</summary>
		private static void Write(string message, DebugLevel level)
		{
			if (level != DebugLevel.Error && level > minimumLevel)
				return;
			lock (writeLock)
				Console.Error.WriteLine("[{0}] {1}", level, message);
		}

		/// <summary>
		/// Writes a message at the given level to the log; with <paramref name="show"/> it is shown to the
		/// user instead (an error on standard error, anything else on standard output).
		/// </summary>
		public static void HandleError(string message, DebugLevel level, bool show)
		{
			if (!show)
				Write(message, level);
			else if (level == DebugLevel.Error)
				Diagnostics2.Dialogs.ShowError(message);
			else
				Diagnostics2.Dialogs.ShowMessage(message);
		}

		/// <summary>Writes an exception as an error.</summary>
		public static void HandleError(Exception ex)
		{
			if (ex != null)
				Write(ex.ToString(), DebugLevel.Error);
		}

		/// <summary>Writes an exception; returns true (it is handled).</summary>
		public static bool HandleException(Exception ex)
		{
			HandleError(ex);
			return ex != null;
		}

		/// <summary>Writes an exception and shows its message; returns true when there was one.</summary>
		public static bool HandleFriendlyException(Exception ex)
		{
			if (ex == null)
				return false;
			HandleError(ex);
			Diagnostics2.Dialogs.ShowError(ex.Message);
			return true;
		}

		/// <summary>Writes an exception; returns true when it was written.</summary>
		public static bool ExceptionCaptured(Exception ex)
		{
			return HandleException(ex);
		}

		/// <summary>Writes an exception.</summary>
		public static void ProcessException(Exception ex)
		{
			HandleError(ex);
		}

		/// <summary>Writes an exception and shows its message.</summary>
		public static void ShowError(Exception ex)
		{
			HandleFriendlyException(ex);
		}

		/// <summary>Writes an exception.</summary>
		public static void LogError(Exception ex)
		{
			HandleError(ex);
		}

		/// <summary>Writes an exception.</summary>
		public static void LogException(Exception ex)
		{
			HandleError(ex);
		}

		/// <summary>Whether an operation that failed with this exception can be tried again (network errors).</summary>
		public static bool IsRetryable(Exception ex)
		{
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (e is TimeoutException || e is SocketException || e is IOException)
					return true;
				WebException web = e as WebException;
				if (web != null && (web.Status == WebExceptionStatus.Timeout || web.Status == WebExceptionStatus.ConnectFailure || web.Status == WebExceptionStatus.NameResolutionFailure))
					return true;
			}
			return false;
		}

		/// <summary>Writes a message about an error that is not retried; returns false.</summary>
		public static bool IsRetryable(string message)
		{
			Write(message, DebugLevel.Warning);
			return false;
		}

		/// <summary>Writes a message.</summary>
		public static void Log(string message)
		{
			Write(message, DebugLevel.Information);
		}

		/// <summary>Writes a message at the given level.</summary>
		public void Log(string message, DebugLevel level)
		{
			Write(message, level);
		}

		/// <summary>Writes a message at the given level; <paramref name="show"/> also shows it to the user.</summary>
		public static void Log(string message, DebugLevel level, bool show)
		{
			HandleError(message, level, show);
		}

		/// <summary>Writes an activity of an entry (its name, the message and the user's comment).</summary>
		public static void Log(Connection connection, string message, string comment, ConnectionLogMessage kind)
		{
			Write(string.Format("{0} [{1}] {2}{3}", connection == null ? string.Empty : connection.Name, kind, message,
				string.IsNullOrEmpty(comment) ? string.Empty : " (" + comment + ")"), DebugLevel.Information);
		}

		/// <summary>Writes a formatted message.</summary>
		public static void LogFormat(string format, object arg0, object arg1)
		{
			Log(string.Format(format, arg0, arg1));
		}

		/// <summary>Writes a formatted message.</summary>
		public static void LogFormat(string format, object arg0, object arg1, object arg2)
		{
			Log(string.Format(format, arg0, arg1, arg2));
		}

		/// <summary>Writes a message.</summary>
		public static void LogMessage(string message)
		{
			Log(message);
		}

		/// <summary>Writes an activity of an entry; <paramref name="show"/> also shows it.</summary>
		public static void LogMessage(Connection connection, string message, bool show)
		{
			HandleError((connection == null ? string.Empty : connection.Name + ": ") + message, DebugLevel.Information, show);
		}

		/// <summary>Writes a message about a synchronization.</summary>
		public static void LogSyncMessage(object source, string message, bool show)
		{
			HandleError((source == null ? string.Empty : source + ": ") + message, DebugLevel.Information, show);
		}

		/// <summary>Writes a message and hands it to the progress handler.</summary>
		public static void Message(string message, ProgressHandler progressHandler)
		{
			Log(message);
			progressHandler?.Invoke(message);
		}

		/// <summary>Writes an information.</summary>
		public static void Info(string message)
		{
			Write(message, DebugLevel.Information);
		}

		/// <summary>Writes an information.</summary>
		public static void LogInfo(string message)
		{
			Write(message, DebugLevel.Information);
		}

		/// <summary>Writes a debug message.</summary>
		public static void Debug(string message)
		{
			Write(message, DebugLevel.Debug);
		}

		/// <summary>Writes a warning.</summary>
		public static void Warn(string message)
		{
			Write(message, DebugLevel.Warning);
		}

		/// <summary>Writes a warning.</summary>
		public static void LogWarning(string message)
		{
			Write(message, DebugLevel.Warning);
		}

		/// <summary>Writes an exception as a warning.</summary>
		public static void LogWarning(Exception ex)
		{
			if (ex != null)
				Write(ex.ToString(), DebugLevel.Warning);
		}

		/// <summary>Writes an alert.</summary>
		public static void Alert(string message)
		{
			Write(message, DebugLevel.Warning);
		}

		/// <summary>Writes the name of the calling method.</summary>
		public static void TraceMethod()
		{
			System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1);
			System.Reflection.MethodBase method = frame.GetMethod();
			Write(method == null ? string.Empty : method.DeclaringType + "." + method.Name, DebugLevel.Method);
		}

		/// <summary>Writes a message to the given output.</summary>
		public static void WriteOutput(string message, LogKey context)
		{
			if (context != null && context.Handler != null)
				context.Handler(message);
			else if (context != null && !string.IsNullOrEmpty(context.Path))
				AppendToFile(context.Path, message);
			else
				Log(message);
		}

		#endregion

		#region Files

		/// <summary>Appends a line to a log file.</summary>
		public static void AppendToFile(string path, string line)
		{
			if (string.IsNullOrEmpty(path))
				return;
			lock (writeLock)
				File.AppendAllText(path, line + Environment.NewLine);
		}

		/// <summary>Appends a line to a log file.</summary>
		public static void WriteAllLine(string path, string line)
		{
			if (line != null)
				AppendToFile(path, line);
		}

		/// <summary>Appends a text to a log file.</summary>
		public static void LogSomething(string path, string text)
		{
			AppendToFile(path, text);
		}

		#endregion

		#region Entry activity

		/// <summary>
		/// Writes that a session opened: to the log and, for an opened entry, to the session log file and the
		/// connection log of the current data source.
		/// </summary>
		public static void LogConnectionEntry(object entry, bool show)
		{
			if (entry == null)
				return;
			HandleError("Opened: " + entry, DebugLevel.Information, show);
			var result = entry as ConnectionResultEntry;
			if (result == null || result.Connection == null)
				return;
			AppendToFile(AppDirectories.SessionLogFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2} {3} {4}", DateTime.Now, result.Message,
				result.Connection.Name, ConnectionHandlerRegistry.GetHostAddress(result.Connection), result.ConnectionUserName).TrimEnd());
			WriteConnectionLog(result, result.ConnectionLogMessage);
		}

		/// <summary>Writes that a session ended.</summary>
		public static void EndConnection(Guid logId)
		{
			Log("Session " + logId + " ended");
		}

		/// <summary>Writes that an entry was exported.</summary>
		public static void LogConnectionExported(Connection connection, LogConnectionExportedFormat format)
		{
			LogMessage(connection, "exported (" + format + ")", false);
		}

		/// <summary>Writes that the VPN of an entry connected.</summary>
		public static void LogVpnConnected(Connection connection)
		{
			LogMessage(connection, "VPN connected", false);
		}

		/// <summary>Writes that the VPN of an entry disconnected.</summary>
		public static void LogVpnDisconnected(Connection owner, Connection vpn)
		{
			LogMessage(owner, "VPN " + (vpn == null ? string.Empty : vpn.Name) + " disconnected", false);
		}

		/// <summary>Writes that an entry was deleted.</summary>
		public static void OnConnectionDeleted(Connection connection)
		{
			LogMessage(connection, "deleted", false);
		}

		/// <summary>Writes that an entry was saved.</summary>
		public static void OnConnectionSaved(Connection connection)
		{
			LogMessage(connection, "saved", false);
		}

		/// <summary>Writes that an entry was saved.</summary>
		public static void SaveConnection(Connection connection)
		{
			LogMessage(connection, "saved", false);
		}

		/// <summary>Writes that the password of an entry was saved.</summary>
		public static void SavePassword(Connection connection)
		{
			LogMessage(connection, "password saved", false);
		}

		/// <summary>Writes that the permissions of an entry were saved.</summary>
		public static void SavePermissions(Connection connection)
		{
			LogMessage(connection, "permissions saved", false);
		}

		/// <summary>Writes that an entry was last connected now.</summary>
		public static void UpdateLastConnectedInformation(Connection connection)
		{
			LogMessage(connection, "last connected " + DateTime.Now, false);
		}

		#endregion

		#region Activity and connection log

		/// <summary>
		/// Gets the connection log of the current data source when it keeps one (a paid feature on some data sources).
		/// </summary>
		private static SqlConnectionLogProvider ConnectionLog
		{
			get
			{
				var dataSource = ConnectionService2.CurrentDataSource;
				var log = dataSource == null ? null : dataSource.Log;
				return log != null && log.SupportsConnectionLog ? log : null;
			}
		}

		/// <summary>Writes a record to the connection log of the current data source, if it keeps one.</summary>
		private static void WriteConnectionLog(ConnectionEntry entry, ConnectionLogMessage kind)
		{
			var log = ConnectionLog;
			if (log == null || entry == null)
				return;
			try
			{
				log.WriteConnectionLog(entry, kind);
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
		}

		/// <summary>Writes an activity of an entry to the log and to the connection log.</summary>
		private static void LogConnectionActivity(Connection connection, string message, string details, ConnectionLogMessage kind, DateTime? date, bool show)
		{
			LogMessage(connection, string.IsNullOrEmpty(details) ? message : message + " (" + details + ")", show);
			if (connection == null)
				return;
			DateTime start = date ?? DateTime.Now;
			WriteConnectionLog(new ConnectionEntry { Connection = connection, Message = message, Comment = details, StartDateTime = start, StartDateTimeUtc = start.ToUniversalTime() }, kind);
		}

		/// <summary>Formats a connection log record: {0} start, {1} entry, {2} message, {3} user, {4} machine, {5} end, {6} comment.</summary>
		public static string FormatConnectionLog(ConnectionLogEntity log, string format, ConnectionLogGridDateKind dateKind)
		{
			if (log == null)
				return string.Empty;
			Func<DateTime?, DateTime?> toKind = d => d.HasValue && dateKind == ConnectionLogGridDateKind.Utc ? d.Value.ToUniversalTime() : d;
			return string.Format(System.Globalization.CultureInfo.CurrentCulture, format ?? "{0:g} {1}: {2}", toKind(log.StartDateTime), log.ConnectionName, log.Message, log.Username, log.MachineName, toKind(log.EndDateTime), log.Comment);
		}

		/// <summary>Logs that an entry was added.</summary>
		public static void LogConnectionAdded(Connection connection)
		{
			LogConnectionActivity(connection, "added", null, ConnectionLogMessage.Information, null, false);
		}

		/// <summary>Logs that an entry was edited.</summary>
		public static void LogConnectionEdited(Connection connection)
		{
			LogConnectionActivity(connection, "edited", null, ConnectionLogMessage.Information, null, false);
		}

		/// <summary>Logs that an entry was deleted.</summary>
		public static void LogConnectionDeleted(Connection connection, bool show)
		{
			LogConnectionActivity(connection, "deleted", null, ConnectionLogMessage.Information, null, show);
		}

		/// <summary>Logs that an entry changed, from its previous version.</summary>
		public static void LogConnectionChanged(Connection connection, Connection previousConnection, bool isBatch)
		{
			string details = previousConnection != null && connection != null && previousConnection.Name != connection.Name ? "was " + previousConnection.Name : null;
			LogConnectionActivity(connection, isBatch ? "changed by a batch" : "changed", details, ConnectionLogMessage.Information, null, false);
		}

		/// <summary>Logs that an entry was opened.</summary>
		public static void LogConnectionOpened(Connection connection, string details, DateTime? date)
		{
			LogConnectionActivity(connection, "opened", details, ConnectionLogMessage.Open, date, false);
		}

		/// <summary>Logs a message about an entry.</summary>
		public static void LogConnectionMessage(Connection connection, string message, bool show)
		{
			LogConnectionActivity(connection, message, null, ConnectionLogMessage.Information, null, show);
		}

		/// <summary>Logs an event of an entry.</summary>
		public static void LogConnectionEvent(Connection connection, string message, string details, ConnectionLogMessage kind)
		{
			LogConnectionActivity(connection, message, details, kind, null, false);
		}

		/// <summary>Logs the result of a session; its record takes the result's identifier.</summary>
		public static void LogConnectionResult(ConnectionResultEntry entry, bool show)
		{
			if (entry == null)
				return;
			LogMessage(entry.Connection, entry.Message, show);
			WriteConnectionLog(entry, entry.ConnectionLogMessage);
		}

		/// <summary>Logs the detail of a session.</summary>
		public static void LogConnectionChanged(ConnectionDetailLogRequest request)
		{
			WriteConnectionLog(request, ConnectionLogMessage.DetailRequest);
		}

		/// <summary>Logs a session request.</summary>
		public static void LogConnectionRequest(ConnectionLogRequest request)
		{
			WriteConnectionLog(request, ConnectionLogMessage.LogRequest);
		}

		/// <summary>Logs the end of a session.</summary>
		public static void LogConnectionEnd(ConnectionEndEvent endEvent)
		{
			WriteConnectionLog(endEvent, ConnectionLogMessage.ConnectionEnd);
		}

		/// <summary>Logs how and when a session closed, on its record of the connection log.</summary>
		public static void LogAudit(AuditAction action, bool show)
		{
			var log = ConnectionLog;
			if (log == null || !(action is ExtendedLogEntry))
				return;
			try
			{
				log.UpdateConnectionLog(action);
			}
			catch (Exception ex)
			{
				if (show)
					ShowError(ex);
				else
					HandleError(ex);
			}
		}

		/// <summary>Logs that a repository was added.</summary>
		public static void LogRepositoryAdded(RepositoryEntity repository)
		{
			Log("Repository added: " + (repository == null ? null : repository.Name));
		}

		/// <summary>Logs that a repository was edited.</summary>
		public static void LogRepositoryEdited(RepositoryEntity repository)
		{
			Log("Repository edited: " + (repository == null ? null : repository.Name));
		}

		/// <summary>Logs that a repository was deleted.</summary>
		public static void LogRepositoryDeleted(RepositoryEntity repository)
		{
			Log("Repository deleted: " + (repository == null ? null : repository.Name));
		}

		/// <summary>Logs that a role was added.</summary>
		public static void LogRoleAdded(RoleEntity role)
		{
			Log("Role added: " + (role == null ? null : role.UserSecurity.Name));
		}

		/// <summary>Logs that a role was edited.</summary>
		public static void LogRoleEdited(RoleEntity role)
		{
			Log("Role edited: " + (role == null ? null : role.UserSecurity.Name));
		}

		/// <summary>Logs that a role was deleted.</summary>
		public static void LogRoleDeleted(RoleEntity role)
		{
			Log("Role deleted: " + (role == null ? null : role.UserSecurity.Name));
		}

		/// <summary>Logs that a user was added.</summary>
		public static void LogUserAdded(UserEntity user, string details)
		{
			Log("User added: " + (user == null ? null : user.UserSecurity.Name) + (string.IsNullOrEmpty(details) ? string.Empty : " (" + details + ")"));
		}

		/// <summary>Logs that a user was edited.</summary>
		public static void LogUserEdited(UserEntity user)
		{
			Log("User edited: " + (user == null ? null : user.UserSecurity.Name));
		}

		/// <summary>Logs that a user was deleted.</summary>
		public static void LogUserDeleted(UserEntity user)
		{
			Log("User deleted: " + (user == null ? null : user.UserSecurity.Name));
		}

		/// <summary>Writes an exception; returns true (it is handled).</summary>
		public static bool IsHandled(Exception ex)
		{
			return HandleException(ex);
		}

		/// <summary>Writes an error message that is handled.</summary>
		public static bool IsHandled(string message)
		{
			HandleError(message, DebugLevel.Error, false);
			return true;
		}

		/// <summary>Whether an exception is a failure to reach a server.</summary>
		public static bool IsConnectionError(Exception ex)
		{
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (e is SocketException)
					return true;
				WebException web = e as WebException;
				if (web != null && (web.Status == WebExceptionStatus.ConnectFailure || web.Status == WebExceptionStatus.NameResolutionFailure))
					return true;
			}
			return false;
		}

		/// <summary>Writes a message under a category.</summary>
		public static void LogCategory(string category, string message)
		{
			Log("[" + category + "] " + message);
		}

		/// <summary>Writes a debugging message.</summary>
		public static void LogDebug(string title, string message)
		{
			Write(title + ": " + message, DebugLevel.Debug);
		}

		#endregion
	}
}
