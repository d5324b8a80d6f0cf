/*
 * Builds the SQL that loads connection rows for this data source, reads the results back, and
 * reads and writes per-user roaming settings. BuildPageCommand starts from a base query and passes
 * it through a chain of steps (count columns, advanced filters, cache filter, security filter).
 * Each step swaps placeholder tokens in the command text for SQL fragments or empty strings and
 * adds the parameters those fragments need. LoadConnections runs such a command and reads several
 * result sets from one reader in a fixed order: connection rows, optional cached connections, a
 * binary version and a repository entity. Each roaming-setting helper opens its own connection and
 * disposes it in a finally block.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

using Daldevel;
using Daldevel.Utils;
using Daldevel.Crypto;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
    public abstract partial class SqlDataSource2 : DataSourceBase
    {
        #region Private Methods
        /// <summary>
        /// Returns null when there is no connection. The steps must run in this order, because
        /// ApplyCountColumns replaces the whole command text on advanced sources and every later
        /// step edits the text left by the one before. The table prefix token is replaced only
        /// after all filters, so it is also replaced inside fragments the filters inserted.
        /// ReplaceParameters runs last, on the finished text.
        /// </summary>
        private IDbCommand BuildPageCommand(IDbConnection connection, bool shortVersion = false)
        {
            if (connection == null)
                return null;

            // On advanced sources ApplyCountColumns discards this text and sets its own query, so
            // this base text is only kept on other sources.
            IDbCommand command = CreateDbCommand(StringTable.DecodeString(44306), connection);

            // The CTE name is passed by reference so that a step which wraps the query in a new
            // CTE can hand the new name on to the following step.
            String cteName = StringTable.DecodeString(44413);
            ApplyCountColumns(command);
            ApplyAdvancedFilter(command, ref cteName, shortVersion, StringTable.DecodeString(39346), false);
            ApplyCacheFilter(command, ref cteName, shortVersion);
            String cteName2 = StringTable.DecodeString(39462);
            ApplyAdvancedFilter(command, ref cteName2, shortVersion, StringTable.DecodeString(44544), true);
            ApplySecurityFilter(command, shortVersion);
            command.CommandText = command.CommandText.Replace(StringTable.DecodeString(40404), this.SQLTablePrefix);
            ReplaceParameters(command);

            return command;
        }

        /// <summary>
        /// Adds to the output only those records for which EnsureConnectionLoaded returns true and
        /// whose Connection is not null. Every record, kept or not, is logged and gets the current
        /// ActiveConnection first.
        /// </summary>
        private void CollectConnections(List<ConnectionRecord> records, List<Connection> connections)
        {
            ConnectionRecord.ToConnections(this, records);
            ConnectionIdResolver activeConnection = this.ActiveConnection;

            foreach (ConnectionRecord record in records)
            {
                LogConnectionDetails(record);
                record.ActiveConnection = activeConnection;
                if (EnsureConnectionLoaded(record))
                {
                    if (record.Connection != null)
                        connections.Add(record.Connection);
                }
            }
        }

        /// <summary>
        /// Gets a connection object, opens it, and disposes it in the finally block even when the
        /// command throws. The setting type is sent as its integer value.
        /// </summary>
        private void SaveUserRoamingSetting(Guid connectionID, UserRoamingSettingType value)
        {
            IDbConnection connection = OpenConnection(null, false);
            try
            {
                OpenConnection(connection);
                String query = StringTable.DecodeString(44549);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(CreateParameter(StringTable.DecodeString(36655), ToDbValue(connectionID, null)));
                parameters.Add(CreateParameter(StringTable.DecodeString(36670), (int)value));

                ExecuteCommand(query, parameters.ToArray());
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Writes nothing unless the connection is a credential. The repository ID is the given
        /// value as a string when one is supplied, and CurrentRepositoryID otherwise.
        /// </summary>
        private void ApplyConnectionSettings(Connection connection, IDbTransaction transaction, Guid? repositoryID, bool isNew)
        {
            if (connection == null)
                return;
            if (connection.ConnectionType != ConnectionType.Credential)
                return;

            WriteConnectionRecord(connection, transaction, repositoryID.HasValue ? repositoryID.ToString() : this.CurrentRepositoryID, isNew);
        }

        /// <summary>
        /// Looks up the current session's UserInfoID under the same parameter name that
        /// SaveUserRoamingSetting uses for a connection ID. Returns true only when the scalar count
        /// is greater than zero.
        /// </summary>
        private bool HasUserRoamingSetting(UserRoamingSettingType value)
        {
            IDbConnection connection = OpenConnection(null, false);
            try
            {
                OpenConnection(connection);
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(CreateParameter(StringTable.DecodeString(36655), ToDbValue(UserSession.UserInfoID, null)));
                parameters.Add(CreateParameter(StringTable.DecodeString(36670), (int)value));
                return ExecuteScalar(StringTable.DecodeString(44676), parameters.ToArray()) > 0;
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Leaves the command unchanged on non-advanced sources. On advanced sources each optional
        /// count token becomes its column fragment when that count is supported, or is removed. For
        /// example, with attachment counts on and handbook counts off, both attachment tokens get
        /// fragments and the handbook token is deleted.
        /// </summary>
        private void ApplyCountColumns(IDbCommand command)
        {
            if (command == null)
                return;

            if (!this.IsAdvancedDataSource)
                return;

            String query = StringTable.DecodeString(44832);

            query = query.Replace(StringTable.DecodeString(45214), SupportAttachmentCount ? StringTable.DecodeString(45251) : String.Empty);
            query = query.Replace(StringTable.DecodeString(45342), SupportAttachmentCount ? StringTable.DecodeString(45377) : String.Empty);
            query = query.Replace(StringTable.DecodeString(45412), SupportHandbookCount ? StringTable.DecodeString(45445) : String.Empty);

            command.CommandText = query;
        }

        /// <summary>
        /// The cached branch runs only when caching is on and the short version was not asked for.
        /// In every other case the three cache tokens are removed and no parameters are added.
        /// </summary>
        private void ApplyCacheFilter(IDbCommand command, ref String cteName, bool shortVersion = false)
        {
            if (command == null)
                return;

            if (!this.IsAdvancedDataSource)
                return;

            if (this.CachingEnabled && !shortVersion)
            {
                // The security fragment is added only when a Security object exists and allows
                // writing passwords. Otherwise it is empty.
                String security = (this.Security == null || !this.Security.CanWritePassword) ? String.Empty : StringTable.DecodeString(45480);

                String parentCondition = String.Format(StringTable.DecodeString(45515), this.SQLTablePrefix, StringTable.DecodeString(39098), security);
                object version = ToBinaryValue(this.CachedVersion);
                AddParameter(command, StringTable.DecodeString(45847), version);
                // When the current version is the empty version, the root version is sent instead
                // of the cached one. Otherwise both parameters carry the same cached value.
                AddParameter(command, StringTable.DecodeString(45864), IsCurrentVersion(DataSourceBase.EmptyVersion) ? ToBinaryValue(DataSourceBase.RootVersion) : version);

                String query = command.CommandText.Replace(StringTable.DecodeString(44428), cteName + StringTable.DecodeString(45895));
                query = query.Replace(StringTable.DecodeString(44480), this.SQLSeparatorSyntax);
                query = query.Replace(StringTable.DecodeString(44461), parentCondition);
                command.CommandText = query;
                // The next step must build on the CTE this branch just introduced, so the caller's
                // name is switched to it.
                cteName = StringTable.DecodeString(39462);
                return;
            }

            String query1 = command.CommandText.Replace(StringTable.DecodeString(44428), String.Empty);
            query1 = query1.Replace(StringTable.DecodeString(44461), String.Empty);
            query1 = query1.Replace(StringTable.DecodeString(44480), String.Empty);

            command.CommandText = query1;
        }

        /// <summary>
        /// Removes the security token when there is no Security object, when it cannot write
        /// passwords, or when the short version is wanted. Only the full branch adds the repository
        /// parameter.
        /// </summary>
        private void ApplySecurityFilter(IDbCommand command, bool shortVersion = false)
        {
            if (command == null)
                return;

            if (!this.IsAdvancedDataSource)
                return;

            if ((this.Security == null || !this.Security.CanWritePassword) || shortVersion)
            {
                command.CommandText = command.CommandText.Replace(StringTable.DecodeString(44507), String.Empty);
                return;
            }

            String security = String.Format(StringTable.DecodeString(45922), this.SQLTablePrefix);

            command.CommandText = command.CommandText.Replace(StringTable.DecodeString(44507), security);

            AddParameter(command, StringTable.DecodeString(46178), ToDbValue(this.CurrentRepositoryID, ConnectionClassifier.DefaultRepositoryId));
        }

        /// <summary>
        /// Uses the same Security check as ApplySecurityFilter. When the check fails, the token is
        /// simply removed. When it passes, the token becomes the current CTE name plus a fragment
        /// built with the source's IS NULL syntax. The default repository ID and the given
        /// repository ID are then bound, and the CTE name moves on for later steps.
        /// </summary>
        private void ApplyUserFilter(IDbCommand command, ref String cteName, Guid repositoryID)
        {
            if (command == null)
                return;

            if (!this.IsAdvancedDataSource)
                return;

            if (this.Security == null || !this.Security.CanWritePassword)
            {
                command.CommandText = command.CommandText.Replace(StringTable.DecodeString(39098), String.Empty);
                return;
            }

            command.CommandText = command.CommandText.Replace(StringTable.DecodeString(39098), cteName + String.Format(StringTable.DecodeString(46217), this.SQLIsNullSyntax));

            AddParameter(command, StringTable.DecodeString(35706), ToDbValue(ConnectionClassifier.DefaultRepositoryId, null));
            AddParameter(command, StringTable.DecodeString(35679), ToDbValue(repositoryID, ConnectionClassifier.DefaultRepositoryId));

            cteName = StringTable.DecodeString(39462);
        }

        /// <summary>
        /// Stores the setting with the current UTC time and the session's user and user-info IDs,
        /// against a table name formatted with SQLTablePrefix.
        /// </summary>
        private void InsertUserRoamingSetting(UserRoamingSettingType type, String name, String data, Guid connectionID)
        {
            IDbConnection dbConnection = OpenConnection(null, false);
            try
            {
                OpenConnection(dbConnection);

                List<IDbDataParameter> paramaters = new List<IDbDataParameter>();
                paramaters.Add(CreateParameter(StringTable.DecodeString(36655), ToDbValue(connectionID, null)));
                paramaters.Add(CreateParameter(StringTable.DecodeString(36670), (int)type));
                paramaters.Add(CreateParameter(StringTable.DecodeString(46270), data));
                paramaters.Add(CreateParameter(StringTable.DecodeString(36695), name));
                paramaters.Add(CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow));
                paramaters.Add(CreateParameter(StringTable.DecodeString(46287), UserSession.CurrentUserId));
                paramaters.Add(CreateParameter(StringTable.DecodeString(46324), UserSession.CurrentUserInfoId));

                String query = String.Format(StringTable.DecodeString(46373), this.SQLTablePrefix);

                ExecuteCommand(query, paramaters.ToArray());
            }
            finally
            {
                if (dbConnection != null)
                    dbConnection.Dispose();
            }
        }

        /// <summary>
        /// The difference between the total connection count and the given count is always logged.
        /// The cached version in hex and the given count are logged only when checks and caching
        /// are both on. For example, with 10 connections and a count of 4, the always-logged value
        /// is 6.
        /// </summary>
        private void LogConnectionCounts(Int32 count, List<Connection> connections)
        {
            if (IsCheckEnabled)
            {
                if (this.CachingEnabled)
                {
                    Logger.HandleError(Profiler.Format(StringTable.DecodeString(46697), StringUtils.ByteArrayToHexString(this.CachedVersion)), DebugLevel.Database, false);
                }
            }

            Logger.HandleError(Profiler.Format(StringTable.DecodeString(31879), connections.Count - count), DebugLevel.Database, false);

            if (IsCheckEnabled)
            {
                if (this.CachingEnabled)
                {
                    Logger.HandleError(Profiler.Format(StringTable.DecodeString(31920), count), DebugLevel.Database, false);
                }
            }
        }

        /// <summary>
        /// The schema is created first. The initializing flag is true only while OnSchemaReady
        /// runs.
        /// </summary>
        private void RunInitialization()
        {
            this.CreateSchema();
            this.initializing = true;
            OnSchemaReady();
            this.initializing = false;
        }

        /// <summary>
        /// Moves the reader to its next result set and reads the first column of the first row. It
        /// returns the empty version when the reader is null, when caching is off (without
        /// advancing the reader), when there is no further result set or row, or when the value is
        /// DBNull.
        /// </summary>
        private byte[] ReadBinaryResult(IDataReader reader)
        {
            if (reader == null)
            {
                return DataSourceBase.EmptyVersion;
            }
            else if (!this.CachingEnabled)
            {
                return DataSourceBase.EmptyVersion;
            }
            else if (reader.NextResult() && reader.Read())
            {
                if (reader[0] == DBNull.Value)
                    return DataSourceBase.EmptyVersion;
                return ToByteArray(reader[0]);
            }

            return DataSourceBase.EmptyVersion;
        }

        /// <summary>
        /// All out values get defaults first, so a null command returns an empty list with an empty
        /// version, a zero count and a null entity. The reads inside the using block must keep this
        /// order, because each one consumes the reader's current result set before the next one
        /// moves on.
        /// </summary>
        private List<ConnectionRecord> LoadConnections(IDbCommand command, out List<Connection> credentialConnections, out byte[] dbVersion, out int enterpriseCacheCount, out RepositoryEntity repositoryEntity)
        {
            enterpriseCacheCount = 0;
            credentialConnections = new List<Connection>();
            dbVersion = DataSourceBase.EmptyVersion;
            repositoryEntity = null;

            List<ConnectionRecord> list = new List<ConnectionRecord>();

            if (command == null)
                return list;

            using (var reader = command.ExecuteReader())
            {
                FillConnectionRecords(reader, list);

                if (this.CachingEnabled)
                {
                    ReadConnections(reader, credentialConnections);
                    // The enterprise cache count is the number of connections ReadConnections
                    // added, so it stays zero when caching is off.
                    enterpriseCacheCount = credentialConnections.Count;
                }

                dbVersion = ReadBinaryResult(reader);
                repositoryEntity = ReadEntity(reader);
            }

            return list;
        }

        /// <summary>
        /// Does nothing when the reader or the list is null. The whole read runs inside a profiler
        /// scope.
        /// </summary>
        private void FillConnectionRecords(IDataReader reader, List<ConnectionRecord> records)
        {
            if (reader == null)
                return;
            if (records == null)
                return;

            using (Profiler.Begin(StringTable.DecodeString(46760), true, ProfilerLevel.All))
            {
                int ordinalConnectionID = reader.GetOrdinal(StringTable.DecodeString(34992));
                int ordinalValue = reader.GetOrdinal(StringTable.DecodeString(35100));
                // Column ordinals are looked up once, before the loop. Columns that are not
                // supported get -1, and those ordinals are never read, because the same flags
                // guard the reads below.
                int ordinalAttachmentCount = this.SupportAttachmentCount ? reader.GetOrdinal(StringTable.DecodeString(46827)) : -1;
                int ordinalAttachmentPrivateCount = this.SupportAttachmentCount ? reader.GetOrdinal(StringTable.DecodeString(46858)) : -1;
                int ordinalTodoOpenCount = this.SupportTodoOpenCount ? reader.GetOrdinal(StringTable.DecodeString(46903)) : -1;
                int ordinalSecurityGroup = this.IsAdvancedDataSource ? reader.GetOrdinal(StringTable.DecodeString(36101)) : -1;
                int ordinalHandbookCount = this.SupportHandbookCount ? reader.GetOrdinal(StringTable.DecodeString(46930)) : -1;
                ConnectionIdResolver activeConnection = this.ActiveConnection;

                while (reader.Read())
                {
                    ConnectionRecord record = new ConnectionRecord();

                    record.ConnectionID = ReadGuid(reader, ordinalConnectionID);

                    String value;
                    // A row whose value cannot be read as a string is logged and skipped, and no
                    // record is added for it, even though its ConnectionID was already read.
                    try
                    {
                        value = reader.GetString(ordinalValue);
                    }
                    catch (Exception e)
                    {
                        Logger.HandleError(e);
                        continue;
                    }

                    record.Value = ObjectSerializer.Deserialize(value);

                    if (this.SupportAttachmentCount)
                    {
                        record.AttachmentCount = ReadInt(reader, ordinalAttachmentCount);
                        record.AttachmentPrivateCount = ReadInt(reader, ordinalAttachmentPrivateCount);
                    }

                    if (this.SupportTodoOpenCount)
                    {
                        record.TodoOpenCount = ReadInt(reader, ordinalTodoOpenCount);
                    }

                    if (this.SupportHandbookCount)
                    {
                        record.HandbookCount = ReadInt(reader, ordinalHandbookCount);
                    }

                    if (this.IsAdvancedDataSource)
                    {
                        record.SecurityGroup = ReadNullableGuid(reader, ordinalSecurityGroup);
                    }

                    // Every record shares the one ActiveConnection captured before the loop.
                    record.ActiveConnection = activeConnection;

                    records.Add(record);
                }
            }
        }
        #endregion
    }
}
