/*
 * Stores and reads connection logs and connection history by passing every request on to the
 * Client of the parent data source, which ConnectionSource reaches by casting Parent. Many members
 * first check AppRuntime.IsRestricted and then return null, an empty array or nothing, without
 * calling the client. Each write builds a LogEntryEntity from its request type, filling in the
 * user, the machine and the connection details. All of these writes go through SaveLogEntry, which
 * is gated by CanWriteConnectionLogs and so by the DataSourceAllowConnectionLogs setting. Filtered
 * log reads come back as XML text that is loaded into a DataTable and converted to entities, and
 * history data is decrypted through the current security provider.
 */
using System;
using System.Data;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
    public sealed class ConnectionLogDataSource2 : SqlConnectionLogProvider
    {
        /// <summary>
        /// Backing field for DataSourceAllowConnectionLogs; it starts as false, so
        /// CanWriteConnectionLogs is false and writes are skipped until the setting is assigned.
        /// </summary>
        bool _allowConnectionLogs;
        #region Properties

        /// <summary>
        /// XmlIgnore keeps this flag out of XML serialization, so it is not saved or restored with
        /// the serialized object and must be set at runtime.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool DataSourceAllowConnectionLogs
        {
            get { return _allowConnectionLogs; }
            set { _allowConnectionLogs = value; }
        }

        /// <summary>
        /// Returns a constant false whatever DataSourceAllowConnectionLogs holds.
        /// </summary>
        public override bool IsEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// This is the single write switch: SaveLogEntry, UpdateConnectionLogStatus and the
        /// ConnectionLogRequest overload all test it.
        /// </summary>
        public override bool CanWriteConnectionLogs
        {
            get { return DataSourceAllowConnectionLogs; }
        }

        public override bool SupportsHistory
        {
            get { return true; }
        }

        public override bool SupportsConnectionLogs
        {
            get { return true; }
        }

        /// <summary>
        /// The `as` cast yields null when Parent is some other type, and every member that then
        /// reads .Client would throw NullReferenceException, so Parent must be an
        /// RDMOConnectionDataSource.
        /// </summary>
        protected RDMOConnectionDataSource ConnectionSource
        {
            get { return Parent as RDMOConnectionDataSource; }
        }

        #endregion


        /// <summary>
        /// Goes to the single-date DeleteHistory, which calls the client's TruncateHistory rather
        /// than its DeleteHistory.
        /// </summary>
        public override void PurgeLogs(DateTime olderThanDate)
        {
            DeleteHistory(olderThanDate);
        }

        /// <summary>
        /// Passes null for all three criteria; which rows a null criterion matches is decided by
        /// the client's DeleteHistory.
        /// </summary>
        public override void PurgeHistory()
        {
            DeleteHistory(null, null, null);
        }

        public override void PurgeHistory(Guid connectionId)
        {
            DeleteHistory(connectionId, null, null);
        }

        /// <summary>
        /// The date is passed in the endDateTime position of DeleteHistory, so the client receives
        /// it as the end bound.
        /// </summary>
        public override void PurgeHistory(DateTime startDateTime)
        {
            DeleteHistory(null, null, startDateTime);
        }

        public override void PurgeHistory(Guid connectionId, int connectionHistoryIndex)
        {
            DeleteHistory(connectionId, connectionHistoryIndex, null);
        }

        public override string[] GetAdministrationLogValues()
        {
            return ConnectionSource.Client.GetGroupNames();
        }

        /// <summary>
        /// Returns null, not an empty array, when restricted, so callers must check for null.
        /// </summary>
        public override ConnectionHistoryEntity[] GetConnectionHistory(System.Guid connectionId)
        {
			if (AppRuntime.IsRestricted)
				return null;

            return ConnectionSource.Client.GetHistory(connectionId);
        }

        /// <summary>
        /// Null or empty stored data returns null before the decryptor is called. The explicit cast
        /// of Parent to ConnectionContext2 throws InvalidCastException if Parent is not that type.
        /// </summary>
        public override string GetHistoryData(System.Guid connectionId, int connectionHistoryIndex)
        {
			if (AppRuntime.IsRestricted)
				return null;

            string data = ConnectionSource.Client.GetHistoryData(connectionId, connectionHistoryIndex);

			if (String.IsNullOrEmpty(data))
				return null;

            return SecurityProviderRegistry.CurrentSecurityProvider.DecryptDataSourceValue((ConnectionContext2)Parent, connectionId, data);
        }

        /// <summary>
        /// Returns the client's GetHistoryDeleted result, or null when restricted.
        /// </summary>
        public override ConnectionHistoryEntity[] GetAllConnectionHistory()
        {
			if (AppRuntime.IsRestricted)
				return null;

            return ConnectionSource.Client.GetHistoryDeleted();
        }

        /// <summary>
        /// Returns an empty array when restricted so callers can enumerate it directly. Otherwise
        /// every field of the LogFilter is copied into a LogFilterEntity for the client.
        /// </summary>
        public override ConnectionLogEntity[] GetConnectionLogs(LogFilter saveFilter)
        {
			if (AppRuntime.IsRestricted)
				return new ConnectionLogEntity[0];

            LogFilterEntity logFilter = new LogFilterEntity();

            logFilter.ConnectionId = saveFilter.ConnectionID;
            logFilter.StartDate = saveFilter.StartDate;
            logFilter.EndDate = saveFilter.EndDate;
            logFilter.StartDateUTC = saveFilter.StartDateUTC;
            logFilter.EndDateUTC = saveFilter.EndDateUTC;
            logFilter.LoggedUserName = saveFilter.LoggedUserName;
            logFilter.MachineName = saveFilter.MachineName;
            logFilter.ConnectionName = saveFilter.ConnectionName;
            logFilter.UserName = saveFilter.UserName;
            logFilter.GroupName = saveFilter.GroupName;
            logFilter.Message = saveFilter.Message;
            logFilter.Comment = saveFilter.Comment;
            logFilter.Prompt = saveFilter.Prompt;

            LogEntriesEntity result = ConnectionSource.Client.GetLogEntries(logFilter);
            // A null result or empty Data leaves this table empty, and the empty table is still
            // passed to the converter. DataTable.ReadXml on a table without a schema needs the XML
            // to carry its own inline schema, or it throws.
            DataTable dt = new DataTable();

            if (result != null && !string.IsNullOrEmpty(result.Data))
                dt.ReadXml(new System.IO.StringReader(result.Data));

            return EntityConverter.ConvertResultToConnectionLogEntity(dt);
        }

        public override string[] GetConnectionLogValues()
        {
            return ConnectionSource.Client.GetMachineNames();
        }

        /// <summary>
        /// Restricted callers get an empty array; otherwise the client's open-connection info for
        /// this connection id is converted to log entities.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogsByConnection(Guid connectionID)
        {
			if (AppRuntime.IsRestricted)
				return new ConnectionLogEntity[0];

            return EntityConverter.ConvertResultToConnectionLogEntity(ConnectionSource.Client.GetOpenedConnectionInfo(connectionID));
        }

        /// <summary>
        /// Unlike the by-connection overload, this performs no restriction check.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogs()
        {
            return EntityConverter.ConvertResultToConnectionLogEntity(ConnectionSource.Client.GetOpenedConnections());
        }

        public override string[] GetLogMessageValues()
        {
            return ConnectionSource.Client.GetUserNames();
        }

        /// <summary>
        /// info must be an ExtendedLogEntry, or the cast throws InvalidCastException. A missing end
        /// time becomes the local DateTime.Now. new Guid(info.ResultID) throws if ResultID is null
        /// or not a GUID string.
        /// </summary>
        public override void UpdateConnectionLog(AuditAction info)
        {
            if (AppRuntime.IsRestricted || info == null)
                return;

            DateTime? closeTime = ((ExtendedLogEntry)info).EndDateTime;
            if (closeTime == null)
                closeTime = DateTime.Now;

            BaseResultEntity result = ConnectionSource.Client.UpdateLogEntry4(new Guid(info.ResultID), closeTime.Value, info.ClosePrompt);
        }

        /// <summary>
        /// Gated on CanWriteConnectionLogs rather than AppRuntime.IsRestricted;
        /// ConnectionHelper.Convert builds the entry sent to UpdateLogEntry3.
        /// </summary>
        public override void UpdateConnectionLogStatus(ConnectionLogEntity entityToLog)
        {
            if (!CanWriteConnectionLogs || entityToLog == null)
                return;

            LogEntryEntity logEntry = ConnectionHelper.Convert(entityToLog);

            BaseResultEntity result = ConnectionSource.Client.UpdateLogEntry3(logEntry);
        }

        /// <summary>
        /// Checks CanWriteConnectionLogs before building the entry, so no connection lookups run
        /// when writing is off; SaveLogEntry checks it again.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionLogRequest loggerInfo)
        {
            if (AppRuntime.IsRestricted || loggerInfo == null || !CanWriteConnectionLogs)
                return;

            Connection connection = loggerInfo.Connection;
            // A security group that is not a string becomes null through the `as` cast.
            string securityGroup = ConnectionInfo.GetSecurityGroup(connection) as string;

            LogEntryEntity logEntry = new LogEntryEntity();
            // Each entry gets a fresh Guid, so repeated calls never reuse an id.
            logEntry.ID = Guid.NewGuid();
            logEntry.UserName = CurrentUser2.UserName2;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = loggerInfo.Message;
            // Entries from this overload are always typed Unexpected; the other overloads differ
            // mainly in this value and a few optional fields.
            logEntry.MessageType = ConnectionLogMessage.Unexpected;
            logEntry.ConnectionName = ConnectionInfo.GetConnectionNameFullPath(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.Comment = loggerInfo.Comment;
            logEntry.StartDateTime = loggerInfo.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = ConnectionInfo.GetGroupNameFullPath(connection);
            logEntry.Prompt = null;
            logEntry.SecurityGroup = securityGroup;
            logEntry.SupportClose = null;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;

            SaveLogEntry(logEntry);
        }

        /// <summary>
        /// Builds the same entry as the ConnectionLogRequest overload except that the type is
        /// Connect and CanWriteConnectionLogs is left to SaveLogEntry.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEndEvent loggerInfo)
        {
            if (AppRuntime.IsRestricted || loggerInfo == null)
                return;

            Connection connection = loggerInfo.Connection;
            string securityGroup = ConnectionInfo.GetSecurityGroup(connection) as string;

            LogEntryEntity logEntry = new LogEntryEntity();
            logEntry.ID = Guid.NewGuid();
            logEntry.UserName = CurrentUser2.UserName2;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = loggerInfo.Message;
            logEntry.MessageType = ConnectionLogMessage.Connect;
            logEntry.ConnectionName = ConnectionInfo.GetConnectionNameFullPath(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.Comment = loggerInfo.Comment;
            logEntry.StartDateTime = loggerInfo.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = ConnectionInfo.GetGroupNameFullPath(connection);
            logEntry.Prompt = null;
            logEntry.SecurityGroup = securityGroup;
            logEntry.SupportClose = null;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;

            SaveLogEntry(logEntry);
        }

        /// <summary>
        /// Has no connection to describe, so the connection name, type, group, host and security
        /// group are empty strings and ConnectionID is Guid.Empty; the message type comes from the
        /// request.
        /// </summary>
        protected override void WriteLog(ConnectionLogEntry loggerInfo)
        {
            if (AppRuntime.IsRestricted || loggerInfo == null)
                return;

            LogEntryEntity logEntry = new LogEntryEntity();
            logEntry.ID = Guid.NewGuid();
            logEntry.UserName = CurrentUser2.UserName2;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = loggerInfo.Message;
            logEntry.MessageType = loggerInfo.LogMessage;
            logEntry.ConnectionName = string.Empty;
            logEntry.ConnectionTypeName = string.Empty;
            logEntry.ConnectionID = Guid.Empty;
            logEntry.Comment = loggerInfo.Comment;
            logEntry.StartDateTime = loggerInfo.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = string.Empty;
            logEntry.Prompt = null;
            logEntry.SecurityGroup = string.Empty;
            logEntry.SupportClose = null;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = string.Empty;
            logEntry.IsEmbedded = null;

            SaveLogEntry(logEntry);
        }

        /// <summary>
        /// Typed Duplicate, and SupportClose is false here instead of null.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionDetailLogRequest loggerInfo)
        {
            if (AppRuntime.IsRestricted || loggerInfo == null)
                return;

            Connection connection = loggerInfo.Connection;
            string securityGroup = ConnectionInfo.GetSecurityGroup(connection) as string;

            LogEntryEntity logEntry = new LogEntryEntity();
            logEntry.ID = Guid.NewGuid();
            logEntry.UserName = CurrentUser2.UserName2;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = loggerInfo.Message;
            logEntry.MessageType = ConnectionLogMessage.Duplicate;
            logEntry.ConnectionName = ConnectionInfo.GetConnectionNameFullPath(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.Comment = loggerInfo.Comment;
            logEntry.StartDateTime = loggerInfo.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = ConnectionInfo.GetGroupNameFullPath(connection);
            logEntry.Prompt = null;
            logEntry.SecurityGroup = securityGroup;
            logEntry.SupportClose = false;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;

            SaveLogEntry(logEntry);
        }

        /// <summary>
        /// loggerInfo is dereferenced without a null check, so it must be non-null. This is the
        /// only overload that takes the message type from the caller and copies EndDateTime from
        /// the request.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEntry loggerInfo, ConnectionLogMessage messageType)
        {
            if (AppRuntime.IsRestricted)
                return;

            Connection connection = loggerInfo.Connection;
            string securityGroup = ConnectionInfo.GetSecurityGroup(connection) as string;

            LogEntryEntity logEntry = new LogEntryEntity();
            logEntry.ID = Guid.NewGuid();
            logEntry.UserName = CurrentUser2.UserName2;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = loggerInfo.Message;
            logEntry.MessageType = messageType;
            logEntry.ConnectionName = ConnectionInfo.GetConnectionNameFullPath(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.Comment = loggerInfo.Comment;
            logEntry.StartDateTime = loggerInfo.StartDateTime;
            logEntry.EndDateTime = loggerInfo.EndDateTime;
            logEntry.GroupName = ConnectionInfo.GetGroupNameFullPath(connection);
            logEntry.Prompt = null;
            logEntry.SecurityGroup = securityGroup;
            logEntry.SupportClose = false;
            logEntry.CloseMode = null;
            logEntry.OpenMode = null;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = null;
            
            SaveLogEntry(logEntry);
        }

        /// <summary>
        /// Typed Prompt, and it is the only builder that fills Prompt, OpenMode and IsEmbedded from
        /// the request; Comment is not set.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionResultEntry loggerInfo)
        {
			if (AppRuntime.IsRestricted || loggerInfo == null)
				return;

            Connection connection = loggerInfo.Connection;
            string securityGroup = ConnectionInfo.GetSecurityGroup(connection) as string;

            LogEntryEntity logEntry = new LogEntryEntity();

            // A supplied ResultID becomes the entry id, so the stored entry keeps the caller's
            // known id; only when it is null is a new Guid made.
            if (loggerInfo.ResultID == null)
                logEntry.ID = Guid.NewGuid();
            else
                logEntry.ID = (Guid)loggerInfo.ResultID;

            logEntry.UserName = CurrentUser2.UserName2;
            logEntry.MachineName = Environment.MachineName;
            logEntry.Message = loggerInfo.Message;
            logEntry.MessageType = ConnectionLogMessage.Prompt;
            logEntry.ConnectionName = ConnectionInfo.GetConnectionNameFullPath(connection);
            logEntry.ConnectionTypeName = connection.ConnectionTypeName;
            logEntry.ConnectionID = connection.ID;
            logEntry.StartDateTime = loggerInfo.StartDateTime;
            logEntry.EndDateTime = null;
            logEntry.GroupName = ConnectionInfo.GetGroupNameFullPath(connection);
            logEntry.Prompt = loggerInfo.Prompt;
            logEntry.SecurityGroup = securityGroup;
            logEntry.SupportClose = loggerInfo.SupportClose;
            logEntry.CloseMode = null;
            // The open mode enum is stored as its integer value.
            logEntry.OpenMode = (int)loggerInfo.OpenConnectionMode;
            logEntry.HostName = connection.Host;
            logEntry.IsEmbedded = loggerInfo.IsEmbedded;

            SaveLogEntry(logEntry);
        }

        /// <summary>
        /// Every entry builder ends here, so turning DataSourceAllowConnectionLogs off suppresses
        /// all new entries in one place.
        /// </summary>
        private void SaveLogEntry(LogEntryEntity entryToSave)
        {
            if (!CanWriteConnectionLogs)
                return;

            BaseResultEntity result = ConnectionSource.Client.AddLogEntry(entryToSave);
        }

        #region Private functions

        /// <summary>
        /// Passes the nullable criteria to the client's DeleteHistory unchanged; the public
        /// PurgeHistory overloads choose which ones to supply.
        /// </summary>
        private void DeleteHistory(Guid? connectionId, int? connectionHistoryIndex, DateTime? endDateTime)
        {
            if (AppRuntime.IsRestricted)
                return;

            ConnectionSource.Client.DeleteHistory(connectionId, connectionHistoryIndex, endDateTime);
        }

        /// <summary>
        /// Backs PurgeLogs alone and removes by date through the client's TruncateHistory; like the
        /// other overload it does nothing when restricted.
        /// </summary>
        private void DeleteHistory(DateTime endDateTime)
        {
            if (AppRuntime.IsRestricted)
                return;

            ConnectionSource.Client.TruncateHistory(endDateTime);
        }

        #endregion
    }
}
