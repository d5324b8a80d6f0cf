/*
 * Reads and writes the SQL-backed data source: stored data source settings, the user list,
 * connection rows, a pair of key columns, and per-user roaming settings. It also saves connections
 * and settings inside database transactions and manages the offline cache of numbered script
 * files. Most database methods follow the same order: get a connection with OpenConnection(null,
 * false), open it with OpenConnection(cnn), create the command, then call ReplaceParameters so
 * placeholder markers in the SQL become parameter names and the timeout is raised. SQL text is
 * built with string.Format, and {0} is always filled with SQLTablePrefix. The save paths all go
 * through SaveConnectionsInTransaction and commit on success or roll back quietly and report
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;

namespace App
{
    public abstract partial class SqlDataSource2 : DataSourceBase
    {
        #region Methods

        #region DataSource

        /// <summary>
        /// Tries up to three queries in turn. First it reads the row named 'settings', then the
        /// data-bearing row with the lowest settings_id, then the named row again with no catch, so
        /// that last exception reaches the caller. When stored settings are unsupported, no query
        /// runs and a default with the NONE security provider is returned.
        /// </summary>
        public override DataSourceSettings GetDataSourceSettings()
        {
            if (!SupportStoredDataSourceSettings)
            {
                return new DataSourceSettings() { SecurityProviderName = DatabaseSecurityProvider.NONE_PROVIDER_KEY };
            }

            // Fallback query: the inner MIN(settings_id) selects the earliest row that has
            // non-null settings_data.
            const string query = @"SELECT {0}settings_data FROM {0}settings 
                               WHERE settings_id = (SELECT MIN(settings_id) FROM {0}settings WHERE settings_data IS NOT NULL)";

            DataTable table;


            const string query2 = @"SELECT {0}settings_data FROM {0}settings 
                               WHERE settings_name = 'settings'";

            try
            {
                table = this.ExecuteDataTable(string.Format(query2, this.SQLTablePrefix, this.TableName), null);
                return this.LoadSettings(table);
            }
            catch (DataSourceException)
            {
                // An exception that is already a DataSourceException is rethrown as-is, so it
                // never triggers the fallback query.
                throw;
            }
            catch (Exception ex)
            {
                // If the data source is unavailable, the next query would fail the same way, so
                // the error is wrapped and thrown. Any other exception is swallowed and the next
                // query is tried.
                if (ExceptionHelper.MatchesException<DataSourceUnavailableException>(ex, new string[0]))
                {
                    throw new DataSourceException(ex);
                }
            }

            try
            {
                table = this.ExecuteDataTable(string.Format(query, this.SQLTablePrefix), null);
                return this.LoadSettings(table);
            }
            catch (DataSourceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.MatchesException<DataSourceUnavailableException>(ex, new string[0]))
                {
                    throw new DataSourceException(ex);
                }
            }

            // Final attempt: it has no handler, so a failure here propagates directly.
            table = this.ExecuteDataTable(string.Format(query2, this.SQLTablePrefix), null);
            return this.LoadSettings(table);
        }

        /// <summary>
        /// Returns column 0 of every row as a string, skipping DB nulls and empty strings; for
        /// example, rows "a", NULL, "", "b" give ["a", "b"]. The whole call is profiled under the
        /// built command text.
        /// </summary>
        public string[] QueryStrings(string sql, IDbDataParameter[] parameters)
        {
            using (Profiler.Begin(BuildCommandText(sql), true, ProfilerLevel.None))
            {
                using (IDbConnection cnn = this.OpenConnection(null, false))
                {
                    try
                    {
                        this.OpenConnection(cnn);

                        using (IDbCommand command = this.CreateDbCommand(sql, cnn))
                        {
                            // Parameters must be attached before ReplaceParameters, because that
                            // method walks command.Parameters to rewrite the markers in the SQL.
                            AddParameters(command, parameters);
                            this.ReplaceParameters(command);

                            List<string> users = new List<string>();
                            using (IDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        string user = reader.GetString(0);
                                        if (!string.IsNullOrEmpty(user))
                                        {
                                            users.Add(user);
                                        }
                                    }
                                }
                            }

                            return users.ToArray();
                        }
                    }
                    finally
                    {
                        cnn?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// When there is no security object or custom users are off, returns every non-group user
        /// ordered by the first column. Otherwise it narrows the rows to those with user_info_isad
        /// = 0 or one of the two other isad conditions below.
        /// </summary>
        public override DataTable GetUserTable()
        {
            if (this.Security == null || !this.Security.AllowCustomUser)
            {
                return this.ExecuteDataTable(string.Format("SELECT * from {0}user_info WHERE user_info_isgroup=0 ORDER BY 1", this.SQLTablePrefix), null);
            }

            // The IsAd parameter gets the Azure tenant ID when one is set; otherwise it gets the
            // default repository ID as text.
            string isAdCondition = string.IsNullOrWhiteSpace(this.AzureTenantID) ? AuditConstants.DefaultRepositoryId.ToString() : this.AzureTenantID;

            var parIsAd = this.CreateParameter(ConstSQLParams.IsAd, isAdCondition);
            var parAzureTenantId = this.CreateParameter(ConstSQLParams.AzureTenantId, AuditConstants.DefaultRepositoryId.ToString());

            IDbDataParameter[] parameters = { parIsAd, parAzureTenantId };

            // {3} puts the AzureTenantId parameter name straight into the SQL text, and {1}
            // inserts the provider-specific null syntax.
            string query = string.Format(@"SELECT * from {0}user_info 
								 WHERE 
												   user_info_isgroup=0 
												   AND
													(
															user_info_isad = 0
														OR user_info_isad = {1}
														OR 
														(
															user_info_isad = {2}
															AND
															user_info_azure_tenant_id = {3}
														)
													)
									ORDER BY 1", this.SQLTablePrefix, this.SQLIsNullSyntax, StringTable.DecodeString(35860), ConstSQLParams.AzureTenantId);
            return this.ExecuteDataTable(query, parameters);
        }

        /// <summary>
        /// Turns a value into a Guid or DBNull for a parameter. A Guid passes through, and a string
        /// that parses as a Guid becomes that Guid. Null, blank strings, unparseable strings and
        /// any other type all return defaultValue, or DBNull.Value when no default is given. For
        /// example, ToDbValue("abc") gives DBNull.Value, while ToDbValue("abc", x) gives x.
        /// </summary>
        public virtual object ToDbValue(object value, object defaultValue = null)
        {
            if (value == null)
            {
                return defaultValue ?? DBNull.Value;
            }

            if (value is Guid)
            {
                return value;
            }

            if (value is string str)
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return defaultValue ?? DBNull.Value;
                }

                if (Guid.TryParse(str, out Guid guid))
                {
                    return guid;
                }
            }

            return defaultValue ?? DBNull.Value;
        }

        /// <summary>
        /// Returns null here; because the method is virtual, a derived class can supply a prefix.
        /// </summary>
        public virtual string GetCacheKeyPrefix()
        {
            return null;
        }

        #endregion

        #region Connection

        /// <summary>
        /// Loads only live connection rows (snapshot_id IS NULL) as id, serialized data and an
        /// optional security group, then hands them to ConnectionRecord.ToConnections. If no
        /// database connection is obtained, it returns an empty array.
        /// </summary>
        public override Connection[] GetConnections2()
        {
            const string query = @"SELECT connection_id, connection_data, security_group_id FROM {0}connection
											WHERE snapshot_id IS NULL";

            string mySqlQuery = string.Format(query, this.SQLTablePrefix);

            List<ConnectionRecord> connectionWrappers = new List<ConnectionRecord>();

            using (IDbConnection cnn = this.OpenConnection(null, false))
            {
                if (cnn == null)
                {
                    return new Connection[0];
                }

                this.OpenConnection(cnn);
                using (IDbCommand command = this.CreateDbCommand(mySqlQuery, cnn))
                {
                    this.ReplaceParameters(command);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Column ordinals are resolved once, before the loop, rather than per row.
                        int ordinal = reader.GetOrdinal("connection_id");
                        int ordinalData = reader.GetOrdinal("connection_data");
                        int ordinalSecurityGroupId = reader.GetOrdinal("security_group_id");

                        while (reader.Read())
                        {
                            // A row that fails to read is logged and skipped, so one bad record
                            // does not stop the rest from loading.
                            try
                            {
                                connectionWrappers.Add(new ConnectionRecord()
                                {
                                    ConnectionID = ReadGuid(reader, ordinal),
                                    Value = reader.GetString(ordinalData),
                                    SecurityGroup = ReadNullableGuid(reader, ordinalSecurityGroupId)
                                });
                            }
                            catch (Exception ex)
                            {
                                Logger.HandleError(ex);
                            }
                        }
                    }
                }

                return ConnectionRecord.ToConnections(this, connectionWrappers);
            }
        }

        #endregion

        #region General

        /// <summary>
        /// Reads user_info_password_key1 and key2 for the row whose username matches the username
        /// parameter, and only when both are non-null. It returns them as two byte arrays, or null
        /// when the result is not shaped as expected.
        /// </summary>
        public override byte[][] GetVersionBytes()
        {
            const string queryTmp = @"SELECT user_info_password_key1, user_info_password_key2 FROM {0}user_info WHERE {1}user_info_username = {2}username AND user_info_password_key1 IS NOT NULL AND user_info_password_key2 IS NOT NULL";

            IDbDataParameter[] parameters = { };
            string query = queryTmp;
            // With custom users allowed, {1} receives an extra condition built from the null
            // syntax, and the tenant and IsAd parameters are bound. Otherwise {1} is empty and no
            // parameters are passed. In both cases "@" becomes the parameter prefix.
            if (this.Security.AllowCustomUser)
            {
                string isNull = string.Format(StringTable.DecodeString(36336), this.SQLIsNullSyntax);
                parameters = new[]
                {
                    this.CreateParameter(ConstSQLParams.AzureTenantId, this.ToDbValue((object)AuditConstants.DefaultRepositoryId, null)),
                    this.CreateParameter(ConstSQLParams.IsAd, this.ToDbValue(this.AzureTenantID, (object)AuditConstants.DefaultRepositoryId)),
                };
                query = string.Format(queryTmp, this.SQLTablePrefix, isNull, "@");
            }
            else
            {
                query = string.Format(queryTmp, this.SQLTablePrefix, string.Empty, "@");
            }
            DataTable result = this.ExecuteDataTable(query, parameters);

            // Null is returned unless exactly two columns come back and at least one row matched.
            if (result.Columns.Count != 2)
            {
                return null;
            }

            if (result.Rows.Count <= 0)
            {
                return null;
            }

            // Only the first row is used if several match.
            DataRow row = result.Rows[0];

            List<byte[]> keys = new List<byte[]>();
            keys.Add(this.GetByte(row[0]));
            keys.Add(this.GetByte(row[1]));
            return keys.ToArray();
        }

        #endregion

        #region HistoryManager

        /// <summary>
        /// Looks up one roaming setting value by current user, setting type and name. It returns
        /// null without touching the database when the runtime is restricted.
        /// </summary>
        public override string GetRoamingSetting(UserRoamingSettingType type, string historyUUID)
        {
            if (AppRuntime.IsRestricted)
            {
                return null;
            }

            using (IDbConnection cnn = this.OpenConnection(null, false))
            {
                this.OpenConnection(cnn);
                string query = @"SELECT Value FROM {0}UserRoamingSetting WHERE UserInfoID = {1}userInfoID AND SettingType = {1}type AND Name = {1}uuid";

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();

                // An empty UUID is replaced with a freshly generated Guid, so the Name condition
                // still gets a non-empty value.
                if (string.IsNullOrEmpty(historyUUID))
                {
                    historyUUID = Guid.NewGuid().ToString();
                }

                // UserInfoID goes through ToDbValue, so a missing ID becomes DBNull; under
                // standard SQL, the '=' comparison then matches no row.
                parameters.Add(this.CreateParameter(ConstSQLParams.UserInfoID, this.ToDbValue((object)CurrentUser2.UserInfoID, null)));
                // The enum is stored as its integer value, so it is cast before binding.
                parameters.Add(this.CreateParameter(ConstSQLParams.Type, (int)type));
                parameters.Add(this.CreateParameter(ConstSQLParams.Uuid, historyUUID));


                return this.ExecuteScalar<string>(string.Format(query, this.SQLTablePrefix, "@"), parameters.ToArray());
            }
        }
        #endregion

        #region OfflineCaching

        /// <summary>
        /// With caching enabled, the cache is stale when the latest version bytes from
        /// GetLatestVersion do not pass IsCurrentVersion. Otherwise the base class decides.
        /// </summary>
        public override bool IsCacheStale()
        {
            if (this.CachingEnabled)
            {
                byte[] latestVersion = this.GetLatestVersion();

                return !IsCurrentVersion(latestVersion);
            }

            return base.IsCacheStale();
        }

        /// <summary>
        /// Rebuilds upgradeScripts from the cache files in the directory and returns true. It
        /// returns false when the directory is missing or holds no files with the offline cache
        /// extension.
        /// </summary>
        public bool LoadCacheFiles(string offlineCacheDirectory)
        {
            if (!Directory.Exists(offlineCacheDirectory))
            {
                return false;
            }

            string[] files = Directory.GetFiles(offlineCacheDirectory, "*" + OfflineCacheManager.OfflineCacheExtension);
            if (ArrayUtils.IsNullOrEmpty(files))
            {
                return false;
            }

            // Files are added in invariant-culture name order. Numeric prefixes only sort
            // numerically when they have equal width: "010" precedes "100", but "10" precedes "9".
            Array.Sort(files, StringComparer.InvariantCulture);

            // Clearing first means repeated loads replace the list instead of appending
            // duplicates.
            upgradeScripts.Clear();
            this.UpgradeScriptCount = 0;
            foreach (string file in files)
            {
                string data = File.ReadAllText(file);
                string fileName = Path.GetFileName(file);

                if (!string.IsNullOrEmpty(fileName))
                {
                    int index = fileName.IndexOf(OfflineCacheManager.OfflineCacheFileName, StringComparison.Ordinal);
                    // The cache file name must start at index 3 or later, so at least three prefix
                    // characters are needed. The first file that fails this check ends the loop;
                    // files already added are kept, and the method still returns true.
                    if (index < 3)
                    {
                        break;
                    }

                    // The prefix before the file name is the script counter; for example, "001"
                    // followed by the name gives 1. int.Parse throws if the prefix is not numeric.
                    int fileCounter = int.Parse(fileName.Substring(0, index));
                    var cacheFile = new DatabaseUpgradeStep(data, fileCounter);
                    upgradeScripts.Add(cacheFile);
                    UpgradeScriptCount++;
                }
            }

            return true;
        }

        /// <summary>
        /// Decides whether switching from another data source requires rebuilding the offline
        /// cache. A cache that is already dirty stays dirty, and a non-SQL source leaves the flag
        /// untouched.
        /// </summary>
        public override void RefreshOfflineCacheDirty(DataSourceBase from)
        {
            base.RefreshOfflineCacheDirty(from);

            if (this.IsOfflineCacheDirty)
            {
                return;
            }

            var otherDataSource = from as SqlDataSource2;
            if (otherDataSource == null)
            {
                return;
            }

            // The flag is set before the comparisons, so every early return below leaves the cache
            // dirty.
            this.IsOfflineCacheDirty = true;

            // Any difference in login user, database name or server keeps the cache dirty. Only
            // when all three match is the flag cleared again.
            if (DataSourceBase.IsDifferent(otherDataSource.DBLoginUserName, DBLoginUserName))
            {
                return;
            }

            if (DataSourceBase.IsDifferent(otherDataSource.DatabaseName, DatabaseName))
            {
                return;
            }

            if (DataSourceBase.IsDifferent(otherDataSource.DataSource, DataSource))
            {
                return;
            }
            //If we are here. The only changes between the 2 sql service is the password. 
            this.IsOfflineCacheDirty = false;
        }
        #endregion

        #region Private Methods

        #region SQL

        /// <summary>
        /// For each parameter in collection order, replaces the first remaining marker in the SQL
        /// with that parameter's name. The markers and the parameters must therefore appear in the
        /// same order. The timeout is only ever raised: a configured 120 against a command's 30
        /// gives 120, while 10 against 30 leaves 30, and zero or a negative value changes nothing.
        /// </summary>
        public virtual void ReplaceParameters(IDbCommand command)
        {
            string commandTxt = command.CommandText;

            foreach (IDbDataParameter parameter in command.Parameters)
            {
                commandTxt = StringUtils.ReplaceFirst(commandTxt, StringTable.DecodeString(10168), parameter.ParameterName);
            }

            command.CommandText = commandTxt;

            if (this.CommandTimeout > 0)
            {
                if (this.CommandTimeout > command.CommandTimeout)
                {
                    command.CommandTimeout = this.CommandTimeout;
                }
            }
        }

        #endregion

        #region Connection

        /// <summary>
        /// Saves the connections, and optionally the settings, in one transaction, so a failure in
        /// either rolls back both. It returns true after commit whatever
        /// SaveConnectionsInTransaction reported. It returns false when no connection is available
        /// or an exception occurs, and that error is logged through the dialog service.
        /// </summary>
        public override bool SaveConnectionsAndSettings(Connection[] connections, DataSourceSettings dataSourceSettings)
        {
            using (IDbConnection cnn = this.OpenConnection(null, false))
            {
                try
                {
                    if (cnn == null)
                    {
                        return false;
                    }

                    this.OpenConnection(cnn);
                    using (IDbTransaction transaction = cnn.BeginTransaction())
                    {
                        try
                        {
                            bool result = this.SaveConnectionsInTransaction(connections, transaction, SecurityProviderRegistry.CurrentSecurityProvider, null);

                            // Settings are written only when they are supplied and the data source
                            // supports stored settings.
                            if (dataSourceSettings != null)
                            {
                                if (this.SupportStoredDataSourceSettings)
                                {
                                    SaveDataSourceSettings(dataSourceSettings, transaction);
                                }
                            }


                            transaction.Commit();
                            return true;
                        }
                        catch (Exception ex)
                        {
                            RollbackQuietly(transaction);
                            bool handled = Diagnostics2.Dialogs.LogError(ex.ToString(), false);

                            return false;
                        }
                    }
                }

                finally
                {
                    cnn?.Dispose();
                }
            }
        }

        /// <summary>
        /// An empty virtual hook that derived classes can override.
        /// </summary>
        public virtual void OnSettingsChanged()
        {
        }

        /// <summary>
        /// Blanks the password, user name, domain and cached credentials. It then removes the
        /// profile keyed by this data source's ID and clears the security cache entries for it.
        /// </summary>
        public override void ClearCredentials()
        {
            this.ConnectionPassword = StringUtils.EmptySecureString;
            this.ConnectionUserName = string.Empty;
            this.ConnectionDomain = string.Empty;
            this.CachedCredentials = string.Empty;
            DataSourceManager.RemoveProfile(this.ID.ToString());
            DataSourceSecurityService.ClearCache(this);
        }

        /// <summary>
        /// Saves one connection in its own transaction. It returns null for a null connection, for
        /// no database connection, or on failure after rollback. Otherwise it returns
        /// SaveConnectionsInTransaction's result: true if the row already existed and was updated,
        /// false if it was inserted.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            using (Profiler.Begin("SQLHistoryServiceBase.Connection_AddUnknown", true, ProfilerLevel.Light))
            {
                if (connection == null)
                {
                    return null;
                }

                // This connection is not in a using block; the finally below disposes it.
                IDbConnection cnn = this.OpenConnection(null, false);

                try
                {
                    if (cnn == null)
                    {
                        return null;
                    }

                    this.OpenConnection(cnn);
                    using (IDbTransaction transaction = cnn.BeginTransaction())
                    {
                        try
                        {
                            // ActiveConnection is passed as the ID resolver here, whereas the bulk
                            // save paths pass the current security provider.
                            bool result = this.SaveConnectionsInTransaction(new Connection[] { connection }, transaction, this.ActiveConnection, null);
                            transaction.Commit();

                            return result;
                        }
                        catch (Exception ex)
                        {
                            RollbackQuietly(transaction);
                            bool handled = Logger.HandleException(ex);
                            Diagnostics2.Dialogs.WriteTrace(ex.ToString());
                            return null;
                        }
                    }
                }

                finally
                {
                    cnn?.Dispose();
                }
            }
        }

        /// <summary>
        /// When the current user has no UserInfoID, it returns early if no security provider is
        /// configured. Otherwise it reloads the current user and stores the given name as the
        /// session override. In both remaining cases the overrides are then saved under userName.
        /// </summary>
        public override void UpdateUserName(string userName)
        {
            if (!CurrentUser2.UserInfoID.HasValue)
            {
                if (!this.Security.IsSecurityProviderConfigured())
                {
                    return;
                }

                string sessionUserName = userName;
                bool reloaded = CurrentUser2.Reload(this);
                ConnectionOverrideManager.SessionOverrides = sessionUserName;
            }

            this.SaveConnectionOverrides(userName);
        }

        /// <summary>
        /// Returns false for null input, for no database connection, or when an exception triggers
        /// rollback. Otherwise it returns true after commit, even when every connection was
        /// inserted.
        /// </summary>
        public override bool SaveConnections(Connection[] connections)
        {
            if (connections == null)
            {
                return false;
            }

            using (IDbConnection cnn = this.OpenConnection(null, false))
            {
                try
                {
                    if (cnn == null)
                    {
                        return false;
                    }

                    this.OpenConnection(cnn);
                    using (IDbTransaction transaction = cnn.BeginTransaction())
                    {
                        try
                        {
                            bool result = this.SaveConnectionsInTransaction(connections, transaction, SecurityProviderRegistry.CurrentSecurityProvider, null);
                            transaction.Commit();
                            return true;
                        }
                        catch (Exception ex)
                        {
                            RollbackQuietly(transaction);
                            bool handled = Logger.HandleException(ex);
                            Diagnostics2.Dialogs.WriteTrace(ex.ToString());
                            return false;
                        }
                    }
                }
                finally
                {
                    cnn?.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes each connection inside the caller's transaction and leaves commit or rollback to
        /// the caller; any exception propagates. The result is true when at least one connection
        /// already existed: [new, existing] gives false | true = true, [new, new] gives false, and
        /// an empty list gives false.
        /// </summary>
        public bool SaveConnectionsInTransaction(IEnumerable<Connection> connections, IDbTransaction transaction, ConnectionIdResolver idResolver, Guid? snapshotId = null)
        {
            bool resultAll = false;

            // The sequence is materialized once, so the same list is used for both the per-row
            // loop and the final SaveConnections call.
            List<Connection> connectionsList = connections.ToList();

            foreach (Connection connection in connectionsList)
            {
                bool exists = this.ConnectionExists(connection.ID, transaction);

                // Group connections get their settings applied, with the existence flag, before
                // their row is inserted or updated.
                if (connection.ConnectionType == ConnectionType.Group)
                {
                    this.ApplyConnectionSettings(connection, transaction, snapshotId, exists);
                }

                if (exists)
                {
                    this.UpdateConnection(connection, transaction, idResolver, snapshotId);
                }
                else
                {
                    this.InsertConnection(connection, transaction, idResolver, snapshotId);
                }

                resultAll |= exists;
            }

            // The overload taking the list and the transaction runs only after every row has been
            // inserted or updated.
            this.SaveConnections(connectionsList, transaction);

            return resultAll;
        }

        #endregion

        #region DataSourceSettings

        /// <summary>
        /// Serializes the settings into the first parameter and runs inside the caller's
        /// transaction, without committing. When beta upgrades are not allowed, it executes a
        /// single command with just that parameter and returns.
        /// </summary>
        public virtual void SaveDataSourceSettings(DataSourceSettings setting, IDbTransaction transaction)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(this.CreateParameter(ConstSQLParams.SettingsData, ObjectSerializer.Serialize(setting)));

            if (!DataSourceManager.IsBetaUpgradeAllowed)
            {
                int updated = this.ExecuteCommand(
                    string.Format(StringTable.DecodeString(36789), this.SQLTablePrefix),
                    transaction, parameters.ToArray(), -1);
                return;
            }

            // Otherwise the current user ID and user name are added after the data parameter, in
            // that order, and passed through ToDbValue before a command that also uses the
            // provider's new-Guid syntax.
            parameters.Add(this.CreateParameter(StringTable.DecodeString(36864), this.ToDbValue(CurrentUser2.CurrentUserInfoId)));
            parameters.Add(this.CreateParameter(StringTable.DecodeString(36945), this.ToDbValue(CurrentUser2.UserName2)));

            int inserted = this.ExecuteCommand(
                string.Format(StringTable.DecodeString(37014), this.SQLTablePrefix, this.SQLNewGuid),
                transaction, parameters.ToArray(), -1);
        }

        #endregion

        #endregion

        #endregion
    }
}
