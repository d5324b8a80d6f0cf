/*
 * Keeps per-connection state records in a SQL database reached through the SqlDataSource2 that is
 * this policy's Parent, with every SQL text and parameter name taken from StringTable and the
 * table prefix formatted in as placeholder 0. Each public entry point first checks LoggingEnabled,
 * then the AllowConnectionStates setting, then ConnectionEventLog.IsRestricted, and returns false
 * or null when any of them blocks. Add and last-use writes record the current user session ids,
 * repository id, machine name and a UTC time. Readers get a connection, run a reader and map
 * columns by position into ConnectionStateInformation or its detail form. The Connected,
 * Disconnected and None transitions all go through the private SetConnectionState.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web.Services;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.Utils;
using MySql.Data.MySqlClient;
using Daldevel.RemoteDesktopManager;
using Daldevel.Protocols;

namespace App
{
    /// <summary>
    /// Implementation of <see cref="ConnectionStatePolicyBase"/> that uses SQL database
    /// </summary>
    public class SqlConnectionStateStore: ConnectionStatePolicyBase
    {
        #region constructor
        public SqlConnectionStateStore()
            : base()
        {

        }
        #endregion

        /// <summary>
        /// Typed view of Parent. The as-cast gives null when Parent is not a SqlDataSource2, and
        /// SetConnectionState checks for that before building parameters.
        /// </summary>
        private SqlDataSource2 SQL
        {
            get { return this.Parent as  SqlDataSource2;  }
        }

        #region Public Methods

        public override bool ResetConnectionState(Guid sessionId)
        {
            // Resetting returns the record to ConnectionStateType.None through the shared update
            // path. It therefore passes the same gates and returns true only when the command
            // changed at least one row.
            return SetConnectionState(sessionId, ConnectionStateType.None);
        }

        public override bool AddConnectionState(Connection connection, string state, Nullable<DateTime> expirationDate)
        {
            // The gates run in a fixed order and return false before any database work, so nothing
            // is written while logging is off, states are not allowed or the event log is
            // restricted.
            if (!this.LoggingEnabled)
                return false;

            // ReSharper disable once IntroduceOptionalParameters.Local
            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return false;
            }

            if (ConnectionEventLog.IsRestricted)
                return false;

            // An empty ID cannot identify a record, so it is refused before any query runs.
            if (connection.ID == Guid.Empty)
                return false;

            // A second add for a connection that ConnectionStateExists already finds returns false
            // instead of running the command again.
            if (this.ConnectionStateExists(connection.ID))
            {
                return false;
            }
            

            // The record gets its own new Guid, separate from connection.ID, starts in state None,
            // and carries the caller's state text and optional expiration. The time value comes
            // from DateTime.UtcNow on this machine, not from the database clock.
            var p = new IDbDataParameter[]{
                SQL.CreateParameter(StringTable.DecodeString(34640), Guid.NewGuid()),
                SQL.CreateParameter(StringTable.DecodeString(106013), connection.ID),
                SQL.CreateParameter(StringTable.DecodeString(35679), ExtensionHelper.RepositoryId),
                SQL.CreateParameter(StringTable.DecodeString(36655), UserSession.UserInfoID),
                SQL.CreateParameter(StringTable.DecodeString(61409), ConnectionStateType.None),
                SQL.CreateParameter(StringTable.DecodeString(107861), state),
                SQL.CreateParameter(StringTable.DecodeString(873604), expirationDate),
                SQL.CreateParameter(StringTable.DecodeString(107592), Environment.MachineName),
                SQL.CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow),
                SQL.CreateParameter(StringTable.DecodeString(871758), UserSession.CurrentUserId),
                SQL.CreateParameter(StringTable.DecodeString(871793), UserSession.CurrentUserInfoId)
            };

            int affectedRows = SQL.ExecuteCommand(String.Format(StringTable.DecodeString(873635), SQL.SQLTablePrefix), p);

            // True is returned once ExecuteCommand returns, whatever row count it reports.
            // Exceptions from the command are not caught here and reach the caller.
            return true;
            
        }

        /// <summary>
        /// Get the list of opened connections
        /// </summary>
        /// <returns> return a list of <see cref="ConnectionStateInformation"/>, or null if connection states are not available</returns>
        public override ConnectionStateInformation[] GetConnectionStateList()
        {
            // When a gate blocks, the result is null. This is different from the empty array
            // returned when the query finds no rows or fails.
            if (!this.LoggingEnabled)
                return null;

            // ReSharper disable once IntroduceOptionalParameters.Local
            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return null;
            }

            if (ConnectionEventLog.IsRestricted)
                return null;

            List<ConnectionStateInformation> list = new List<ConnectionStateInformation>();

            // The only bound value is the current repository id.
            var parameters = new IDbDataParameter[] { SQL.CreateParameter(StringTable.DecodeString(35679), ExtensionHelper.RepositoryId) };

            try
            {
                // The connection is created with null and false, passed back to OpenConnection
                // before the reader runs, and disposed when the outer using block ends.
                using (var conn = SQL.OpenConnection(null, false))
                {
                    SQL.OpenConnection(conn);
                    // Three values are formatted into the query text as placeholders 0, 1 and 2:
                    // the table prefix, the provider's UTC-date expression, and a fragment that
                    // FormatMessage builds from a second string, -30 and that same expression.
                    using (var reader = SQL.ExecuteReader3(String.Format(StringTable.DecodeString(874043), SQL.SQLTablePrefix, SQL.SQLGetUtcDate, SQL.FormatMessage(StringTable.DecodeString(874459), -30, SQL.SQLGetUtcDate)), conn, parameters))
                    {
                        while (reader.Read())
                        {
                            // Columns are read by ordinal 0 to 4, so the query must select them in
                            // exactly this order.
                            var state = new ConnectionStateInformation
                            {
                                ConnectionID = DataReaderUtils.ReadGuid(reader, 0),
                                UserID = DataReaderUtils.ReadGuid(reader, 1),
                                State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 2),
                                ExpirationDate = DataReaderUtils.ReadNullableDateTime(reader, 3),
                                MachineName = DataReaderUtils.ReadString(reader, 4)
                            };

                            list.Add(state);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Rows read before the failure stay in the
                // list, so the caller may get a partial array rather than an error.
                ErrorLogger.LogError(e);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Get the detail of a connection
        /// </summary>
        /// <param name="sessionId">The guid of the session</param>
        /// <param name="firstTimeCall">Tells if it's the first time the function is called</param>
        /// <returns>The <see cref="ConnectionStateInformationDetail"/> of the session, or null if the sessionId is faulty</returns>
        public override ConnectionStateInformationDetail GetConnectionState(string sessionId, bool firstTimeCall = true)
        {
            if (!this.LoggingEnabled)
                return null;

            // ReSharper disable once IntroduceOptionalParameters.Local
            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return null;
            }

            if (ConnectionEventLog.IsRestricted)
                return null;

            // sessionId arrives as a string and is bound as-is. Null or empty returns null without
            // touching the database.
            if (string.IsNullOrEmpty(sessionId))
                return null;

            string sql = StringTable.DecodeString(874466);
            // Besides the id, the query binds the None state and the current UTC time from this
            // machine.
            var parameters = new IDbDataParameter[]{
                SQL.CreateParameter(StringTable.DecodeString(106013), sessionId),
                SQL.CreateParameter(StringTable.DecodeString(61409), ConnectionStateType.None),
                SQL.CreateParameter(StringTable.DecodeString(875082), DateTime.UtcNow)
            };

            // Two placeholders are replaced with the data source's fallback and default scripts
            // for argument 1 before String.Format adds the table prefix. The order matters because
            // the prefix is applied to the already-expanded text.
            sql = sql.Replace(StringTable.DecodeString(875113), SQL.GetFallbackScript(1)).Replace(StringTable.DecodeString(875132), SQL.GetDefaultScript(1));

            try
            {
                using (var conn = SQL.OpenConnection(null, false))
                {
                    SQL.OpenConnection(conn);
                    using (var reader = SQL.ExecuteReader3(String.Format(sql, SQL.SQLTablePrefix), conn, parameters))
                    {
                        // Only the first row is used. When the query returns nothing, control
                        // falls through to return null.
                        if (reader.Read())
                        {
                            try
                            {
                                // Ten columns are mapped by ordinal 0 to 9. An extra or reordered
                                // column in the query would shift every later field.
                                var item = new ConnectionStateInformationDetail
                                {
                                    ConnectionID = DataReaderUtils.ReadGuid(reader, 0),
                                    RepositoryID = DataReaderUtils.ReadGuid(reader, 1),
                                    UserID = DataReaderUtils.ReadGuid(reader, 2),
                                    State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 3),
                                    Comment = DataReaderUtils.ReadString(reader, 4),
                                    ExpirationDate = DataReaderUtils.ReadNullableDateTime(reader, 5),
                                    MachineName = DataReaderUtils.ReadString(reader, 6),
                                    CreationDate = DataReaderUtils.ReadDateTime(reader, 7),
                                    CreationUsername = DataReaderUtils.ReadString(reader, 8),
                                    CreationLoggedUserName = DataReaderUtils.ReadString(reader, 9)
                                };

                                return item;
                            }
                            catch (Exception e)
                            {
                                // A mapping failure is logged and caught inside the outer try, so
                                // it ends in null without a retry.
                                ErrorLogger.LogError(e);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures while opening the connection or running the query arrive here, not
                // mapping failures.
                ErrorLogger.LogWarning(e);

                // This gives at most two attempts. If the first call fails, it logs and calls
                // itself with firstTimeCall false. If that call also fails, it logs the warning
                // and returns null instead of recursing again.
                if (firstTimeCall)
                {
                    ErrorLogger.LogWarning(StringTable.DecodeString(875155));
                    
                    return GetConnectionState(sessionId, false);
                }
            }

            return null;
        }

        /// <summary>
        /// Get the detail of a connection
        /// </summary>
        /// <param name="sessionId">The guid of the session</param>
        /// <returns>The <see cref="ConnectionStateInformationDetail"/> of the session, or null if the sessionId is faulty</returns>
        public override ConnectionStateInformationDetail GetConcurrentConnectionState(string sessionId)
        {
            // Same gates and empty-id check as GetConnectionState, with null for each blocked
            // case.
            if (!this.LoggingEnabled)
                return null;

            // ReSharper disable once IntroduceOptionalParameters.Local
            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return null;
            }

            if (ConnectionEventLog.IsRestricted)
                return null;

            if (string.IsNullOrEmpty(sessionId))
                return null;

            string sql = StringTable.DecodeString(875248);

            // Unlike GetConnectionState, the state parameter bound here is Connected.
            var parameters = new IDbDataParameter[]{
                SQL.CreateParameter(StringTable.DecodeString(106013), sessionId),
                SQL.CreateParameter(StringTable.DecodeString(61409), ConnectionStateType.Connected),
                SQL.CreateParameter(StringTable.DecodeString(875082), DateTime.UtcNow)
            };

            sql = sql.Replace(StringTable.DecodeString(875113), SQL.GetFallbackScript(1)).Replace(StringTable.DecodeString(875132), SQL.GetDefaultScript(1));

            // There is no surrounding try block here, so connection or query exceptions go to the
            // caller and there is no retry.
            using (var conn = SQL.OpenConnection(null, false))
            {
                SQL.OpenConnection(conn);
                using (var reader = SQL.ExecuteReader3(String.Format(sql, SQL.SQLTablePrefix), conn, parameters))
                {
                    if (reader.Read())
                    {
                        try
                        {
                            // Eight columns are read by ordinal 0 to 7, with no comment or
                            // expiration column, so this mapping differs from GetConnectionState.
                            var item = new ConnectionStateInformationDetail
                            {
                                ConnectionID = DataReaderUtils.ReadGuid(reader, 0),
                                RepositoryID = DataReaderUtils.ReadGuid(reader, 1),
                                UserID = DataReaderUtils.ReadGuid(reader, 2),
                                State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 3),
                                MachineName = DataReaderUtils.ReadString(reader, 4),
                                CreationDate = DataReaderUtils.ReadDateTime(reader, 5),
                                CreationUsername = DataReaderUtils.ReadString(reader, 6),
                                CreationLoggedUserName = DataReaderUtils.ReadString(reader, 7)
                            };

                            return item;
                        }
                        catch (Exception e)
                        {
                            // A mapping error is logged and swallowed, and the method returns
                            // null.
                            ErrorLogger.LogError(e);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Update the last access date on a connection
        /// </summary>
        /// <param name="connection">the new connection</param>
        /// <returns>True if success</returns>
        public override bool UpdateConnectionLastUseDate(Connection connection)
        {
            // Same gate order as the other writers. Each blocked case returns false.
            if (!this.LoggingEnabled)
                return false; 

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return false;
            }

            if (ConnectionEventLog.IsRestricted)
                return false;

            if (connection.ID == Guid.Empty)
                return false;

            // Only a VirtualGroup whose GroupDetails.IsVirtual is true is skipped. Any other
            // connection type, or a VirtualGroup with IsVirtual false, goes on to the write.
            if (connection.ConnectionType == ConnectionType.VirtualGroup)
            {
                if (connection.GroupDetails.IsVirtual)
                {
                    return false;
                }
            }
            // The expiration is 20 minutes after the current UTC time. A call at 14:05 UTC stores
            // 14:25 UTC.
            var expirationDate = DateTime.UtcNow.AddMinutes(20);

            // These are the same parameter keys as AddConnectionState, except there is no state
            // text and the state bound is Connected.
            var p = new IDbDataParameter[]{
                SQL.CreateParameter(StringTable.DecodeString(34640), Guid.NewGuid()),
                SQL.CreateParameter(StringTable.DecodeString(106013), connection.ID),
                SQL.CreateParameter(StringTable.DecodeString(35679), ExtensionHelper.RepositoryId),
                SQL.CreateParameter(StringTable.DecodeString(36655), UserSession.UserInfoID),
                SQL.CreateParameter(StringTable.DecodeString(61409), ConnectionStateType.Connected),
                SQL.CreateParameter(StringTable.DecodeString(873604), expirationDate),
                SQL.CreateParameter(StringTable.DecodeString(107592), Environment.MachineName),
                SQL.CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow),
                SQL.CreateParameter(StringTable.DecodeString(871758), UserSession.CurrentUserId),
                SQL.CreateParameter(StringTable.DecodeString(871793), UserSession.CurrentUserInfoId)
            };

            try
            {
                int affectedRows = SQL.ExecuteCommand(String.Format(StringTable.DecodeString(875712), SQL.SQLTablePrefix), p);
            }
            catch (SqlException s)
            {
                //We manage the case of a missing connection. 
                if (ExceptionHelper.MatchesSqlErrorNumber(s, new int[] { 547 }))
                {
                    // A SqlException matching error number 547 is treated as success and returns
                    // true.
                    return true;
                }
                // Any other SqlException is rethrown, and non-SQL exceptions are not caught at
                // all.
                throw;
            }

            return true;
        }

        /// <summary>
        /// Close a connection state
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns>true if the connectionstate could be closed</returns>
        public override bool CloseConnectionState(Guid sessionId)
        {
            if (!this.LoggingEnabled)
                return false;

            // ReSharper disable once IntroduceOptionalParameters.Local
            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return false;
            }

            if (ConnectionEventLog.IsRestricted)
                return false;

            // An empty session Guid returns false without a database call.
            if (sessionId == Guid.Empty)
                return false;

            // Closing binds Disconnected along with the current user info id and machine name. The
            // Set helpers bind only the id and the state.
            var p = new IDbDataParameter[]{
                SQL.CreateParameter(StringTable.DecodeString(106013), sessionId),
                SQL.CreateParameter(StringTable.DecodeString(61409), ConnectionStateType.Disconnected),
                SQL.CreateParameter(StringTable.DecodeString(36655), UserSession.UserInfoID),
                SQL.CreateParameter(StringTable.DecodeString(107592), Environment.MachineName)
            };

            int affectedRows = SQL.ExecuteCommand(String.Format(StringTable.DecodeString(876098), SQL.SQLTablePrefix), p);

            // True is returned once the command completes, even if it changed no rows.
            // SetConnectionStateDisconnected differs because it reports whether a row changed.
            return true;
        }

        /// <summary>
        /// Set a connection state to disconnected
        /// </summary>
        /// <param name="sessionId">The guid of the session</param>
        /// <returns>true if the state was set</returns>
        public override bool SetConnectionStateDisconnected(Guid sessionId)
        {
            // Goes through SetConnectionState, so the result is true only when at least one row
            // was updated.
            return SetConnectionState(sessionId, ConnectionStateType.Disconnected);
        }

        /// <summary>
        /// Set a connection state to connected
        /// </summary>
        /// <param name="sessionId">The guid of the session</param>
        /// <returns>true if the state was set</returns>
        public override bool SetConnectionStateConnected(Guid sessionId)
        {
            // Same shared path as the other transitions. It returns false when the gates block,
            // the id is empty, there is no data source, or no row matches.
            return SetConnectionState(sessionId, ConnectionStateType.Connected);
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Protected virtual, so a subclass can replace the lookup that AddConnectionState relies
        /// on. The None state is bound alongside the id.
        /// </summary>
        protected virtual bool ConnectionStateExists(Guid sessionId)
        {
            if (!this.LoggingEnabled)
                return false;

            // ReSharper disable once IntroduceOptionalParameters.Local
            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return false;
            }

            if (ConnectionEventLog.IsRestricted)
                return false;

            var p = new IDbDataParameter[]{
                SQL.CreateParameter(StringTable.DecodeString(106013), sessionId),
                SQL.CreateParameter(StringTable.DecodeString(61409), ConnectionStateType.None)
            };

            // The only test is whether the scalar result is non-null.
            return SQL.ExecuteScalar<object>(String.Format(StringTable.DecodeString(876306), SQL.SQLTablePrefix), p) != null;
        }

        private bool SetConnectionState(Guid sessionId, ConnectionStateType state)
        {
            if (!this.LoggingEnabled)
                return false;

            // ReSharper disable once IntroduceOptionalParameters.Local
            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
            {
                return false;
            }

            if (ConnectionEventLog.IsRestricted)
                return false;

            if (sessionId == Guid.Empty)
                return false;

            // This null check covers the case where Parent is not a SqlDataSource2. It returns
            // false instead of failing on the calls below.
            if (SQL == null)
                return false;

            var p = new IDbDataParameter[]{
                SQL.CreateParameter(StringTable.DecodeString(106013), sessionId),
                SQL.CreateParameter(StringTable.DecodeString(61409), state),
            };

            // The result is true when the update reports one or more affected rows. A session with
            // no matching record gives zero, so the result is false.
            return SQL.ExecuteCommand(String.Format(StringTable.DecodeString(876446), SQL.SQLTablePrefix), p) > 0;
        }
        #endregion
    }
}
