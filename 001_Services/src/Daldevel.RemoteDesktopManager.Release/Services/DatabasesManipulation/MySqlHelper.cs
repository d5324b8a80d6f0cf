/*
 * Talks to a MySQL server through MySql.Data. It opens connections with retries, runs non-query
 * commands with or without a transaction, checks for and creates a schema, tests a connection
 * string, and exports a schema description as XML text. OpenConnection and IsConnectionOpen sit
 * under every method that takes a connection string, and each such method opens and disposes its
 * own connection, so no state is kept between calls. CreateDatabase first asks DatabaseExists on a
 * separate connection, then runs its statement inside a transaction through ExecuteNonQuery3.
 * ExportSchemaXml fills one DataSet from a multi-statement query, maps its result sets to the
 * private row classes, and nests them into XML grouped by table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime;
using System.Data.Common;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;

namespace App
{
    public static class MySqlSchemaExporter
    {
        public static void CreateDatabase(string schemaName, string connectionString)
        {
            // Returning early when the schema already exists means a repeated call with the same
            // name does nothing. The check runs on its own connection, opened and closed before
            // the one below.
            if (DatabaseExists(schemaName, connectionString))
                return;

            using(MySqlConnection conn = OpenConnection(connectionString))
            {
                try
                {
                    // Returns true at once when OpenConnection already opened the connection. Its
                    // result is not checked, so the transaction is started regardless.
                    IsConnectionOpen(conn);

                    MySqlTransaction transaction = conn.BeginTransaction();
                    // Identifiers cannot be bound as MySqlParameter values, so the schema name is
                    // escaped by EscapeIdentifier and formatted into the statement text instead.
                    int result = ExecuteNonQuery3(string.Format(StringTable.DecodeString(23545), EscapeIdentifier(schemaName)), null, transaction);
                    transaction.Commit();
                }
                catch (MySqlException ex)
                {
                    // Only MySqlException is caught here. It is logged and the method returns
                    // without rethrowing, while any other exception type propagates to the caller.
                    Diagnostics2.Dialogs.LogError(Messages.FailedToCreateSchema + ex.Message, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Doubles each backtick, which is how MySQL writes a backtick inside a backtick-quoted
        /// identifier. For example, my`db becomes my``db. A null name is returned as null.
        /// </summary>
        private static string EscapeIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("`", "``");
        }
        
        /// <summary>
        /// Runs the command on the transaction's own connection and returns the affected-row count.
        /// When transaction is null, nothing is executed and -1 is returned. Committing or rolling
        /// back is left to the caller; CreateDatabase commits right after this call.
        /// </summary>
        public static int ExecuteNonQuery3(string command, MySqlParameter[] parameters, MySqlTransaction transaction)
        {
            if (transaction != null)
            {
                var cmd = transaction.Connection.CreateCommand();
                // Without this assignment, the command would not be part of the open transaction.
                cmd.Transaction = transaction;
                // A null or empty parameter array skips AddRange, so the command runs as plain
                // text.
                if (!ArrayUtils.IsNullOrEmpty(parameters))
                {
                    cmd.Parameters.AddRange(parameters);
                }
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = command;
                int result1 = cmd.ExecuteNonQuery();
                return result1;
            }

            return -1;
        }

        /// <summary>
        /// Opens a fresh connection for this single command. The finally block closes it even when
        /// ExecuteNonQuery throws, and the exception still propagates to the caller.
        /// </summary>
        public static int ExecuteNonQuery4(string command, IDbDataParameter[] parameters, string connectionString)
        {
            using (MySqlConnection conn = OpenConnection(connectionString))
            {
                IsConnectionOpen(conn);

                try
                {
                    MySqlCommand cmd = conn.CreateCommand();
                    if (!ArrayUtils.IsNullOrEmpty(parameters))
                        cmd.Parameters.AddRange(parameters);
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = command;
                    int result = cmd.ExecuteNonQuery();
                    return result;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Convenience form with no parameters. Each call still opens and closes its own
        /// connection.
        /// </summary>
        public static int ExecuteNonQuery2(string command, string connectionString)
        {
            return ExecuteNonQuery4(command, null, connectionString);
        }

        /// <summary>
        /// Makes up to tryCount attempts, each with a new MySqlConnection, and returns the first
        /// one that opens. Because this is a do-while loop, a tryCount of 0 or less still gives one
        /// attempt. A null or empty string returns null. If all three default attempts fail, the
        /// last instance is returned already closed and disposed, so a non-null result does not by
        /// itself mean the connection is open.
        /// </summary>
        public static MySqlConnection OpenConnection(string connectionString, int tryCount = 3)
        {
            if (string.IsNullOrEmpty(connectionString))
                return null;

            int cptTry = 0;
            MySqlConnection conn = null;
            do
            {
                cptTry++;

                conn = new MySqlConnection(connectionString);
                // IsConnectionOpen returns false only for the one recognised MySqlException. Any
                // other exception leaves this method at once and ends the retries.
                if (IsConnectionOpen(conn))
                    return conn;

                // The failed instance is closed and disposed before the next pass, so each retry
                // starts from a new object.
                conn.Close();

                conn.Dispose();
            }
            while (cptTry < tryCount);

            return conn;
        }

        /// <summary>
        /// Returns true if the connection is already Open and false for null. Any state other than
        /// Open or Closed, such as Connecting or Broken, also returns false without an attempt to
        /// open. Only a Closed connection is opened here.
        /// </summary>
        public static bool IsConnectionOpen(IDbConnection conn)
        {
            if (conn == null)
                return false;

            if (conn.State == ConnectionState.Open)
                return true;
            
            if (conn.State != ConnectionState.Closed)
                return false;
            try
            {
                conn.Open();
                return true;
            }
            catch (Exception ex)
            {
                // Only an exception that MatchesException recognises against the single
                // string-table entry becomes false. Every other failure is rethrown with its
                // original stack.
                if (ExceptionHelper.MatchesException<MySqlException>(ex, new string[] { StringTable.DecodeString(23588) }))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Runs a scalar query whose text comes from the string table, with the schema name bound
        /// as parameter schemaName. The result's string form is compared with another string-table
        /// value. A null or DBNull result gives false, and the connection is closed in finally.
        /// </summary>
        public static bool DatabaseExists(string schemaName, string connectionString)
        {
            using (MySqlConnection conn = OpenConnection(connectionString))
            {
                IsConnectionOpen(conn);

                try
                {
                    MySqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = StringTable.DecodeString(23635);
                    // The name is bound as a parameter here, unlike CreateDatabase, where it must
                    // be placed in the statement text.
                    MySqlParameter parameter = cmd.Parameters.Add(new MySqlParameter("schemaName", schemaName));
                    object result = cmd.ExecuteScalar();
                    bool exists = false;
                    if (!DataSetUtils.IsNullOrDBNull(result))
                    {
                        exists = result.ToString() == StringTable.DecodeString(23802);
                    }
                    return exists;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Turns an integer column into long?, where DBNull gives null. The type argument is the
        /// column's DataType, read once per result set outside the row lambdas. UInt64 values above
        /// long.MaxValue make Convert.ToInt64 throw OverflowException.
        /// </summary>
        private static Nullable<long> GetFieldOrDefault(DataRow row, string fieldName, Type type)
        {
            if (row.IsNull(fieldName))
                return null;

            if (type == typeof(Int64))
                return row.Field<Int64>(fieldName);

            if (type == typeof(UInt64))
                return Convert.ToInt64(row.Field<UInt64>(fieldName));

            if (type == typeof(UInt32))
                return Convert.ToInt64(row.Field<UInt32>(fieldName));

            if (type == typeof(Int32))
                return Convert.ToInt64(row.Field<Int32>(fieldName));

            // Any other type goes through Convert.ToInt32 and is then widened, so a decimal 255
            // becomes 255L. A value beyond int range throws, and the caller's catch for that
            // result set then leaves its whole list empty.
            return Convert.ToInt32(row.Field<Object>(fieldName));
        }

        /// <summary>
        /// Field&lt;string&gt; yields null for DBNull, which is replaced by emptyValue. With the
        /// default, the mapped string properties are never null, which keeps the XCData
        /// constructors in the export from receiving null. A non-string column makes
        /// Field&lt;string&gt; throw InvalidCastException.
        /// </summary>
        private static string GetFieldOrDefault(DataRow row, string fieldName, string emptyValue = "")
        {
            var value = row.Field<string>(fieldName);
            if (value == null)
                value = emptyValue;
            return value;
        }

        /// <summary>
        /// Reads a value by position and returns its text, so DBNull becomes an empty string. Any
        /// exception, such as an ordinal past the row's last column, is swallowed and null is
        /// returned.
        /// </summary>
        private static string GetValueOrNull(DataRow row, int columnOrdinal)
        {
            if (row == null)
                return null;

            try
            {
                return row[columnOrdinal].ToString();
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Result set 0 holds one row of database and connection settings. Sets 1 to 6 hold
        /// columns, triggers, routines, views, constraints and key columns, in that order. Each set
        /// is mapped in its own try/catch, so a missing or malformed set leaves only its list empty
        /// and the export continues.
        /// </summary>
        public static string ExportSchemaXml(string connectionString)
        {            
            var ds = new DataSet();
            bool invalidCredential = false;

            try
            {
                // The query text from the string table has its @2 token replaced with @15. If this
                // fill throws for any reason, the error is logged and a second fill runs with @18
                // instead. A failure of that second fill is rethrown.
                var ad1 = new MySqlDataAdapter(StringTable.DecodeString(23805).Replace("@2", "@15"), connectionString);
                ad1.Fill(ds);
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                invalidCredential = true;
            }

            if (invalidCredential)
            {
                try
                {
                    var ad1 = new MySqlDataAdapter(StringTable.DecodeString(23805).Replace("@2", "@18"), connectionString);
                    ad1.Fill(ds);
                }
                catch (Exception ex)
                {
                    Logger.HandleError(ex);
                    throw;
                }
            }

            var database = string.Empty;
            var databaseCharacterSet = string.Empty;
            var databaseCollation = string.Empty;
            var databaseServerVersion = string.Empty;
            var connectionCharacterSet = string.Empty;
            var connectionCollation = string.Empty;

            // All six settings stay empty strings when result set 0 is missing or has no row.
            // GetValueOrNull can set any of them to null, which produces an empty element in the
            // output.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                var row = ds.Tables[0].Rows[0];

                database = GetValueOrNull(row, 0);
                databaseCharacterSet = GetValueOrNull(row, 1);
                databaseCollation = GetValueOrNull(row, 2);
                databaseServerVersion = GetValueOrNull(row, 3);
                connectionCharacterSet = GetValueOrNull(row, 4);
                connectionCollation = GetValueOrNull(row, 5);
            }

            var columns = new List<ColumnInfo>();
            try
            {
                // If result set 1 is missing, this indexer throws and columns stays empty. The
                // tables list below, and with it the whole ExtendedSchema content, is then empty
                // too.
                var t1 = ds.Tables[1].Columns[StringTable.DecodeString(27684)].DataType;
                columns = ds.Tables[1].Rows.Cast<DataRow>().Select(r => new ColumnInfo
                {
                    Table = GetFieldOrDefault(r, "Table"),
                    Name = GetFieldOrDefault(r, "Name"),
                    Default = GetFieldOrDefault(r, StringTable.DecodeString(965877)),
                    Nullable = GetFieldOrDefault(r, StringTable.DecodeString(965892)),
                    Type = GetFieldOrDefault(r, "Type"),
                    Length = GetFieldOrDefault(r, StringTable.DecodeString(27684), t1),
                    Engine = GetFieldOrDefault(r, StringTable.DecodeString(965760)),
                    CharacterSet = GetFieldOrDefault(r, "CharacterSet"),
                    Collation = GetFieldOrDefault(r, "Collation"),
                    TableCollation = GetFieldOrDefault(r, "TableCollation")
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }

            var triggers = new List<TriggerInfo>();
            try
            {
                triggers = ds.Tables[2].Rows.Cast<DataRow>().Select(r => new TriggerInfo
                {
                    Table = GetFieldOrDefault(r, "Table"),
                    Name = GetFieldOrDefault(r, "Name"),
                    Timing = GetFieldOrDefault(r, "Timing"),
                    Event = GetFieldOrDefault(r, "Event"),
                    Orientation = GetFieldOrDefault(r, "Orientation"),
                    Code = GetFieldOrDefault(r, "Code"),
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }

            var routines = new List<RoutineInfo>();
            try
            {
                routines = ds.Tables[3].Rows.Cast<DataRow>().Select(r => new RoutineInfo
                {
                    Name = GetFieldOrDefault(r, "Name"),
                    Type = GetFieldOrDefault(r, "Type"),
                    DataType = GetFieldOrDefault(r, StringTable.DecodeString(966139)),
                    Code = GetFieldOrDefault(r, "Code"),
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
            
            var views = new List<ViewInfo>();
            try
            {
                views = ds.Tables[4].Rows.Cast<DataRow>().Select(r => new ViewInfo
                {
                    Name = GetFieldOrDefault(r, "Name"),
                    Code = GetFieldOrDefault(r, "Code"),
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }

            var constraints = new List<ConstraintInfo>();
            try
            {
                constraints = ds.Tables[5].Rows.Cast<DataRow>().Select(r => new ConstraintInfo
                {
                    Table = GetFieldOrDefault(r, "Table"),
                    Name = GetFieldOrDefault(r, "Name"),
                    Type = GetFieldOrDefault(r, "Type"),
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }

            var foreignKeys = new List<ForeignKeyInfo>();
            try
            {
                // The Position type is read once so that each row's value becomes a long? and key
                // columns sort numerically.
                var ofType = ds.Tables[6].Columns["Position"].DataType;

                foreignKeys = ds.Tables[6].Rows.Cast<DataRow>().Select(r => new ForeignKeyInfo
                {
                    Table = GetFieldOrDefault(r, "Table"),
                    Name = GetFieldOrDefault(r, "Name"),
                    ColumnName = GetFieldOrDefault(r, StringTable.DecodeString(966006)),
                    Position = GetFieldOrDefault(r, "Position", ofType),
                    ReferencedTable = GetFieldOrDefault(r, "ReferencedTable"),
                    ReferencedColumn = GetFieldOrDefault(r, "ReferencedColumn")
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
            
            // Tables are derived only from column rows, so a table with triggers or constraints
            // but no column rows is not exported. Engine and TableCollation are taken from the
            // first column row of each group. For example, three rows for table a and two for
            // table b give two entries, a then b.
            var tables = columns.GroupBy(x => x.Table).Select(x => new
            {
                Name = x.Key,
                Engine = x.First().Engine,
                TableCollation = x.First().TableCollation
            })
            .OrderBy(x => x.Name)
            .ToList();

            // Conditional branches yield null, which XElement skips, so Default, TableCollation,
            // Collation and CharacterSet are left out when empty or the literal text NULL, and
            // Length is left out when null. Key columns are joined to a constraint on both its
            // name and table and ordered by Position. SQL code goes into CDATA so that text
            // containing < or & is kept verbatim.
            var extendedSchema = new XElement("ExtendedSchema", tables.Select(x => new XElement("Table",
                new XElement("Name", x.Name),
                new XElement(StringTable.DecodeString(965760), x.Engine),
                !String.IsNullOrEmpty(x.TableCollation) && x.TableCollation != "NULL" ? new XElement(StringTable.DecodeString(965782), x.TableCollation) : null,
                new XElement(StringTable.DecodeString(965801),
                    columns
                        .Where(c => c.Table == x.Name)
                        .OrderBy(c => c.Name)
                        .Select(c => new XElement(StringTable.DecodeString(966006),
                            new XElement("Name", c.Name),
                            !String.IsNullOrEmpty(c.Default) && c.Default != "NULL" ? new XElement(StringTable.DecodeString(965877), c.Default) : null,
                            new XElement(StringTable.DecodeString(965892), c.Nullable),
                            new XElement("Type", c.Type),
                            c.Length != null ? new XElement(StringTable.DecodeString(27684), c.Length) : null,
                            !string.IsNullOrEmpty(c.Collation) && c.Collation != "NULL" ? new XElement(StringTable.DecodeString(965782), c.Collation) : null,
                            !string.IsNullOrEmpty(c.CharacterSet) && c.CharacterSet != "NULL" ? new XElement("CharacterSet", c.CharacterSet) : null
                            ))),
                new XElement("Indexes",
                    constraints.Where(i => i.Table == x.Name)
                    .OrderBy(i => i.Name)
                    .Select(i => new XElement("Index",
                        new XElement("Name", i.Name),
                        new XElement("Type", i.Type),
                        new XElement(StringTable.DecodeString(965801),
                            foreignKeys.Where(fk => fk.Name == i.Name && fk.Table == i.Table)
                            .OrderBy(fk => fk.Position)
                            .Select(fk => new XElement(StringTable.DecodeString(966006),
                                new XElement("Name", fk.ColumnName),
                                !String.IsNullOrEmpty(fk.ReferencedTable) ? new XElement("ReferencedTable", fk.ReferencedTable) : null,
                                string.IsNullOrEmpty(fk.ReferencedColumn) ? null : new XElement("ReferencedColumn", fk.ReferencedColumn)
                                )))))),
                new XElement("Triggers",
                    triggers.Where(p => p.Table == x.Name)
                    .OrderBy(p => p.Name)
                    .Select(p => new XElement("Trigger",
                        new XElement("Name", p.Name),
                        new XElement("Timing", p.Timing),
                        new XElement("Event", p.Event),
                        new XElement("Orientation", p.Orientation),
                        new XElement("Code", new XCData(p.Code))
                        )))
                )));

            // Procedures and views are not tied to a table, so they sit at top level, each ordered
            // by name. ToString returns the indented XML text of the root element.
            return new XElement("DaldevelDatabaseSchema",
                    new XElement("ExportVersion", AppInfo.BundleVersion),
                    new XElement("DatabaseName", database),
                    new XElement("DatabaseCharacterSet", databaseCharacterSet),
                    new XElement("DatabaseServerVersion", databaseServerVersion),
                    new XElement("DatabaseCollationName", databaseCollation),
                    new XElement("ConnectionCollationName", connectionCollation),
                    new XElement("ConnectionCharacterSetName", connectionCharacterSet),
                    extendedSchema,
                    new XElement("Procedures",
                        routines
                        .OrderBy(p => p.Name)
                        .Select(p => new XElement("Procedure",
                            new XElement("Name", p.Name),
                            new XElement("Type", p.Type),
                            new XElement(StringTable.DecodeString(966139), p.DataType),
                            new XElement("Code", new XCData(p.Code))
                            ))),
                    new XElement("Views",
                        views
                            .OrderBy(v => v.Name)
                            .Select(v => new XElement("View",
                                new XElement("Name", v.Name),
                                new XElement("Code", new XCData(v.Code))
                            )))).ToString();
        }

        /// <summary>
        /// Returns an empty string when the server can be opened and queried. Any exception thrown
        /// inside the try is returned as its message instead.
        /// </summary>
        public static string TestConnection(string connectionString)
        {
            using(var conn = new MySqlConnection(connectionString))
            {
                try
                {
                    if (OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.Information))
                    {
                        var builder = new MySqlConnectionStringBuilder(connectionString);
                        // The password is masked only in a builder copy used for the log. The
                        // connection under test keeps the original string.
                        builder.Password = "******";
                        Diagnostics2.Dialogs.LogMessage(string.Format(Messages.UsingConnectionStringX, builder.ToString()));
                    }

                    conn.Open();
                    // A query forces a real round trip to the server, beyond what Open alone
                    // exercises. Its reader is not read.
                    var textFile = new MySqlCommand("SELECT @@SQL_MODE;", conn).ExecuteReader();
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// One row of result set 1. Table groups columns into table elements, and Length is null
        /// when the database value is null.
        /// </summary>
        private sealed class ColumnInfo
        {
            public string Default { get; set; }
            public Nullable<long> Length { get; set; }
            public string Name { get; set; }
            public string Nullable { get; set; }
            public string Table { get; set; }
            public string Type { get; set; }
            public string Engine { get; set; }
            public string CharacterSet { get; set; }
            public string Collation { get; set; }
            public string TableCollation { get; set; }
        }

        /// <summary>
        /// One constraint of a table. Its Name and Table are the keys used to attach ForeignKeyInfo
        /// rows as index columns.
        /// </summary>
        private sealed class ConstraintInfo
        {
            public string Name { get; set; }
            public string Table { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// One column of a constraint. Position orders the columns inside their Index element, and
        /// the referenced parts are emitted only when non-empty.
        /// </summary>
        private sealed class ForeignKeyInfo
        {
            public string ColumnName { get; set; }
            public string Name { get; set; }
            public Nullable<long> Position { get; set; }
            public string ReferencedColumn { get; set; }
            public string ReferencedTable { get; set; }
            public string Table { get; set; }
        }

        /// <summary>
        /// A stored routine with no table link, emitted under the top-level Procedures element.
        /// </summary>
        private sealed class RoutineInfo
        {
            public string Code { get; set; }
            public string DataType { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// A trigger, emitted under the Triggers element of the table it names.
        /// </summary>
        private sealed class TriggerInfo
        {
            public string Code { get; set; }
            public string Event { get; set; }
            public string Name { get; set; }
            public string Orientation { get; set; }
            public string Table { get; set; }
            public string Timing { get; set; }
        }

        /// <summary>
        /// A view, emitted under the top-level Views element with its code in CDATA.
        /// </summary>
        private sealed class ViewInfo
        {
            public string Code { get; set; }
            public string Name { get; set; }
        }
    }
}
