/*
 * Exposes logging as a service object that also reports a display name. Connection-log records are
 * added, updated, closed, deleted and saved through ConnectionLogStore. Event, audit, error and
 * debug messages go to static Logger methods. Several wrappers pass a fixed flag argument, so
 * callers cannot choose it. SafeExecute runs an action and turns any exception it throws into a
 * logged entry.
 */
using Daldevel.Cloud.Log;
using Daldevel.Cloud.Util;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.RemoteDesktopManager;
using System;
namespace App { 
public sealed class LogService : global::Logger, IConnectionType
{
  public string DisplayName
  {
    get
    {
      // The name is read from StringTable by a numeric key, so it changes only where that table
      // entry changes.
      return StringTable.DecodeString(950506);
    }
  }

  /// <summary>
  /// Record writes go to ConnectionLogStore, while the Log* methods below write through Logger.
  /// </summary>
  public void AddConnectionLog(ConnectionLogEntity connectionLog) => ConnectionLogStore.AddConnectionLog(connectionLog);

  public void UpdateConnectionLog(ConnectionLogEntity connectionLog) => ConnectionLogStore.UpdateConnectionLog(connectionLog);

  public string FormatConnectionLog(
    ConnectionLogEntity connectionLog,
    string format,
    ConnectionLogGridDateKind dateKind)
  {
    return Logger.FormatConnectionLog(connectionLog, format, dateKind);
  }

  public void LogConnectionAdded(Connection connection) => Logger.LogConnectionAdded(connection);

  public void LogConnectionOpened(
    Connection connection,
    string details,
    DateTime? date)
  {
    Logger.LogConnectionOpened(connection, details, date);
  }

  public void LogAudit(
    AuditAction auditAction)
  {
    // The second argument is always false here; this wrapper gives callers no way to set it.
    Logger.LogAudit(auditAction, false);
  }

  public void LogConnectionMessage(
    Connection connection,
    string message)
  {
    // Passes true as the third argument for every message; callers cannot change it through this
    // wrapper.
    Logger.LogConnectionMessage(connection, message, true);
  }

  public void LogConnectionResult(
    ConnectionResultEntry resultEntry)
  {
    // The second argument is fixed at false, as in LogAudit.
    Logger.LogConnectionResult(resultEntry, false);
  }

  public void LogConnectionEdited(Connection connection) => Logger.LogConnectionEdited(connection);

  public void LogConnectionEvent(
    Connection connection,
    string message,
    string details,
    ConnectionLogMessage logMessage)
  {
    Logger.LogConnectionEvent(connection, message, details, logMessage);
  }

  /// <summary>
  /// Passes true as the fixed second argument for every deletion.
  /// </summary>
  public void LogConnectionDeleted(Connection connection) => Logger.LogConnectionDeleted(connection, true);

  public void HandleError(Exception exception) => Logger.HandleError(exception);

  public void HandleError(
    string message,
    DebugLevel level = DebugLevel.Info)
  {
    // With no level given, the message is logged at DebugLevel.Info, and the trailing false is
    // always passed.
    Logger.HandleError(message, level, false);
  }

  public bool IsHandled(Exception exception) => Logger.IsHandled(exception);

  public void IsHandled(string message) => Logger.IsHandled(message);

  public void LogInfo(string message) => Logger.LogInfo(message);

  public void LogConnectionChanged(
    Connection connection,
    Connection previousConnection,
    bool isBatch = false)
  {
    // isBatch defaults to false, so a single edit needs only the new and previous connection; the
    // request overload below carries its own data.
    Logger.LogConnectionChanged(connection, previousConnection, isBatch);
  }

  public void LogConnectionChanged(ConnectionDetailLogRequest request) => Logger.LogConnectionChanged(request);

  public void LogRepositoryAdded(RepositoryEntity repository) => Logger.LogRepositoryAdded(repository);

  public void LogRepositoryEdited(RepositoryEntity repository) => Logger.LogRepositoryEdited(repository);

  public void LogRepositoryDeleted(RepositoryEntity repository) => Logger.LogRepositoryDeleted(repository);

  public void LogRoleAdded(RoleEntity role) => Logger.LogRoleAdded(role);

  public void LogRoleEdited(RoleEntity role) => Logger.LogRoleEdited(role);

  public void LogRoleDeleted(RoleEntity role) => Logger.LogRoleDeleted(role);

  public bool IsRetryable(Exception exception) => Logger.IsRetryable(exception);

  public void IsRetryable(string message) => Logger.IsRetryable(message);

  public bool IsConnectionError(Exception exception) => Logger.IsConnectionError(exception);

  public void LogCategory(
    string category,
    string message)
  {
    Logger.LogCategory(category, message);
  }

  public void LogUserAdded(
    UserEntity user,
    string details = null)
  {
    Logger.LogUserAdded(user, details);
  }

  public void LogUserEdited(UserEntity user) => Logger.LogUserEdited(user);

  public void LogUserDeleted(UserEntity user) => Logger.LogUserDeleted(user);

  public void LogConnectionRequest(ConnectionLogRequest request) => Logger.LogConnectionRequest(request);

  public void LogConnectionEnd(ConnectionEndEvent endEvent) => Logger.LogConnectionEnd(endEvent);

  public void CloseConnectionLog(ConnectionLogEntity connectionLog) => ConnectionLogStore.CloseConnectionLog(connectionLog);

  public void DeleteConnectionLog(ConnectionLogEntity connectionLog) => ConnectionLogStore.DeleteConnectionLog(connectionLog);

  public void SaveConnectionLog(ConnectionLogEntity connectionLog) => ConnectionLogStore.SaveConnectionLog(connectionLog);

  public void LogDebug(
    string title,
    string message)
  {
    Logger.LogDebug(title, message);
  }

  public void SafeExecute(System.Action action)
  {
    // Any exception from the action, of any type, is logged and swallowed, so the caller carries
    // on and cannot tell that the action failed. A null action throws inside the try and is logged
    // the same way.
    try
    {
      action();
    }
    catch (Exception ex)
    {
      Logger.LogException(ex);
    }
  }

  public void LogException(Exception exception) => Logger.LogException(exception);
}
}
