using System;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Security;

/// <summary>
/// The log service the program offers to add-ons: the activity and connection log of the current data source
/// and the program's own log.
/// </summary>
public interface Logger
{
	/// <summary>Adds a connection log record.</summary>
	void AddConnectionLog(ConnectionLogEntity connectionLog);

	/// <summary>Updates the status of a connection log record.</summary>
	void UpdateConnectionLog(ConnectionLogEntity connectionLog);

	/// <summary>Closes a connection log record.</summary>
	void CloseConnectionLog(ConnectionLogEntity connectionLog);

	/// <summary>Deletes a connection log record.</summary>
	void DeleteConnectionLog(ConnectionLogEntity connectionLog);

	/// <summary>Adds or updates a connection log record.</summary>
	void SaveConnectionLog(ConnectionLogEntity connectionLog);

	/// <summary>Formats a connection log record.</summary>
	string FormatConnectionLog(ConnectionLogEntity connectionLog, string format, ConnectionLogGridDateKind dateKind);

	/// <summary>Logs that an entry was added.</summary>
	void LogConnectionAdded(Connection connection);

	/// <summary>Logs that an entry was opened.</summary>
	void LogConnectionOpened(Connection connection, string details, DateTime? date);

	/// <summary>Logs that a session closed.</summary>
	void LogAudit(AuditAction auditAction);

	/// <summary>Logs a message about an entry.</summary>
	void LogConnectionMessage(Connection connection, string message);

	/// <summary>Logs the result of a session.</summary>
	void LogConnectionResult(ConnectionResultEntry resultEntry);

	/// <summary>Logs that an entry was edited.</summary>
	void LogConnectionEdited(Connection connection);

	/// <summary>Logs an event of an entry.</summary>
	void LogConnectionEvent(Connection connection, string message, string details, ConnectionLogMessage logMessage);

	/// <summary>Logs that an entry was deleted.</summary>
	void LogConnectionDeleted(Connection connection);

	/// <summary>Logs that an entry changed.</summary>
	void LogConnectionChanged(Connection connection, Connection previousConnection, bool isBatch = false);

	/// <summary>Logs the detail of a session.</summary>
	void LogConnectionChanged(ConnectionDetailLogRequest request);

	/// <summary>Logs a session request.</summary>
	void LogConnectionRequest(ConnectionLogRequest request);

	/// <summary>Logs the end of a session.</summary>
	void LogConnectionEnd(ConnectionEndEvent endEvent);

	/// <summary>Logs that a repository was added.</summary>
	void LogRepositoryAdded(RepositoryEntity repository);

	/// <summary>Logs that a repository was edited.</summary>
	void LogRepositoryEdited(RepositoryEntity repository);

	/// <summary>Logs that a repository was deleted.</summary>
	void LogRepositoryDeleted(RepositoryEntity repository);

	/// <summary>Logs that a role was added.</summary>
	void LogRoleAdded(RoleEntity role);

	/// <summary>Logs that a role was edited.</summary>
	void LogRoleEdited(RoleEntity role);

	/// <summary>Logs that a role was deleted.</summary>
	void LogRoleDeleted(RoleEntity role);

	/// <summary>Logs that a user was added.</summary>
	void LogUserAdded(UserEntity user, string details = null);

	/// <summary>Logs that a user was edited.</summary>
	void LogUserEdited(UserEntity user);

	/// <summary>Logs that a user was deleted.</summary>
	void LogUserDeleted(UserEntity user);

	/// <summary>Logs an error.</summary>
	void HandleError(Exception exception);

	/// <summary>Logs an error message.</summary>
	void HandleError(string message, DebugLevel level = DebugLevel.Info);

	/// <summary>Logs an error; true when handled.</summary>
	bool IsHandled(Exception exception);

	/// <summary>Logs an error message as handled.</summary>
	void IsHandled(string message);

	/// <summary>Gets whether an error is worth a retry.</summary>
	bool IsRetryable(Exception exception);

	/// <summary>Logs an error message that is worth a retry.</summary>
	void IsRetryable(string message);

	/// <summary>Gets whether an error is a failure to reach a server.</summary>
	bool IsConnectionError(Exception exception);

	/// <summary>Logs an information.</summary>
	void LogInfo(string message);

	/// <summary>Logs a message under a category.</summary>
	void LogCategory(string category, string message);

	/// <summary>Logs a debugging message.</summary>
	void LogDebug(string title, string message);

	/// <summary>Logs an exception.</summary>
	void LogException(Exception exception);

	/// <summary>Runs an action, logging its exception.</summary>
	void SafeExecute(Action action);
}
