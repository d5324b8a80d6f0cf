/*
 * Holds one schema-upgrade step: a SQL statement plus the version number to record once it has
 * run. Execute opens a connection through the supplied data source and runs the statement. It then
 * writes the version, inside one transaction when AllowTransaction is set and directly on the
 * connection otherwise. Failed attempts are retried up to the data source's MaxUpgradeRetry limit.
 * SkipExecute records the version without running any statement.
 */
using System;
using System.Data;
using System.Data.Common;

namespace App
{
    public sealed class DatabaseUpgradeStep
    {
        private bool mAllowTransaction;
        private bool mEnabled = true;
        private bool mSkipExecute = false;
        private string mStatement;
        private string mToken;
        private int mVersionNumber;
        /// <summary>
        /// Enabled is set to true here and also by its field initializer, but Execute never reads
        /// it.
        /// </summary>
        public DatabaseUpgradeStep(string statement, Int32 versionNumber)
        {
            this.Statement = statement;
            this.VersionNumber = versionNumber;
            this.Enabled = true;
        }

        #region Propertie

        public bool AllowTransaction
        {
            get { return this.mAllowTransaction; }
            set { this.mAllowTransaction = value; }
        }

        public bool Enabled
        {
            get { return this.mEnabled; }
            set { this.mEnabled = value; }
        }

        public bool SkipExecute
        {
            get { return this.mSkipExecute; }
            set { this.mSkipExecute = value; }
        }

        public string Statement
        {
            get { return this.mStatement; }
            private set { this.mStatement = value; }
        }

        public string Token
        {
            get { return this.mToken; }
            set { this.mToken = value; }
        }

        public Int32 VersionNumber
        {
            get { return this.mVersionNumber; }
            private set { this.mVersionNumber = value; }
        }

        #endregion

        #region Function
        /// <summary>
        /// A null data source makes this a silent no-op rather than an error.
        /// </summary>
        public void Execute(SqlDataSource2 commonConnectionDatabase)
        {
            if (commonConnectionDatabase == null)
                return;

            Int32 timeout = 30;
            // In this path only the version row is written, and there is no retry loop, so any
            // failure propagates at once.
            if (this.SkipExecute)
            {
                using (IDbConnection connection = commonConnectionDatabase.OpenConnection(timeout, false))
                {
                    if (connection.State != ConnectionState.Open) connection.Open();

                    this.UpgradeVersionTable(commonConnectionDatabase, connection);
                }
            }
            else
            {
                // A null or empty statement returns before the version is recorded, unlike the
                // SkipExecute path.
                if (string.IsNullOrEmpty(this.Statement))
                    return;
                
                // The bound is inclusive, so MaxUpgradeRetry = 2 gives attempts i = 0, 1 and 2; a
                // failure on i = 2 is rethrown to the caller.
                for (int i = 0; i <= commonConnectionDatabase.MaxUpgradeRetry; i++)
                {
                    try
                    {
                        // Each attempt opens a fresh connection, so a failed one is disposed
                        // before the next try.
                        using (IDbConnection connection = commonConnectionDatabase.OpenConnection(timeout, false))
                        {
                            if (connection.State != ConnectionState.Open) connection.Open();

                            // The RDS database token in the statement becomes the connection's
                            // database name with the version prefix removed. The result is
                            // trimmed, so a statement made only of whitespace counts as empty.
                            string targetStatement = this.Statement.Replace(ConnectionDatabaseUpgrader.RDSDatabaseToken,
                                connection.Database.Replace(ConnectionDatabaseUpgrader.DatabaseVersionPrefix, "")).Trim();
                            
                            if (this.AllowTransaction)
                            {
                                IDbTransaction transaction = connection.BeginTransaction();
                                try
                                {
                                    // An empty statement skips execution but still records the
                                    // version.
                                    if (!string.IsNullOrEmpty(targetStatement))
                                        commonConnectionDatabase.ExecuteNonQuery(targetStatement, transaction);

                                    // The version update shares the statement's transaction, so
                                    // both commit together or both roll back.
                                    this.UpgradeVersionTable(commonConnectionDatabase, transaction);

                                    transaction.Commit();
                                    return;
                                }
                                catch (Exception e)
                                {
                                    // The rollback runs before deciding whether to retry, so the
                                    // next attempt starts from the state before this one.
                                    SqlDataSource2.RollbackQuietly(transaction);
                                    if (i < commonConnectionDatabase.MaxUpgradeRetry)
                                    {
                                        Logger.IsRetryable(targetStatement);
                                        Logger.HandleError(e);
                                        continue;
                                    }
                                    else
                                        throw;
                                }
                            }
                            else
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(targetStatement))
                                        commonConnectionDatabase.ExecuteNonQuery(targetStatement, connection);

                                    // With no transaction, a statement that succeeded stays
                                    // applied even if this version write fails and the loop
                                    // retries.
                                    this.UpgradeVersionTable(commonConnectionDatabase, connection);

                                    return;
                                }
                                catch (Exception e)
                                {
                                    if (i < commonConnectionDatabase.MaxUpgradeRetry)
                                    {
                                        Logger.IsRetryable(targetStatement);
                                        Logger.HandleError(e);
                                        continue;
                                    }
                                    else
                                        throw;
                                }
                            }
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Versions of 0 or less are never written; the same rule holds in the connection-based
        /// overload below.
        /// </summary>
        private void UpgradeVersionTable(SqlDataSource2 commonConnectionDatabase, IDbTransaction transaction)
        {
            if (this.VersionNumber > 0)
            {
                commonConnectionDatabase.UpdateVersion(this.VersionNumber, transaction);
            }
        }
        private void UpgradeVersionTable(SqlDataSource2 commonConnectionDatabase, IDbConnection connection)
        {
            if (this.VersionNumber > 0)
            {
                commonConnectionDatabase.UpdateVersion(this.VersionNumber, connection);
            }
        }
        #endregion
    }
}
