/*
 * Runs SQL against the data source's database through several helpers. They execute non-queries,
 * readers, scalars and DataTable fills over a caller's connection, a caller's transaction, or a
 * connection the helper obtains itself. The helpers that build a command here use the same order:
 * open a verbose profiler scope labelled with the command text, create the command, add
 * parameters, call ReplaceParameters, then execute. GetConnections uses a paged command to load
 * connection records, stores the repository and permission data on the instance, and handles a
 * user with no repository access. The settings-history methods read the prefixed
 * DataSourceSettingHistory table through ExecuteDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
    public abstract partial class SqlDataSource2 : DataSourceBase
    {
        #region Query Methods

        /// <summary>
        /// Method that execute a sql command using the <see cref="T:System.Data.IDbCommand"/> interface.
        /// </summary>
        /// <returns>Returns the rows number being changed.</returns>
        public int ExecuteNonQuery(string sql, IDbConnection connection, IDbDataParameter[] param, int commandTimeOut = -1)
        {
            // The profiler scope wraps both command creation and execution, so the measured span
            // includes parameter handling as well as the database round trip.
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = CreateDbCommand(sql, connection))
                {
                    AddParameters(command, param);
                    // A timeout of -1 leaves the command's own CommandTimeout untouched; any other
                    // value, such as the 300 passed by the two-argument overload, overrides it.
                    if (commandTimeOut != -1)
                    {
                        command.CommandTimeout = commandTimeOut;
                    }
                    // ReplaceParameters runs after every parameter has been added, so it sees the
                    // full parameter set of the command.
                    ReplaceParameters(command);

                    return command.ExecuteNonQuery();
                }
            }
        }

        public virtual IDataReader ExecuteReader3(string sql, IDbConnection connection, IDbDataParameter[] param)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                var command = CreateDbCommand(sql, connection);
                try
                {
                    AddParameters(command, param);
                    ReplaceParameters(command);

                    return command.ExecuteReader();
                }
                finally
                {
                    command?.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the reader on the transaction's own connection, and enlists the command in that
        /// transaction before it executes.
        /// </summary>
        public virtual IDataReader ExecuteReader2(string sql, IDbTransaction transaction, IDbDataParameter[] param = null)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = CreateDbCommand(sql, transaction.Connection))
                {
                    command.Transaction = transaction;
                    // Parameters are added only when the array is neither null nor empty, so
                    // callers may omit the argument entirely.
                    if (!ArrayUtils.IsNullOrEmpty(param)) { AddParameters(command, param); }
                    ReplaceParameters(command);
                    return command.ExecuteReader();
                }
            }
        }

        public T ExecuteScalar<T>(string sql, IDbTransaction transaction, IDbDataParameter[] param)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = CreateDbCommand(sql, transaction.Connection))
                {
                    command.Transaction = transaction;
                    AddParameters(command, param);
                    ReplaceParameters(command);
                    var result = command.ExecuteScalar();
                    // A missing row (null) or a SQL NULL (DBNull) both give default(T), for
                    // example 0 for int or null for string.
                    if (result == null || result == DBNull.Value)
                        return default(T);
                    // A value that already is T is cast directly; any other IConvertible value
                    // goes through Convert.ChangeType. For example, a long 7 read with T = int
                    // becomes 7, while a value that is neither T nor IConvertible makes the cast
                    // throw.
                    return result is IConvertible && !(result is T) ? (T)Convert.ChangeType(result, typeof(T)) : (T)result;
                }
            }
        }
        public T ExecuteScalar<T>(string sql)
        {
            // Passes a null parameter array to the overload below, which skips AddParameters when
            // param is null.
            return ExecuteScalar<T>(sql, null);
        }
        public virtual T ExecuteScalar<T>(string sql, IDbDataParameter[] param)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                // Obtains a connection and hands it to the single-argument OpenConnection before
                // building the command; the using block disposes it when the scalar has been read.
                using (var connection = OpenConnection(null, false))
                {
                    OpenConnection(connection);
                    using (var command = CreateDbCommand(sql, connection))
                    {
                        if (param != null)
                        {
                            AddParameters(command, param);
                        }
                        ReplaceParameters(command);
                        var result = command.ExecuteScalar();
                        if (result == null || result == DBNull.Value)
                            return default(T);
                        return result is IConvertible && !(result is T) ? (T)Convert.ChangeType(result, typeof(T)) : (T)result;
                    }
                }
            }
        }
        public T ExecuteScalar<T>(string sql, IDbConnection connection, IDbDataParameter[] param)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = CreateDbCommand(sql, connection))
                {
                    AddParameters(command, param);
                    ReplaceParameters(command);
                    var result = command.ExecuteScalar();
                    if (result == null || result == DBNull.Value)
                        return default(T);
                    return result is IConvertible && !(result is T) ? (T)Convert.ChangeType(result, typeof(T)) : (T)result;
                }
            }
        }
        public int ExecuteScalar(string sql, IDbTransaction transaction, IDbDataParameter[] param)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = CreateDbCommand(sql, transaction.Connection))
                {
                    command.Transaction = transaction;
                    AddParameters(command, param);
                    ReplaceParameters(command);
                    var result = command.ExecuteScalar();
                    // Only DBNull is mapped to 0 here; a null result goes on to Convert.ToInt32,
                    // which also returns 0 for null.
                    if (result == DBNull.Value)
                        return 0;

                    // Convert.ToInt32 rounds fractional values to the nearest integer with ties to
                    // even, so a decimal 2.5 gives 2 and 3.5 gives 4. Values outside the Int32
                    // range throw OverflowException.
                    return Convert.ToInt32(result);
                }
            }
        }

        public int ExecuteScalar(string sql, IDbDataParameter[] param)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var connection = OpenConnection(null, false))
                {
                    OpenConnection(connection);
                    using (var command = CreateDbCommand(sql, connection))
                    {
                        AddParameters(command, param);
                        ReplaceParameters(command);
                        var result = command.ExecuteScalar();
                        if (result == DBNull.Value)
                            return 0;

                        return Convert.ToInt32(result);
                    }
                }
            }
        }

        public int ExecuteScalar(string sql, IDbConnection connection, IDbDataParameter[] param)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = CreateDbCommand(sql, connection))
                {
                    AddParameters(command, param);
                    ReplaceParameters(command);
                    var result = command.ExecuteScalar();
                    if (result == DBNull.Value)
                        return 0;

                    return Convert.ToInt32(result);
                }
            }
        }

        /// <summary>
        /// Updates the table.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="connection">The connection.</param>
        public virtual int ExecuteNonQuery(string sql, IDbConnection connection)
        {
            // Uses no parameters and a fixed command timeout of 300 seconds.
            return this.ExecuteNonQuery(sql, connection, null, 300);
        }

        public virtual int ExecuteNonQuery(string sql, IDbTransaction transaction)
        {
            // Forwards to ExecuteCommand with no parameters and the value 600, instead of using
            // the connection-based ExecuteNonQuery above.
            return this.ExecuteCommand(sql, transaction, null, 600);
        }

        public override Connection[] GetConnections()
        {
            // The outer profiler scope covers the whole load, including collection, logging and
            // the permission handling below.
            using (Profiler.Begin(string.Format(Messages.SecurityX, Connection.CurrentSecurityPropertyName), true, ProfilerLevel.Normal))
            {
                List<ConnectionRecord> records;
                List<Connection> connections;
                byte[] repositoryPermission;
                int totalUsers;
                RepositoryEntity repository;

                using (var connection = this.OpenConnection(null, false))
                {
                    // When no connection can be obtained, the method returns an empty array and
                    // leaves Repository and permissions unchanged.
                    if (connection == null) { return new Connection[0]; }

                    this.OpenConnection(connection);

                    using (var command = this.BuildPageCommand(connection, false))
                    {
                        using (Profiler.Begin(BuildCommandText(command), true, ProfilerLevel.Verbose))
                        {
                            // LoadConnections returns the raw records and fills the connection
                            // list, the repository permission IDs, the user total and the
                            // repository through out parameters, all from the single paged
                            // command.
                            records = this.LoadConnections(command, out connections, out repositoryPermission, out totalUsers, out repository);
                        }
                    }
                }

                // Repository and UserRepositoryPermissionIDs are assigned only after the
                // connection is disposed. Repository may be set to null here, and the check below
                // depends on that.
                this.Repository = repository;
                this.UserRepositoryPermissionIDs = repositoryPermission;

                this.CollectConnections(records, connections);
                this.LogConnectionCounts(totalUsers, connections);
                // The records are disposed only after CollectConnections and LogConnectionCounts
                // have used them.
                records.ForEach(record => record.Dispose());

                //If repo is null, this mean the user don't have the permissions
                if (this.Repository == null)
                {
                    // With the popup setting off, a null repository is not treated as an error,
                    // and the method goes on to return whatever connections were loaded.
                    if (this.Security.ShowPopupWhenUserHasNoPermission)
                    {
                        // Refreshes the identity's repository list before reading it, so the
                        // choice below uses current data.
                        ConnectionIdentity.RefreshRepositories(true);
                        var repo = ConnectionIdentity.Repositories;

                        if (ArrayUtils.IsNullOrEmpty(repo))
                        {
                            var error = Messages.TheAccessRightsAreConfiguredInDaldevelMasterConsole;
                            var message = string.Format(Messages.UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator, CurrentUser2.UserName, error);

                            Diagnostics2.Dialogs.LogError(message, false);
                        }
                        else
                        {
                            // Picks the alphabetically first repository, compared in lowercase.
                            // For example, "beta" comes before "Zeta", and its refresh is
                            // scheduled.
                            var connectionRepo = repo.OrderBy(a => a.Name.ToLower()).First();
                            this.ScheduleConnectionRefresh(connectionRepo);
                        }
                        // The exception is thrown in both branches, after either logging the error
                        // or scheduling the refresh, so the caller never receives a connection
                        // list in this case.
                        throw new DataSourceException();
                    }
                }
                // A null connection list from LoadConnections becomes an empty array.
                return connections?.ToArray() ?? new Connection[0];
            }
        }

        public DataTable ExecuteDataTable(string sql, IDbDataParameter[] param = null)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var connection = this.OpenConnection(null, false))
                {
                    // The connection is opened explicitly before the adapter uses it. The command
                    // is disposed in the finally block and the connection by the using block.
                    OpenConnection(connection);
                    var command = CreateDbCommand(sql, connection);
                    try
                    {
                        AddParameters(command, param);
                        ReplaceParameters(command);

                        var adapter = CreateDataAdapter(command);
                        var table = new DataSet();
                        // Fill loads every result set into the DataSet, but only the first table
                        // is returned; a batch that produces no result set leaves Tables empty,
                        // and indexing [0] then throws.
                        var fill = adapter.Fill(table);

                        return table.Tables[0];
                    }
                    finally
                    {
                        command?.Dispose();
                    }
                }
            }
        }

        public DataTable ExecuteDataTable(string sql, IDbDataParameter[] param, string repositoryID)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                // The connection comes from CreateConnection for the given repository ID rather
                // than from OpenConnection, and it is disposed when the fill completes.
                using (var connection = this.CreateConnection(repositoryID))
                {
                    using (var command = CreateDbCommand(sql, connection))
                    {
                        AddParameters(command, param);
                        ReplaceParameters(command);
                        var adapter = CreateDataAdapter(command);

                        var table = new DataSet();
                        var fill = adapter.Fill(table);
                        return table.Tables[0];
                    }
                }
            }
        }

        public DataTable ExecuteDataTable(string sql, IDbDataParameter[] param, IDbConnection connection)
        {
            // A null connection returns null instead of a table, so callers must check the result.
            if (connection == null)
                return null;

            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = this.CreateDbCommand(sql, connection))
                {
                    AddParameters(command, param);
                    ReplaceParameters(command);

                    var adapter = CreateDataAdapter(command);

                    var table = new DataSet();
                    var fill = adapter.Fill(table);
                    return table.Tables[0];
                }
            }
        }

        public DataTable ExecuteDataTable(string sql, IDbDataParameter[] param, IDbTransaction transaction)
        {
            // A null transaction likewise returns null; otherwise the command runs on the
            // transaction's connection and is enlisted in it.
            if (transaction == null)
                return null;

            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.Verbose))
            {
                using (var command = CreateDbCommand(sql, transaction.Connection))
                {
                    command.Transaction = transaction;
                    AddParameters(command, param);
                    ReplaceParameters(command);

                    var adapter = CreateDataAdapter(command);

                    var table = new DataSet();
                    var fill = adapter.Fill(table);
                    return table.Tables[0];
                }
            }
        }

        #endregion

        #region Data Source Settings

        public override DataSourceSettingHistoryEntity[] GetDataSourceSettingHistory()
        {
            // SQLTablePrefix is put in front of the table name in both the column qualifier and
            // the FROM clause, and ORDER BY makes the entries come out oldest ID first.
            var sql = string.Format("SELECT [{0}DataSourceSettingHistory].[ID], [LastModifiedDate], [LastModifiedUserName], [LastModifiedUserLoggedInUserName], [Data], [EventProcessed] FROM [{0}DataSourceSettingHistory] ORDER BY [ID] ASC", this.SQLTablePrefix);
            // Uses the overload that obtains its own connection, so this query runs outside any
            // caller transaction.
            var data = ExecuteDataTable(sql, null);
            data.TableName = "DataSourceSettingsHistory";

            var dataSourceSettingsHistoryEntity = new List<DataSourceSettingHistoryEntity>();
            foreach (DataRow row in data.Rows)
            {
                // ID, LastModifiedDate and EventProcessed are cast directly, so a NULL in any of
                // them throws InvalidCastException. The text columns go through ToString, which
                // turns DBNull into an empty string.
                dataSourceSettingsHistoryEntity.Add(
                    new DataSourceSettingHistoryEntity
                    {
                        ID = (int)row["ID"],
                        ModifiedDate = (DateTime)row["LastModifiedDate"],
                        ModifiedUserName = row["LastModifiedUserName"].ToString(),
                        ModifiedLoggedUserName = row["LastModifiedUserLoggedInUserName"].ToString(),
                        Data = row["Data"].ToString(),
                        EventProcessed = (bool)row["EventProcessed"]
                    });
            }

            return dataSourceSettingsHistoryEntity.ToArray();
        }

        public override string GetDataSourceSettingData(int historyID)
        {
            // The history ID is bound as the @ID parameter, not formatted into the SQL text; only
            // the table prefix is formatted in.
            var sql = string.Format("SELECT [ID], [Data] FROM [{0}DataSourceSettingHistory] WHERE [ID] = @ID", SQLTablePrefix);
            var parameters = new IDbDataParameter[]
            {
                CreateParameter("@ID", historyID)
            };

            var data = ExecuteDataTable(sql, parameters);
            // A missing ID, or any count other than exactly one row, gives an empty string instead
            // of an exception.
            if (data.Rows.Count != 1)
            {
                return string.Empty;
            }

            // Index 1 is the Data column, because the SELECT lists ID first and Data second.
            return data.Rows[0][1].ToString();
        }

        #endregion
    }
}
