/*
 * Holds the shared connection settings, SQL dialect fragments and command helpers for
 * database-backed data sources; concrete subclasses supply the connection string and schema
 * creation. The defaults are SQL Server syntax, and subclasses can override them for other
 * engines. Every command helper opens a connection through OpenConnection and then the
 * OpenConnection(IDbConnection) overload, or reuses a caller's transaction. Upgrade state comes
 * from the registered upgrade steps, DatabaseVersion and UpgradeScriptCount, which together drive
 * IsUpgradeRequired and the generated full upgrade script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public abstract partial class SqlDataSource2 : DataSourceBase
    {
        private static string defaultDatabaseName;
        private static string defaultDatabaseFolder;
        private bool initializing;
        private bool hasDisabledStep;
        private bool isFinalized;

        private readonly List<DatabaseUpgradeStep> upgradeScripts = new List<DatabaseUpgradeStep>();
        private readonly List<DatabaseUpgradeStep> betaUpgradeScripts = new List<DatabaseUpgradeStep>();

        protected SqlDataSource2()
        {
            // Initialization runs inside the base constructor, so it happens before the body of
            // any derived-class constructor.
            RunInitialization();
        }

        #region Abstract

        public abstract string ConnectionString { get; }

        protected abstract void CreateSchema();
        
        #endregion

        #region Defaults

        private string dataSource;
        [System.ComponentModel.DefaultValue("")]
        public string DataSource
        {
            get
            {
                if (String.IsNullOrEmpty(dataSource))
                    return string.Empty;

                // Line breaks are normalized: Environment.NewLine and a second decoded sequence
                // are both replaced by the same decoded string, so either stored form reads back
                // the same way.
                return StringUtils.NullToEmpty(dataSource).Replace(Environment.NewLine, StringTable.DecodeString(28762)).Replace(StringTable.DecodeString(28759), StringTable.DecodeString(28762));
            }
            set => dataSource = value;
        }

        private bool allowBetaUpgrade;
        public bool AllowBetaDatabaseUpgrade
        {
            get => allowBetaUpgrade;
            set => allowBetaUpgrade = value;
        }

        /// <summary>
        /// Picks one of two table names depending on whether session caching uses AppData.
        /// </summary>
        public string TableName => SessionCachingType == SessionCachingType.AppData ? StringTable.DecodeString(33308) : StringTable.DecodeString(33273);

        /// <summary>
        /// Caching is reported only when the base class allows it and the runtime's offline mode
        /// supports session caching.
        /// </summary>
        public override bool CachingEnabled => base.CachingEnabled && AppRuntime.HasOfflineMode(this, OfflineMode.SupportSessionCaching);

        private int commandTimeout;
        public int CommandTimeout
        {
            get => this.commandTimeout;
            set => this.commandTimeout = value;
        }

        private string connectionDomain;
        [XmlIgnore]
        public string ConnectionDomain
        {
            get => connectionDomain;
            set => connectionDomain = value;
        }

        private SecureString connectionPassword;
        [XmlIgnore]
        public SecureString ConnectionPassword
        {
            get => connectionPassword;
            set => connectionPassword = value;
        }

        private string connectionUserName;
        [XmlIgnore]
        public string ConnectionUserName
        {
            get => connectionUserName;
            set => connectionUserName = value;
        }

        /// <summary>
        /// In a restricted runtime the local clock is used instead of asking the server, which
        /// avoids a database round trip; otherwise the server's UTC time is read through the
        /// dialect's SQLGetUtcDate expression.
        /// </summary>
        public override DateTime CurrentUtcTime { get => AppRuntime.IsRestricted ? DateTime.UtcNow : ExecuteScalar<DateTime>("SELECT " + SQLGetUtcDate); }

        private string dbLoginUserName;
        public string DBLoginUserName
        {
            get => dbLoginUserName;
            set => dbLoginUserName = value;
        }

        private bool useDbLogin;
        [DefaultValue(false)]
        public virtual bool UseDBLogin
        {
            get => useDbLogin;
            set => useDbLogin = value;
        }

        private string safeDbLoginPassword;

        public string SafeDBLoginPassword
        {
            get => safeDbLoginPassword;
            set => safeDbLoginPassword = value;
        }

        private bool readyToQueryDatabase;
        [XmlIgnore]
        internal bool ReadyToQueryDatabase
        {
            get => readyToQueryDatabase;
            set => readyToQueryDatabase = value;
        }

        [XmlIgnore]
        public string DatabaseName
        {
            get
            {
                if (String.IsNullOrEmpty(this.SafeDBLoginPassword))
                    return string.Empty;

                return StringCipher.Decrypt(this.SafeDBLoginPassword, GetQueryText());
            }

            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafeDBLoginPassword = String.Empty;
                    return;
                }

                this.SafeDBLoginPassword = StringCipher.Encrypt(value, GetQueryText());
            }
        }

        private ConnectionIdResolver activeConnection;
        [XmlIgnore]
        public ConnectionIdResolver ActiveConnection
        {
            get
            {
                // With no explicit value set, this falls back to the current security provider,
                // and ClearConnection restores that fallback by nulling the field.
                return this.activeConnection ?? SecurityProviderRegistry.CurrentSecurityProvider;
            }
            set { this.activeConnection = value; }
        }

        public virtual string ScriptPrefix { get { return "-- "; } }

        public virtual string DBScriptFullUpgrade
        {
            get
            {
                DatabaseVersion = -1;

                StringBuilder fullScript = new StringBuilder();

                if (!string.IsNullOrEmpty(DBScriptInit))
                {
                    if (DatabaseVersion <= 0)
                    {
                        fullScript.AppendLine(ScriptPrefix + StringTable.DecodeString(33367));
                        fullScript.AppendLine(DBScriptInit);
                        fullScript.AppendLine(UpgradeScriptSeparator + Environment.NewLine);
                    }
                }

                // A version of -1 is treated as an empty database, so the steps are emitted from
                // the first one.
                int currentStep = DatabaseVersion == -1 ? 0 : DatabaseVersion;

                // Each remaining step is wrapped in separators and labeled by its 1-based number;
                // for example, with currentStep 3 and UpgradeScriptCount 5, steps 4 and 5 (indexes
                // 3 and 4) are appended.
                while (currentStep < UpgradeScriptCount)
                {
                    DatabaseUpgradeStep step = upgradeScripts[currentStep];

                    fullScript.AppendLine(ScriptPrefix + StringTable.DecodeString(33424) + (currentStep + 1));
                    fullScript.AppendLine(UpgradeScriptSeparator);
                    fullScript.AppendLine(TrimValue(step.Statement));
                    fullScript.AppendLine(UpgradeScriptSeparator + Environment.NewLine);
                    currentStep++;
                }

                // An empty builder means neither an init block nor any step was added, so a
                // comment saying the database is current is returned instead.
                if (fullScript.Length == 0)
                {
                    return ScriptPrefix + Messages.YourDatabaseIsAlreadyUpToDate;
                }

                fullScript.AppendLine(ScriptPrefix + StringTable.DecodeString(33445));
                // The settings statement gets the step count substituted, in invariant culture,
                // for a placeholder token, so running the script records the final version.
                fullScript.AppendLine(SettingTableName.Replace(StringTable.DecodeString(10168), UpgradeScriptCount.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                fullScript.AppendLine(UpgradeScriptSeparator);

                return fullScript.ToString();
            }
        }

        public virtual string DBScriptInit { get { return null; } }

        [XmlIgnore]
        public override bool IsLogged
        {
            get
            {
                // Logged in only when this source is the one the connection service currently
                // holds and that service is ready; the setter discards assigned values.
                if (base.ID == ConnectionService2.CurrentDataSource.ID)
                {
                    return ConnectionService2.IsReady;
                }

                return false;
            }
            set
            {
            }
        }

        public virtual bool IsOriginalRepositoryIDSupported { get { return false; } }

        public override bool IsUpgradeRequired
        {
            get
            {
                int version = DatabaseVersion;
                // A negative version never requests an upgrade. Otherwise, for example, version 3
                // with 5 steps returns true, and version 5 returns false.
                if (version < 0)
                {
                    return false;
                }

                return version < UpgradeScriptCount;
            }
        }

        public virtual int MaxUpgradeRetry { get { return 0; } }

        private bool silentUpdate;
        [XmlIgnore]
        public bool SilentUpdate
        {
            get => silentUpdate;
            set => silentUpdate = value;
        }

        private int stopAtStep;
        [XmlIgnore]
        public int StopAtStep
        {
            get => stopAtStep;
            set => stopAtStep = value;
        }

        public override bool SupportOfflineMode { get { return true; } }

        public virtual bool SupportResetConnectionHistorySQL { get { return false; } }

        public virtual bool SupportStoredDataSourceSettings { get { return true; } }

        private int databaseVersion;
        [XmlIgnore]
        public int UpgradeScriptCount
        {
            // With beta upgrades allowed the count is the number of registered upgrade steps;
            // otherwise it is the value stored through the private setter.
            get
            {
                if (AllowBetaDatabaseUpgrade)
                {
                    return upgradeScripts.Count;
                }

                return databaseVersion;
            }
            private set { databaseVersion = value; }
        }

        public virtual string SettingTableName
        {
            get { return String.Format(StringTable.DecodeString(33494), SQLTablePrefix); }
        }

        #endregion

        #region Custom SQL expressions

        #region SQL tables

        internal virtual string SQLTablePrefix { get { return String.Empty; } }

        #endregion

        #region SQL internal (used in multiline SQL command)

        /// <summary>
        /// Default dialect expressions are SQL Server syntax and are virtual so other engines can
        /// substitute their own.
        /// </summary>
        internal virtual string SQLGetUtcDate { get { return "GETUTCDATE()"; } }

        internal virtual string SQLIsNullSyntax { get { return String.Empty; } }

        internal virtual string SQLNewGuid { get { return "NEWID()"; } }

        internal virtual string SQLVariableDeclare { get { return "DECLARE "; } }
        

        #endregion

        #region SQL special (don't mix with multline SQL command)

        protected virtual string SQLBackslash { get { return "\\"; } }

        protected virtual string SQLConcatPrefix { get { return String.Empty; } }

        protected virtual string SQLConcatSeparator { get { return "+"; } }

        protected virtual string SQLLikeEscape { get { return String.Empty; } }
        #endregion

        #endregion

        #region Members
        protected virtual string SQLServerCurrentVersion { get { return "@@VERSION"; } }

        protected virtual bool SupportAttachmentCount { get { return false; } }
        protected virtual bool SupportHandbookCount { get { return false; } }
        protected virtual bool SupportTodoOpenCount { get { return false; } }

        protected virtual string UpgradeScriptSeparator { get { return String.Empty; } }

        protected virtual string SQLSeparatorSyntax
        {
            get 
            {
                if (!base.Security.IsEncryptionSupported)
                { 
                    // Without encryption support the second and third format arguments are empty,
                    // so the fragments built from SQLIsNullSyntax are left out of the statement.
                    return String.Format(
                          StringTable.DecodeString(33638),
                          SQLTablePrefix,
                          String.Empty,
                          String.Empty,
                          SQLServerCurrentVersion
                        );
                } 
                
                return String.Format(
                              StringTable.DecodeString(33638),
                              SQLTablePrefix,
                              String.Format(StringTable.DecodeString(33972), SQLIsNullSyntax),
                              String.Format(StringTable.DecodeString(34148), SQLIsNullSyntax),
                              SQLServerCurrentVersion);
            } 
        }
		
        #endregion

        #region DBConnection


        /// <summary>
        /// Joins conditions with " AND ", for example ["a=1","b=2"] gives "a=1 AND b=2"; a null or
        /// empty list gives an empty string.
        /// </summary>
        public static string JoinStrings(List<string> list)
        {
            if (list == null || list.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder connectionIds = new StringBuilder();

            for (var i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    connectionIds.Append(" AND ");
                }

                connectionIds.Append(list[i]);
            }

            return connectionIds.ToString();
        }

        private static bool IsCheckEnabled => !OptionManager.CurrentOption.DisableMultiThreadLoading;

        /// <summary>
        /// Rollback failures are swallowed so the caller's own exception handling goes ahead
        /// undisturbed; a null transaction is ignored.
        /// </summary>
        public static void RollbackQuietly(IDbTransaction transaction)
        {
            if (transaction == null)
            {
                return;
            }

            try
            {
                transaction.Rollback();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Null, empty, or strings that StringUtils.ToGuid turns into Guid.Empty become
        /// DBNull.Value, so they are stored as SQL NULL rather than an all-zero GUID.
        /// </summary>
        public static object ToGuidOrNull(string guid)
        {
            if(string.IsNullOrEmpty(guid) || StringUtils.ToGuid(guid) == Guid.Empty)
            {
                return DBNull.Value;
            }

            return new Guid(guid);
        }

        public override void CopySettingsTo(DataSourceBase connectionPoint)
        {
            if (connectionPoint == null)
            {
                return;
            }
            

            // Base settings are always copied; the four SQL-specific settings below go only to
            // targets that are also SqlDataSource2.
            base.CopySettingsTo(connectionPoint);
            if(!(connectionPoint is SqlDataSource2 conn))
            {
                return;
            }

            conn.AllowBetaDatabaseUpgrade = this.AllowBetaDatabaseUpgrade;
            conn.UseDBLogin = this.UseDBLogin;
            conn.SafeDBLoginPassword = this.SafeDBLoginPassword;
            conn.DBLoginUserName = this.DBLoginUserName;
        }

        public override void ClearConnection()
        {
            this.activeConnection = null;
        }


        public virtual IDbCommand CreateDbCommand(string cmdText, IDbConnection connection)
        {
            var command = connection.CreateCommand();
            command.CommandText = cmdText;
            return command;
        }


        public IDbConnection OpenConnection(int? overrideCommandTimeout = null, bool useMultipleActiveResultSets = false)
        {
            // The MARS option is appended only when requested, and the optional timeout goes to
            // ResolveName together with the connection string.
            string connStr = this.ResolveName(this.ConnectionString, useMultipleActiveResultSets ? ";MultipleActiveResultSets=True" : null, overrideCommandTimeout);
            // This flag is refreshed on every call from CanUseTransactions, before the connection
            // object is created.
            ReadyToQueryDatabase = CanUseTransactions();

            // Callers in this class pass the returned connection to the
            // OpenConnection(IDbConnection) overload before using it.
            return CreateConnection(connStr);
        }

        public virtual IDbDataParameter CreateParameter(string name, DbType dbType, object value)
        {
            IDbDataParameter parameter = CreateParameter(name, value);
            parameter.DbType = dbType;
            return parameter;
        }

        public virtual IDbDataParameter CreateParameter(string name, DbType dbType, object value, int size)
        {
            IDbDataParameter parameter = CreateParameter(name, value);
            // Size and DbType are set after the shared overload has already mapped a null value to
            // DBNull.Value.
            parameter.Size = size;
            parameter.DbType = dbType;
            return parameter;
        }

        public virtual IDbDataParameter CreateParameter(string name, object value)
        {
            IDbDataParameter parameter = this.CreateParameter();
            parameter.ParameterName = name;
            // ADO.NET providers need DBNull.Value rather than null to send SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        #endregion

        #region Query / Execute

        public override bool DeleteConnection(Connection con)
        {
            if (con == null)
            {
                return false;
            }

            using (IDbConnection connection = this.OpenConnection())
            {
                if (connection == null)
                {
                    return false;
                }

                this.OpenConnection(connection);
                IDbTransaction t = connection.BeginTransaction();

                try
                {
                    this.Todo.DeleteTodosFromCache(con, t);
                    this.DeleteConnection(con, t);
                    this.Attachment.DeleteAttachmentData(con, t);
                    t.Commit();
                    return true;
                }

                catch (Exception ex)
                {
                    // On any failure the transaction is rolled back, the exception is logged and
                    // shown in an error dialog, and false is returned instead of rethrowing.
                    RollbackQuietly(t);

                    Logger.ProcessException(ex);

                    Diagnostics2.Dialogs.Error(ex.ToString());
                    return false;
                }
            }
        }

        public override bool ExistsById(int connectionId)
        {
            // The ID is an int formatted with invariant culture, so the SQL text contains only
            // digits, with no quoting and no culture-specific symbols.
            var sql = String.Format(System.Globalization.CultureInfo.InvariantCulture, "SELECT COUNT(*) FROM {0}DVLS_Entry WHERE ID = {1}", SQLTablePrefix, connectionId);

            if (this.ExecuteScalar<int>(sql) > 0)
            {
                return true;
            }

            return false;
        }

        public int ExecuteCommand(string cmdText)
        {
            return this.ExecuteCommand(cmdText, (System.Data.IDbDataParameter[])null);
        }

        public int ExecuteCommand(string cmdText, System.Data.IDbDataParameter[] parameters)
        {
            // Each call opens its own connection and disposes it when done, and the command text
            // is timed by the profiler at the detailed level.
            using (Profiler.Begin(BuildCommandText(cmdText), true, ProfilerLevel.Detailed))
            {
                using (IDbConnection conn = this.OpenConnection())
                {
                    this.OpenConnection(conn);

                    using (IDbCommand command = this.CreateDbCommand(cmdText, conn))
                    {
                        if (parameters != null)
                        {
                            AddParameters(command, parameters);
                        }

                        // ReplaceParameters runs whether or not parameters were supplied, before
                        // execution; the returned value is the affected-row count from
                        // ExecuteNonQuery.
                        ReplaceParameters(command);
                        return command.ExecuteNonQuery();
                    }
                }
            }
        }

        public int ExecuteCommand(string cmdText, IDbTransaction transaction)
        {
            return this.ExecuteCommand(cmdText, transaction, null);
        }

        public int ExecuteCommand(string cmdText, IDbTransaction transaction, IDbDataParameter[] parameters, int commandTimeout = -1)
        {
            // Reuses the transaction's connection without opening or disposing it, so the caller
            // owns the connection's lifetime and the commit or rollback.
            var conn = transaction.Connection;

            using (Profiler.Begin(BuildCommandText(cmdText), true, ProfilerLevel.Detailed))
            {
                using (IDbCommand command = this.CreateDbCommand(cmdText, conn))
                {
                    command.Transaction = transaction;

                    // A timeout of -1 leaves the command's default timeout unchanged.
                    if (commandTimeout != -1)
                    {
                        command.CommandTimeout = commandTimeout;
                    }

                    AddParameters(command, parameters);

                    ReplaceParameters(command);
                    return command.ExecuteNonQuery();
                }
            }
        }
        #endregion
    }
}
