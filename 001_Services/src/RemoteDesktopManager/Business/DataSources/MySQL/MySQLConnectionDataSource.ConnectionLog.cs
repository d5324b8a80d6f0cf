/*
 * Stores connection-history rows in a MySQL ConnectionLog table and reads server messages from a
 * LogMessage table, using the MySQLConnectionDataSource reached through Parent for every
 * parameter, command and connection. The write paths (WriteLog and the LogConnectionMessage
 * overloads) each fill one complete parameter set for the shared insert statement
 * sInsertConnectionLogMessageText. UpdateConnectionLog and UpdateConnectionLogStatus change
 * existing rows by ResultID or ID. The read paths turn filter fields into parameterized WHERE
 * fragments and convert the returned DataTable into entities. The public Purge methods all pass
 * into two private ConnectionLogClear overloads, which run their statements inside one transaction
 * on a dedicated connection, and every database member except GetLogMessages first returns early
 * or yields an empty result when AppRuntime.IsRestricted is set.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace App
{
    /// <summary>
    /// Adds MySQL-specific SQL to the flow inherited from SqlConnectionLogProvider, mostly using
    /// ?Name placeholders. The class keeps no fields of its own, so it works only once Parent
    /// refers to a MySQLConnectionDataSource.
    /// </summary>
    public sealed class MySqlLogDataSource : SqlConnectionLogProvider
    {
        /// <summary>
        /// This flag and the three after it are constant true, so callers treat this backend as
        /// supporting filtered queries, streaming, in-place updates and the server log that
        /// GetLogMessages reads.
        /// </summary>
        public override bool SupportsFiltering
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsStreaming
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUpdates
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsServerLog
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Because this is an as-cast, it yields null when Parent is missing or of another type. No
        /// data member checks for that before dereferencing it.
        /// </summary>
        protected MySQLConnectionDataSource ParentDataSource
        {
            get
            {
                return this.Parent as MySQLConnectionDataSource;
            }
        }

        public override void PurgeLogs(DateTime pTime)
        {
            // Purging by time goes to the one-argument ConnectionLogClear, which detaches old rows
            // from their connection instead of deleting them by message type.
            this.ConnectionLogClear(new DateTime?(pTime));
        }

        public override void PurgeHistory()
        {
            // With connection, type and time all null, ConnectionLogClear deletes every row whose
            // Message_Type is 1 or 7, whatever its connection or age.
            this.ConnectionLogClear(default(Guid?), default(int?), default(DateTime?));
        }

        public override void PurgeHistory(Guid pConnectionID)
        {
            // This produces DELETE FROM ConnectionLog WHERE ConnectionLog.Connection_ID =
            // ?Connection_ID, which removes every message type for that one connection.
            this.ConnectionLogClear(pConnectionID, default(int?), default(DateTime?));
        }

        public override void PurgeHistory(DateTime pStartTime)
        {
            // With no connection or type, the time path deletes rows of type 1 or 7 that ended
            // before pStartTime. It first removes connection-less type-7 rows older than the same
            // cutoff.
            this.ConnectionLogClear(default(Guid?), default(int?), pStartTime);
        }

        public override void PurgeHistory(Guid pConnectionID, int pMessageType)
        {
            // The two clauses are combined as Connection_ID = ?Connection_ID AND Message_Type =
            // ?Message_Type, so only that message type for that connection is removed.
            this.ConnectionLogClear(pConnectionID, pMessageType, default(DateTime?));
        }

        /// <summary>
        /// Returns the stored session text for one message of one connection, decrypted. It returns
        /// null when restricted, when nothing is stored, or on any failure inside the try.
        /// </summary>
        public override string GetHistoryData(Guid pConnectionID, int pMessageID)
        {
            if (AppRuntime.IsRestricted)
            {
                return null;
            }

            // These names must match what usp_ConnectionLog_GetSession expects. They are built
            // before the try, so a failure in CreateParameter is not turned into null.
            List<IDbDataParameter> @params = new List<IDbDataParameter>();
            @params.Add(this.ParentDataSource.CreateParameter("_MessageID", pMessageID));
            @params.Add(this.ParentDataSource.CreateParameter("_ConnectionID", pConnectionID));

            try
            {
                var session = this.ParentDataSource.ExecuteScalar<string>("usp_ConnectionLog_GetSession", @params.ToArray());

                // An empty string and a null result are treated alike, so the decrypt step never
                // runs on missing data.
                if (String.IsNullOrEmpty(session))
                    return null;

                // Decryption is keyed by the parent, cast to ConnectionContext2, and by the
                // connection ID. A failed cast or a decrypt error is caught below and becomes
                // null.
                return SecurityProviderRegistry.CurrentSecurityProvider.DecryptText((ConnectionContext2)this.Parent, pConnectionID, session);
            }
            catch (Exception ex)
            {
                // The exception is handed to Logger.IsRetryable and then swallowed, so callers
                // cannot tell a failure from a message with no stored session.
                Logger.IsRetryable(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds one WHERE fragment and one matching parameter for each filter field that has a
        /// value, then runs SELECT * over ConnectionLog. pFilter itself must not be null, because
        /// its properties are read before the try.
        /// </summary>
        public override ConnectionLogEntity[] GetConnectionLogs(LogFilter pFilter)
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            // The two lists are kept in step: each branch adds a fragment naming a placeholder and
            // the parameter that binds it.
            var whereStatements = new List<string>();
            var @params = new List<IDbDataParameter>();

            // A nullable Guid matches only when it has a value, so Guid.Empty is still used as a
            // real filter value.
            if (pFilter.ConnectionID.HasValue)
            {
                whereStatements.Add("Connection_ID = ?Connection_ID");
                @params.Add(this.ParentDataSource.CreateParameter("Connection_ID", pFilter.ConnectionID.Value));
            }

            // StartDate and EndDate both bound Start_Date_Time, so rows are selected by when they
            // began. A session that started inside the range and ended after EndDate still
            // matches.
            if (pFilter.StartDate != null)
            {
                whereStatements.Add("Start_Date_Time >= ?Start_Date_Time");
                @params.Add(this.ParentDataSource.CreateParameter("Start_Date_Time", pFilter.StartDate.Value));
            }

            // The end bound is inclusive (<=) and is compared as given. Unlike GetLogMessages, it
            // is not stretched to the end of the day.
            if (pFilter.EndDate != null)
            {
                whereStatements.Add("Start_Date_Time <= ?End_Date_Time");
                @params.Add(this.ParentDataSource.CreateParameter("End_Date_Time", pFilter.EndDate.Value));
            }

            // The UTC bounds apply to Start_Date_Time_UTC on their own. If a filter sets local and
            // UTC bounds, every bound that is set is applied.
            if (pFilter.StartDateUTC != null)
            {
                whereStatements.Add("Start_Date_Time_UTC >= ?Start_Date_Time_UTC");
                @params.Add(this.ParentDataSource.CreateParameter("Start_Date_Time_UTC", pFilter.StartDateUTC.Value));
            }

            if (pFilter.EndDateUTC != null)
            {
                whereStatements.Add("Start_Date_Time_UTC <= ?End_Date_Time_UTC");
                @params.Add(this.ParentDataSource.CreateParameter("End_Date_Time_UTC", pFilter.EndDateUTC.Value));
            }

            // These text fields are exact matches. An empty string counts as not set, just like
            // null.
            if (!string.IsNullOrEmpty(pFilter.UserName))
            {
                whereStatements.Add("User_Name = ?User_Name");
                @params.Add(this.ParentDataSource.CreateParameter("User_Name", pFilter.UserName));
            }

            if (!string.IsNullOrEmpty(pFilter.MachineName))
            {
                whereStatements.Add("Machine_Name = ?Machine_Name");
                @params.Add(this.ParentDataSource.CreateParameter("Machine_Name", pFilter.MachineName));
            }

            if (!string.IsNullOrEmpty(pFilter.ConnectionName))
            {
                whereStatements.Add("Connection_Name = ?Connection_Name");
                @params.Add(this.ParentDataSource.CreateParameter("Connection_Name", pFilter.ConnectionName));
            }
            // Logged_User_Name is matched exactly against the value the writers store there.
            if (!string.IsNullOrEmpty(pFilter.LoggedUserName))
            {
                whereStatements.Add("Logged_User_Name = ?Logged_User_Name");
                @params.Add(this.ParentDataSource.CreateParameter("Logged_User_Name", pFilter.LoggedUserName));
            }

            // For substring fields the value first goes through WrapWithWildcards, which here also
            // swaps the MySQL column delimiter. CONCAT then puts % on both sides, so a GroupName
            // of Prod matches any group name that contains it.
            if (!string.IsNullOrEmpty(pFilter.GroupName))
            {
                whereStatements.Add("Group_Name LIKE CONCAT('%', ?Group_Name, '%')");
                @params.Add(this.ParentDataSource.CreateParameter("Group_Name", this.WrapWithWildcards(pFilter.GroupName, true, true)));
            }

            // Message, Comment, Prompt and Close_Prompt below follow the same LIKE pattern as
            // Group_Name.
            if (!string.IsNullOrEmpty(pFilter.Message))
            {
                whereStatements.Add("Message LIKE CONCAT('%', ?Message, '%')");
                @params.Add(this.ParentDataSource.CreateParameter("Message", this.WrapWithWildcards(pFilter.Message, true, true)));
            }

            if (!string.IsNullOrEmpty(pFilter.Comment))
            {
                whereStatements.Add("Comment LIKE CONCAT('%', ?Comment, '%')");
                @params.Add(this.ParentDataSource.CreateParameter("Comment", this.WrapWithWildcards(pFilter.Comment, true, true)));
            }

            if (!string.IsNullOrEmpty(pFilter.Prompt))
            {
                whereStatements.Add("Prompt LIKE CONCAT('%', ?Prompt, '%')");
                @params.Add(this.ParentDataSource.CreateParameter("Prompt", this.WrapWithWildcards(pFilter.Prompt, true, true)));
            }

            if (!string.IsNullOrEmpty(pFilter.ClosePrompt))
            {
                whereStatements.Add("Close_Prompt LIKE CONCAT('%', ?Close_Prompt, '%')");
                @params.Add(this.ParentDataSource.CreateParameter("Close_Prompt", this.WrapWithWildcards(pFilter.ClosePrompt, true, true)));
            }

            try
            {
                // When no filter field is set, an empty array is returned instead of reading the
                // whole table.
                if (whereStatements.Count == 0)
                    return new ConnectionLogEntity[0];

                // SqlDataSource2.JoinStrings combines the fragments. The fragment text is fixed,
                // and user values reach the database only through the parameters.
                string sql = string.Format("SELECT * FROM ConnectionLog WHERE {0}", SqlDataSource2.JoinStrings(whereStatements));
                return EntityConverter.ToConnectionLogEntities(this.ParentDataSource.ExecuteDataTable(sql, @params.ToArray()));
            }
            catch (Exception ex)
            {
                // Errors are logged and replaced by an empty array, so an empty result can mean
                // either no matches or a failure.
                Logger.LogException(ex);
                return new ConnectionLogEntity[0];
            }
        }

        /// <summary>
        /// Returns at most 15 rows of message type 4 for one connection, newest start first. Only
        /// rows starting at or after a cutoff derived from seven days ago are included.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogsByConnection(Guid pConnectionID)
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            // The cutoff is DateTime.Now.AddDays(-7) passed through DateUtils.GetStartOfDay. It is
            // computed on each call from the local clock.
            IDbDataParameter[] @params = new IDbDataParameter[]
            {
                this.ParentDataSource.CreateParameter("Message_Type", 4),
                this.ParentDataSource.CreateParameter("Connection_ID", pConnectionID),
                this.ParentDataSource.CreateParameter("Start_Date_Time", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))
            };

            try
            {
                // ORDER BY Start_Date_Time DESC with LIMIT 15 keeps the 15 latest starts, so older
                // rows in the window are dropped.
                return EntityConverter.ToConnectionLogEntities(this.ParentDataSource.ExecuteDataTable("SELECT * FROM ConnectionLog WHERE Message_Type = ?Message_Type AND Connection_ID = ?Connection_ID AND Start_Date_Time >= ?Start_Date_Time ORDER BY Start_Date_Time DESC LIMIT 15", @params));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return new ConnectionLogEntity[0];
            }
        }

        /// <summary>
        /// Summarizes recent activity across all connections: type 4 rows since the same seven-day
        /// cutoff, with a non-null Connection_ID, capped at 10 results.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogs()
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            // The same two parameters are used as in the per-connection query, except that no
            // Connection_ID is bound.
            IDbDataParameter[] @params = new IDbDataParameter[]
            {
                this.ParentDataSource.CreateParameter("Message_Type", 4),
                this.ParentDataSource.CreateParameter("Start_Date_Time", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))
            };

            try
            {
                // The inner query groups by user, machine, reference, connection, active time and
                // message, and takes the latest name, host, start, end and log times in each
                // group. The outer query regroups that result, averages Active_Time, and sorts by
                // the latest end time so the ten most recently ended entries come first.
                return EntityConverter.ToConnectionLogEntities(this.ParentDataSource.ExecuteDataTable("SELECT DISTINCT Connection_ID, AVG(Active_Time) as Active_Time, Connection_Name, Host, Last_Start_Date_Time, Last_End_Date_Time, Log_Date_Time, Log_Date_Time_UTC, Logged_User_Name, Machine_Name, Message, Reference_ID, User_Info_ID FROM (SELECT Connection_ID, Active_Time, MAX(Connection_Name) as Connection_Name, MAX(Host) as Host, MAX(Start_Date_Time) as Last_Start_Date_Time, MAX(End_Date_Time) as Last_End_Date_Time, MAX(Log_Date_Time) as Log_Date_Time, MAX(Log_Date_Time_UTC) as Log_Date_Time_UTC, Logged_User_Name, Machine_Name, Message, Reference_ID, User_Info_ID FROM ConnectionLog WHERE Message_Type = ?Message_Type AND Start_Date_Time >= ?Start_Date_Time AND Connection_ID IS NOT NULL GROUP BY Logged_User_Name, Machine_Name, Reference_ID, Connection_ID, Active_Time, Message ORDER BY Log_Date_Time DESC) as Derived GROUP BY Connection_ID, Active_Time, Connection_Name, Host, Log_Date_Time, Log_Date_Time_UTC, Logged_User_Name, Machine_Name, Message, Reference_ID, User_Info_ID ORDER BY Last_End_Date_Time DESC LIMIT 10", @params));
            }
            catch (Exception ex)
            {
                // Errors become an empty array after logging, as in the other ConnectionLog
                // readers.
                Logger.LogException(ex);
                return new ConnectionLogEntity[0];
            }
        }

        /// <summary>
        /// Reads server messages from LogMessage. A null filter returns null. There is no try
        /// block, so database errors reach the caller.
        /// </summary>
        public override LogMessageEntity[] GetLogMessages(LogServerFilter pFilter)
        {
            if (pFilter == null)
            {
                return null;
            }

            List<string> whereStatements = new List<string>();
            List<IDbDataParameter> @params = new List<IDbDataParameter>();

            if (pFilter.Category != null)
            {
                // These fragments use @name placeholders and the @lh alias, and each parameter is
                // created with an explicit MySqlDbType instead of an inferred type.
                whereStatements.Add("(@lh.category = @category)");
                IDbDataParameter param = this.ParentDataSource.CreateParameter("category", MySql.Data.MySqlClient.MySqlDbType.Int32);
                param.Value = pFilter.Category.Value;
                @params.Add(param);
            }

            // Category and MessageType are nullable ints that are compared exactly when set.
            if (pFilter.MessageType != null)
            {
                whereStatements.Add("(@lh.messageType = @messageType)");
                IDbDataParameter param = this.ParentDataSource.CreateParameter("messageType", MySql.Data.MySqlClient.MySqlDbType.Int32);
                param.Value = pFilter.MessageType.Value;
                @params.Add(param);
            }

            if (!String.IsNullOrEmpty(pFilter.UserName))
            {
                // User name and text match as substrings. The sizes 256 and 1000 set the declared
                // VarChar length of each parameter.
                whereStatements.Add("(@lh.userName LIKE CONCAT('%', @userName, '%'))");
                IDbDataParameter param = this.ParentDataSource.CreateParameter("userName", MySql.Data.MySqlClient.MySqlDbType.VarChar, 256);
                param.Value = this.WrapWithWildcards(pFilter.UserName, true, true);
                @params.Add(param);
            }

            if (!String.IsNullOrEmpty(pFilter.Text))
            {
                whereStatements.Add("(@lh.text LIKE CONCAT('%', @text, '%'))");
                IDbDataParameter param = this.ParentDataSource.CreateParameter("text", MySql.Data.MySqlClient.MySqlDbType.VarChar, 1000);
                param.Value = this.WrapWithWildcards(pFilter.Text, true, true);
                @params.Add(param);
            }

            // There are three date cases: both ends, FromDate only, or ToDate only. With neither
            // set, no date clause is added.
            if (pFilter.FromDate != null && pFilter.ToDate != null)
            {
                whereStatements.Add("(@lh.logDateTime >= @startDate AND @lh.logDateTime <= @endDate)");
                IDbDataParameter param = this.ParentDataSource.CreateParameter("startDate", MySql.Data.MySqlClient.MySqlDbType.DateTime);
                param.Value = pFilter.FromDate.Value;
                @params.Add(param);

                param = this.ParentDataSource.CreateParameter("endDate", MySql.Data.MySqlClient.MySqlDbType.DateTime);
                // ToDate is moved to the last millisecond of its day so the whole day is included.
                // A ToDate at midnight becomes 23:59:59.999 of that same day.
                param.Value = pFilter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                @params.Add(param);
            }
            else if (pFilter.FromDate != null && pFilter.ToDate == null)
            {
                // FromDate is used as given, so a time part on it narrows the start of the range.
                whereStatements.Add("(@lh.logDateTime >= @startDate)");
                IDbDataParameter param = this.ParentDataSource.CreateParameter("startDate", MySql.Data.MySqlClient.MySqlDbType.DateTime);
                param.Value = pFilter.FromDate.Value;
                @params.Add(param);
            }
            else if (pFilter.FromDate == null && pFilter.ToDate != null)
            {
                whereStatements.Add("(@lh.logDateTime <= @endDate)");
                // Here the end-date parameter is created with a size of -1, while the both-ends
                // case passes no size.
                IDbDataParameter param = this.ParentDataSource.CreateParameter("endDate", MySql.Data.MySqlClient.MySqlDbType.DateTime, -1);
                param.Value = pFilter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                @params.Add(param);
            }

            // The column list is fixed, so ToLogMessageEntities always receives the same columns
            // whatever the filter.
            string sql = "SELECT @lh.ResultID, @lh.Category, @lh.MessageType, @lh.UserName, @lh.Text, @lh.Details, @lh.Details2, @lh.GroupName, @lh.MessageText, @lh.VaultID, @lh.ConnectionID, @lh.LogDateTime, @lh.LogDateTimeUTC, @lh.Reserved1, @lh.Reserved2, @lh.Reserved3, @lh.Reserved4, @lh.Reserved5 FROM LogMessage @lh";
            if (whereStatements.Count > 0)
            {
                // Unlike GetConnectionLogs, an empty filter is allowed here and returns every
                // LogMessage row.
                sql = string.Format("{0} WHERE {1}", sql, String.Join(" AND ", whereStatements));
            }

            // All conditions are joined with AND, so each filter field that is set narrows the
            // result further.
            return ToLogMessageEntities(this.ParentDataSource.ExecuteDataTable(sql, @params.ToArray()));
        }

        /// <summary>
        /// Writes end-of-session data onto the ConnectionLog row whose ResultID matches. Restricted
        /// mode or a null item does nothing.
        /// </summary>
        public override void UpdateConnectionLog(AuditAction item)
        {
            if (AppRuntime.IsRestricted || item == null)
            {
                return;
            }

            object dbEndTime = DBNull.Value;
            string loggedUserName = null;

            // Close connection
            if (item.CloseMode != default(LogConnectionClosedMode))
            {
                // Any CloseMode other than the default counts as a closed session, and only then
                // is the current user name recorded. Because the SET clause always includes
                // Logged_User_Name, other updates write it from a null value through
                // SqlValues.ToDbValue.
                dbEndTime = item.EndDateTime;
                loggedUserName = CurrentUser2.UserName2;
            }

            IDbDataParameter[] @params = new IDbDataParameter[8];
            @params[0] = this.ParentDataSource.CreateParameter("End_Date_Time", item.EndDateTime);
            @params[1] = this.ParentDataSource.CreateParameter("End_Date_Time_UTC", item.EndDateTimeUtc);
            @params[2] = this.ParentDataSource.CreateParameter("Closed_Date_Time", dbEndTime);
            @params[3] = this.ParentDataSource.CreateParameter("Logged_User_Name", SqlValues.ToDbValue(loggedUserName, 256));
            @params[4] = this.ParentDataSource.CreateParameter("Close_Mode", item.CloseMode);
            @params[5] = this.ParentDataSource.CreateParameter("Close_Prompt", item.ClosePrompt);
            @params[6] = this.ParentDataSource.CreateParameter("Active_Time", item.ActiveTime);
            // ResultID is converted with the Guid constructor before the try, so a value it
            // rejects throws straight to the caller without logging.
            @params[7] = this.ParentDataSource.CreateParameter("ResultID", new Guid(item.ResultID));

            try
            {
                // Only the columns in this SET list change. Start times, status, comment and
                // connection data stay as the insert wrote them.
                this.ParentDataSource.ExecuteCommand("UPDATE ConnectionLog SET End_Date_Time_UTC = ?End_Date_Time_UTC, End_Date_Time = ?End_Date_Time, Logged_User_Name = ?Logged_User_Name, Close_Mode = ?Close_Mode, Close_Prompt = ?Close_Prompt, Active_Time = ?Active_Time WHERE ResultID = ?ResultID", @params);
            }
            catch (Exception ex)
            {
                // Logging depends on item.HandleException, but the exception is rethrown in both
                // cases, so callers always see the failure.
                if (item.HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Updates the editable Status, Comment and Close_Prompt of the row with this ID.
        /// Restricted mode or a null item does nothing.
        /// </summary>
        public override void UpdateConnectionLogStatus(ConnectionLogEntity item)
        {
            if (AppRuntime.IsRestricted || item == null)
            {
                return;
            }

            IDbDataParameter[] @params = new IDbDataParameter[4];
            // Status goes through SqlValues.ToDbValue with a size of 50. Comment and Close_Prompt
            // are passed as they are.
            @params[0] = this.ParentDataSource.CreateParameter("Status", SqlValues.ToDbValue(item.Status, 50));
            @params[1] = this.ParentDataSource.CreateParameter("Comment", item.Comment);
            @params[2] = this.ParentDataSource.CreateParameter("Close_Prompt", item.ClosePrompt);
            @params[3] = this.ParentDataSource.CreateParameter("ID", item.ID);

            try
            {
                this.ParentDataSource.ExecuteCommand("UPDATE ConnectionLog SET Status = ?Status, Comment = ?Comment, Close_Prompt = ?Close_Prompt WHERE ID = ?ID", @params);
            }
            catch (Exception ex)
            {
                // Failures go to Logger.IsRetryable and are then swallowed, so this method does
                // not throw on a database error.
                Logger.IsRetryable(ex);
            }
        }

        /// <summary>
        /// Inserts a general log entry with no connection: connection, end-time, host, prompt and
        /// log-time columns are written as DBNull.
        /// </summary>
        protected override void WriteLog(ConnectionLogEntry item)
        {
            if (AppRuntime.IsRestricted || item == null)
            {
                return;
            }

            // The optional name is appended to the message as a marker. Message Saved with Name
            // Srv1 is stored as Saved#NAME=Srv1;, and an empty Name adds nothing.
            string name = !String.IsNullOrEmpty(item.Name) ? "#NAME=" + item.Name + ";" : String.Empty;
            // These names must match the placeholders in
            // MySQLConnectionDataSource.sInsertConnectionLogMessageText. Every insert in this
            // class fills the same 29 names, and Reserved1 and Reserved2 always carry the instance
            // name and the version.
            IDbDataParameter[] @params = new IDbDataParameter[] {
                this.ParentDataSource.CreateParameter("ID", Guid.NewGuid()),
                this.ParentDataSource.CreateParameter("User_Name", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                this.ParentDataSource.CreateParameter("Machine_Name", SqlValues.ToDbValue(Environment.MachineName, 256)),
                this.ParentDataSource.CreateParameter("Message", SqlValues.ToDbValue(item.Message + name, 0)),
                this.ParentDataSource.CreateParameter("Message_Type", item.LogMessage),
                this.ParentDataSource.CreateParameter("Connection_Name", DBNull.Value),
                this.ParentDataSource.CreateParameter("Connection_Type_Name", DBNull.Value),
                this.ParentDataSource.CreateParameter("Connection_ID", DBNull.Value),
                this.ParentDataSource.CreateParameter("Start_Date_Time", item.StartDateTime),
                this.ParentDataSource.CreateParameter("End_Date_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Start_Date_Time_UTC", item.StartDateTimeUtc),
                this.ParentDataSource.CreateParameter("End_Date_Time_UTC", DBNull.Value),
                this.ParentDataSource.CreateParameter("Group_Name", DBNull.Value),
                this.ParentDataSource.CreateParameter("Comment", SqlValues.ToDbValue(item.Comment, 0)),
                this.ParentDataSource.CreateParameter("Logged_User_Name", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                this.ParentDataSource.CreateParameter("Log_Date_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Host", DBNull.Value),
                this.ParentDataSource.CreateParameter("Close_Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Managed_Credential_Mode", DBNull.Value),
                this.ParentDataSource.CreateParameter("User_Info_ID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                this.ParentDataSource.CreateParameter("Close_mode", false),
                this.ParentDataSource.CreateParameter("Active_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Is_Embedded", DBNull.Value),
                this.ParentDataSource.CreateParameter("Reference_ID", DBNull.Value),
                this.ParentDataSource.CreateParameter("Reserved1", SqlValues.ToDbValue(AppEnvironment.InstanceName, 100)),
                this.ParentDataSource.CreateParameter("Reserved2", SqlValues.ToDbValue(AppEnvironment.Version, 100)),
                this.ParentDataSource.CreateParameter("Is_Template", DBNull.Value),
                this.ParentDataSource.CreateParameter("VaultID", SqlValues.ToGuidOrNull(item.RepositoryID))
            };

            try
            {
                // A fresh Guid is the row ID, so repeated calls with the same entry add separate
                // rows.
                this.ParentDataSource.ExecuteCommand(MySQLConnectionDataSource.sInsertConnectionLogMessageText, @params);
            }
            catch (Exception ex)
            {
                // As in every writer here, the error is logged only when HandleException is set
                // and is always rethrown.
                if (item.HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Logs a message of the caller's chosen type for a connection entry and copies both start
        /// and end times from pItem. The overloads that follow differ mainly in their fixed
        /// Message_Type and in which time and flag columns they fill.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEntry pItem, ConnectionLogMessage pMessageType)
        {
            // A missing Connection is treated like a null item, because every connection column
            // below reads from it.
            if (AppRuntime.IsRestricted || pItem == null || pItem.Connection == null)
            {
                return;
            }

            Daldevel.RemoteDesktopManager.Business.Connection item = pItem.Connection;

            // Get protected Host
            object host = ConnectionInfo.GetProtectedHost(item);

            // Log_Date_Time is taken from DateTime.Now at call time, separate from the entry's own
            // start time. Host receives the protected value from ConnectionInfo.GetProtectedHost,
            // while Reference_ID gets item.HostExpanded.
            IDbDataParameter[] @params = new IDbDataParameter[] {
                this.ParentDataSource.CreateParameter("ID", Guid.NewGuid()),
                this.ParentDataSource.CreateParameter("User_Name", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                this.ParentDataSource.CreateParameter("Machine_Name", SqlValues.ToDbValue(Environment.MachineName, 256)),
                this.ParentDataSource.CreateParameter("Message", SqlValues.ToDbValue(pItem.Message, 0)),
                this.ParentDataSource.CreateParameter("Message_Type", pMessageType),
                this.ParentDataSource.CreateParameter("Connection_Name", SqlValues.ToDbValue(ConnectionInfo.GetConnectionNameForLog(item), 512)),
                this.ParentDataSource.CreateParameter("Connection_Type_Name", SqlValues.ToDbValue(item.ConnectionTypeName, 512)),
                this.ParentDataSource.CreateParameter("Connection_ID", item.ID),
                this.ParentDataSource.CreateParameter("Start_Date_Time", pItem.StartDateTime),
                this.ParentDataSource.CreateParameter("End_Date_Time", pItem.EndDateTime),
                this.ParentDataSource.CreateParameter("Start_Date_Time_UTC", pItem.StartDateTimeUtc),
                this.ParentDataSource.CreateParameter("End_Date_Time_UTC", pItem.EndDateTimeUtc),
                this.ParentDataSource.CreateParameter("Group_Name", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(item), 0)),
                this.ParentDataSource.CreateParameter("Comment", SqlValues.ToDbValue(pItem.Comment, 0)),
                this.ParentDataSource.CreateParameter("Logged_User_Name", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                this.ParentDataSource.CreateParameter("Log_Date_Time", DateTime.Now),
                this.ParentDataSource.CreateParameter("Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Host", host),
                this.ParentDataSource.CreateParameter("Close_Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Managed_Credential_Mode", DBNull.Value),
                this.ParentDataSource.CreateParameter("User_Info_ID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                this.ParentDataSource.CreateParameter("Close_mode", false),
                this.ParentDataSource.CreateParameter("Active_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Is_Embedded", DBNull.Value),
                this.ParentDataSource.CreateParameter("Reference_ID", SqlValues.ToDbValue(item.HostExpanded, 256)),
                this.ParentDataSource.CreateParameter("Reserved1", SqlValues.ToDbValue(AppEnvironment.InstanceName, 100)),
                this.ParentDataSource.CreateParameter("Reserved2", SqlValues.ToDbValue(AppEnvironment.Version, 100)),
                this.ParentDataSource.CreateParameter("Is_Template", DBNull.Value),
                this.ParentDataSource.CreateParameter("VaultID", SqlValues.ToGuidOrNull(pItem.RepositoryID))
            };

            try
            {
                // The insert runs as a single command with no transaction, so each call adds at
                // most one row.
                this.ParentDataSource.ExecuteCommand(MySQLConnectionDataSource.sInsertConnectionLogMessageText, @params);
            }
            catch (Exception ex)
            {
                if (pItem.HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Records a connection start. Message_Type is always ConnectionStart whatever the request,
        /// and end times are copied from pItem as given.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionLogRequest pItem)
        {
            if (AppRuntime.IsRestricted || pItem == null || pItem.Connection == null)
            {
                return;
            }

            Daldevel.RemoteDesktopManager.Business.Connection item = pItem.Connection;

            // Get protected Host
            object host = ConnectionInfo.GetProtectedHost(item);

            // Apart from the fixed type, this parameter set matches the ConnectionEntry overload
            // field for field.
            IDbDataParameter[] @params = new IDbDataParameter[] {
                this.ParentDataSource.CreateParameter("ID", Guid.NewGuid()),
                this.ParentDataSource.CreateParameter("User_Name", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                this.ParentDataSource.CreateParameter("Machine_Name", SqlValues.ToDbValue(Environment.MachineName, 256)),
                this.ParentDataSource.CreateParameter("Message", SqlValues.ToDbValue(pItem.Message, 0)),
                this.ParentDataSource.CreateParameter("Message_Type", ConnectionLogMessage.ConnectionStart),
                this.ParentDataSource.CreateParameter("Connection_Name", SqlValues.ToDbValue(ConnectionInfo.GetConnectionNameForLog(item), 512)),
                this.ParentDataSource.CreateParameter("Connection_Type_Name", SqlValues.ToDbValue(item.ConnectionTypeName, 512)),
                this.ParentDataSource.CreateParameter("Connection_ID", item.ID),
                this.ParentDataSource.CreateParameter("Start_Date_Time", pItem.StartDateTime),
                this.ParentDataSource.CreateParameter("End_Date_Time", pItem.EndDateTime),
                this.ParentDataSource.CreateParameter("Start_Date_Time_UTC", pItem.StartDateTimeUtc),
                this.ParentDataSource.CreateParameter("End_Date_Time_UTC", pItem.EndDateTimeUtc),
                this.ParentDataSource.CreateParameter("Group_Name", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(item), 0)),
                this.ParentDataSource.CreateParameter("Comment", SqlValues.ToDbValue(pItem.Comment, 0)),
                this.ParentDataSource.CreateParameter("Logged_User_Name", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                this.ParentDataSource.CreateParameter("Log_Date_Time", DateTime.Now),
                this.ParentDataSource.CreateParameter("Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Host", host),
                this.ParentDataSource.CreateParameter("Close_Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Managed_Credential_Mode", DBNull.Value),
                this.ParentDataSource.CreateParameter("User_Info_ID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                this.ParentDataSource.CreateParameter("Close_mode", false),
                this.ParentDataSource.CreateParameter("Active_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Is_Embedded", DBNull.Value),
                this.ParentDataSource.CreateParameter("Reference_ID", SqlValues.ToDbValue(item.HostExpanded, 256)),
                this.ParentDataSource.CreateParameter("Reserved1", SqlValues.ToDbValue(AppEnvironment.InstanceName, 100)),
                this.ParentDataSource.CreateParameter("Reserved2", SqlValues.ToDbValue(AppEnvironment.Version, 100)),
                this.ParentDataSource.CreateParameter("Is_Template", DBNull.Value),
                this.ParentDataSource.CreateParameter("VaultID", SqlValues.ToGuidOrNull(pItem.RepositoryID))
            };

            try
            {
                this.ParentDataSource.ExecuteCommand(MySQLConnectionDataSource.sInsertConnectionLogMessageText, @params);
            }
            catch (Exception ex)
            {
                if (pItem.HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Writes a row with Message_Type ConnectionError and both end-time columns set to DBNull,
        /// taking only the start times from pItem.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEndEvent pItem)
        {
            if (AppRuntime.IsRestricted || pItem == null || pItem.Connection == null)
            {
                return;
            }

            Daldevel.RemoteDesktopManager.Business.Connection item = pItem.Connection;

            // Get protected Host
            object host = ConnectionInfo.GetProtectedHost(item);

            // Prompt, Close_Prompt, Active_Time and the flag columns are DBNull, and Close_mode is
            // false.
            IDbDataParameter[] @params = new IDbDataParameter[] {
                this.ParentDataSource.CreateParameter("ID", Guid.NewGuid()),
                this.ParentDataSource.CreateParameter("User_Name", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                this.ParentDataSource.CreateParameter("Machine_Name", SqlValues.ToDbValue(Environment.MachineName, 256)),
                this.ParentDataSource.CreateParameter("Message", SqlValues.ToDbValue(pItem.Message, 0)),
                this.ParentDataSource.CreateParameter("Message_Type", ConnectionLogMessage.ConnectionError),
                this.ParentDataSource.CreateParameter("Connection_Name", SqlValues.ToDbValue(ConnectionInfo.GetConnectionNameForLog(item), 512)),
                this.ParentDataSource.CreateParameter("Connection_Type_Name", SqlValues.ToDbValue(item.ConnectionTypeName, 512)),
                this.ParentDataSource.CreateParameter("Connection_ID", item.ID),
                this.ParentDataSource.CreateParameter("Start_Date_Time", pItem.StartDateTime),
                this.ParentDataSource.CreateParameter("End_Date_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Start_Date_Time_UTC", pItem.StartDateTimeUtc),
                this.ParentDataSource.CreateParameter("End_Date_Time_UTC", DBNull.Value),
                this.ParentDataSource.CreateParameter("Group_Name", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(item), 0)),
                this.ParentDataSource.CreateParameter("Comment", SqlValues.ToDbValue(pItem.Comment, 0)),
                this.ParentDataSource.CreateParameter("Logged_User_Name", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                this.ParentDataSource.CreateParameter("Log_Date_Time", DateTime.Now),
                this.ParentDataSource.CreateParameter("Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Host", host),
                this.ParentDataSource.CreateParameter("Close_Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Managed_Credential_Mode", DBNull.Value),
                this.ParentDataSource.CreateParameter("User_Info_ID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                this.ParentDataSource.CreateParameter("Close_mode", false),
                this.ParentDataSource.CreateParameter("Active_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Is_Embedded", DBNull.Value),
                this.ParentDataSource.CreateParameter("Reference_ID", SqlValues.ToDbValue(item.HostExpanded, 256)),
                this.ParentDataSource.CreateParameter("Reserved1", SqlValues.ToDbValue(AppEnvironment.InstanceName, 100)),
                this.ParentDataSource.CreateParameter("Reserved2", SqlValues.ToDbValue(AppEnvironment.Version, 100)),
                this.ParentDataSource.CreateParameter("Is_Template", DBNull.Value),
                this.ParentDataSource.CreateParameter("VaultID", SqlValues.ToGuidOrNull(pItem.RepositoryID))
            };

            try
            {
                this.ParentDataSource.ExecuteCommand(MySQLConnectionDataSource.sInsertConnectionLogMessageText, @params);
            }
            catch (Exception ex)
            {
                if (pItem.HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Records an opened connection. This is the only writer whose row ID is pItem.ResultID
        /// rather than a new Guid.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionResultEntry pItem)
        {
            if (AppRuntime.IsRestricted || pItem == null || pItem.Connection == null)
            {
                return;
            }

            Daldevel.RemoteDesktopManager.Business.Connection item = pItem.Connection;

            // Get protected Host
            object host = ConnectionInfo.GetProtectedHost(item);

            // Besides the shared columns, this set fills Prompt from pItem.Prompt, Close_mode from
            // SupportClose, Is_Embedded with OpenConnectionMode cast to int, and Is_Template from
            // pItem.IsEmbedded.
            IDbDataParameter[] @params = new IDbDataParameter[] {
                this.ParentDataSource.CreateParameter("ID", pItem.ResultID),
                this.ParentDataSource.CreateParameter("User_Name", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                this.ParentDataSource.CreateParameter("Machine_Name", SqlValues.ToDbValue(Environment.MachineName, 256)),
                this.ParentDataSource.CreateParameter("Message", SqlValues.ToDbValue(pItem.Message, 0)),
                this.ParentDataSource.CreateParameter("Message_Type", ConnectionLogMessage.OpenConnection),
                this.ParentDataSource.CreateParameter("Connection_Name", SqlValues.ToDbValue(ConnectionInfo.GetConnectionNameForLog(item), 512)),
                this.ParentDataSource.CreateParameter("Connection_Type_Name", SqlValues.ToDbValue(item.ConnectionTypeName, 512)),
                this.ParentDataSource.CreateParameter("Connection_ID", item.ID),
                this.ParentDataSource.CreateParameter("Start_Date_Time", pItem.StartDateTime),
                this.ParentDataSource.CreateParameter("End_Date_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Start_Date_Time_UTC", pItem.StartDateTimeUtc),
                this.ParentDataSource.CreateParameter("End_Date_Time_UTC", DBNull.Value),
                this.ParentDataSource.CreateParameter("Group_Name", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(item), 0)),
                this.ParentDataSource.CreateParameter("Comment", SqlValues.ToDbValue(pItem.Comment, 0)),
                this.ParentDataSource.CreateParameter("Logged_User_Name", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                this.ParentDataSource.CreateParameter("Log_Date_Time", DateTime.Now),
                this.ParentDataSource.CreateParameter("Prompt", SqlValues.ToDbValue(pItem.Prompt, 0)),
                this.ParentDataSource.CreateParameter("Host", host),
                this.ParentDataSource.CreateParameter("Close_Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Managed_Credential_Mode", DBNull.Value),
                this.ParentDataSource.CreateParameter("User_Info_ID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                this.ParentDataSource.CreateParameter("Close_mode", pItem.SupportClose),
                this.ParentDataSource.CreateParameter("Active_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Is_Embedded", (int)pItem.OpenConnectionMode),
                this.ParentDataSource.CreateParameter("Reference_ID", SqlValues.ToDbValue(item.HostExpanded, 256)),
                this.ParentDataSource.CreateParameter("Reserved1", SqlValues.ToDbValue(AppEnvironment.InstanceName, 100)),
                this.ParentDataSource.CreateParameter("Reserved2", SqlValues.ToDbValue(AppEnvironment.Version, 100)),
                this.ParentDataSource.CreateParameter("Is_Template", pItem.IsEmbedded),
                this.ParentDataSource.CreateParameter("VaultID", SqlValues.ToGuidOrNull(pItem.RepositoryID))
            };

            try
            {
                this.ParentDataSource.ExecuteCommand(MySQLConnectionDataSource.sInsertConnectionLogMessageText, @params);
            }
            catch (Exception ex)
            {
                if (pItem.HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Records a SendShutdownSignal message for a connection, with end times set to DBNull and
        /// the same connection columns as the other overloads.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionDetailLogRequest pItem)
        {
            if (AppRuntime.IsRestricted || pItem == null || pItem.Connection == null)
            {
                return;
            }

            Daldevel.RemoteDesktopManager.Business.Connection item = pItem.Connection;

            // Get protected Host
            object host = ConnectionInfo.GetProtectedHost(item);

            IDbDataParameter[] @params = new IDbDataParameter[] {
                this.ParentDataSource.CreateParameter("ID", Guid.NewGuid()),
                this.ParentDataSource.CreateParameter("User_Name", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                this.ParentDataSource.CreateParameter("Machine_Name", SqlValues.ToDbValue(Environment.MachineName, 256)),
                this.ParentDataSource.CreateParameter("Message", SqlValues.ToDbValue(pItem.Message, 0)),
                this.ParentDataSource.CreateParameter("Message_Type", ConnectionLogMessage.SendShutdownSignal),
                this.ParentDataSource.CreateParameter("Connection_Name", SqlValues.ToDbValue(ConnectionInfo.GetConnectionNameForLog(item), 512)),
                this.ParentDataSource.CreateParameter("Connection_Type_Name", SqlValues.ToDbValue(item.ConnectionTypeName, 512)),
                this.ParentDataSource.CreateParameter("Connection_ID", item.ID),
                this.ParentDataSource.CreateParameter("Start_Date_Time", pItem.StartDateTime),
                this.ParentDataSource.CreateParameter("End_Date_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Start_Date_Time_UTC", pItem.StartDateTimeUtc),
                this.ParentDataSource.CreateParameter("End_Date_Time_UTC", DBNull.Value),
                this.ParentDataSource.CreateParameter("Group_Name", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(item), 0)),
                this.ParentDataSource.CreateParameter("Comment", SqlValues.ToDbValue(pItem.Comment, 0)),
                this.ParentDataSource.CreateParameter("Logged_User_Name", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                this.ParentDataSource.CreateParameter("Log_Date_Time", DateTime.Now),
                this.ParentDataSource.CreateParameter("Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Host", host),
                this.ParentDataSource.CreateParameter("Close_Prompt", DBNull.Value),
                this.ParentDataSource.CreateParameter("Managed_Credential_Mode", DBNull.Value),
                this.ParentDataSource.CreateParameter("User_Info_ID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                this.ParentDataSource.CreateParameter("Close_mode", false),
                this.ParentDataSource.CreateParameter("Active_Time", DBNull.Value),
                this.ParentDataSource.CreateParameter("Is_Embedded", DBNull.Value),
                this.ParentDataSource.CreateParameter("Reference_ID", SqlValues.ToDbValue(item.HostExpanded, 256)),
                this.ParentDataSource.CreateParameter("Reserved1", SqlValues.ToDbValue(AppEnvironment.InstanceName, 100)),
                this.ParentDataSource.CreateParameter("Reserved2", SqlValues.ToDbValue(AppEnvironment.Version, 100)),
                this.ParentDataSource.CreateParameter("Is_Template", DBNull.Value),
                this.ParentDataSource.CreateParameter("VaultID", SqlValues.ToGuidOrNull(pItem.RepositoryID))
            };

            try
            {
                this.ParentDataSource.ExecuteCommand(MySQLConnectionDataSource.sInsertConnectionLogMessageText, @params);
            }
            catch (Exception ex)
            {
                if (pItem.HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Lets the base class do its wildcard and escape work first, then replaces
        /// MySqlHelper.COLUMN_DELIMITER with its MySQL replacement in the result.
        /// </summary>
        protected override string WrapWithWildcards(string text, bool pEscapePipe = true, bool pEscape = true)
        {
            text = base.WrapWithWildcards(text, pEscapePipe, pEscape);

            // A null or empty result from the base is returned unchanged, so Replace is never
            // called on null.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return text.Replace(MySqlHelper.COLUMN_DELIMITER, MySqlHelper.COLUMN_DELIMITER_REPLACEMENT_MYSQL);
        }

        /// <summary>
        /// Time-based purge used by PurgeLogs; a null time does nothing. Inside one transaction it
        /// clears Connection_ID and Host on rows that ended before the cutoff, runs a cleanup
        /// delete on rows without a connection, and commits only when both succeed.
        /// </summary>
        private void ConnectionLogClear(DateTime? pStartTime = null)
        {
            if (AppRuntime.IsRestricted)
            {
                return;
            }

            if (pStartTime == null)
                return;

            // The connection is disposed when the using block ends, whether the purge commits or
            // fails.
            using (IDbConnection conn = this.ParentDataSource.OpenConnection(null, false))
            {
                this.ParentDataSource.OpenConnection(conn);

                // Both statements run on this transaction, so a failure in either leaves neither
                // applied.
                IDbTransaction tran = conn.BeginTransaction();
                try
                {
                    // Rows are detached rather than deleted here: the message history stays, while
                    // its link to the connection and its host are removed.
                    this.ParentDataSource.ExecuteCommand("UPDATE ConnectionLog SET Connection_ID = NULL, Host = NULL WHERE End_Date_Time < ?End_Date_Time", tran, new IDbDataParameter[] {
                        this.ParentDataSource.CreateParameter("End_Date_Time", pStartTime.Value)
                    }, -1);

                    ((SqlDataSource2)this.ParentDataSource).ExecuteCommand("DELETE FROM ConnectionLog WHERE ConnectionLog.Connection_ID IS NULL AND ConnectionLog.Message IS NOT NULL AND ConnectionLog.Message < (SELECT MIN(ConnectionLog.Message) FROM ConnectionLog)", tran, null, -1);
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // On failure the transaction is rolled back without throwing, and the error
                    // goes to Logger.HandleError. The caller of PurgeLogs gets no exception.
                    SqlDataSource2.RollbackQuietly(tran);
                    Logger.HandleError(ex);
                }
            }
        }

        private void ConnectionLogClear(Guid? pConnectionID, int? pMessageType, DateTime? pStartTime = null)
        {
            if (AppRuntime.IsRestricted)
            {
                return;
            }

            using (IDbConnection conn = this.ParentDataSource.OpenConnection(null, false))
            {
                this.ParentDataSource.OpenConnection(conn);

                IDbTransaction tran = conn.BeginTransaction();
                try
                {
                    List<IDbDataParameter> @params = new List<IDbDataParameter>();
                    var sqlQuery = "DELETE FROM ConnectionLog";
                    string @operator = " WHERE";

                    // With no connection, type or time, the statement becomes DELETE FROM
                    // ConnectionLog WHERE ConnectionLog.Message_Type IN (1, 7), so even a full
                    // purge keeps rows of other types.
                    if (pConnectionID == null && pMessageType == null)
                    {
                        if (pStartTime == null)
                        {
                            sqlQuery += @operator;
                            sqlQuery += " ConnectionLog.Message_Type IN (1, 7)";
                            @operator = " AND";
                            try
                            {
                                // A select against ConnectionLog runs on the transaction first.
                                // Its failure is only passed to Logger.IsRetryable and does not
                                // stop the purge.
                                this.ParentDataSource.ExecuteCommand("SELECT '' FROM ConnectionLog", tran);
                            }
                            catch (Exception ex)
                            {
                                Logger.IsRetryable(ex);
                            }
                        }
                    }

                    // For PurgeHistory(id), the statement becomes DELETE FROM ConnectionLog WHERE
                    // ConnectionLog.Connection_ID = ?Connection_ID.
                    if (pConnectionID != null)
                    {
                        sqlQuery += @operator;
                        sqlQuery += " ConnectionLog.Connection_ID = ?Connection_ID";
                        @operator = " AND";

                        @params.Add(this.ParentDataSource.CreateParameter("Connection_ID", pConnectionID.Value));
                    }

                    // The type clause is appended with the current @operator, so after a
                    // connection clause it reads AND ConnectionLog.Message_Type = ?Message_Type.
                    if (pMessageType != null)
                    {
                        sqlQuery += @operator;
                        sqlQuery += " ConnectionLog.Message_Type = ?Message_Type";
                        @params.Add(this.ParentDataSource.CreateParameter("Message_Type", pMessageType.Value));
                    }

                    // Time filter. When no connection is given, types 1 and 7 are also required,
                    // and an extra delete first removes connection-less type-7 rows that have a
                    // message, no logged user and an end before the cutoff.
                    if (pStartTime != null)
                    {
                        if (pConnectionID == null)
                        {
                            sqlQuery += @operator;
                            sqlQuery += " ConnectionLog.Message_Type IN (1, 7)";
                            @operator = " AND";
                            try
                            {
                                // This extra delete binds its own End_Date_Time parameter with the
                                // same cutoff value, separate from the one added to the main
                                // statement below.
                                this.ParentDataSource.ExecuteCommand("DELETE FROM ConnectionLog WHERE Connection_ID IS NULL AND Message_Type = 7 AND Message IS NOT NULL AND Logged_User_Name IS NULL AND End_Date_Time < ?End_Date_Time", tran, new IDbDataParameter[] {
                                    this.ParentDataSource.CreateParameter("End_Date_Time", pStartTime.Value)
                                }, -1);
                            }
                            catch (Exception ex)
                            {
                                Logger.IsRetryable(ex);
                            }
                        }

                        // For PurgeHistory(time), the statement becomes DELETE FROM ConnectionLog
                        // WHERE ConnectionLog.Message_Type IN (1, 7) AND
                        // ConnectionLog.End_Date_Time < ?End_Date_Time.
                        sqlQuery += @operator;
                        sqlQuery += " ConnectionLog.End_Date_Time < ?End_Date_Time";
                        @params.Add(this.ParentDataSource.CreateParameter("End_Date_Time", pStartTime.Value));
                    }

                    try
                    {
                        ((SqlDataSource2)this.ParentDataSource).ExecuteCommand("DELETE FROM ConnectionLog WHERE ConnectionLog.Connection_ID IS NULL AND ConnectionLog.Message IS NOT NULL AND ConnectionLog.Message < (SELECT MIN(ConnectionLog.Message) FROM ConnectionLog)", tran, null, -1);
                        // The built statement runs with the collected parameters, and Commit
                        // follows only if it and the preceding cleanup succeed.
                        this.ParentDataSource.ExecuteCommand(sqlQuery, tran, @params.ToArray(), -1);
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure here is passed to Logger.IsRetryable and swallowed. Commit is
                        // skipped, and the outer catch is not reached.
                        Logger.IsRetryable(ex);
                    }
                }
                catch
                {
                    // This handles failures outside the inner try, such as parameter creation, by
                    // rolling back quietly. Nothing is logged on this path.
                    SqlDataSource2.RollbackQuietly(tran);
                }
            }
        }
    }
}
