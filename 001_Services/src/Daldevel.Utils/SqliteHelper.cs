using System;
using System.Data.SQLite;
using System.IO;
using System.Security;

namespace Daldevel.Utils
{
    /// <summary>
    /// SQLite database file helpers.
    /// </summary>
    public static class SqliteHelper
    {
        /// <summary>
        /// True if the database file exists and holds at least one table.
        /// </summary>
        public static bool DatabaseExists(string path, string connectionString)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || new FileInfo(path).Length == 0)
            {
                return false;
            }
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
                        return Convert.ToInt64(command.ExecuteScalar()) > 0;
                    }
                }
            }
            catch (SQLiteException)
            {
                // The file exists but cannot be read (other password, not a database): it is still there.
                return true;
            }
        }

        /// <summary>
        /// True if the database opens and reads with the connection string and the password.
        /// </summary>
        public static bool TestDatabase(string connectionString, SecureString password)
        {
            try
            {
                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder(connectionString);
                string clear = StringUtils.FromSecureString(password);
                if (!string.IsNullOrEmpty(clear))
                {
                    builder.Password = clear;
                }
                using (SQLiteConnection connection = new SQLiteConnection(builder.ToString()))
                {
                    connection.Open();
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT count(*) FROM sqlite_master";
                        command.ExecuteScalar();
                    }
                }
                return true;
            }
            catch (SQLiteException)
            {
                return false;
            }
        }

        /// <summary>
        /// Protects the database with the password of the connection string (the database is opened without it and
        /// its key changed); false when the SQLite library cannot encrypt.
        /// </summary>
        public static bool SetMasterKey(string connectionString)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder(connectionString);
            string password = builder.Password;
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            builder.Password = null;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(builder.ToString()))
                {
                    connection.Open();
                    connection.ChangePassword(password);
                }
                return true;
            }
            catch (Exception ex) when (ex is SQLiteException || ex is NotSupportedException || ex is EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a script of SQL statements separated by ';' lines in one transaction.
        /// </summary>
        /// <param name="connectionString">The database.</param>
        /// <param name="script">The statements.</param>
        /// <param name="continueOnError">True to skip a failing statement; false to roll back and throw.</param>
        /// <returns>The number of statements run.</returns>
        public static int ExecuteScript(string connectionString, string script, bool continueOnError)
        {
            if (string.IsNullOrWhiteSpace(script))
            {
                return 0;
            }
            int count = 0;
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (string statement in SplitStatements(script))
                    {
                        try
                        {
                            using (SQLiteCommand command = connection.CreateCommand())
                            {
                                command.Transaction = transaction;
                                command.CommandText = statement;
                                command.ExecuteNonQuery();
                                count++;
                            }
                        }
                        catch (SQLiteException)
                        {
                            if (!continueOnError)
                            {
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }
                    transaction.Commit();
                }
            }
            return count;
        }

        private static System.Collections.Generic.IEnumerable<string> SplitStatements(string script)
        {
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            bool inString = false;
            foreach (char c in script)
            {
                if (c == '\'')
                {
                    inString = !inString;
                }
                if (c == ';' && !inString)
                {
                    string statement = current.ToString().Trim();
                    current.Length = 0;
                    if (statement.Length > 0)
                    {
                        yield return statement;
                    }
                    continue;
                }
                current.Append(c);
            }
            string last = current.ToString().Trim();
            if (last.Length > 0)
            {
                yield return last;
            }
        }
    }
}
