/*
 * Links the connection-log provider contract to a remote server data source, forwarding every log
 * read, write and purge to the Client of Parent, which must be an RDMSConnectionDataSource. Most
 * operations first check AppRuntime.IsRestricted and then return false, null, an empty array or
 * nothing without contacting the server. Writes arrive through WriteLog or one of the
 * LogConnectionMessage overloads. Each builds a ConnectionLogEntity from the current user, this
 * machine's name and the connection's details, then passes it to AddConnectionLog, which sends it.
 * Purges run through three private helpers that pass optional criteria to the matching server
 * call.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace App
{
    /// <summary>
    /// Method related to ConnectionLogs
    /// </summary>
    public sealed class ConnectionLogDataSource : SqlConnectionLogProvider
    {
        #region Constructor
        /// <summary>
        /// Declares no fields of its own and reaches the server only through Parent, so Parent must
        /// be set before any other member is used.
        /// </summary>
        public ConnectionLogDataSource()
        {
        }
        #endregion

        #region ReadOnly
        /// <summary>
        /// These capability flags are constants, reported as supported whatever the server version;
        /// only IsEnabled and IsFileExportEnabled ask the server.
        /// </summary>
        public override bool CanReadLogs
        {
            get { return true; }
        }

        /// <summary>
        /// True only when the connected server's version is at least the minimum kept in the string
        /// table. If Parent is not the expected data source type, RdmsDataSource is null and this
        /// getter throws NullReferenceException.
        /// </summary>
        public override bool IsEnabled
        {
            get { return RdmsDataSource.IsServerVersionAtLeast(StringTable.DecodeString(853040), true); }
        }
        #endregion

        #region Fields
        /// <summary>
        /// GetLogFilterValues tests this flag before querying, so with the constant true that guard
        /// always passes.
        /// </summary>
        public override bool CanQueryLogins
        {
            get { return true; }
        }

        public override bool CanDeleteLogs
        {
            get { return true; }
        }

        /// <summary>
        /// Because this is always true, the guard in AddConnectionLog never blocks a write made by
        /// this class.
        /// </summary>
        public override bool CanSaveLogs
        {
            get { return true; }
        }

        /// <summary>
        /// Checked on its own against a separate string-table entry, not through IsEnabled.
        /// </summary>
        public override bool IsFileExportEnabled
        {
            get { return RdmsDataSource.IsServerVersionAtLeast(StringTable.DecodeString(853057), true); }
        }

        public override bool CanLogServerEvents
        {
            get { return true; }
        }

        public override bool CanExportLogs
        {
            get { return true; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Uses an as-cast, so it yields null instead of throwing when Parent is of another type;
        /// every member that then reaches Client fails with NullReferenceException.
        /// </summary>
        protected Daldevel.RemoteDesktopManager.Business.DataSources.RDMSConnectionDataSource RdmsDataSource
        {
            get { return this.Parent as Daldevel.RemoteDesktopManager.Business.DataSources.RDMSConnectionDataSource; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Asks the server to render the logs matching the filter as text, then writes it to
        /// filePath, creating or overwriting the file. Returns false when restricted, before any
        /// server call, or when the write is denied. Other I/O exceptions, such as a missing
        /// directory, and any exception from the server call propagate to the caller.
        /// </summary>
        public override bool ExportConnectionLogs(Daldevel.RemoteDesktopManager.Business.DeleteConnectionLogFilter filter, string filePath)
        {
            if (AppRuntime.IsRestricted)
                return false;

            string content = this.RdmsDataSource.Client.ExportLogs(filter);

            try
            {
                File.WriteAllText(filePath, content);
                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                // Reports the denial with the exception's message; the method returns false
                // whatever the helper returns.
                bool result = Diagnostics2.Dialogs.LogError(ex.Message, false);
                return false;
            }
        }

        /// <summary>
        /// Delete all ConnectionLogEntity past a specific date.
        /// </summary>
        public override void PurgeLogs(DateTime date)
        {
            // Uses the server's PurgeLogsBefore call, which differs from PurgeHistory(DateTime):
            // that overload routes its date through the server's PurgeHistory call.
            DeleteLogsBefore(date);
        }

        /// <summary>
        /// Delete all ConnectionLogEntity
        /// </summary>
        public override void PurgeHistory()
        {
            // The PurgeHistory overloads differ only in which of connection ID, message type and
            // date they fill; the others go to DeleteHistory as null, and that helper applies the
            // restricted check.
            DeleteHistory(null, null, null);
        }

        /// <summary>
        /// Delete ConnectionLogEntity by connection (history)
        /// </summary>
        public override void PurgeHistory(Guid connectionId)
        {
            DeleteHistory(connectionId, null, null);
        }

        /// <summary>
        /// Delete ConnectionLogEntity by date
        /// </summary>
        public override void PurgeHistory(DateTime date)
        {
            DeleteHistory(null, null, date);
        }

        /// <summary>
        /// Delete ConnectionLogEntity by connection and by type of message
        /// </summary>
        public override void PurgeHistory(Guid connectionId, int messageType)
        {
            // The message type travels as a plain int, the same integer form written to
            // MessageType when entries are logged.
            DeleteHistory(connectionId, messageType, null);
        }

        /// <summary>
        /// Forwards straight to the server with no restricted check and returns the server's bool
        /// as is.
        /// </summary>
        public override bool DeleteConnectionLogs(Business.DeleteConnectionLogFilter filter)
        {
            return this.RdmsDataSource.Client.DeleteConnectionLogsByFilter(filter);
        }

        /// <summary>
        /// Delete all SessionConnectionLog entries.
        /// </summary>
        public override void PurgeSessionLogs()
        {
            // Both PurgeSessionLogs overloads leave the message type and date null; only the
            // connection ID varies.
            DeleteSessionLogs(null, null, null);
        }

        /// <summary>
        /// Delete SessionConnectionLog entries by connection.
        /// </summary>
        public override void PurgeSessionLogs(Guid connectionId)
        {
            DeleteSessionLogs(connectionId, null, null);
        }

        /// <summary>
        /// Returns null, not an empty array, when restricted, so callers must check for null.
        /// </summary>
        public override Business.Entities.ConnectionLogEntity[] GetAdministrationLogs(Business.LogAdministrationFilter filter)
        {
            if (AppRuntime.IsRestricted)
                return null;

            return this.RdmsDataSource.Client.GetAdministrationLogEntries(filter);
        }

        /// <summary>
        /// This value list and the ones in GetConnectionLogValues and GetLogMessageValues are
        /// fetched from the server with no restricted check.
        /// </summary>
        public override string[] GetAdministrationLogValues()
        {
            return this.RdmsDataSource.Client.GetAdministrationLogValues();
        }

        public override Business.Entities.ConnectionHistoryEntity[] GetConnectionHistory(System.Guid connectionId)
        {
            if (AppRuntime.IsRestricted)
                return null;

            return this.RdmsDataSource.Client.GetConnectionHistory(connectionId);
        }

        /// <summary>
        /// Fetches the stored history payload for one connection and message type, then decrypts it
        /// through the current security provider with Parent as context. A null or empty payload
        /// returns null without decryption. The direct cast throws InvalidCastException if Parent
        /// is not a ConnectionContext2.
        /// </summary>
        public override string GetHistoryData(System.Guid connectionId, int messageType)
        {
            if (AppRuntime.IsRestricted)
                return null;

            string data = this.RdmsDataSource.Client.GetHistoryData(connectionId, messageType);

            if (string.IsNullOrEmpty(data))
                return null;

            return SecurityProviderRegistry.CurrentSecurityProvider.DecryptHistoryData((ConnectionContext2)this.Parent, connectionId, data);
        }

        public override Business.Entities.ConnectionHistoryEntity[] GetAllConnectionHistory()
        {
            if (AppRuntime.IsRestricted)
                return null;

            return this.RdmsDataSource.Client.GetAllConnectionHistory();
        }

        /// <summary>
        /// Restricted mode yields an empty array here, while the other getters in this class return
        /// null.
        /// </summary>
        public override Business.Entities.ConnectionLogEntity[] GetConnectionLogs(Business.DataSources.LogFilter filter)
        {
            if (AppRuntime.IsRestricted)
                return new Business.Entities.ConnectionLogEntity[0];

            // Copies the LogFilter field by field into the server's LogFilterEntity, so a field
            // not copied here never reaches the server query. The filter must not be null; the
            // first copy would throw.
            Business.Entities.LogFilterEntity logFilter = new Business.Entities.LogFilterEntity();

            logFilter.ConnectionId = filter.ConnectionID;
            logFilter.StartDate = filter.StartDate;
            logFilter.EndDate = filter.EndDate;
            logFilter.StartDateUTC = filter.StartDateUTC;
            logFilter.EndDateUTC = filter.EndDateUTC;
            logFilter.LoggedUserName = filter.LoggedUserName;
            logFilter.MachineName = filter.MachineName;
            logFilter.ConnectionName = filter.ConnectionName;
            logFilter.UserName = filter.UserName;
            logFilter.GroupName = filter.GroupName;
            logFilter.Message = filter.Message;
            logFilter.Comment = filter.Comment;
            logFilter.Prompt = filter.Prompt;
            logFilter.ClosePrompt = filter.ClosePrompt;
            logFilter.TicketNumber = filter.TicketNumber;
            // RepositoryID is the only field that needs converting, here into a nullable Guid by
            // the ToGuidNullable extension.
            logFilter.RepositoryID = filter.RepositoryID.ToGuidNullable();

            return this.RdmsDataSource.Client.GetConnectionLogEntries(logFilter);
        }

        /// <summary>
        /// A null filter short-circuits to null; this getter has no restricted check.
        /// </summary>
        public override Business.Entities.LoginAttemptEntity[] GetLoginAttempts(Business.Entities.LoginAttemptFilterEntity filter)
        {
            if (filter == null)
                return null;

            return this.RdmsDataSource.Client.GetLoginAttempts(filter);
        }

        public override string[] GetConnectionLogValues()
        {
            return this.RdmsDataSource.Client.GetConnectionLogValues();
        }

        public override Business.Entities.ConnectionLogEntity[] GetRecentConnectionLogsByConnection(Guid connectionId)
        {
            if (AppRuntime.IsRestricted)
                return null;

            return this.RdmsDataSource.Client.GetRecentConnectionLogsByConnection(connectionId);
        }

        /// <summary>
        /// Unlike the per-connection variant above, this has no restricted check.
        /// </summary>
        public override Business.Entities.ConnectionLogEntity[] GetRecentConnectionLogs()
        {
            return this.RdmsDataSource.Client.GetRecentConnectionLogs();
        }

        /// <summary>
        /// Any exception from the server call is caught and becomes null, the same value returned
        /// when querying is not allowed.
        /// </summary>
        public override string[] GetLogFilterValues()
        {
            if (!this.CanQueryLogins)
                return null;

            try
            {
                return this.RdmsDataSource.Client.GetFilterValues();
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// A null filter returns null before any server call; no restricted check is made.
        /// </summary>
        public override Business.Entities.LogMessageEntity[] GetLogMessages(Business.LogServerFilter filter)
        {
            if (filter == null)
                return null;

            return this.RdmsDataSource.Client.GetLogMessageEntries(filter);
        }

        public override string[] GetLogMessageValues()
        {
            return this.RdmsDataSource.Client.GetLogMessageValues();
        }
        
        /// <summary>
        /// Add Impersonate entry
        /// </summary>
        public override void LogConnectionStart(ConnectionLogArgs args)
        {
            // Delegates to the two-argument LogConnectionMessage with Impersonate; that overload
            // repeats these checks and also skips disabled and temporary connection events.
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            this.LogConnectionMessage(args, ConnectionLogMessage.Impersonate);
        }

        /// <summary>
        /// Add Stop Impersonate entry
        /// </summary>
        public override void LogConnectionEnd(ConnectionLogRequest2 args)
        {
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            // Same path as LogConnectionStart, with StopImpersonate as the message type.
            this.LogConnectionMessage(args, ConnectionLogMessage.StopImpersonate);
        }

        /// <summary>
        /// Closes an existing log entry on the server. The end time falls back to DateTime.Now, in
        /// local time, when the action carries none: an action with no EndDateTime handled at 14:05
        /// local is closed at 14:05 with the action's ClosePrompt.
        /// </summary>
        public override void UpdateConnectionLog(AuditAction args)
        {
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            DateTime? endDate = args.EndDateTime;

            if (!endDate.HasValue)
                endDate = DateTime.Now;

            Business.Entities.BaseResultEntity result = this.RdmsDataSource.Client.CloseConnectionLog(args, endDate.Value, args.ClosePrompt);
        }

        /// <summary>
        /// Sends the whole entity so the server can update its status; a null entity does nothing,
        /// and there is no restricted check.
        /// </summary>
        public override void UpdateConnectionLogStatus(Business.Entities.ConnectionLogEntity logEntity)
        {
            if ((object)logEntity == null)
                return;

            Business.Entities.BaseResultEntity result = this.RdmsDataSource.Client.SetConnectionLogStatus(logEntity);
        }

        /// <summary>
        /// Writes a general log entry not bound to a connection. When the server reports
        /// SupportsServerAdminActionsLogging, only EditVault, GenerateApiKey,
        /// ServerApplicationSettingsChange and ConnectionUserProfile are written and any other kind
        /// returns early; when it does not, every kind is written.
        /// </summary>
        protected override void WriteLog(ConnectionLogEntry args)
        {
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            if (this.RdmsDataSource.ServerInfo.SupportsServerAdminActionsLogging)
            {
                if (args.LogMessage != ConnectionLogMessage.EditVault &&
                    args.LogMessage != ConnectionLogMessage.GenerateApiKey &&
                    args.LogMessage != ConnectionLogMessage.ServerApplicationSettingsChange &&
                    args.LogMessage != ConnectionLogMessage.ConnectionUserProfile)
                    return;
            }

            Business.Entities.ConnectionLogEntity logEntity = new Business.Entities.ConnectionLogEntity();

            // Wraps args.Name between two string-table fragments and appends it to the message;
            // with a null or empty name the message is used unchanged.
            string nameSuffix = !string.IsNullOrEmpty(args.Name) ? StringTable.DecodeString(384873) + args.Name + StringTable.DecodeString(30011) : string.Empty;

            logEntity.ID = Guid.NewGuid();
            logEntity.Username = CurrentUser2.UserName2;
            logEntity.MachineName = Environment.MachineName;
            logEntity.Message = args.Message + nameSuffix;
            // Stores the underlying integer of the enum value, not its name.
            logEntity.MessageType = (int)args.LogMessage;
            // Connection fields get empty strings, Guid.Empty or null, since this entry describes
            // no connection.
            logEntity.ConnectionName = string.Empty;
            logEntity.ConnectionTypeName = string.Empty;
            logEntity.ConnectionID = Guid.Empty;
            logEntity.ConnectionUsername = null;
            logEntity.Comment = args.Comment;
            logEntity.StartDateTime = args.StartDateTime;
            logEntity.EndDateTime = null;
            logEntity.GroupName = string.Empty;
            logEntity.Prompt = null;
            logEntity.SecurityGroup = null;
            logEntity.SupportClose = null;
            logEntity.CloseMode = null;
            logEntity.OpenMode = null;
            logEntity.HostName = string.Empty;
            logEntity.IsEmbedded = null;

            this.AddConnectionLog(logEntity);
        }

        /// <summary>
        /// Add start entry
        /// </summary>
        protected override void LogConnectionMessage(ConnectionLogRequest args)
        {
            // Builds a LogRequest entry from the request's connection; args.Connection must not be
            // null, as its name, type, ID and host are read directly.
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            Business.Connection connection = args.Connection;

            Business.Entities.ConnectionLogEntity logEntity = new Business.Entities.ConnectionLogEntity();

            logEntity.ID = Guid.NewGuid();
            logEntity.Username = CurrentUser2.UserName2;
            logEntity.MachineName = Environment.MachineName;
            logEntity.Message = args.Message;
            logEntity.MessageType = (int)ConnectionLogMessage.LogRequest;
            // Name, group and security group come from ConnectionInfo helpers, while type name, ID
            // and host are read straight off the connection.
            logEntity.ConnectionName = ConnectionInfo.GetConnectionName(connection);
            logEntity.ConnectionTypeName = connection.ConnectionTypeName;
            logEntity.ConnectionID = connection.ID;
            logEntity.ConnectionUsername = ConnectionHandlerRegistry.GetUserName(connection, false);
            logEntity.Comment = args.Comment;
            logEntity.StartDateTime = args.StartDateTime;
            logEntity.EndDateTime = null;
            logEntity.GroupName = ConnectionInfo.GetGroupName(connection);
            logEntity.Prompt = null;
            logEntity.SecurityGroup = ConnectionInfo.GetSecurityGroup(connection);
            logEntity.SupportClose = null;
            logEntity.CloseMode = null;
            logEntity.OpenMode = null;
            logEntity.HostName = connection.Host;
            logEntity.IsEmbedded = null;

            // Sets RepositoryID only when the request carries one; otherwise the entity keeps its
            // default.
            ApplyRepositoryId(args, logEntity);

            this.AddConnectionLog(logEntity);
        }

        protected override void LogConnectionMessage(ConnectionEndEvent args)
        {
            // Same shape as the request overload but typed ConnectionEnd; EndDateTime stays null
            // and only the event's start time is stored.
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            Business.Connection connection = args.Connection;

            Business.Entities.ConnectionLogEntity logEntity = new Business.Entities.ConnectionLogEntity();

            logEntity.ID = Guid.NewGuid();
            logEntity.Username = CurrentUser2.UserName2;
            logEntity.MachineName = Environment.MachineName;
            logEntity.Message = args.Message;
            logEntity.MessageType = (int)ConnectionLogMessage.ConnectionEnd;
            logEntity.ConnectionName = ConnectionInfo.GetConnectionName(connection);
            logEntity.ConnectionTypeName = connection.ConnectionTypeName;
            logEntity.ConnectionID = connection.ID;
            logEntity.ConnectionUsername = ConnectionHandlerRegistry.GetUserName(connection, false);
            logEntity.Comment = args.Comment;
            logEntity.StartDateTime = args.StartDateTime;
            logEntity.EndDateTime = null;
            logEntity.GroupName = ConnectionInfo.GetGroupName(connection);
            logEntity.Prompt = null;
            logEntity.SecurityGroup = ConnectionInfo.GetSecurityGroup(connection);
            logEntity.SupportClose = null;
            logEntity.CloseMode = null;
            logEntity.OpenMode = null;
            logEntity.HostName = connection.Host;
            logEntity.IsEmbedded = null;

            ApplyRepositoryId(args, logEntity);

            this.AddConnectionLog(logEntity);
        }

        protected override void LogConnectionMessage(ConnectionEntry args, Daldevel.RemoteDesktopManager.ConnectionLogMessage logMessage)
        {
            // General overload for caller-chosen message types, including the impersonation pair.
            // Unlike the other overloads it copies EndDateTime and Prompt from the entry and sets
            // SupportClose to false.
            if ((object)args == null)
                return;

            // Entries for disabled or temporary connections are dropped before anything is built;
            // this check runs ahead of the restricted check.
            if ((object)args is DisabledConnectionEvent || (object)args is TemporaryConnectionEvent)
                return;

            if (AppRuntime.IsRestricted)
                return;

            Business.Connection connection = args.Connection;

            Business.Entities.ConnectionLogEntity logEntity = new Business.Entities.ConnectionLogEntity();

            logEntity.ID = Guid.NewGuid();
            logEntity.Username = CurrentUser2.UserName2;
            logEntity.MachineName = Environment.MachineName;
            logEntity.Message = args.Message;
            logEntity.MessageType = (int)logMessage;
            logEntity.ConnectionName = ConnectionInfo.GetConnectionName(connection);
            logEntity.ConnectionTypeName = connection.ConnectionTypeName;
            logEntity.ConnectionID = connection.ID;
            logEntity.ConnectionUsername = ConnectionHandlerRegistry.GetUserName(connection, false);
            logEntity.StartDateTime = args.StartDateTime;
            logEntity.EndDateTime = args.EndDateTime;
            logEntity.Comment = args.Comment;
            logEntity.GroupName = ConnectionInfo.GetGroupName(connection);
            logEntity.Prompt = args.Prompt;
            logEntity.SecurityGroup = ConnectionInfo.GetSecurityGroup(connection);
            logEntity.SupportClose = false;
            logEntity.CloseMode = null;
            logEntity.OpenMode = null;
            logEntity.HostName = connection.Host;
            logEntity.IsEmbedded = null;

            ApplyRepositoryId(args, logEntity);

            this.AddConnectionLog(logEntity);
        }

        protected override void LogConnectionMessage(ConnectionDetailLogRequest args)
        {
            // Typed DetailRequest, with Prompt left null and SupportClose false.
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            Business.Connection connection = args.Connection;

            Business.Entities.ConnectionLogEntity logEntity = new Business.Entities.ConnectionLogEntity();

            logEntity.ID = Guid.NewGuid();
            logEntity.Username = CurrentUser2.UserName2;
            logEntity.MachineName = Environment.MachineName;
            logEntity.Message = args.Message;
            logEntity.MessageType = (int)ConnectionLogMessage.DetailRequest;
            logEntity.ConnectionName = ConnectionInfo.GetConnectionName(connection);
            logEntity.ConnectionTypeName = connection.ConnectionTypeName;
            logEntity.ConnectionID = connection.ID;
            logEntity.ConnectionUsername = ConnectionHandlerRegistry.GetUserName(connection, false);
            logEntity.StartDateTime = args.StartDateTime;
            logEntity.EndDateTime = null;
            logEntity.GroupName = ConnectionInfo.GetGroupName(connection);
            logEntity.Comment = args.Comment;
            logEntity.Prompt = null;
            logEntity.SecurityGroup = ConnectionInfo.GetSecurityGroup(connection);
            logEntity.SupportClose = false;
            logEntity.CloseMode = null;
            logEntity.OpenMode = null;
            logEntity.HostName = connection.Host;
            logEntity.IsEmbedded = null;

            ApplyRepositoryId(args, logEntity);

            this.AddConnectionLog(logEntity);
        }

        protected override void LogConnectionMessage(ConnectionResultEntry args)
        {
            // Writes the Open entry for a connection. It is the only overload that takes
            // SupportClose, OpenMode and IsEmbedded from the caller.
            if (AppRuntime.IsRestricted || (object)args == null)
                return;

            Business.Connection connection = args.Connection;

            Business.Entities.ConnectionLogEntity logEntity = new Business.Entities.ConnectionLogEntity();

            // A ResultID supplied by the caller becomes the entry's ID, so the caller knows the
            // stored entry's ID; otherwise a fresh Guid is made.
            if (!args.ResultID.HasValue)
                logEntity.ID = Guid.NewGuid();
            else
                logEntity.ID = args.ResultID.Value;

            logEntity.Username = CurrentUser2.UserName2;
            logEntity.MachineName = Environment.MachineName;
            logEntity.Message = args.Message;
            logEntity.MessageType = (int)ConnectionLogMessage.Open;
            logEntity.ConnectionName = ConnectionInfo.GetConnectionName(connection);
            logEntity.ConnectionTypeName = connection.ConnectionTypeName;
            logEntity.ConnectionID = connection.ID;
            logEntity.ConnectionUsername = ConnectionHandlerRegistry.GetUserName(connection, false);
            logEntity.StartDateTime = args.StartDateTime;
            logEntity.EndDateTime = null;
            logEntity.Comment = args.Comment;
            logEntity.GroupName = ConnectionInfo.GetGroupName(connection);
            logEntity.Prompt = args.Prompt;
            logEntity.SecurityGroup = ConnectionInfo.GetSecurityGroup(connection);
            logEntity.SupportClose = args.SupportClose;
            logEntity.CloseMode = null;
            // Stores the integer value of the open-mode enum.
            logEntity.OpenMode = (int)args.OpenConnectionMode;
            logEntity.HostName = connection.Host;
            logEntity.IsEmbedded = args.IsEmbedded;

            ApplyRepositoryId(args, logEntity);

            this.AddConnectionLog(logEntity);
        }

        /// <summary>
        /// Every LogConnectionMessage overload passes its argument here as a ConnectionEntry. A
        /// null or empty RepositoryID leaves the entity's value untouched; otherwise the string is
        /// converted with the ToGuid extension.
        /// </summary>
        private static void ApplyRepositoryId(ConnectionEntry args, Business.Entities.ConnectionLogEntity logEntity)
        {
            if (!string.IsNullOrEmpty(args.RepositoryID))
                logEntity.RepositoryID = args.RepositoryID.ToGuid();
        }

        /// <summary>
        /// Add log entry
        /// </summary>
        private void AddConnectionLog(Business.Entities.ConnectionLogEntity logEntity)
        {
            // Every entry built in this class is sent from here. Since CanSaveLogs is constant
            // true, each entry reaches the server's AddConnectionLog call.
            if (!this.CanSaveLogs)
                return;

            Business.Entities.BaseResultEntity result = this.RdmsDataSource.Client.AddConnectionLog(logEntity);
        }

        /// <summary>
        /// Delete all connection log
        /// </summary>
        private void DeleteHistory(Guid? connectionId, int? messageType, DateTime? date = null)
        {
            // Returns without calling the server when restricted; the void PurgeHistory overloads
            // return normally either way.
            if (AppRuntime.IsRestricted)
                return;

            // Passes the three optional criteria to the server unchanged, nulls included.
            this.RdmsDataSource.Client.PurgeHistory(connectionId, messageType, date);
        }

        private void DeleteSessionLogs(Guid? connectionId, int? messageType, DateTime? date = null)
        {
            // Same restricted guard as DeleteHistory, leading to the server's session-log purge.
            if (AppRuntime.IsRestricted)
                return;

            this.RdmsDataSource.Client.PurgeSessionLogs(connectionId, messageType, date);
        }

        private void DeleteLogsBefore(DateTime date)
        {
            if (AppRuntime.IsRestricted)
                return;

            // Only a date is sent; this server call takes no connection or message-type criteria.
            this.RdmsDataSource.Client.PurgeLogsBefore(date);
        }
        #endregion

    }
}
