/*
 * Reads and writes connection history, connection log rows and log messages in a SQLite store
 * reached through the parent data source, and purges old history and log entries. Every query goes
 * through ParentDataSource, which creates parameters, runs commands and returns DataTables that
 * EntityConverter or ToLogMessageEntities turn into entity arrays. Most members return early with
 * an empty result, or do nothing, while AppRuntime.IsRestricted is set, and most readers catch
 * database errors and return an empty array or null instead of throwing. The public PurgeHistory
 * overloads all funnel into PurgeHistoryEntries with different null combinations, and PurgeLogs
 * into PurgeLogEntries; each runs inside one transaction on a connection it opens and disposes
 * itself. The five LogConnectionMessage overloads share one command text from the string table and
 * the same 29-slot parameter layout, differing only in the message type and which slots carry
 * values instead of DBNull.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// Log provider whose every database call is routed through Parent, so Parent must be a
	/// SQLiteConnectionDataSource before any member other than the Supports flags is used. The
	/// class keeps no fields of its own; all state lives in the parent data source and in static
	/// helpers such as CurrentUser2, AppEnvironment and AppRuntime.
	/// </summary>
	public sealed class SqliteConnectionLogDataSource : SqlConnectionLogProvider
    {
		/// <summary>
		/// Does no setup. Because all members read Parent through ParentDataSource, an instance is
		/// only usable once Parent refers to a SQLiteConnectionDataSource.
		/// </summary>
		public SqliteConnectionLogDataSource()
        {

        }

        /// <summary>
        /// All three Supports flags read the same LicenseManager.IsPaidEdition value, so callers
        /// see history, connection log and log messages enabled or disabled together.
        /// </summary>
        public override bool SupportsConnectionHistory
        {
            get { return LicenseManager.IsPaidEdition; }
        }

        public override bool SupportsConnectionLog
        {
            get { return LicenseManager.IsPaidEdition; }
        }

        public override bool SupportsLogMessages
        {
            get { return LicenseManager.IsPaidEdition; }
        }

        /// <summary>
        /// The as cast yields null when Parent is some other type, and any later call on the result
        /// then throws NullReferenceException; in several methods that call happens before the try
        /// block, so the exception reaches the caller.
        /// </summary>
        protected SQLiteConnectionDataSource ParentDataSource
        {
            get { return Parent as SQLiteConnectionDataSource; }
        }

        /// <summary>
        /// The date is passed straight through; PurgeLogEntries skips work for a null date, but
        /// this overload always supplies a value.
        /// </summary>
        public override void PurgeLogs(DateTime modificationDate)
        {
			PurgeLogEntries(modificationDate);
        }

        /// <summary>
        /// PurgeHistoryEntries takes its arguments in the order connection id, entry count to keep,
        /// modification date, and each overload here fills a different subset. Passing all three as
        /// null, as this overload does, selects the separate whole-history branch inside
        /// PurgeHistoryEntries.
        /// </summary>
        public override void PurgeHistory()
        {
            PurgeHistoryEntries(null, null, null);
        }

        /// <summary>
        /// Supplies only the connection id, so only the connection-id condition is appended to the
        /// purge statement.
        /// </summary>
        public override void PurgeHistory(Guid connectionId)
        {
            PurgeHistoryEntries(connectionId, null, null);
        }

        /// <summary>
        /// Supplies only the date; with no connection id this also triggers the extra date-based
        /// command that PurgeHistoryEntries runs before the main statement.
        /// </summary>
        public override void PurgeHistory(DateTime modificationDate)
        {
            PurgeHistoryEntries(null, null, modificationDate);
        }

        /// <summary>
        /// The only overload that passes a count, so it is the only path that appends the
        /// entries-to-keep condition and its parameter.
        /// </summary>
        public override void PurgeHistory(Guid connectionId, int entryCountToKeep)
        {
            PurgeHistoryEntries(connectionId, entryCountToKeep, null);
        }

        #region Connection History

        /// <summary>
        /// The query text comes from the string table and no parameters are bound. There is no
        /// restriction check and no try block here, so errors from QueryStrings reach the caller.
        /// </summary>
        public override string[] GetAdministrationLogValues()
        {
            return ParentDataSource.QueryStrings(StringTable.DecodeString(105920), null);
        }

        /// <summary>
        ///     Return a list of the last 20 connections to a specific connection
        /// </summary>
        public override ConnectionHistoryEntity[] GetConnectionHistory(Guid id)
        {
            // The restricted path returns an empty array rather than null, so callers can
            // enumerate the result without a null check.
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionHistoryEntity[0];
            }

            // The connection id is bound as @Id and never concatenated into the SQL text.
            var sp = new System.Collections.Generic.List<IDbDataParameter>();
            sp.Add(ParentDataSource.CreateParameter("@Id", id));

            try
            {
                // Rows are ordered by CreationDateTime descending before LIMIT 20 is applied, so
                // the cap keeps the newest rows; any exception is logged and turned into an empty
                // array.
                return
                    EntityConverter.ToConnectionHistoryEntities(ParentDataSource.ExecuteDataTable("SELECT * " +
                            "FROM ConnectionHistory " +
                            "WHERE ConnectionID = @Id " +
                            "ORDER BY CreationDateTime DESC " +
                            "LIMIT 20",
                            sp.ToArray()));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return new ConnectionHistoryEntity[0];
            }
        }

        /// <summary>
        /// Looks up one history row matched on both the connection id and the history id and reads
        /// only its ConnectionTypeName. The value is then passed to the current security provider
        /// together with Parent cast to ConnectionContext2; that cast sits inside the try, so an
        /// InvalidCastException is handled like a database error and yields null. Null is also
        /// returned when restricted or when the lookup gives a null or empty string.
        /// </summary>
        public override string GetHistoryData(Guid id, int connectionHistoryId)
        {
            if (AppRuntime.IsRestricted)
            {
                return null;
            }

            var sp = new System.Collections.Generic.List<IDbDataParameter>();
            // Both ids are bound as parameters; the WHERE clause needs both to match, so a history
            // id paired with the wrong connection id finds nothing.
            sp.Add(ParentDataSource.CreateParameter("@ConnectionHistoryID", connectionHistoryId));
            sp.Add(ParentDataSource.CreateParameter("@ConnectionID", id));
            try
            {
                string result = ParentDataSource.ExecuteScalar<string>("SELECT ConnectionTypeName " +
                                                             "FROM ConnectionHistory " +
                                                             "WHERE (ConnectionID = @ConnectionID) AND (ConnectionHistoryID = @ConnectionHistoryID)",
                                                            sp.ToArray());
                // A null or empty type name stops here, so the security provider is only called
                // with a non-empty value.
                if (string.IsNullOrEmpty(result))
                    return null;
                return SecurityProviderRegistry.CurrentSecurityProvider.UpdateGatewayConnectionTypeNameToRdmFormat((ConnectionContext2)Parent, id, result);
            }
            catch (Exception ex)
            {
                // The exception is handed to Logger.IsRetryable, its return value is discarded,
                // and the method returns null.
                Logger.IsRetryable(ex);
                return null;
            }
        }

        /// <summary>
        ///     	Return the full connection misc history	(not filtered by id).
        /// </summary>
        public override ConnectionHistoryEntity[] GetAllConnectionHistory()
        {
            // Same early exit as GetConnectionHistory: an empty array, not null.
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionHistoryEntity[0];
            }

            var sp = new System.Collections.Generic.List<IDbDataParameter>();
            // The LIMIT value is bound as a parameter whose value is read from the string table
            // instead of being written into the SQL text.
            sp.Add(ParentDataSource.CreateParameter("@limit", StringTable.DecodeString(106693)));
            try
            {
                // Unlike GetConnectionHistory there is no connection filter; rows from every
                // connection are ordered newest first by CreationDateTime and then capped by
                // @limit.
                return
                    EntityConverter.ToConnectionHistoryEntities(ParentDataSource.ExecuteDataTable("SELECT * " +
                                                                                "FROM ConnectionHistory " +
                                                                                "ORDER BY CreationDateTime DESC " +
											                                    "LIMIT @limit",
                        sp.ToArray()));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return new ConnectionHistoryEntity[0];
            }
        }

        #endregion Connection History

        #region Connection Log

        /// <summary>
        /// Builds a WHERE clause from whichever filter fields are set, adding one fixed condition
        /// string and one matching parameter per field, then joins the conditions and runs a single
        /// query. Only fixed text goes into the SQL; every filter value travels as a parameter. A
        /// null filter throws NullReferenceException at the first property access, before the try
        /// block.
        /// </summary>
        public override ConnectionLogEntity[] GetConnectionLogs(LogFilter filter)
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            var whereParts = new System.Collections.Generic.List<string>();
            var parameters = new System.Collections.Generic.List<IDbDataParameter>();

            // The filter properties are read before the try, so anything they throw reaches the
            // caller instead of becoming an empty array.
            if (filter.ConnectionID.HasValue)
            {
                whereParts.Add("ConnectionID = @connectionID");
                parameters.Add(ParentDataSource.CreateParameter("@connectionID", filter.ConnectionID.Value));
            }

            // StartDate is compared with the row's end time and EndDate with the row's start time,
            // which selects sessions that overlap the range. Example: range 10:00 to 11:00 and a
            // session from 9:30 to 10:15 matches, because 10:15 >= 10:00 and 9:30 <= 11:00. A row
            // whose EndDateTime is NULL fails the >= test in SQL, so open sessions drop out
            // whenever StartDate is set.
            if (filter.StartDate.HasValue)
            {
                whereParts.Add("EndDateTime >= @startDate");
                parameters.Add(ParentDataSource.CreateParameter("@startDate", filter.StartDate.Value));
            }

            if (filter.EndDate.HasValue)
            {
                whereParts.Add("StartDateTime <= @endDate");
                parameters.Add(ParentDataSource.CreateParameter("@endDate", filter.EndDate.Value));
            }

            // The UTC pair repeats the same overlap test against the Utc columns; it can be
            // combined with the local pair, and then both pairs must hold.
            if (filter.StartDateUTC.HasValue)
            {
                whereParts.Add("EndDateTimeUtc >= @startDateUTC");
                parameters.Add(ParentDataSource.CreateParameter("@startDateUTC", filter.StartDateUTC.Value));
            }

            if (filter.EndDateUTC.HasValue)
            {
                whereParts.Add("StartDateTimeUtc <= @endDateUTC");
                parameters.Add(ParentDataSource.CreateParameter("@endDateUTC", filter.EndDateUTC.Value));
            }

            // UserName and LoggedUserName both compare against the LoggedUserName column with
            // equality; if both are set to different values, no row can match.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                whereParts.Add("LoggedUserName = @userName");
                parameters.Add(ParentDataSource.CreateParameter("@userName", filter.UserName));
            }

            if (!string.IsNullOrEmpty(filter.MachineName))
            {
                whereParts.Add("MachineName = @machineName");
                parameters.Add(ParentDataSource.CreateParameter("@machineName", filter.MachineName));
            }

            if (!string.IsNullOrEmpty(filter.ConnectionName))
            {
                whereParts.Add("ConnectionName = @connectionName");
                parameters.Add(ParentDataSource.CreateParameter("@connectionName", filter.ConnectionName));
            }

            if (!string.IsNullOrEmpty(filter.LoggedUserName))
            {
                whereParts.Add("LoggedUserName = @loggedUserName");
                parameters.Add(ParentDataSource.CreateParameter("@loggedUserName", filter.LoggedUserName));
            }

            // The text fields from here down use LIKE with the value passed through
            // WrapWithWildcards with both flags set to true, while the fields above use exact
            // equality.
            if (!string.IsNullOrEmpty(filter.GroupName))
            {
                whereParts.Add("GroupName LIKE @groupName");
                parameters.Add(ParentDataSource.CreateParameter("@groupName", WrapWithWildcards(filter.GroupName, true, true)));
            }

            if (!string.IsNullOrEmpty(filter.Message))
            {
                whereParts.Add("Message LIKE @message");
                parameters.Add(ParentDataSource.CreateParameter("@message", WrapWithWildcards(filter.Message, true, true)));
            }

            if (!string.IsNullOrEmpty(filter.Comment))
            {
                whereParts.Add("Comment LIKE @comment");
                parameters.Add(ParentDataSource.CreateParameter("@comment", WrapWithWildcards(filter.Comment, true, true)));
            }

            if (!string.IsNullOrEmpty(filter.Prompt))
            {
                whereParts.Add("Prompt LIKE @prompt");
                parameters.Add(ParentDataSource.CreateParameter("@prompt", WrapWithWildcards(filter.Prompt, true, true)));
            }

            if (!string.IsNullOrEmpty(filter.ClosePrompt))
            {
                whereParts.Add("ClosePrompt LIKE @closePrompt");
                parameters.Add(ParentDataSource.CreateParameter("@closePrompt", WrapWithWildcards(filter.ClosePrompt, true, true)));
            }

            try
            {
                // With no conditions at all the method returns an empty array without querying, so
                // an empty filter never returns the whole table.
                if (whereParts.Count == 0)
                {
                    return new ConnectionLogEntity[0];
                }

                // Conditions are joined by SqlDataSource2.JoinStrings and the parameter list is
                // built in the same order, and results are sorted newest first by StartDateTime.
                // Any database or conversion error is logged and becomes an empty array.
                return
                    EntityConverter.ToConnectionLogEntities(ParentDataSource.ExecuteDataTable(
                        string.Format("SELECT * " + "FROM ConnectionLog WHERE {0} ORDER BY StartDateTime DESC",
                            SqlDataSource2.JoinStrings(whereParts)),
                        parameters.ToArray()));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return new ConnectionLogEntity[0];
            }
        }

        /// <summary>
        /// Same shape as GetAdministrationLogValues: query text from the string table, no
        /// parameters, no restriction check and no try block.
        /// </summary>
        public override string[] GetConnectionLogValues()
        {
            return ParentDataSource.QueryStrings(StringTable.DecodeString(108114), null);
        }

        /// <summary>
        /// Both the parameter names and the query text are read from the string table. The bound
        /// values are the constant 4, the connection id, and a cutoff computed as DateTime.Now
        /// moved back seven days and passed through DateUtils.GetStartOfDay; any exception is
        /// logged and yields an empty array.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogsByConnection(Guid id)
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            var sp = new IDbDataParameter[3];
            sp[0] = ParentDataSource.CreateParameter(StringTable.DecodeString(108211), 4);
            sp[1] = ParentDataSource.CreateParameter(StringTable.DecodeString(106013), id);
            sp[2] = ParentDataSource.CreateParameter(StringTable.DecodeString(107274), Daldevel.Utils.DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7d)));

            try
            {
                return EntityConverter.ToConnectionLogEntities(ParentDataSource.ExecuteDataTable(StringTable.DecodeString(108236), sp));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return new ConnectionLogEntity[0];
            }
        }

        /// <summary>
        /// Selects rows that have no EndDateTime, a LogSessionStart other than 0, Status equal to 4
        /// and a StartDateTime on or after the cutoff, newest first. The cutoff is DateTime.Now
        /// minus seven days passed through DateUtils.GetStartOfDay.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogs()
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            var sp = new IDbDataParameter[2];
            sp[0] = ParentDataSource.CreateParameter("@Status", 4);
            sp[1] = ParentDataSource.CreateParameter("@StartDateTime", Daldevel.Utils.DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7d)));
            try
            {
                return EntityConverter.ToConnectionLogEntities(ParentDataSource.ExecuteDataTable("SELECT * " +
                                                               "FROM ConnectionLog " +
                                                               "WHERE (EndDateTime IS NULL) AND (LogSessionStart <> 0) AND (Status = @Status) AND (StartDateTime >= @StartDateTime) " +
                                                               "ORDER BY StartDateTime DESC", sp));
            }
            catch (Exception ex)
            {
                // This catch returns null while the restricted path returns an empty array, so
                // callers must handle both results.
                Logger.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds an optional WHERE clause from the set fields of the filter and returns the
        /// converted rows. A null filter yields an empty array, but there is no restriction check
        /// and no try block, so database errors reach the caller. The INNER JOIN keeps only
        /// messages whose LoggedUserName equals some UserInfo.UserInfoID and adds that user's
        /// UserName to each row.
        /// </summary>
        public override LogMessageEntity[] GetLogMessages(LogServerFilter logFilter)
        {
            if (logFilter == null) return new LogMessageEntity[0];

            var wherePart = new System.Collections.Generic.List<string>();
            var parameters = new System.Collections.Generic.List<IDbDataParameter>();
            if (logFilter.Category.HasValue)
            {
                wherePart.Add("Category = @category");
                // The numeric filters are bound with an explicit SqlDbType and then given their
                // value, unlike the typed CreateParameter overload used elsewhere in this class.
                IDbDataParameter param = ParentDataSource.CreateParameter("@category", SqlDbType.Int);
                param.Value = logFilter.Category.Value;
                parameters.Add(param);
            }

            if (logFilter.MessageType.HasValue)
            {
                wherePart.Add("MessageType = @messageType");
                IDbDataParameter param = ParentDataSource.CreateParameter("@messageType", SqlDbType.Int);
                param.Value = logFilter.MessageType.Value;
                parameters.Add(param);
            }

            if (!string.IsNullOrEmpty(logFilter.UserName))
            {
                wherePart.Add("LoggedUserName LIKE @userName");
                IDbDataParameter param = ParentDataSource.CreateParameter("@userName", SqlDbType.NVarChar);
                string username = logFilter.UserName;
                // Wildcards are added only when the value holds no percent sign at all. Example:
                // "bob" becomes "%bob%", while "bo%" is used as given and matches only names
                // starting with "bo".
                if (!username.Contains("%"))
                {
                    if (!username.StartsWith("%"))
                    {
                        username = "%" + username;
                    }

                    if (!username.EndsWith("%"))
                    {
                        username = username + "%";
                    }
                }

                param.Value = username;
                parameters.Add(param);
            }

            if (!string.IsNullOrEmpty(logFilter.Text))
            {
                wherePart.Add("Text LIKE @text");
                IDbDataParameter param = ParentDataSource.CreateParameter("@text", SqlDbType.NVarChar);
                // The text filter follows the same wrapping rule as the user name: "error" becomes
                // "%error%", and a value that already contains a percent sign is used unchanged.
                string text = logFilter.Text;
                if (!text.Contains("%"))
                {
                    if (!text.StartsWith("%"))
                    {
                        text = "%" + text;
                    }

                    if (!text.EndsWith("%"))
                    {
                        text = text + "%";
                    }
                }

                param.Value = text;
                parameters.Add(param);
            }

            // When both dates are set they become one BETWEEN condition; when only one is set the
            // matching one-sided test is used instead.
            if (logFilter.FromDate != null && logFilter.ToDate != null)
            {
                wherePart.Add("LogMessageDateTime BETWEEN @fromDate AND @toDate");
                IDbDataParameter paramFrom = ParentDataSource.CreateParameter("@fromDate", SqlDbType.DateTime);
                paramFrom.Value = logFilter.FromDate.Value;
                parameters.Add(paramFrom);

                IDbDataParameter paramTo = ParentDataSource.CreateParameter("@toDate", SqlDbType.DateTime);
                // ToDate is pushed one day forward minus one millisecond so the whole end day is
                // included. Example: a ToDate at 00:00 becomes 23:59:59.999 of the same day, while
                // a ToDate at 08:00 becomes 07:59:59.999 of the next day.
                paramTo.Value = logFilter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                parameters.Add(paramTo);
            }
            else if (logFilter.FromDate != null)
            {
                wherePart.Add("LogMessageDateTime >= @fromDate");
                IDbDataParameter paramFrom = ParentDataSource.CreateParameter("@fromDate", SqlDbType.DateTime);
                paramFrom.Value = logFilter.FromDate.Value;
                parameters.Add(paramFrom);
            }
            else if (logFilter.ToDate != null)
            {
                wherePart.Add("LogMessageDateTime <= @toDate");
                IDbDataParameter paramTo = ParentDataSource.CreateParameter("@toDate", SqlDbType.DateTime);
                // The lone ToDate gets the same one-day extension as in the BETWEEN case.
                paramTo.Value = logFilter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                parameters.Add(paramTo);
            }
                
            // The base query has no WHERE, so a filter with no fields set returns every message
            // that has a matching user.
            var sql = "SELECT LogMessages.*, Users.UserName FROM LogMessages INNER JOIN UserInfo Users ON LogMessages.LoggedUserName = Users.UserInfoID";
            if (wherePart.Count > 0)
            {
                // Conditions are joined with " AND ", so each set filter narrows the result
                // further.
                sql = string.Format("{0} WHERE {1}", sql, string.Join(" AND ", wherePart.ToArray()));
            }

            return ToLogMessageEntities(ParentDataSource.ExecuteDataTable(sql, parameters.ToArray()));
        }

        public override string[] GetLogMessageValues()
        {
            return ParentDataSource.QueryStrings(StringTable.DecodeString(109575), null);
        }

        /// <summary>
        /// Writes the closing state of a connection log row, found by the Guid parsed from
        /// log.ResultID. The log is cast to ExtendedLogEntry for the time fields, so any other type
        /// throws InvalidCastException before the try. When CloseMode is None, both session values
        /// go in as DBNull.
        /// </summary>
        public override void UpdateConnectionLog(AuditAction log)
        {
            if (AppRuntime.IsRestricted || log == null) return;

            object logDate = DBNull.Value;
            object LogSessionStart = DBNull.Value;

            if (log.CloseMode != LogConnectionClosedMode.None)
            {
                // In this branch the variable named logDate receives the start time and is bound
                // to @LogSessionStart, while the variable named LogSessionStart receives
                // CurrentUser2.UserName2 and is bound to @LogSessionEnd.
                logDate = ((ExtendedLogEntry)log).StartDateTime;
                LogSessionStart = CurrentUser2.UserName2;
            }

            IDbDataParameter[] sp = new IDbDataParameter[8];
            sp[0] = ParentDataSource.CreateParameter("@EndDateTime", ((ExtendedLogEntry)log).EndDateTime);
            sp[1] = ParentDataSource.CreateParameter("@EndDateTimeUTC", ((ExtendedLogEntry)log).EndDateTimeUtc);
            sp[2] = ParentDataSource.CreateParameter("@LogSessionStart", logDate);
            sp[3] = ParentDataSource.CreateParameter("@LogSessionEnd", LogSessionStart);
            sp[4] = ParentDataSource.CreateParameter("@Status", log.CloseMode);
            sp[5] = ParentDataSource.CreateParameter("@ClosePrompt", log.ClosePrompt);
            sp[6] = ParentDataSource.CreateParameter("@ActiveTime", log.ActiveTime);
            // The Guid is built from log.ResultID before the try block, so a value that cannot be
            // converted throws here without passing through the HandleException check below.
            sp[7] = ParentDataSource.CreateParameter("@ConnectionLogID", new Guid(log.ResultID));
            
            try
            {
                // The affected row count is not checked, so an id that matches no row completes
                // without any error.
                int result = ParentDataSource.ExecuteCommand("UPDATE ConnectionLog " + 
                    "SET EndDateTime = @EndDateTime, EndDateTimeUTC = @EndDateTimeUTC, LogSessionStart = @LogSessionStart, LogSessionEnd = @LogSessionEnd, Status = @Status, ClosePrompt = @ClosePrompt, ActiveTime = @ActiveTime " + 
                    "WHERE (ConnectionLogID = @ConnectionLogID)", sp);
            }
            catch (Exception ex)
            {
                // HandleException only decides whether the exception is first passed to
                // Logger.IsRetryable; in both cases it is rethrown, so the caller always sees the
                // failure.
                if (((ExtendedLogEntry)log).HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }

        }

        /// <summary>
        /// Updates only Status, Comment and ClosePrompt of the row whose ConnectionLogID equals
        /// log.ID. Exceptions go to Logger.IsRetryable and are not rethrown, unlike
        /// UpdateConnectionLog.
        /// </summary>
        public override void UpdateConnectionLogStatus(ConnectionLogEntity log)
        {
            if (AppRuntime.IsRestricted || log == null) return;

            IDbDataParameter[] sp = new IDbDataParameter[4];
            sp[0] = ParentDataSource.CreateParameter("@Status", log.Status);
            sp[1] = ParentDataSource.CreateParameter("@Comment", log.Comment);
            sp[2] = ParentDataSource.CreateParameter("@ClosePrompt", log.ClosePrompt);
            sp[3] = ParentDataSource.CreateParameter("@ConnectionLogID", log.ID);

            try
            {
                int result = ParentDataSource.ExecuteCommand("UPDATE ConnectionLog SET " + "Status=@Status, Comment=@Comment, ClosePrompt= @ClosePrompt WHERE (ConnectionLogID = @ConnectionLogID)", sp);
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
            }
        }

        /// <summary>
        /// General form of the connection log write: the caller supplies the message type, and the
        /// start and end times, both local and UTC, come from the log cast to ExtendedLogEntry. The
        /// other four overloads build the same 29 parameters in the same slots and run the same
        /// command text, so a change to the slot layout must be made in all five.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEntry log, ConnectionLogMessage messageType)
        {
            if (AppRuntime.IsRestricted || log == null) return;

            Connection connection = log.Connection;
            // The parent id is computed once and bound in slot 18, so it reflects the connection's
            // position at the moment of logging.
            object parentId = ConnectionInfo.GetParentId(connection);

            IDbDataParameter[] sp = new IDbDataParameter[29];
            // Slot 0 gets a fresh Guid.NewGuid(), so repeated calls never reuse that value; only
            // the ConnectionResultEntry overload fills this slot from the log instead.
            sp[0] = ParentDataSource.CreateParameter(StringTable.DecodeString(34640), Guid.NewGuid());
            // Text values are passed through SqlValues.Truncate before binding, and the same
            // pattern applies to every text slot below.
            sp[1] = ParentDataSource.CreateParameter(StringTable.DecodeString(110387), SqlValues.Truncate(CurrentUser2.UserName2, 0));
            sp[2] = ParentDataSource.CreateParameter(StringTable.DecodeString(107592), SqlValues.Truncate(Environment.MachineName, 0));
            sp[3] = ParentDataSource.CreateParameter(StringTable.DecodeString(107815), SqlValues.Truncate(((ExtendedLogEntry)log).Message, 0));
            sp[4] = ParentDataSource.CreateParameter(StringTable.DecodeString(108211), messageType);
            sp[5] = ParentDataSource.CreateParameter(StringTable.DecodeString(107654), SqlValues.Truncate(ConnectionInfo.GetDisplayName(connection), 0));
            sp[6] = ParentDataSource.CreateParameter(StringTable.DecodeString(110406), SqlValues.Truncate(connection.ConnectionTypeName, 0));
            sp[7] = ParentDataSource.CreateParameter(StringTable.DecodeString(106013), connection.ID);
            // The connection user name is resolved through ConnectionHandlerRegistry.GetUserName
            // with false as its second argument, rather than being read from the log.
            sp[8] = ParentDataSource.CreateParameter(StringTable.DecodeString(110445), SqlValues.Truncate(ConnectionHandlerRegistry.GetUserName(log.Connection, false), 0));
            sp[9] = ParentDataSource.CreateParameter(StringTable.DecodeString(107274), ((ExtendedLogEntry)log).StartDateTime);
            // This overload and the ConnectionLogRequest overload bind the log's end times; the
            // remaining three overloads put DBNull in slots 10 and 12.
            sp[10] = ParentDataSource.CreateParameter(StringTable.DecodeString(107340), ((ExtendedLogEntry)log).EndDateTime);
            sp[11] = ParentDataSource.CreateParameter(StringTable.DecodeString(107408), ((ExtendedLogEntry)log).StartDateTimeUtc);
            sp[12] = ParentDataSource.CreateParameter(StringTable.DecodeString(107486), ((ExtendedLogEntry)log).EndDateTimeUtc);
            sp[13] = ParentDataSource.CreateParameter(StringTable.DecodeString(40264), SqlValues.Truncate(ConnectionInfo.GetGroupName(connection), 0));
            // Slots 14, 17, 19, 20, 23, 24 and 28 are bound to DBNull in this overload; the
            // ConnectionResultEntry overload is the one that fills slots 17, 24 and 28.
            sp[14] = ParentDataSource.CreateParameter(StringTable.DecodeString(110484), DBNull.Value);
            sp[15] = ParentDataSource.CreateParameter(StringTable.DecodeString(107861), SqlValues.Truncate(((ExtendedLogEntry)log).Comment, 0));
            sp[16] = ParentDataSource.CreateParameter(StringTable.DecodeString(107722), SqlValues.Truncate(CurrentUser2.LoggedUserName, 0));
            sp[17] = ParentDataSource.CreateParameter(StringTable.DecodeString(107905), DBNull.Value);
            sp[18] = ParentDataSource.CreateParameter(StringTable.DecodeString(40187), parentId);
            sp[19] = ParentDataSource.CreateParameter(StringTable.DecodeString(110507), DBNull.Value);
            sp[20] = ParentDataSource.CreateParameter(StringTable.DecodeString(39598), DBNull.Value);
            sp[21] = ParentDataSource.CreateParameter(StringTable.DecodeString(51639), SqlValues.Truncate(CurrentUser2.UserInfoID));
            sp[22] = ParentDataSource.CreateParameter(StringTable.DecodeString(110518), false);
            // Slot 21 uses the single-argument Truncate overload on CurrentUser2.UserInfoID,
            // unlike the two-argument calls used for the other text slots.
            sp[23] = ParentDataSource.CreateParameter(StringTable.DecodeString(109734), DBNull.Value);
            sp[24] = ParentDataSource.CreateParameter(StringTable.DecodeString(110545), DBNull.Value);
            sp[25] = ParentDataSource.CreateParameter(StringTable.DecodeString(110564), connection.HostExpanded);
            sp[26] = ParentDataSource.CreateParameter(StringTable.DecodeString(110583), AppEnvironment.InstanceName);
            // Slots 25 to 27 record the connection's expanded host and the running instance name
            // and version, so each row carries where and from which build it was written.
            sp[27] = ParentDataSource.CreateParameter(StringTable.DecodeString(45847), AppEnvironment.Version);
            sp[28] = ParentDataSource.CreateParameter(StringTable.DecodeString(110608), DBNull.Value);

            try
            {
                // The command text comes from the string table and is shared by all five
                // overloads; its row count is not used.
                int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(110631), sp);
            }
            catch (Exception ex)
            {
                // As in UpdateConnectionLog, HandleException only controls whether the exception
                // is passed to Logger.IsRetryable; it is always rethrown.
                if (((ExtendedLogEntry)log).HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Same layout as the general overload, with the message type fixed to
        /// ConnectionLogMessage.DebugConnection. The log is cast to ConnectionEntry for the
        /// connection and to ExtendedLogEntry for times and text, so it must be both or the casts
        /// throw before the try.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionLogRequest log)
        {
            if (AppRuntime.IsRestricted || log == null) return;

            Connection connection = ((ConnectionEntry)log).Connection;
            object parentId = ConnectionInfo.GetParentId(connection);

            IDbDataParameter[] sp = new IDbDataParameter[29];
            sp[0] = ParentDataSource.CreateParameter(StringTable.DecodeString(34640), Guid.NewGuid());
            sp[1] = ParentDataSource.CreateParameter(StringTable.DecodeString(110387), SqlValues.Truncate(CurrentUser2.UserName2, 0));
            sp[2] = ParentDataSource.CreateParameter(StringTable.DecodeString(107592), SqlValues.Truncate(Environment.MachineName, 0));
            sp[3] = ParentDataSource.CreateParameter(StringTable.DecodeString(107815), SqlValues.Truncate(((ExtendedLogEntry)log).Message, 0));
            // The only difference from the general overload is this fixed message type; the end
            // times in slots 10 and 12 are still taken from the log.
            sp[4] = ParentDataSource.CreateParameter(StringTable.DecodeString(108211), ConnectionLogMessage.DebugConnection);
            sp[5] = ParentDataSource.CreateParameter(StringTable.DecodeString(107654), SqlValues.Truncate(ConnectionInfo.GetDisplayName(connection), 0));
            sp[6] = ParentDataSource.CreateParameter(StringTable.DecodeString(110406), SqlValues.Truncate(connection.ConnectionTypeName, 0));
            sp[7] = ParentDataSource.CreateParameter(StringTable.DecodeString(106013), connection.ID);
            sp[8] = ParentDataSource.CreateParameter(StringTable.DecodeString(110445), SqlValues.Truncate(ConnectionHandlerRegistry.GetUserName(((ConnectionEntry)log).Connection, false), 0));
            sp[9] = ParentDataSource.CreateParameter(StringTable.DecodeString(107274), ((ExtendedLogEntry)log).StartDateTime);
            sp[10] = ParentDataSource.CreateParameter(StringTable.DecodeString(107340), ((ExtendedLogEntry)log).EndDateTime);
            sp[11] = ParentDataSource.CreateParameter(StringTable.DecodeString(107408), ((ExtendedLogEntry)log).StartDateTimeUtc);
            sp[12] = ParentDataSource.CreateParameter(StringTable.DecodeString(107486), ((ExtendedLogEntry)log).EndDateTimeUtc);
            sp[13] = ParentDataSource.CreateParameter(StringTable.DecodeString(40264), SqlValues.Truncate(ConnectionInfo.GetGroupName(connection), 0));
            sp[14] = ParentDataSource.CreateParameter(StringTable.DecodeString(110484), DBNull.Value);
            sp[15] = ParentDataSource.CreateParameter(StringTable.DecodeString(107861), SqlValues.Truncate(((ExtendedLogEntry)log).Comment, 0));
            sp[16] = ParentDataSource.CreateParameter(StringTable.DecodeString(107722), SqlValues.Truncate(CurrentUser2.LoggedUserName, 0));
            sp[17] = ParentDataSource.CreateParameter(StringTable.DecodeString(107905), DBNull.Value);
            sp[18] = ParentDataSource.CreateParameter(StringTable.DecodeString(40187), parentId);
            sp[19] = ParentDataSource.CreateParameter(StringTable.DecodeString(110507), DBNull.Value);
            sp[20] = ParentDataSource.CreateParameter(StringTable.DecodeString(39598), DBNull.Value);
            sp[21] = ParentDataSource.CreateParameter(StringTable.DecodeString(51639), SqlValues.Truncate(CurrentUser2.UserInfoID));
            sp[22] = ParentDataSource.CreateParameter(StringTable.DecodeString(110518), false);
            sp[23] = ParentDataSource.CreateParameter(StringTable.DecodeString(109734), DBNull.Value);
            sp[24] = ParentDataSource.CreateParameter(StringTable.DecodeString(110545), DBNull.Value);
            sp[25] = ParentDataSource.CreateParameter(StringTable.DecodeString(110564), connection.HostExpanded);
            sp[26] = ParentDataSource.CreateParameter(StringTable.DecodeString(110583), AppEnvironment.InstanceName);
            sp[27] = ParentDataSource.CreateParameter(StringTable.DecodeString(45847), AppEnvironment.Version);
            sp[28] = ParentDataSource.CreateParameter(StringTable.DecodeString(110608), DBNull.Value);

            try
            {
                int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(110631), sp);
            }
            catch (Exception ex)
            {
                if (((ExtendedLogEntry)log).HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Writes a row with message type ConnectionLogMessage.PasswordUsed. Only start times are
        /// recorded; slots 10 and 12 are bound to DBNull.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEndEvent log)
        {
            if (AppRuntime.IsRestricted || log == null) return;

            Connection connection = ((ConnectionEntry)log).Connection;
            object parentId = ConnectionInfo.GetParentId(connection);

            IDbDataParameter[] sp = new IDbDataParameter[29];
            sp[0] = ParentDataSource.CreateParameter(StringTable.DecodeString(34640), Guid.NewGuid());
            sp[1] = ParentDataSource.CreateParameter(StringTable.DecodeString(110387), SqlValues.Truncate(CurrentUser2.UserName2, 0));
            sp[2] = ParentDataSource.CreateParameter(StringTable.DecodeString(107592), SqlValues.Truncate(Environment.MachineName, 0));
            sp[3] = ParentDataSource.CreateParameter(StringTable.DecodeString(107815), SqlValues.Truncate(((ExtendedLogEntry)log).Message, 0));
            sp[4] = ParentDataSource.CreateParameter(StringTable.DecodeString(108211), ConnectionLogMessage.PasswordUsed);
            sp[5] = ParentDataSource.CreateParameter(StringTable.DecodeString(107654), SqlValues.Truncate(ConnectionInfo.GetDisplayName(connection), 0));
            sp[6] = ParentDataSource.CreateParameter(StringTable.DecodeString(110406), SqlValues.Truncate(connection.ConnectionTypeName, 0));
            sp[7] = ParentDataSource.CreateParameter(StringTable.DecodeString(106013), connection.ID);
            sp[8] = ParentDataSource.CreateParameter(StringTable.DecodeString(110445), SqlValues.Truncate(ConnectionHandlerRegistry.GetUserName(((ConnectionEntry)log).Connection, false), 0));
            sp[9] = ParentDataSource.CreateParameter(StringTable.DecodeString(107274), ((ExtendedLogEntry)log).StartDateTime);
            sp[10] = ParentDataSource.CreateParameter(StringTable.DecodeString(107340), DBNull.Value);
            sp[11] = ParentDataSource.CreateParameter(StringTable.DecodeString(107408), ((ExtendedLogEntry)log).StartDateTimeUtc);
            sp[12] = ParentDataSource.CreateParameter(StringTable.DecodeString(107486), DBNull.Value);
            sp[13] = ParentDataSource.CreateParameter(StringTable.DecodeString(40264), SqlValues.Truncate(ConnectionInfo.GetGroupName(connection), 0));
            sp[14] = ParentDataSource.CreateParameter(StringTable.DecodeString(110484), DBNull.Value);
            sp[15] = ParentDataSource.CreateParameter(StringTable.DecodeString(107861), SqlValues.Truncate(((ExtendedLogEntry)log).Comment, 0));
            sp[16] = ParentDataSource.CreateParameter(StringTable.DecodeString(107722), SqlValues.Truncate(CurrentUser2.LoggedUserName, 0));
            sp[17] = ParentDataSource.CreateParameter(StringTable.DecodeString(107905), DBNull.Value);
            sp[18] = ParentDataSource.CreateParameter(StringTable.DecodeString(40187), parentId);
            sp[19] = ParentDataSource.CreateParameter(StringTable.DecodeString(110507), DBNull.Value);
            sp[20] = ParentDataSource.CreateParameter(StringTable.DecodeString(39598), DBNull.Value);
            sp[21] = ParentDataSource.CreateParameter(StringTable.DecodeString(51639), SqlValues.Truncate(CurrentUser2.UserInfoID));
            sp[22] = ParentDataSource.CreateParameter(StringTable.DecodeString(110518), false);
            sp[23] = ParentDataSource.CreateParameter(StringTable.DecodeString(109734), DBNull.Value);
            sp[24] = ParentDataSource.CreateParameter(StringTable.DecodeString(110545), DBNull.Value);
            sp[25] = ParentDataSource.CreateParameter(StringTable.DecodeString(110564), connection.HostExpanded);
            sp[26] = ParentDataSource.CreateParameter(StringTable.DecodeString(110583), AppEnvironment.InstanceName);
            sp[27] = ParentDataSource.CreateParameter(StringTable.DecodeString(45847), AppEnvironment.Version);
            sp[28] = ParentDataSource.CreateParameter(StringTable.DecodeString(110608), DBNull.Value);

            try
            {
                int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(110631), sp);
            }
            catch (Exception ex)
            {
                if (((ExtendedLogEntry)log).HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Records the result of opening a connection and is the only overload that returns without
        /// writing when the entry has no Connection. It also fills several slots the others leave
        /// as DBNull: prompt, support-close flag, open mode and embedded flag.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionResultEntry log)
        {
            if (AppRuntime.IsRestricted || log == null) return;

            if (((ConnectionEntry)log).Connection == null) return;

            Connection connection = ((ConnectionEntry)log).Connection;
            object parentId = ConnectionInfo.GetParentId(connection);

            IDbDataParameter[] sp = new IDbDataParameter[29];
            // Slot 0 carries log.ResultID instead of a new Guid; UpdateConnectionLog later
            // converts this same ResultID into the Guid it binds as @ConnectionLogID.
            sp[0] = ParentDataSource.CreateParameter(StringTable.DecodeString(34640), log.ResultID);
            sp[1] = ParentDataSource.CreateParameter(StringTable.DecodeString(110387), SqlValues.Truncate(CurrentUser2.UserName2, 0));
            sp[2] = ParentDataSource.CreateParameter(StringTable.DecodeString(107592), SqlValues.Truncate(Environment.MachineName, 0));
            sp[3] = ParentDataSource.CreateParameter(StringTable.DecodeString(107815), SqlValues.Truncate(((ExtendedLogEntry)log).Message, 0));
            sp[4] = ParentDataSource.CreateParameter(StringTable.DecodeString(108211), ConnectionLogMessage.ProcessOpen);
            sp[5] = ParentDataSource.CreateParameter(StringTable.DecodeString(107654), SqlValues.Truncate(ConnectionInfo.GetDisplayName(connection), 0));
            sp[6] = ParentDataSource.CreateParameter(StringTable.DecodeString(110406), SqlValues.Truncate(connection.ConnectionTypeName, 0));
            sp[7] = ParentDataSource.CreateParameter(StringTable.DecodeString(106013), connection.ID);
            // The connection user name comes from log.ConnectionUserName truncated with 256,
            // rather than from ConnectionHandlerRegistry as in the other overloads.
            sp[8] = ParentDataSource.CreateParameter(StringTable.DecodeString(110445), SqlValues.Truncate(log.ConnectionUserName, 256));
            sp[9] = ParentDataSource.CreateParameter(StringTable.DecodeString(107274), ((ExtendedLogEntry)log).StartDateTime);
            sp[10] = ParentDataSource.CreateParameter(StringTable.DecodeString(107340), DBNull.Value);
            sp[11] = ParentDataSource.CreateParameter(StringTable.DecodeString(107408), ((ExtendedLogEntry)log).StartDateTimeUtc);
            sp[12] = ParentDataSource.CreateParameter(StringTable.DecodeString(107486), DBNull.Value);
            sp[13] = ParentDataSource.CreateParameter(StringTable.DecodeString(40264), SqlValues.Truncate(ConnectionInfo.GetGroupName(connection), 0));
            sp[14] = ParentDataSource.CreateParameter(StringTable.DecodeString(110484), DBNull.Value);
            sp[15] = ParentDataSource.CreateParameter(StringTable.DecodeString(107861), SqlValues.Truncate(((ExtendedLogEntry)log).Comment, 0));
            sp[16] = ParentDataSource.CreateParameter(StringTable.DecodeString(107722), SqlValues.Truncate(CurrentUser2.LoggedUserName, 0));
            sp[17] = ParentDataSource.CreateParameter(StringTable.DecodeString(107905), SqlValues.Truncate(((ExtendedLogEntry)log).Prompt, 0));
            sp[18] = ParentDataSource.CreateParameter(StringTable.DecodeString(40187), parentId);
            sp[19] = ParentDataSource.CreateParameter(StringTable.DecodeString(110507), DBNull.Value);
            sp[20] = ParentDataSource.CreateParameter(StringTable.DecodeString(39598), DBNull.Value);
            sp[21] = ParentDataSource.CreateParameter(StringTable.DecodeString(51639), SqlValues.Truncate(CurrentUser2.UserInfoID));
            sp[22] = ParentDataSource.CreateParameter(StringTable.DecodeString(110518), log.SupportClose);
            sp[23] = ParentDataSource.CreateParameter(StringTable.DecodeString(109734), DBNull.Value);
            // The open mode is cast to int before binding, so the value is stored as its numeric
            // enum value.
            sp[24] = ParentDataSource.CreateParameter(StringTable.DecodeString(110545), (int)log.OpenConnectionMode);
            sp[25] = ParentDataSource.CreateParameter(StringTable.DecodeString(110564), connection.HostExpanded);
            sp[26] = ParentDataSource.CreateParameter(StringTable.DecodeString(110583), AppEnvironment.InstanceName);
            sp[27] = ParentDataSource.CreateParameter(StringTable.DecodeString(45847), AppEnvironment.Version);
            sp[28] = ParentDataSource.CreateParameter(StringTable.DecodeString(110608), log.IsEmbedded);

            try
            {
                int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(110631), sp);
            }
            catch (Exception ex)
            {
                if (((ExtendedLogEntry)log).HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        /// <summary>
        /// Writes a row with message type ConnectionLogMessage.Connected; end times in slots 10 and
        /// 12 are DBNull and the other slots match the general overload.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionDetailLogRequest log)
        {
            if (AppRuntime.IsRestricted || log == null) return;

            Connection connection = ((ConnectionEntry)log).Connection;
            object parentId = ConnectionInfo.GetParentId(connection);

            IDbDataParameter[] sp = new IDbDataParameter[29];
            sp[0] = ParentDataSource.CreateParameter(StringTable.DecodeString(34640), Guid.NewGuid());
            sp[1] = ParentDataSource.CreateParameter(StringTable.DecodeString(110387), SqlValues.Truncate(CurrentUser2.UserName2, 0));
            sp[2] = ParentDataSource.CreateParameter(StringTable.DecodeString(107592), SqlValues.Truncate(Environment.MachineName, 0));
            sp[3] = ParentDataSource.CreateParameter(StringTable.DecodeString(107815), SqlValues.Truncate(((ExtendedLogEntry)log).Message, 0));
            sp[4] = ParentDataSource.CreateParameter(StringTable.DecodeString(108211), ConnectionLogMessage.Connected);
            sp[5] = ParentDataSource.CreateParameter(StringTable.DecodeString(107654), SqlValues.Truncate(ConnectionInfo.GetDisplayName(connection), 0));
            sp[6] = ParentDataSource.CreateParameter(StringTable.DecodeString(110406), SqlValues.Truncate(connection.ConnectionTypeName, 0));
            sp[7] = ParentDataSource.CreateParameter(StringTable.DecodeString(106013), connection.ID);
            sp[8] = ParentDataSource.CreateParameter(StringTable.DecodeString(110445), SqlValues.Truncate(ConnectionHandlerRegistry.GetUserName(((ConnectionEntry)log).Connection, false), 0));
            sp[9] = ParentDataSource.CreateParameter(StringTable.DecodeString(107274), ((ExtendedLogEntry)log).StartDateTime);
            sp[10] = ParentDataSource.CreateParameter(StringTable.DecodeString(107340), DBNull.Value);
            sp[11] = ParentDataSource.CreateParameter(StringTable.DecodeString(107408), ((ExtendedLogEntry)log).StartDateTimeUtc);
            sp[12] = ParentDataSource.CreateParameter(StringTable.DecodeString(107486), DBNull.Value);
            sp[13] = ParentDataSource.CreateParameter(StringTable.DecodeString(40264), SqlValues.Truncate(ConnectionInfo.GetGroupName(connection), 0));
            sp[14] = ParentDataSource.CreateParameter(StringTable.DecodeString(110484), DBNull.Value);
            sp[15] = ParentDataSource.CreateParameter(StringTable.DecodeString(107861), SqlValues.Truncate(((ExtendedLogEntry)log).Comment, 0));
            sp[16] = ParentDataSource.CreateParameter(StringTable.DecodeString(107722), SqlValues.Truncate(CurrentUser2.LoggedUserName, 0));
            sp[17] = ParentDataSource.CreateParameter(StringTable.DecodeString(107905), DBNull.Value);
            sp[18] = ParentDataSource.CreateParameter(StringTable.DecodeString(40187), parentId);
            sp[19] = ParentDataSource.CreateParameter(StringTable.DecodeString(110507), DBNull.Value);
            sp[20] = ParentDataSource.CreateParameter(StringTable.DecodeString(39598), DBNull.Value);
            sp[21] = ParentDataSource.CreateParameter(StringTable.DecodeString(51639), SqlValues.Truncate(CurrentUser2.UserInfoID));
            sp[22] = ParentDataSource.CreateParameter(StringTable.DecodeString(110518), false);
            sp[23] = ParentDataSource.CreateParameter(StringTable.DecodeString(109734), DBNull.Value);
            sp[24] = ParentDataSource.CreateParameter(StringTable.DecodeString(110545), DBNull.Value);
            sp[25] = ParentDataSource.CreateParameter(StringTable.DecodeString(110564), connection.HostExpanded);
            sp[26] = ParentDataSource.CreateParameter(StringTable.DecodeString(110583), AppEnvironment.InstanceName);
            sp[27] = ParentDataSource.CreateParameter(StringTable.DecodeString(45847), AppEnvironment.Version);
            sp[28] = ParentDataSource.CreateParameter(StringTable.DecodeString(110608), DBNull.Value);

            try
            {
                int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(110631), sp);
            }
            catch (Exception ex)
            {
                if (((ExtendedLogEntry)log).HandleException)
                    Logger.IsRetryable(ex);
                throw;
            }
        }

        #endregion Connection Log

        /// <summary>
        /// Deletes log entries by date and then runs a cleanup command, both in one transaction. It
        /// does nothing when restricted or when no date is given. On any error it rolls back
        /// quietly and reports through Logger.HandleError, without rethrowing.
        /// </summary>
        private void PurgeLogEntries(DateTime? modificationDate = null)
        {
            if (AppRuntime.IsRestricted)
            {
                return;
            }

            if (!modificationDate.HasValue)
            {
                return;
            }

            // The connection is opened through ParentDataSource and then Open is called on it
            // explicitly before the transaction starts; the using block disposes it on every path.
            using (IDbConnection connection = ParentDataSource.OpenConnection((int?)null, false))
            {
                connection.Open();
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    // The date is bound under a parameter name read from the string table, and the
                    // command text is read from the string table too; its row count is not used.
                    int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(112291), transaction, new IDbDataParameter[] { ParentDataSource.CreateParameter(StringTable.DecodeString(37934), modificationDate) }, -1);
                    // The cleanup command runs on the same transaction, so it is committed or
                    // rolled back together with the delete. The cast to SqlDataSource2 sits inside
                    // the try, so an InvalidCastException also leads to rollback.
                    int cleanupResult = ((SqlDataSource2)ParentDataSource).ExecuteCommand(StringTable.DecodeString(112445), transaction, (IDbDataParameter[])null, -1);
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    SqlDataSource2.RollbackQuietly(transaction);
                    Logger.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Assembles one purge statement from string-table fragments according to which arguments
        /// are set, binds a parameter for each appended condition, then runs a cleanup command
        /// followed by that statement in one transaction. Example: a connection id with a count of
        /// 5 appends the base text, the first separator, the connection-id fragment, the second
        /// separator and the count fragment, and binds the id and 5 in that order. Nothing happens
        /// when restricted.
        /// </summary>
        private void PurgeHistoryEntries(Guid? connectionId, int? entryCountToKeep, DateTime? modificationDate = null)
        {
            if (AppRuntime.IsRestricted)
            {
                return;
            }

            using (IDbConnection connection = ParentDataSource.OpenConnection((int?)null, false))
            {
                connection.Open();
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    var parameters = new System.Collections.Generic.List<IDbDataParameter>();
                    string sql = StringTable.DecodeString(112562);
                    // The separator starts as one string-table fragment and is replaced by another
                    // after the first appended condition, so later conditions get the second
                    // fragment.
                    string separator = StringTable.DecodeString(44413);

                    // With no arguments set, a fixed fragment is appended and a separate command
                    // runs first on the same transaction; its failure is passed to
                    // Logger.IsRetryable and does not stop the main purge.
                    if (!connectionId.HasValue && !entryCountToKeep.HasValue && !modificationDate.HasValue)
                    {
                        sql += separator;
                        sql += StringTable.DecodeString(112621);
                        separator = StringTable.DecodeString(39462);
                        try
                        {
                            int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(112656), transaction);
                        }
                        catch (Exception ex)
                        {
                            Logger.IsRetryable(ex);
                        }
                    }

                    if (connectionId.HasValue)
                    {
                        sql += separator;
                        sql += StringTable.DecodeString(107204);
                        separator = StringTable.DecodeString(39462);
                        parameters.Add(ParentDataSource.CreateParameter(StringTable.DecodeString(106013), connectionId.Value));
                    }

                    // This branch appends whatever separator is current without replacing it
                    // afterwards.
                    if (entryCountToKeep.HasValue)
                    {
                        sql += separator;
                        sql += StringTable.DecodeString(112968);
                        parameters.Add(ParentDataSource.CreateParameter(StringTable.DecodeString(34640), entryCountToKeep.Value));
                    }

                    if (modificationDate.HasValue)
                    {
                        // A date without a connection id appends the same fragment as the
                        // no-argument case and runs an extra date-bound command before the main
                        // one; that command's failure is also only passed to Logger.IsRetryable.
                        if (!connectionId.HasValue)
                        {
                            sql += separator;
                            sql += StringTable.DecodeString(112621);
                            separator = StringTable.DecodeString(39462);
                            try
                            {
                                int result = ParentDataSource.ExecuteCommand(StringTable.DecodeString(112981), transaction, new IDbDataParameter[] { ParentDataSource.CreateParameter(StringTable.DecodeString(37934), modificationDate.Value) }, -1);
                            }
                            catch (Exception ex)
                            {
                                Logger.IsRetryable(ex);
                            }
                        }

                        // The date condition is appended in every date case, so a date with no
                        // connection id adds two fragments and binds the date once here for the
                        // main statement.
                        sql += separator;
                        sql += StringTable.DecodeString(113337);
                        parameters.Add(ParentDataSource.CreateParameter(StringTable.DecodeString(37934), modificationDate.Value));
                    }

                    try
                    {
                        // Cleanup runs before the assembled statement on the same transaction, and
                        // Commit is reached only if both succeed.
                        int cleanupResult = ((SqlDataSource2)ParentDataSource).ExecuteCommand(StringTable.DecodeString(112445), transaction, (IDbDataParameter[])null, -1);
                        int result = ParentDataSource.ExecuteCommand(sql, transaction, parameters.ToArray(), -1);
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure in cleanup or the main statement is passed to
                        // Logger.IsRetryable and Commit is skipped; the using block then disposes
                        // the connection.
                        Logger.IsRetryable(ex);
                    }
                }
                catch
                {
                    // This rollback only runs for exceptions raised outside the inner try blocks,
                    // such as while building fragments or parameters.
                    SqlDataSource2.RollbackQuietly(transaction);
                }
            }
        }
    }
}
