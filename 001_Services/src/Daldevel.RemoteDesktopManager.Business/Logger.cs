using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using App;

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

		/// <summary>Writes the activity entry of an opened session.</summary>
		public static void LogConnectionEntry(object entry, bool show)
		{
			if (entry != null)
				HandleError("Opened: " + entry, DebugLevel.Information, show);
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
	}
}
