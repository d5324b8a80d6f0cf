using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Writes errors and session events to the log.
	/// </summary>
	public static class ErrorLogger
	{
		/// <summary>Writes a message.</summary>
		public static void Log(string message)
		{
			Logger.HandleError(message, DebugLevel.Information, false);
		}

		/// <summary>Writes an exception as an error.</summary>
		public static void Log(Exception ex)
		{
			Logger.HandleError(ex);
		}

		/// <summary>Writes an exception as an error.</summary>
		public static void LogError(Exception ex)
		{
			Logger.HandleError(ex);
		}

		/// <summary>Writes a message at the given level; <paramref name="show"/> also shows it.</summary>
		public static void LogError(string message, DebugLevel level, bool show)
		{
			Logger.HandleError(message, level, show);
		}

		/// <summary>Writes an exception.</summary>
		public static void LogException(Exception ex)
		{
			Logger.HandleError(ex);
		}

		/// <summary>Writes an exception as a warning.</summary>
		public static void LogWarning(Exception ex)
		{
			if (ex != null)
				Logger.HandleError(ex.ToString(), DebugLevel.Warning, false);
		}

		/// <summary>Writes a warning.</summary>
		public static void LogWarning(string message)
		{
			Logger.HandleError(message, DebugLevel.Warning, false);
		}

		/// <summary>Writes that a session closed; <paramref name="show"/> also shows it.</summary>
		public static void LogConnectionClosed(ConnectionLogEntry entry, bool show)
		{
			if (entry != null)
				Logger.HandleError("Session closed: " + entry, DebugLevel.Information, show);
		}
	}
}
