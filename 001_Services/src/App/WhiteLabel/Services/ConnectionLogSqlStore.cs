/*
 * Stores and queries connection audit data in the SQL Server tables ConnectionLog, UserInfo and
 * LogMessage, going through the data source that is this provider's parent. Each kind of
 * connection event has its own writer, which builds a full parameter array and runs one shared
 * INSERT statement. UpdateConnectionLog and UpdateConnectionLogStatus change rows that already
 * exist, matching them by ID. Readers assemble a WHERE clause from whichever filter fields are
 * set, pair each predicate with a named parameter, and convert the returned DataTable into entity
 * arrays. The purge methods open their own connection and run their deletes inside one transaction
 * that is rolled back on failure, and most entry points do nothing, or return an empty or null
 * result, while AppRuntime.IsRestricted is set.
 */
namespace App
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.Utils;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Every database call in this provider goes through DataSource, the inherited Parent seen as a
    /// SQLServerConnectionDataSource. The provider keeps no per-instance state of its own, so all
    /// reads and writes depend only on the parent, the current user and the arguments passed in.
    /// </summary>
    public sealed class ConnectionLogSqlStore : SqlConnectionLogProvider
    {
        private const string InsertConnectionLogSql =
                    @"INSERT INTO 
                            ConnectionLog 
                            (
                                ID,
                                UserName,
                                MachineName,
                                Message,
                                ConnectionLogMessage,
                                ConnectionFriendlyName,
                                ConnectionTypeName,
                                ConnectionID,
                                ConnectionUserName,
                                StartDateTime,
                                EndDateTime,
                                StartDateTimeUTC,
                                EndDateTimeUTC,
                                GroupName,
                                Comment,
                                LoggedUserName,
                                Prompt,
                                ConnectionTypeID,
                                SessionID,
                                ResultID,
                                UserInfoID,
                                SupportClose,
                                CloseMode,
                                OpenConnectionMode,
                                HostExpanded,
                                MACAddress,
                                IPAddress,
                                IsEmbedded,
                                RepositoryID,
                                TicketNumber
                            ) 
                            VALUES
                            (
                                @ID, 
                                @UserName,
                                @MachineName, 
                                @Message,
                                @MessageType, 
                                @ConnectionFriendlyName, 
                                @ConnectionTypeName,
                                @ConnectionID, 
                                @ConnectionUserName,
                                @StartDate,
                                @EndDate,
                                @StartDateUTC,
                                @EndDateUTC,
                                @GroupName,
                                @Comment,
                                @LoggedUserName,
                                @Prompt,
                                @ConnectionTypeID,
                                @SessionID, 
                                @ResultID,
                                @UserInfoID,
                                @SupportClose,
                                @CloseMode,
                                @OpenConnectionMode,
                                @HostExpanded,
                                @MACAddress,
                                @IPAddress,
                                @IsEmbedded,
                                @RepositoryID,
                                @TicketNumber
                            )";

        private static string _cachedPassword;

        public ConnectionLogSqlStore()
        {
        }

        /// <summary>
        /// These capability answers are fixed constants for the base provider. Only IsAvailable
        /// varies: it follows AppInfo.IsDevelopmentComputer, so the provider reports itself
        /// unavailable on any machine where that flag is false.
        /// </summary>
        public override bool IsSupported => true;

        public override bool IsAvailable => AppInfo.IsDevelopmentComputer;

        public override bool SupportsFiltering => true;

        public override bool SupportsDateRange => true;

        public override bool SupportsTransactions => true;

        public override bool SupportsBatchInsert => true;

        /// <summary>
        /// Precondition for every method below: Parent must be a SQLServerConnectionDataSource. If
        /// it is not, the as-cast yields null and the first DataSource member access throws
        /// NullReferenceException.
        /// </summary>
        protected SQLServerConnectionDataSource DataSource => base.Parent as SQLServerConnectionDataSource;

        /// <summary>
        /// Forwards to DeleteLogsBefore. The DateTime argument always converts to a non-null
        /// DateTime?, so the null guard in that method never trips on this path.
        /// </summary>
        public override void PurgeLogs(DateTime date)
        {
            DeleteLogsBefore(date);
        }

        /// <summary>
        /// The PurgeHistory overloads differ only in which of connection ID, result ID and cut-off
        /// date they pass to DeleteHistory. With no arguments, neither ID is set, so DeleteHistory
        /// appends only its fragment for the case without IDs and adds no parameters.
        /// </summary>
        public override void PurgeHistory()
        {
            DeleteHistory(null, null, null);
        }

        /// <summary>
        /// The date-only purge passes no IDs, so DeleteHistory joins its no-ID fragment and the
        /// date fragment for rows without a connection ID, linking them with " AND ".
        /// </summary>
        public override void PurgeHistory(DateTime date)
        {
            DeleteHistory(null, null, date);
        }

        public override void PurgeHistory(Guid connectionID)
        {
            DeleteHistory(connectionID, null, null);
        }

        public override void PurgeHistory(Guid connectionID, int resultID)
        {
            DeleteHistory(connectionID, resultID, null);
        }

        /// <summary>
        /// Builds the administration view over ConnectionLog joined to UserInfo, returning rows
        /// newest first by StartDateTime. Unlike GetConnectionLogs, it always adds a ContextID
        /// predicate, so the query is narrowed to the default repository context even when every
        /// filter field is empty.
        /// </summary>
        public override ConnectionLogEntity[] GetAdministrationLogs(LogAdministrationFilter logAdministrationFilter)
        {
            // A restricted runtime gets an empty array, not null, so callers can enumerate the
            // result without a null check.
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            List<string> predicates = new List<string>();
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            // Each date bound is applied on its own. A start bound tests StartDateTime and an end
            // bound tests EndDateTime, so a row must start at or after the start and end at or
            // before the end. A row whose EndDateTime is NULL fails any end bound, because a
            // comparison with NULL is not true in SQL.
            if (logAdministrationFilter.StartDate != null)
            {
                predicates.Add("(cl.StartDateTime >= @StartDate)");
                parameterList.Add(DataSource.CreateParameter("@StartDate", logAdministrationFilter.StartDate.Value));
            }

            if (logAdministrationFilter.EndDate != null)
            {
                predicates.Add("(cl.EndDateTime <= @EndDate)");
                parameterList.Add(DataSource.CreateParameter("@EndDate", logAdministrationFilter.EndDate.Value));
            }

            // The UTC bounds test the separate *UTC columns with the same rules, so local and UTC
            // bounds can be combined and all must hold.
            if (logAdministrationFilter.StartDateUTC != null)
            {
                predicates.Add("(cl.StartDateTimeUTC >= @StartDateUTC)");
                parameterList.Add(DataSource.CreateParameter("@StartDateUTC", logAdministrationFilter.StartDateUTC.Value));
            }

            if (logAdministrationFilter.EndDateUTC != null)
            {
                predicates.Add("(cl.EndDateTimeUTC <= @EndDateUTC)");
                parameterList.Add(DataSource.CreateParameter("@EndDateUTC", logAdministrationFilter.EndDateUTC.Value));
            }

            // The predicate tests both the row's own UserName and the joined UserInfo name, so the
            // same value is bound twice under two names. It is passed as given, so LIKE matches
            // the whole value unless the caller includes % or _ wildcards. For example, "adm"
            // matches only a user named exactly adm.
            if (!string.IsNullOrEmpty(logAdministrationFilter.UserName))
            {
                predicates.Add("((cl.UserName LIKE @SessUserName) OR (u.UserName LIKE @UserName))");
                parameterList.Add(DataSource.CreateParameter("@UserName", logAdministrationFilter.UserName));
                parameterList.Add(DataSource.CreateParameter("@SessUserName", logAdministrationFilter.UserName));
            }

            // MachineName, TicketNumber and LoggedUserName also reach LIKE unchanged, so each
            // matches the whole value unless the caller writes wildcards into the filter.
            if (!string.IsNullOrEmpty(logAdministrationFilter.MachineName))
            {
                predicates.Add("(cl.MachineName LIKE @MachineName)");
                parameterList.Add(DataSource.CreateParameter("@MachineName", logAdministrationFilter.MachineName));
            }

            if (!string.IsNullOrEmpty(logAdministrationFilter.TicketNumber))
            {
                predicates.Add("(cl.TicketNumber LIKE @TicketNumber)");
                parameterList.Add(DataSource.CreateParameter("@TicketNumber", logAdministrationFilter.TicketNumber));
            }

            if (!string.IsNullOrEmpty(logAdministrationFilter.LoggedUserName))
            {
                predicates.Add("(cl.LoggedUserName LIKE @LoggedUserName)");
                parameterList.Add(DataSource.CreateParameter("@LoggedUserName", logAdministrationFilter.LoggedUserName));
            }

            // Message is the only field in this method passed through WrapWithWildcards, with both
            // flags true. It is the free-text search, while the fields above are compared as
            // given.
            if (!string.IsNullOrEmpty(logAdministrationFilter.Message))
            {
                predicates.Add("(cl.Message LIKE @Message)");
                parameterList.Add(DataSource.CreateParameter("@Message", WrapWithWildcards(logAdministrationFilter.Message, true, true)));
            }

            // This predicate is added unconditionally, so the predicate list always has at least
            // one entry by the time the query is built.
            predicates.Add("(cl.ContextID = @ContextID)");
            parameterList.Add(DataSource.CreateParameter("@ContextID", AuditConstants.DefaultRepositoryId));

            if (predicates.Count == 0)
            {
                return null;
            }

            // Only the fixed predicate literals built above are formatted into the SQL text,
            // joined by SqlDataSource2.JoinStrings; every filter value travels in parameterList.
            // The LEFT OUTER JOIN keeps log rows that have no matching UserInfo, and u.UserName is
            // then NULL while SessUserName still carries the row's own name.
            return EntityConverter.ToConnectionLogEntities(DataSource.ExecuteDataTable(string.Format(
                        @"SELECT 
                            cl.ID,
                            cl.ConnectionID,
                            cl.SessionID,
                            cl.UserInfoID,
                            cl.StartDateTime,
                            cl.EndDateTime,
                            cl.StartDateTimeUTC,
                            cl.EndDateTimeUTC,
                            u.UserName,
                            cl.UserName AS SessUserName,
                            cl.GroupName,
                            cl.MachineName,
                            cl.ConnectionFriendlyName,
                            cl.Message,
                            cl.ContextID,
                            cl.Active,
                            cl.Comment,
                            cl.Prompt,
                            cl.ClosePrompt,
                            cl.LoggedUserName,
                            cl.HostExpanded,
                            cl.IPAddress,
                            cl.MACAddress,
                            cl.RepositoryID,
                            cl.TicketNumber
                        FROM
                            [dbo].[ConnectionLog] AS cl
                                LEFT OUTER JOIN [dbo].[UserInfo] AS u ON cl.UserInfoID = u.ID
                        WHERE
                            {0}
                        ORDER BY cl.StartDateTime DESC",
                        SqlDataSource2.JoinStrings(predicates))

                        , parameterList.ToArray()));
        }

        /// <summary>
        /// Returns the stored log text for one result of one connection, decrypted by the current
        /// security provider. It returns null when restricted, when no text is stored, or on any
        /// failure.
        /// </summary>
        public override string GetHistoryData(Guid connectionID, int resultID)
        {
            if (AppRuntime.IsRestricted)
            {
                return null;
            }

            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            // @ID carries resultID and is compared with the ResultID column, not with the row's ID
            // column. The connection ID must match too, so a result ID from another connection
            // returns nothing.
            parameterList.Add(DataSource.CreateParameter("@ID", resultID));
            parameterList.Add(DataSource.CreateParameter("@ConnectionID", connectionID));

            try
            {
                // ExecuteScalar reads the first column of the first matching row. If several rows
                // share the same ResultID and ConnectionID, only one of them is returned.
                string logText = DataSource.ExecuteScalar<string>(
                    @"SELECT
                        [LogText]
                    FROM
                        [dbo].[ConnectionLog] AS cl 
                    WHERE
                        cl.ResultID = @ID AND cl.ConnectionID = @ConnectionID",
                        parameterList.ToArray());

                // An empty or missing text returns null without calling the decryptor, so the
                // security provider only ever receives non-empty input from this method.
                if (string.IsNullOrEmpty(logText))
                {
                    return null;
                }

                // Parent is cast directly to ConnectionContext2. An InvalidCastException from that
                // cast, like any decryption error, lands in the catch below.
                return SecurityProviderRegistry.CurrentSecurityProvider.DecryptLogData((ConnectionContext2)base.Parent, connectionID, logText);
            }
            catch (Exception exc)
            {
                // Every failure is logged and turned into null, so a caller sees the same result
                // for a missing entry and for a failed read or decrypt.
                Logger.HandleError(exc);

                return null;
            }
        }


        /// <summary>
        /// General search over ConnectionLog with optional filters on connection, dates, users,
        /// machine, ticket, name, group, text fields and repository. It adds no implicit context
        /// predicate, and returns an empty array instead of querying when no filter is set.
        /// </summary>
        public override ConnectionLogEntity[] GetConnectionLogs(LogFilter logFilter)
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            List<string> predicates = new List<string>();
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            // The connection filter uses equality, not LIKE, and is bound as a Guid taken from the
            // nullable value.
            if (logFilter.ConnectionID.HasValue)
            {
                predicates.Add("(cl.ConnectionID = @ConnectionID)");
                parameterList.Add(DataSource.CreateParameter("@ConnectionID", logFilter.ConnectionID.Value));
            }

            if (logFilter.StartDate != null)
            {
                predicates.Add("(cl.StartDateTime >= @StartDate)");
                parameterList.Add(DataSource.CreateParameter("@StartDate", logFilter.StartDate.Value));
            }

            if (logFilter.EndDate != null)
            {
                predicates.Add("(cl.EndDateTime <= @EndDate)");
                parameterList.Add(DataSource.CreateParameter("@EndDate", logFilter.EndDate.Value));
            }

            if (logFilter.StartDateUTC != null)
            {
                predicates.Add("(cl.StartDateTimeUTC >= @StartDateUTC)");
                parameterList.Add(DataSource.CreateParameter("@StartDateUTC", logFilter.StartDateUTC.Value));
            }

            if (logFilter.EndDateUTC != null)
            {
                predicates.Add("(cl.EndDateTimeUTC <= @EndDateUTC)");
                parameterList.Add(DataSource.CreateParameter("@EndDateUTC", logFilter.EndDateUTC.Value));
            }

            // As in GetAdministrationLogs, the user filter tests both the row's UserName and the
            // joined UserInfo.UserName, binding the value twice. MachineName, TicketNumber,
            // ConnectionName and LoggedUserName below are also passed without added wildcards.
            if (!string.IsNullOrEmpty(logFilter.UserName))
            {
                predicates.Add("((cl.UserName LIKE @SessUserName) OR (u.UserName LIKE @UserName))");
                parameterList.Add(DataSource.CreateParameter("@UserName", logFilter.UserName));
                parameterList.Add(DataSource.CreateParameter("@SessUserName", logFilter.UserName));
            }

            if (!string.IsNullOrEmpty(logFilter.MachineName))
            {
                predicates.Add("(cl.MachineName LIKE @MachineName)");
                parameterList.Add(DataSource.CreateParameter("@MachineName", logFilter.MachineName));
            }

            if (!string.IsNullOrEmpty(logFilter.TicketNumber))
            {
                predicates.Add("(cl.TicketNumber LIKE @TicketNumber)");
                parameterList.Add(DataSource.CreateParameter("@TicketNumber", logFilter.TicketNumber));
            }

            if (!string.IsNullOrEmpty(logFilter.ConnectionName))
            {
                predicates.Add("(cl.ConnectionFriendlyName LIKE @ConnectionFriendlyName)");
                parameterList.Add(DataSource.CreateParameter("@ConnectionFriendlyName", logFilter.ConnectionName));
            }

            if (!string.IsNullOrEmpty(logFilter.LoggedUserName))
            {
                predicates.Add("(cl.LoggedUserName LIKE @LoggedUserName)");
                parameterList.Add(DataSource.CreateParameter("@LoggedUserName", logFilter.LoggedUserName));
            }

            // GroupName, Message, Comment, Prompt and ClosePrompt are wrapped with
            // WrapWithWildcards, so these text fields behave as searches. The name and user fields
            // above are compared as given.
            if (!string.IsNullOrEmpty(logFilter.GroupName))
            {
                predicates.Add("(cl.GroupName LIKE @GroupName)");
                parameterList.Add(DataSource.CreateParameter("@GroupName", WrapWithWildcards(logFilter.GroupName, true, true)));
            }

            if (!string.IsNullOrEmpty(logFilter.Message))
            {
                predicates.Add("(cl.Message LIKE @Message)");
                parameterList.Add(DataSource.CreateParameter("@Message", WrapWithWildcards(logFilter.Message, true, true)));
            }

            if (!string.IsNullOrEmpty(logFilter.Comment))
            {
                predicates.Add("(cl.Comment LIKE @Comment)");
                parameterList.Add(DataSource.CreateParameter("@Comment", WrapWithWildcards(logFilter.Comment, true, true)));
            }

            if (!string.IsNullOrEmpty(logFilter.Prompt))
            {
                predicates.Add("(cl.Prompt LIKE @Prompt)");
                parameterList.Add(DataSource.CreateParameter("@Prompt", WrapWithWildcards(logFilter.Prompt, true, true)));
            }

            if (!string.IsNullOrEmpty(logFilter.ClosePrompt))
            {
                predicates.Add("(cl.ClosePrompt LIKE @ClosePrompt)");
                parameterList.Add(DataSource.CreateParameter("@ClosePrompt", WrapWithWildcards(logFilter.ClosePrompt, true, true)));
            }

            // The outer check already rejects null and empty, so the inner IsNullOrWhiteSpace
            // branch fires only for whitespace. For example, a RepositoryID of "   " becomes
            // AuditConstants.DefaultRepositoryId before SqlValues.ToGuidOrNull converts it.
            if (!string.IsNullOrEmpty(logFilter.RepositoryID))
            {
                predicates.Add("(cl.RepositoryID = @RepositoryID)");
                parameterList.Add(DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(string.IsNullOrWhiteSpace(logFilter.RepositoryID) ? AuditConstants.DefaultRepositoryId.ToString() : logFilter.RepositoryID)));
            }

            // With no filter set, the method returns an empty array instead of reading the whole
            // table.
            if (predicates.Count == 0)
            {
                return new ConnectionLogEntity[0];
            }

            // The selected columns and ordering match GetAdministrationLogs, so
            // EntityConverter.ToConnectionLogEntities handles both results the same way.
            return EntityConverter.ToConnectionLogEntities(DataSource.ExecuteDataTable(string.Format(
                        @"SELECT 
                            cl.ID,
                            cl.ConnectionID,
                            cl.SessionID,
                            cl.UserInfoID,
                            cl.StartDateTime,
                            cl.EndDateTime,
                            cl.StartDateTimeUTC,
                            cl.EndDateTimeUTC,
                            u.UserName,
                            cl.UserName AS SessUserName,
                            cl.GroupName,
                            cl.MachineName,
                            cl.ConnectionFriendlyName,
                            cl.Message,
                            cl.ContextID,
                            cl.Active,
                            cl.Comment,
                            cl.Prompt,
                            cl.ClosePrompt,
                            cl.LoggedUserName,
                            cl.HostExpanded,
                            cl.IPAddress,
                            cl.MACAddress,
                            cl.RepositoryID,
                            cl.TicketNumber
                        FROM
                            [dbo].[ConnectionLog] AS cl
                                LEFT OUTER JOIN [dbo].[UserInfo] AS u ON cl.UserInfoID = u.ID
                        WHERE
                            {0}
                        ORDER BY cl.StartDateTime DESC",
                        SqlDataSource2.JoinStrings(predicates))

                        , parameterList.ToArray()));
        }

        /// <summary>
        /// Returns null when restricted, while the other array-returning readers here return an
        /// empty array, so callers of this method need a null check.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogsByConnection(Guid connectionID)
        {
            if (AppRuntime.IsRestricted)
            {
                return null;
            }

            // TOP(@MessageType) limits the result to the value bound below, 4, so at most four
            // rows of one connection are returned, newest first. This query selects more columns
            // than GetConnectionLogs, including Text, MessageType, MessageCategory, Title and
            // Host.
            string sql = @"
                        SELECT TOP(@MessageType)
                            cl.ID,
                            cl.ConnectionID,
                            cl.SessionID,
                            cl.UserInfoID,
                            cl.StartDateTime,
                            cl.EndDateTime,
                            cl.StartDateTimeUTC,
                            cl.EndDateTimeUTC,
                            u.UserName,
                            cl.UserName AS SessUserName,
                            cl.GroupName,
                            cl.MachineName,
                            cl.ConnectionFriendlyName,
                            cl.Message,
                            cl.ContextID,
                            cl.Text,
                            cl.Active,
                            cl.MessageType,
                            cl.MessageCategory,
                            cl.ConnectionTypeName,
                            cl.ConnectionTypeID,
                            cl.Title,
                            cl.Comment,
                            cl.Prompt,
                            cl.ClosePrompt,
                            cl.LoggedUserName,
                            cl.HostExpanded,
                            cl.Host,
                            cl.IPAddress,
                            cl.MACAddress,
                            cl.RepositoryID,
                            cl.TicketNumber
                        FROM
                            [dbo].[ConnectionLog] AS cl
                                LEFT OUTER JOIN [dbo].[UserInfo] AS u ON cl.UserInfoID = u.ID
                        WHERE
                            cl.ConnectionID = @ConnectionID AND cl.StartDateTime > @StartDate
                        ORDER BY cl.StartDateTime DESC";

            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            parameterList.Add(DataSource.CreateParameter("@MessageType", 4));
            parameterList.Add(DataSource.CreateParameter("@ConnectionID", connectionID));
            // The cut-off is local time: DateTime.Now minus seven days, moved back to the start of
            // that day by DateUtils.GetStartOfDay. Called at 15:30, the window starts at midnight
            // seven days earlier, so it spans seven days and fifteen and a half hours. Rows
            // exactly at the cut-off are excluded, because the SQL uses >.
            parameterList.Add(DataSource.CreateParameter("@StartDate", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7))));
            parameterList.Add(DataSource.CreateParameter("@ContextID", AuditConstants.DefaultRepositoryId.ToString()));
            parameterList.Add(DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(string.IsNullOrWhiteSpace(DataSource.RepositoryId) ? AuditConstants.DefaultRepositoryId.ToString() : DataSource.RepositoryId)));

            return EntityConverter.ToConnectionLogEntities(DataSource.ExecuteDataTable(sql, parameterList.ToArray()));
        }

        /// <summary>
        /// Reads every ConnectionLog row started after the same seven-day cut-off, across all
        /// connections. It returns an empty array when restricted.
        /// </summary>
        public override ConnectionLogEntity[] GetRecentConnectionLogs()
        {
            if (AppRuntime.IsRestricted)
            {
                return new ConnectionLogEntity[0];
            }

            // Every non-aggregate selected column appears in GROUP BY, as SQL Server requires.
            // Adding a selected column therefore means adding it to GROUP BY as well, or the
            // statement fails. COUNT(cl.ConnectionID) is returned as ConnectionCount and also
            // drives the descending order.
            string sql = @"
                        SELECT
                            cl.ID,
                            cl.ConnectionID,
                            cl.SessionID,
                            cl.UserInfoID,
                            cl.StartDateTime,
                            cl.EndDateTime,
                            cl.StartDateTimeUTC,
                            cl.EndDateTimeUTC,
                            u.UserName,
                            cl.UserName AS SessUserName,
                            cl.GroupName,
                            cl.MachineName,
                            cl.ConnectionFriendlyName,
                            cl.Message,
                            cl.ContextID,
                            cl.Text,
                            cl.Active,
                            cl.MessageType,
                            cl.MessageCategory,
                            cl.ConnectionTypeName,
                            cl.ConnectionTypeID,
                            cl.Title,
                            cl.Comment,
                            cl.Prompt,
                            cl.ClosePrompt,
                            cl.LoggedUserName,
                            cl.HostExpanded,
                            cl.Host,
                            cl.IPAddress,
                            cl.MACAddress,
                            cl.RepositoryID,
                            cl.TicketNumber,
                            COUNT(cl.ConnectionID) AS ConnectionCount
                        FROM
                            [dbo].[ConnectionLog] AS cl
                                LEFT OUTER JOIN [dbo].[UserInfo] AS u ON cl.UserInfoID = u.ID
                        WHERE cl.StartDateTime > @StartDate
                        GROUP BY
                            cl.ID,
                            cl.ConnectionID,
                            cl.SessionID,
                            cl.UserInfoID,
                            cl.StartDateTime,
                            cl.EndDateTime,
                            cl.StartDateTimeUTC,
                            cl.EndDateTimeUTC,
                            u.UserName,
                            cl.UserName,
                            cl.GroupName,
                            cl.MachineName,
                            cl.ConnectionFriendlyName,
                            cl.Message,
                            cl.ContextID,
                            cl.Text,
                            cl.Active,
                            cl.MessageType,
                            cl.MessageCategory,
                            cl.ConnectionTypeName,
                            cl.ConnectionTypeID,
                            cl.Title,
                            cl.Comment,
                            cl.Prompt,
                            cl.ClosePrompt,
                            cl.LoggedUserName,
                            cl.HostExpanded,
                            cl.Host,
                            cl.IPAddress,
                            cl.MACAddress,
                            cl.RepositoryID,
                            cl.TicketNumber
                        ORDER BY COUNT(cl.ConnectionID) DESC";

            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            parameterList.Add(DataSource.CreateParameter("@MessageType", 4));
            // Same local start-of-day cut-off as GetRecentConnectionLogsByConnection: midnight
            // seven days before the current date.
            parameterList.Add(DataSource.CreateParameter("@StartDate", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7))));
            parameterList.Add(DataSource.CreateParameter("@ContextID", SqlValues.ToGuidOrNull(AuditConstants.DefaultRepositoryId.ToString())));
            parameterList.Add(DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(string.IsNullOrWhiteSpace(DataSource.RepositoryId) ? AuditConstants.DefaultRepositoryId.ToString() : DataSource.RepositoryId)));

            return EntityConverter.ToConnectionLogEntities(DataSource.ExecuteDataTable(sql, parameterList.ToArray()));
        }

        /// <summary>
        /// Returns session recording episodes: the ConnectionLog rows whose LogText is read back
        /// under the alias Data. They can be narrowed by connection and by date range, and no
        /// filter at all yields an empty array.
        /// </summary>
        public override SessionRecordingEpisodeEntity[] GetSessionRecordingEpisodes(SessionRecordingFilter filter)
        {
            if (AppRuntime.IsRestricted)
            {
                return new SessionRecordingEpisodeEntity[0];
            }

            List<string> predicates = new List<string>();
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            if (filter.ConnectionID.HasValue)
            {
                predicates.Add("(cl.ConnectionID = @ConnectionID)");
                parameterList.Add(DataSource.CreateParameter("@ConnectionID", filter.ConnectionID.Value));
            }

            // As in the other readers, the start bound tests StartDateTime and the end bound tests
            // EndDateTime. An episode with no end time therefore drops out whenever an end bound
            // is given.
            if (filter.StartDate != null)
            {
                predicates.Add("cl.StartDateTime >= @StartDate");
                parameterList.Add(DataSource.CreateParameter("@StartDate", filter.StartDate.Value));
            }

            if (filter.EndDate != null)
            {
                predicates.Add("cl.EndDateTime <= @EndDate");
                parameterList.Add(DataSource.CreateParameter("@EndDate", filter.EndDate.Value));
            }

            if (predicates.Count == 0)
            {
                return new SessionRecordingEpisodeEntity[0];
            }

            // The result is mapped by ToSessionRecordingEpisodes, not EntityConverter, so the
            // selected column list must match what SessionRecordingEpisodeEntity.FromDataRow
            // reads.
            return ToSessionRecordingEpisodes(DataSource.ExecuteDataTable(string.Format(
                        @"SELECT 
                            cl.LogText AS Data,
                            cl.StartDateTime,
                            cl.EndDateTime,
                            cl.ID,
                            cl.ConnectionID,
                            cl.SessionID,
                            cl.ConnectionFriendlyName,
                            cl.Title,
                            cl.MachineName,
                            cl.UserInfoID,
                            u.UserName,
                            cl.ConnectionTypeName,
                            cl.LoggedUserName,
                            cl.RepositoryID,
                            cl.TicketNumber
                        FROM
                            [dbo].[ConnectionLog] AS cl 
                                LEFT OUTER JOIN [dbo].[UserInfo] AS u ON cl.UserInfoID = u.ID
                        WHERE
                            {0}
                        ORDER BY cl.StartDateTime DESC",
                        SqlDataSource2.JoinStrings(predicates))

                        , parameterList.ToArray()));

        }

        /// <summary>
        /// Searches the separate LogMessage table written by WriteLog(LogMessage). A null filter
        /// gives an empty array. Parameters here carry an explicit SqlDbType, and the text
        /// parameters also carry sizes of 256 and 1000.
        /// </summary>
        public override LogMessageEntity[] GetLogMessages(LogServerFilter filter)
        {
            if (filter == null)
            {
                return new LogMessageEntity[0];
            }

            List<string> predicates = new List<string>();
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            
            // Category and MessageType are compared for equality as Int parameters. UserName and
            // Text below are wrapped with WrapWithWildcards before LIKE.
            if (filter.Category != null)
            {
                predicates.Add("(MessageCategory = @MessageCategory)");
                parameterList.Add(DataSource.CreateParameter("@MessageCategory", SqlDbType.Int, filter.Category.Value));
            }

            if (filter.MessageType != null)
            {
                predicates.Add("(MessageType = @MessageType)");
                parameterList.Add(DataSource.CreateParameter("@MessageType", SqlDbType.Int, filter.MessageType.Value));
            }

            if (!string.IsNullOrEmpty(filter.UserName))
            {
                predicates.Add("(UserName LIKE @UserName)");
                parameterList.Add(DataSource.CreateParameter("@UserName", SqlDbType.NVarChar, WrapWithWildcards(filter.UserName, true, true), 256));
            }

            if (!string.IsNullOrEmpty(filter.Text))
            {
                predicates.Add("(Message Like @Message)");
                parameterList.Add(DataSource.CreateParameter("@Message", SqlDbType.NVarChar, WrapWithWildcards(filter.Text, true, true), 1000));
            }

            // When both bounds are set, ToDate is stretched to the end of its day: one day added,
            // then one millisecond removed. For a ToDate at midnight of day D this gives D at
            // 23:59:59.999. SqlDbType.DateTime keeps only about 1/300 second, so SQL Server rounds
            // .999 up to midnight of D+1, and "< @EndDate" keeps the whole of day D.
            if (filter.FromDate != null)
            {
                if (filter.ToDate != null)
                {
                    predicates.Add("(CreationDate >= @FromDate AND CreationDate < @EndDate)");
                    parameterList.Add(DataSource.CreateParameter("@FromDate", SqlDbType.DateTime, filter.FromDate.Value));
                    parameterList.Add(DataSource.CreateParameter("@EndDate", SqlDbType.DateTime, filter.ToDate.Value.AddDays(1).AddMilliseconds(-1)));
                }
                else
                {
                    predicates.Add("(CreationDate >= @FromDate)");
                    parameterList.Add(DataSource.CreateParameter("@FromDate", SqlDbType.DateTime, filter.FromDate.Value));
                }
            }
            else if (filter.ToDate != null)
            {
                // With only ToDate set, the value is used exactly as given, so only messages
                // created strictly before that instant match.
                predicates.Add("(CreationDate < @EndDate)");
                parameterList.Add(DataSource.CreateParameter("@EndDate", SqlDbType.DateTime, filter.ToDate.Value));
            }

            // The repository predicate is skipped only when DataSource.IsRDMSMode is true and no
            // RepositoryID is given, which returns messages of every context. Otherwise a null,
            // empty or whitespace RepositoryID falls back to AuditConstants.DefaultRepositoryId.
            if (!DataSource.IsRDMSMode || !string.IsNullOrEmpty(filter.RepositoryID))
            {
                predicates.Add("(ContextID = @RepositoryID)");
                object repositoryID = SqlValues.ToGuidOrNull(string.IsNullOrWhiteSpace(filter.RepositoryID) ? AuditConstants.DefaultRepositoryId.ToString() : filter.RepositoryID);
                parameterList.Add(DataSource.CreateParameter("@RepositoryID", repositoryID));
            }

            string query = @"
                        SELECT
                            ID,
                            CreationDate,
                            Message,
                            MessageCategory,
                            MessageType,
                            MachineName,
                            UserInfoID,
                            ContextID,
                            Title,
                            UserName
                        FROM
                            [dbo].[LogMessage]";

            // WHERE is appended only when at least one predicate exists. Aggregate without a seed
            // throws InvalidOperationException on an empty sequence, so the guard is required.
            if (predicates.Count > 0)
            {
                query = string.Format("{0} WHERE {1}", query, predicates.Aggregate((a, b) => a + " AND " + b));
            }

            // The conversion uses the base provider's static ToLogMessageEntities, so the selected
            // columns must match what that converter expects.
            return SqlConnectionLogProvider.ToLogMessageEntities(DataSource.ExecuteDataTable(query, parameterList.ToArray()));
        }

        /// <summary>
        /// Writes the end of a connection onto the row whose ID equals log.ResultID.
        /// LogConnectionMessage(ConnectionResultEntry) inserts rows with that same ID, and this is
        /// how the two are linked. If no such row exists yet, the batch first inserts a bare row
        /// holding only that ID, so the UPDATE always has a target.
        /// </summary>
        public override void UpdateConnectionLog(AuditAction log)
        {
            if (AppRuntime.IsRestricted || log == null)
            {
                return;
            }

            // While the close mode is Active, EndTime stays DBNull and LoggedUserName receives
            // null through SqlValues.ToDbValue. Any other close mode fills both: EndTime from the
            // entry and LoggedUserName from CurrentUser2.UserName2.
            object endTime = DBNull.Value;
            string data = null;

            if (log.CloseMode != LogConnectionClosedMode.Active)
            {
                endTime = ((ExtendedLogEntry)log).StartDateTime;
                data = CurrentUser2.UserName2;
            }

            // The direct casts to ExtendedLogEntry throw InvalidCastException if log is not one.
            // That exception is raised before the try block, so the HandleException check never
            // sees it.
            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@EndDate", ((ExtendedLogEntry)log).EndDateTime),
                DataSource.CreateParameter("@EndDateUTC", ((ExtendedLogEntry)log).EndDateTimeUtc),
                DataSource.CreateParameter("@EndTime", endTime),
                DataSource.CreateParameter("@Data", SqlValues.ToDbValue(data, 256)),
                DataSource.CreateParameter("@CloseMode", log.CloseMode),
                DataSource.CreateParameter("@ClosePrompt", log.ClosePrompt),
                DataSource.CreateParameter("@ActiveTime", log.ActiveTime),
                DataSource.CreateParameter("@ID", log.ResultID),
            };


            try
            {
                // The existence check, the optional insert and the update run as one batch on one
                // command, so the row is never updated before it exists.
                int count = DataSource.ExecuteCommand(@"
                    IF NOT EXISTS (SELECT ID FROM ConnectionLog WHERE ID = @ID)
                    BEGIN
                        INSERT INTO ConnectionLog (ID) VALUES (@ID)
                    END

                    UPDATE ConnectionLog SET 
                        EndDateTime = @EndDate,
                        EndDateTimeUTC = @EndDateUTC,
                        EndTime = @EndTime,
                        LoggedUserName = @Data,
                        CloseMode = @CloseMode,
                        ClosePrompt = @ClosePrompt,
                        ActiveTime = @ActiveTime
                    WHERE 
                        ID = @ID", parameterList);
            }
            catch (Exception exc)
            {
                // Logger.IsRetryable is consulted only when the entry asks for it through
                // HandleException. In both cases the bare throw rethrows the original exception
                // with its stack trace to the caller.
                if (((ExtendedLogEntry)log).HandleException)
                {
                    bool value = Logger.IsRetryable(exc);
                }

                throw;
            }
        }

        /// <summary>
        /// Updates the State, Comment, Prompt and ClosePrompt columns of the row matching cc.ID.
        /// When no row matches, the UPDATE affects zero rows and nothing is created, unlike
        /// UpdateConnectionLog.
        /// </summary>
        public override void UpdateConnectionLogStatus(ConnectionLogEntity cc)
        {
            if (AppRuntime.IsRestricted || cc == null)
            {
                return;
            }

            // Status passes through SqlValues.ToDbValue with 50. Comment, Prompt and ClosePrompt
            // are bound as given.
            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@State", SqlValues.ToDbValue(cc.Status, 50)),
                DataSource.CreateParameter("@Comment", cc.Comment),
                DataSource.CreateParameter("@Prompt", cc.Prompt),
                DataSource.CreateParameter("@ClosePrompt", cc.ClosePrompt),
                DataSource.CreateParameter("@ID", cc.ID),
            };
            // Exceptions go to Logger.IsRetryable and are not rethrown, so a failed status update
            // is invisible to the caller.
            try
            {
                int count = DataSource.ExecuteCommand(
                    @"UPDATE ConnectionLog SET 
                        State = @State,
                        Comment = @Comment,
                        Prompt = @Prompt,
                        ClosePrompt = @ClosePrompt
                    WHERE 
                        ID = @ID", parameterList);
            }
            catch (Exception Exc)
            {
                Logger.IsRetryable(Exc);
            }
        }

        /// <summary>
        /// Turns each DataRow into a new SessionRecordingEpisodeEntity through FromDataRow and
        /// keeps the table's row order, which the query sets to newest first. A null table gives an
        /// empty array instead of throwing.
        /// </summary>
        protected static SessionRecordingEpisodeEntity[] ToSessionRecordingEpisodes(DataTable table)
        {
            if (table == null)
            {
                return new SessionRecordingEpisodeEntity[0];
            }

            List<SessionRecordingEpisodeEntity> episodes = new List<SessionRecordingEpisodeEntity>();

            foreach (DataRow row in table.Rows)
            {
                SessionRecordingEpisodeEntity episode = new SessionRecordingEpisodeEntity();
                episode.FromDataRow(row);
                episodes.Add(episode);
            }

            return episodes.ToArray();
        }

        /// <summary>
        /// Appends one row to LogMessage. A null Message or a restricted runtime writes nothing.
        /// </summary>
        protected override void WriteLog(LogMessage e)
        {
            if (AppRuntime.IsRestricted || e.Message == null)
            {
                return;
            }

            try
            {
                // The parameter list is built inside the try block, so failures while reading the
                // current user or creating parameters are caught and passed to Logger.IsRetryable
                // as well. Nothing is rethrown, so the caller never sees a logging failure.
                List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
                parameterList.Add(DataSource.CreateParameter("@Message", e.Message));
                parameterList.Add(DataSource.CreateParameter("@UserName", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)));
                parameterList.Add(DataSource.CreateParameter("@Title", SqlValues.ToDbValue(e.Title, 100)));
                parameterList.Add(DataSource.CreateParameter("@MessageCategory", e.MessageCategory));
                parameterList.Add(DataSource.CreateParameter("@MessageType", e.MessageType));
                parameterList.Add(DataSource.CreateParameter("@MachineName", SqlValues.ToDbValue(Environment.MachineName, 256)));
                // UserInfoID is bound as null when its string form is null or empty. Otherwise it
                // goes through SqlValues.ToDbValue.
                parameterList.Add(DataSource.CreateParameter("@UserInfoID", string.IsNullOrEmpty(CurrentUser2.UserInfoID.ToString()) ? null : (object)SqlValues.ToDbValue(CurrentUser2.UserInfoID)));
                parameterList.Add(DataSource.CreateParameter("@ContextID", e.ContextID));
                // CreationDate comes from the server's GETDATE(), not from the client. The date
                // filters in GetLogMessages therefore compare against the database server's clock.
                int count = DataSource.ExecuteCommand(
                    @"INSERT INTO 
                            [dbo].[LogMessage] 
                            (
                                CreationDate,
                                Message,
                                UserName,
                                Title,
                                MessageCategory,
                                MessageType,
                                MachineName,
                                UserInfoID,
                                ContextID
                            ) 
                            VALUES
                            (
                                GETDATE(),
                                @Message,
                                @UserName,
                                @Title,
                                @MessageCategory,
                                @MessageType,
                                @MachineName,
                                @UserInfoID,
                                @ContextID
                            )", parameterList.ToArray());
            }
            catch (Exception exc)
            {
                Logger.IsRetryable(exc);
            }
        }

        /// <summary>
        /// Records a detail entry for a connection as a CommandResult row with no end times and no
        /// prompt. The argument is cast to ConnectionEntry to reach the connection and to
        /// ExtendedLogEntry for message, dates, comment, repository and ticket, and either cast
        /// throws InvalidCastException if the object is not of that type.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionDetailLogRequest e)
        {
            if (AppRuntime.IsRestricted || e == null)
            {
                return;
            }

            Connection connection = ((ConnectionEntry)e).Connection;
            // The type ID is looked up once and reused in the parameter array. The other
            // LogConnectionMessage overloads follow the same pattern.
            object connectionTypeId = ConnectionInfo.GetConnectionTypeId(connection);

            // The array's order does not matter, because SQL Server matches parameters by name.
            // Its set of names must still cover every @name in InsertConnectionLogSql, so it stays
            // aligned with the five other insert arrays in this class. Guid.NewGuid() gives each
            // call a fresh row ID, so logging the same event twice stores two rows.
            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@UserName", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                DataSource.CreateParameter("@MachineName", SqlValues.ToDbValue(Environment.MachineName, 256)),
                DataSource.CreateParameter("@Message", SqlValues.ToDbValue(((ExtendedLogEntry)e).Message, 0)),
                DataSource.CreateParameter("@MessageType", ConnectionLogMessage.CommandResult),
                DataSource.CreateParameter("@ConnectionFriendlyName", SqlValues.ToDbValue(ConnectionInfo.GetName(connection), 512)),
                DataSource.CreateParameter("@ConnectionTypeName", SqlValues.ToDbValue(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("@ConnectionID", connection.ID),
                DataSource.CreateParameter("@ConnectionUserName", SqlValues.ToDbValue(ConnectionHandlerRegistry.GetUserName(((ConnectionEntry)e).Connection, false), 256)),
                DataSource.CreateParameter("@StartDate", ((ExtendedLogEntry)e).StartDateTime),
                DataSource.CreateParameter("@EndDate", DBNull.Value),
                DataSource.CreateParameter("@StartDateUTC", ((ExtendedLogEntry)e).StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateUTC", DBNull.Value),
                DataSource.CreateParameter("@GroupName", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(connection), 0)),
                DataSource.CreateParameter("@Comment", SqlValues.ToDbValue(((ExtendedLogEntry)e).Comment, 0)),
                DataSource.CreateParameter("@LoggedUserName", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@ConnectionTypeID", connectionTypeId),
                DataSource.CreateParameter("@SessionID", DBNull.Value),
                DataSource.CreateParameter("@ResultID", DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenConnectionMode", DBNull.Value),
                DataSource.CreateParameter("@HostExpanded", SqlValues.ToDbValue(connection.HostExpanded, 256)),
                DataSource.CreateParameter("@MACAddress", SqlValues.ToDbValue(AppEnvironment.AppInfo.MacAddress.ToString(), 100)),
                DataSource.CreateParameter("@IPAddress", SqlValues.ToDbValue(ConnectionChecker.LocalIPAddress, 100)),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(((ExtendedLogEntry)e).RepositoryID)),
                DataSource.CreateParameter("@TicketNumber", ((ExtendedLogEntry)e).TicketNumber),
            };

            try
            {
                // Any insert failure is rethrown after the optional IsRetryable check, so the
                // caller decides whether to retry.
                int count = DataSource.ExecuteCommand(InsertConnectionLogSql, parameterList);
            }
            catch (Exception exc)
            {
                if (((ExtendedLogEntry)e).HandleException)
                {
                    bool value = Logger.IsRetryable(exc);
                }

                throw;
            }
        }

        /// <summary>
        /// Writes a connection log entry that is tied to no connection. All connection columns are
        /// written as DBNull, and the message type comes from e.LogMessage.
        /// </summary>
        protected override void WriteLog(ConnectionLogEntry e)
        {
            if (AppRuntime.IsRestricted || e == null)
            {
                return;
            }

            // When e.Name is empty, the suffix is the empty string and the message is stored
            // unchanged. Otherwise the name is placed between two StringTable fragments and
            // appended to the entry's message.
            string nameSuffix = !string.IsNullOrEmpty(e.Name) ? StringTable.DecodeString(384873) + e.Name + StringTable.DecodeString(30011) : string.Empty;

            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@UserName", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                DataSource.CreateParameter("@MachineName", SqlValues.ToDbValue(Environment.MachineName, 256)),
                DataSource.CreateParameter("@Message", SqlValues.ToDbValue(((ExtendedLogEntry)e).Message + nameSuffix, 0)),
                DataSource.CreateParameter("@MessageType", e.LogMessage),
                DataSource.CreateParameter("@ConnectionFriendlyName", DBNull.Value),
                DataSource.CreateParameter("@ConnectionTypeName", DBNull.Value),
                DataSource.CreateParameter("@ConnectionID", DBNull.Value),
                DataSource.CreateParameter("@ConnectionUserName", DBNull.Value),
                DataSource.CreateParameter("@StartDate", ((ExtendedLogEntry)e).StartDateTime),
                DataSource.CreateParameter("@EndDate", DBNull.Value),
                DataSource.CreateParameter("@StartDateUTC", ((ExtendedLogEntry)e).StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateUTC", DBNull.Value),
                DataSource.CreateParameter("@GroupName", DBNull.Value),
                DataSource.CreateParameter("@Comment", SqlValues.ToDbValue(((ExtendedLogEntry)e).Comment, 0)),
                DataSource.CreateParameter("@LoggedUserName", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@ConnectionTypeID", DBNull.Value),
                DataSource.CreateParameter("@SessionID", DBNull.Value),
                DataSource.CreateParameter("@ResultID", DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenConnectionMode", DBNull.Value),
                DataSource.CreateParameter("@HostExpanded", DBNull.Value),
                DataSource.CreateParameter("@MACAddress", SqlValues.ToDbValue(AppEnvironment.AppInfo.MacAddress.ToString(), 100)),
                DataSource.CreateParameter("@IPAddress", SqlValues.ToDbValue(ConnectionChecker.LocalIPAddress, 100)),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(((ExtendedLogEntry)e).RepositoryID)),
                DataSource.CreateParameter("@TicketNumber", ((ExtendedLogEntry)e).TicketNumber),
            };

            try
            {
                // Same insert and the same rethrow behavior as the connection-bound overloads.
                int count = DataSource.ExecuteCommand(InsertConnectionLogSql, parameterList);
            }
            catch (Exception exc)
            {
                if (((ExtendedLogEntry)e).HandleException)
                {
                    bool value = Logger.IsRetryable(exc);
                }

                throw;
            }
        }

        /// <summary>
        /// Records a connection event whose message type the caller chooses. It writes the entry's
        /// end times and its Prompt as given, so this is the overload used when the caller has a
        /// complete event with both start and end.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEntry e, ConnectionLogMessage messageType)
        {
            if (AppRuntime.IsRestricted || e == null)
            {
                return;
            }

            Connection connection = e.Connection;
            object connectionTypeId = ConnectionInfo.GetConnectionTypeId(connection);

            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@UserName", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                DataSource.CreateParameter("@MachineName", SqlValues.ToDbValue(Environment.MachineName, 256)),
                DataSource.CreateParameter("@Message", SqlValues.ToDbValue(((ExtendedLogEntry)e).Message, 0)),
                DataSource.CreateParameter("@MessageType", messageType),
                DataSource.CreateParameter("@ConnectionFriendlyName", SqlValues.ToDbValue(ConnectionInfo.GetName(connection), 512)),
                DataSource.CreateParameter("@ConnectionTypeName", SqlValues.ToDbValue(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("@ConnectionID", connection.ID),
                DataSource.CreateParameter("@ConnectionUserName", SqlValues.ToDbValue(ConnectionHandlerRegistry.GetUserName(e.Connection, false), 256)),
                DataSource.CreateParameter("@StartDate", ((ExtendedLogEntry)e).StartDateTime),
                DataSource.CreateParameter("@EndDate", ((ExtendedLogEntry)e).EndDateTime),
                DataSource.CreateParameter("@StartDateUTC", ((ExtendedLogEntry)e).StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateUTC", ((ExtendedLogEntry)e).EndDateTimeUtc),
                DataSource.CreateParameter("@GroupName", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(connection), 0)),
                DataSource.CreateParameter("@Comment", SqlValues.ToDbValue(((ExtendedLogEntry)e).Comment, 0)),
                DataSource.CreateParameter("@LoggedUserName", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                DataSource.CreateParameter("@Prompt", ((ExtendedLogEntry)e).Prompt),
                DataSource.CreateParameter("@ConnectionTypeID", connectionTypeId),
                DataSource.CreateParameter("@SessionID", DBNull.Value),
                DataSource.CreateParameter("@ResultID", DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenConnectionMode", DBNull.Value),
                DataSource.CreateParameter("@HostExpanded", SqlValues.ToDbValue(connection.HostExpanded, 256)),
                DataSource.CreateParameter("@MACAddress", SqlValues.ToDbValue(AppEnvironment.AppInfo.MacAddress.ToString(), 100)),
                DataSource.CreateParameter("@IPAddress", SqlValues.ToDbValue(ConnectionChecker.LocalIPAddress, 100)),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(((ExtendedLogEntry)e).RepositoryID)),
                DataSource.CreateParameter("@TicketNumber", ((ExtendedLogEntry)e).TicketNumber),
            };

            try
            {
                int count = DataSource.ExecuteCommand(InsertConnectionLogSql, parameterList);
            }
            catch (Exception exc)
            {
                if (((ExtendedLogEntry)e).HandleException)
                {
                    bool value = Logger.IsRetryable(exc);
                }

                throw;
            }
        }

        /// <summary>
        /// Records a connection open with message type Open. It copies both start and end times
        /// from the entry and writes no prompt.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionLogRequest e)
        {
            if (AppRuntime.IsRestricted || e == null)
            {
                return;
            }

            Connection connection = ((ConnectionEntry)e).Connection;
            object connectionTypeId = ConnectionInfo.GetConnectionTypeId(connection);

            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@UserName", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                DataSource.CreateParameter("@MachineName", SqlValues.ToDbValue(Environment.MachineName, 256)),
                DataSource.CreateParameter("@Message", SqlValues.ToDbValue(((ExtendedLogEntry)e).Message, 0)),
                DataSource.CreateParameter("@MessageType", ConnectionLogMessage.Open),
                DataSource.CreateParameter("@ConnectionFriendlyName", SqlValues.ToDbValue(ConnectionInfo.GetName(connection), 512)),
                DataSource.CreateParameter("@ConnectionTypeName", SqlValues.ToDbValue(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("@ConnectionID", connection.ID),
                DataSource.CreateParameter("@ConnectionUserName", SqlValues.ToDbValue(ConnectionHandlerRegistry.GetUserName(((ConnectionEntry)e).Connection, false), 256)),
                DataSource.CreateParameter("@StartDate", ((ExtendedLogEntry)e).StartDateTime),
                DataSource.CreateParameter("@EndDate", ((ExtendedLogEntry)e).EndDateTime),
                DataSource.CreateParameter("@StartDateUTC", ((ExtendedLogEntry)e).StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateUTC", ((ExtendedLogEntry)e).EndDateTimeUtc),
                DataSource.CreateParameter("@GroupName", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(connection), 0)),
                DataSource.CreateParameter("@Comment", SqlValues.ToDbValue(((ExtendedLogEntry)e).Comment, 0)),
                DataSource.CreateParameter("@LoggedUserName", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@ConnectionTypeID", connectionTypeId),
                DataSource.CreateParameter("@SessionID", DBNull.Value),
                DataSource.CreateParameter("@ResultID", DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenConnectionMode", DBNull.Value),
                DataSource.CreateParameter("@HostExpanded", SqlValues.ToDbValue(connection.HostExpanded, 256)),
                DataSource.CreateParameter("@MACAddress", SqlValues.ToDbValue(AppEnvironment.AppInfo.MacAddress.ToString(), 100)),
                DataSource.CreateParameter("@IPAddress", SqlValues.ToDbValue(ConnectionChecker.LocalIPAddress, 100)),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(((ExtendedLogEntry)e).RepositoryID)),
                DataSource.CreateParameter("@TicketNumber", ((ExtendedLogEntry)e).TicketNumber),
            };

            try
            {
                int count = DataSource.ExecuteCommand(InsertConnectionLogSql, parameterList);
            }
            catch (Exception exc)
            {
                if (((ExtendedLogEntry)e).HandleException)
                {
                    bool value = Logger.IsRetryable(exc);
                }

                throw;
            }
        }

        /// <summary>
        /// Records a connection close as a new row with message type Close. The end columns of this
        /// row stay DBNull; UpdateConnectionLog is the method that fills end times onto an existing
        /// row.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionEndEvent e)
        {
            if (AppRuntime.IsRestricted || e == null)
            {
                return;
            }

            Connection connection = ((ConnectionEntry)e).Connection;
            object connectionTypeId = ConnectionInfo.GetConnectionTypeId(connection);

            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@UserName", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                DataSource.CreateParameter("@MachineName", SqlValues.ToDbValue(Environment.MachineName, 256)),
                DataSource.CreateParameter("@Message", SqlValues.ToDbValue(((ExtendedLogEntry)e).Message, 0)),
                DataSource.CreateParameter("@MessageType", ConnectionLogMessage.Close),
                DataSource.CreateParameter("@ConnectionFriendlyName", SqlValues.ToDbValue(ConnectionInfo.GetName(connection), 512)),
                DataSource.CreateParameter("@ConnectionTypeName", SqlValues.ToDbValue(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("@ConnectionID", connection.ID),
                DataSource.CreateParameter("@ConnectionUserName", SqlValues.ToDbValue(ConnectionHandlerRegistry.GetUserName(((ConnectionEntry)e).Connection, false), 256)),
                DataSource.CreateParameter("@StartDate", ((ExtendedLogEntry)e).StartDateTime),
                DataSource.CreateParameter("@EndDate", DBNull.Value),
                DataSource.CreateParameter("@StartDateUTC", ((ExtendedLogEntry)e).StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateUTC", DBNull.Value),
                DataSource.CreateParameter("@GroupName", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(connection), 0)),
                DataSource.CreateParameter("@Comment", SqlValues.ToDbValue(((ExtendedLogEntry)e).Comment, 0)),
                DataSource.CreateParameter("@LoggedUserName", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@ConnectionTypeID", connectionTypeId),
                DataSource.CreateParameter("@SessionID", DBNull.Value),
                DataSource.CreateParameter("@ResultID", DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenConnectionMode", DBNull.Value),
                DataSource.CreateParameter("@HostExpanded", SqlValues.ToDbValue(connection.HostExpanded, 256)),
                DataSource.CreateParameter("@MACAddress", SqlValues.ToDbValue(AppEnvironment.AppInfo.MacAddress.ToString(), 100)),
                DataSource.CreateParameter("@IPAddress", SqlValues.ToDbValue(ConnectionChecker.LocalIPAddress, 100)),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(((ExtendedLogEntry)e).RepositoryID)),
                DataSource.CreateParameter("@TicketNumber", ((ExtendedLogEntry)e).TicketNumber),
            };

            try
            {
                int count = DataSource.ExecuteCommand(InsertConnectionLogSql, parameterList);
            }
            catch (Exception exc)
            {
                if (((ExtendedLogEntry)e).HandleException)
                {
                    bool value = Logger.IsRetryable(exc);
                }

                throw;
            }
        }

        /// <summary>
        /// Records the result of opening a connection, and is the only insert here that uses the
        /// entry's own ResultID as the row ID. UpdateConnectionLog later finds this row by the same
        /// ID. It is also the only overload that writes SupportClose, OpenConnectionMode and
        /// IsEmbedded from the entry instead of fixed values.
        /// </summary>
        protected override void LogConnectionMessage(ConnectionResultEntry e)
        {
            if (AppRuntime.IsRestricted || e == null)
            {
                return;
            }

            // An entry without a connection is skipped. Otherwise the member accesses on
            // connection below would throw NullReferenceException.
            if (((ConnectionEntry)e).Connection == null)
            {
                return;
            }

            Connection connection = ((ConnectionEntry)e).Connection;
            object connectionTypeId = ConnectionInfo.GetConnectionTypeId(connection);
            IDbDataParameter[] parameterList = new IDbDataParameter[]
            {
                DataSource.CreateParameter("@ID", e.ResultID),
                DataSource.CreateParameter("@UserName", SqlValues.ToDbValue(CurrentUser2.UserName2, 256)),
                DataSource.CreateParameter("@MachineName", SqlValues.ToDbValue(Environment.MachineName, 256)),
                DataSource.CreateParameter("@Message", SqlValues.ToDbValue(((ExtendedLogEntry)e).Message, 0)),
                DataSource.CreateParameter("@MessageType", e.ConnectionLogMessage),
                DataSource.CreateParameter("@ConnectionFriendlyName", SqlValues.ToDbValue(ConnectionInfo.GetName(connection), 512)),
                DataSource.CreateParameter("@ConnectionTypeName", SqlValues.ToDbValue(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("@ConnectionID", connection.ID),
                DataSource.CreateParameter("@ConnectionUserName", SqlValues.ToDbValue(e.ConnectionUserName, 256)),
                DataSource.CreateParameter("@StartDate", ((ExtendedLogEntry)e).StartDateTime),
                DataSource.CreateParameter("@EndDate", DBNull.Value),
                DataSource.CreateParameter("@StartDateUTC", ((ExtendedLogEntry)e).StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateUTC", DBNull.Value),
                DataSource.CreateParameter("@GroupName", SqlValues.ToDbValue(ConnectionInfo.GetGroupName(connection), 0)),
                DataSource.CreateParameter("@Comment", SqlValues.ToDbValue(((ExtendedLogEntry)e).Comment, 0)),
                DataSource.CreateParameter("@LoggedUserName", SqlValues.ToDbValue(CurrentUser2.CurrentUserInfoId, 256)),
                DataSource.CreateParameter("@Prompt", SqlValues.ToDbValue(((ExtendedLogEntry)e).Prompt, 0)),
                DataSource.CreateParameter("@ConnectionTypeID", connectionTypeId),
                DataSource.CreateParameter("@SessionID", DBNull.Value),
                DataSource.CreateParameter("@ResultID", DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", SqlValues.ToDbValue(CurrentUser2.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", e.SupportClose),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenConnectionMode", (int)e.OpenConnectionMode),
                DataSource.CreateParameter("@HostExpanded", SqlValues.ToDbValue(connection.HostExpanded, 256)),
                DataSource.CreateParameter("@MACAddress", SqlValues.ToDbValue(AppEnvironment.AppInfo.MacAddress.ToString(), 100)),
                DataSource.CreateParameter("@IPAddress", SqlValues.ToDbValue(ConnectionChecker.LocalIPAddress, 100)),
                DataSource.CreateParameter("@IsEmbedded", e.IsEmbedded),
                DataSource.CreateParameter("@RepositoryID", SqlValues.ToGuidOrNull(((ExtendedLogEntry)e).RepositoryID)),
                DataSource.CreateParameter("@TicketNumber", ((ExtendedLogEntry)e).TicketNumber),
            };

            try
            {
                int count = DataSource.ExecuteCommand(InsertConnectionLogSql, parameterList);
            }
            catch (Exception exc)
            {
                if (((ExtendedLogEntry)e).HandleException)
                {
                    bool value = Logger.IsRetryable(exc);
                }

                throw;
            }
        }

        /// <summary>
        /// Deletes connection log data older than the given date and then runs a second cleanup
        /// command on the same transaction. A null date or a restricted runtime does nothing.
        /// </summary>
        private void DeleteLogsBefore(DateTime? date = null)
        {
            if (AppRuntime.IsRestricted)
            {
                return;
            }

            if (!date.HasValue)
            {
                return;
            }

            // The method opens its own connection and begins the transaction on it. The using
            // block disposes the connection when the purge ends, whether it commits or rolls back.
            using (IDbConnection connection = DataSource.OpenConnection(null, false))
            {
                connection.Open();
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    // Both SQL texts come from StringTable. The dated delete binds the cut-off
                    // under a parameter name that is also read from StringTable, and it runs
                    // before the cleanup.
                    int count = DataSource.ExecuteCommand(StringTable.DecodeString(858126), transaction, new IDbDataParameter[] { DataSource.CreateParameter(StringTable.DecodeString(37934), date) }, -1);
                    int cleanupCount = ((SqlDataSource2)DataSource).ExecuteCommand(StringTable.DecodeString(858288), transaction, null, -1);
                    // Commit is reached only if both commands succeed, so the delete and the
                    // cleanup are applied together or not at all.
                    transaction.Commit();
                }
                catch (Exception exc)
                {
                    // On failure the transaction is rolled back without letting a rollback error
                    // escape, and the exception is only logged. PurgeLogs therefore never throws
                    // for database errors raised here.
                    SqlDataSource2.RollbackQuietly(transaction);
                    Logger.HandleError(exc);
                }
            }
        }

        /// <summary>
        /// Builds one DELETE statement from a StringTable base plus conditions, then runs the
        /// cleanup command and that statement in one transaction. The separator starts as a
        /// StringTable value and becomes " AND " once a condition has been added. For example,
        /// PurgeHistory(date) yields base + initial separator + no-ID fragment + " AND " + the date
        /// fragment for rows without a connection ID.
        /// </summary>
        private void DeleteHistory(Guid? connectionID, int? resultID, DateTime? date = null)
        {
            if (AppRuntime.IsRestricted)
            {
                return;
            }

            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
            string sql = StringTable.DecodeString(858399);
            string separator = StringTable.DecodeString(44413);

            using (IDbConnection connection = DataSource.OpenConnection(null, false))
            {
                connection.Open();
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    // This fragment is added only when neither ID is given, which covers
                    // PurgeHistory() and PurgeHistory(date). It adds no parameter.
                    if (!connectionID.HasValue && !resultID.HasValue)
                    {
                        sql += separator;
                        sql += StringTable.DecodeString(858629);
                        separator = " AND ";
                    }

                    // The connection condition binds @ConnectionID and switches the separator to "
                    // AND ", so a following result or date condition is joined to it.
                    if (connectionID.HasValue)
                    {
                        sql += separator;
                        sql += StringTable.DecodeString(858672);
                        separator = " AND ";
                        parameterList.Add(DataSource.CreateParameter("@ConnectionID", connectionID.Value));
                    }

                    // The result condition binds resultID under @ID. PurgeHistory(connectionID,
                    // resultID) yields base + initial separator + connection fragment + " AND " +
                    // result fragment.
                    if (resultID.HasValue)
                    {
                        sql += separator;
                        sql += StringTable.DecodeString(858713);
                        parameterList.Add(DataSource.CreateParameter("@ID", resultID.Value));
                    }

                    if (date.HasValue)
                    {
                        sql += separator;
                        // The date fragment depends on whether a connection ID was given. The
                        // date-only purge uses the variant without a connection, and the date is
                        // bound under the same StringTable parameter name used by
                        // DeleteLogsBefore.
                        sql += connectionID.HasValue ? StringTable.DecodeString(858775) : StringTable.DecodeString(858732);
                        parameterList.Add(DataSource.CreateParameter(StringTable.DecodeString(37934), date.Value));
                    }

                    // Here the cleanup command runs before the history delete, the reverse of
                    // DeleteLogsBefore. Both share the transaction, so they commit or roll back
                    // together.
                    int cleanupCount = ((SqlDataSource2)DataSource).ExecuteCommand(StringTable.DecodeString(858288), transaction, null, -1);
                    int count = DataSource.ExecuteCommand(sql, transaction, parameterList.ToArray(), -1);
                    transaction.Commit();
                }
                catch (Exception exc)
                {
                    // As in DeleteLogsBefore, a failure rolls everything back quietly and is only
                    // logged, so no PurgeHistory overload throws for database errors raised here.
                    SqlDataSource2.RollbackQuietly(transaction);
                    Logger.HandleError(exc);
                }
            }
        }
    }
}
