namespace App {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.Utils;

    /// <summary>
    /// Structured Query Language (SQL) specific implementation of the <see cref="DataSourceBase"/>.
    /// </summary>
    public abstract partial class SqlDataSource2 : DataSourceBase {
        /// <summary>
        /// Set the connection gets folder and owner into sql fields.
        /// </summary>
        /// <param name="connection">Connection to save into database.</param>
        /// <param name="transaction">SQL transaction object.</param>
        /// <param name="context">The serializer context.</param>
        /// <param name="recordId">Record ID</param>
        protected void InsertConnection(Connection connection, System.Data.IDbTransaction transaction, ConnectionIdResolver context, System.Nullable<System.Guid> recordId) {
            // The mode is reset before serializing so the stored Data uses the default
            // serialization.
            connection.SerializationMode = SerializationMode.Default;

            string data = context.Serialize(this, connection);

            // If serialization produced nothing, no row is written and no error is reported.
            if (string.IsNullOrEmpty(data) == true) {
                return;
            }

            string query = "INSERT INTO {0}Connection (Data) VALUES (@Data)";
            System.Collections.Generic.List<System.Data.IDbDataParameter> parameters = new System.Collections.Generic.List<System.Data.IDbDataParameter>();

            parameters.Add(CreateParameter("@ID", ToDbValue(connection.ID, null)));
            parameters.Add(CreateParameter("@Data", data));

            if (IsAdvancedDataSource == true) {
                // save only the IDs for Folder and Owner to the database
                query = "INSERT INTO {0}Connection (ID, Data, SecurityGroup, Name, ConnectionType, ConnectionSubType, [Group], Owner, CreatedByUser, CreationDate, ModifiedByUser, ModificationDate) VALUES (@ID, @Data, @SecurityGroup, @Name, @ConnectionType, @ConnectionSubType, @Group, @Owner, @CreatedByUser, @CreationDate, @ModifiedByUser, @ModificationDate)";
                object securityGroup = connection.SecurityGroup;

                // A security group that converts to Guid.Empty is stored as DBNull.
                if (StringUtils.ToGuid(securityGroup) == System.Guid.Empty) {
                    securityGroup = System.DBNull.Value;
                }

                parameters.Add(CreateParameter("@SecurityGroup", securityGroup));
                parameters.Add(CreateParameter("@Name", connection.Name));
                parameters.Add(CreateParameter("@ConnectionType", connection.ConnectionType));
                parameters.Add(CreateParameter("@ConnectionSubType", connection.ConnectionSubType));
                parameters.Add(CreateParameter("@Group", connection.Group));
                parameters.Add(CreateParameter("@Owner", ConnectionHelper.GetOwner(connection)));

                // Each UtcNow read is separate, so the creation and modification times can differ
                // by a few ticks.
                parameters.Add(CreateParameter("@ModificationDate", System.DateTime.UtcNow));
                parameters.Add(CreateParameter("@CreationDate", System.DateTime.UtcNow));
                parameters.Add(CreateParameter("@ModifiedByUser", ToDbValue(CurrentUser2.UserName2)));
                parameters.Add(CreateParameter("@CreatedByUser", ToDbValue(CurrentUser2.CurrentUserInfoId)));

                AddPasswordParameter(connection, parameters);

                if (this.Security != null && this.Security.IsAuditEnabled == true) {
                    // OriginalRepositoryID is spliced in right after Data in both the column list
                    // and the values list, so the two lists stay aligned by position. Each search
                    // string occurs once in its list.
                    query = query.Replace(", Data, ", ", Data, OriginalRepositoryID, ");
                    query = query.Replace(", @Data, ", ", @Data, @OriginalRepositoryID, ");

                    parameters.Add(CreateParameter("@OriginalRepositoryID", ToIdValue(connection, recordId)));
                }
                else {
                    query = query.Replace(", Data, ", ", Data, ");
                    query = query.Replace(", @Data, ", ", @Data, ");
                }
            }

            // The prefix is substituted last so that every query variant, including the edited
            // ones, gets it. For example, with prefix "rdm_" this yields "INSERT INTO
            // rdm_Connection".
            query = query.Replace("{0}", SQLTablePrefix);
            int count = ExecuteCommand(query, transaction, parameters.ToArray(), -1);
        }

        /// <summary>
        /// This method allows to verify the validity of the Data Source settings data.
        /// If the value returned is false, the Data Source settings will reset to the default values.
        /// </summary>
        /// <returns>Returns false to indicate the Data Source settings are invalid and need to be reset.</returns>
        protected virtual bool CanUseTransactions() {
            // In the base class transactions are always allowed, and overrides may return false.
            return true;
        }

        /// <summary>
        /// Converts to a data source settings object.
        /// </summary>
        /// <param name="settingsTable"><see cref="DataTable"/> containing the information needed to create the object.</param>
        /// <returns>
        /// The new <see cref="Daldevel.RemoteDesktopManager.Business.DataSourceSettings"/>.
        /// </returns>
        protected virtual Daldevel.RemoteDesktopManager.Business.DataSourceSettings LoadSettings(System.Data.DataTable settingsTable) {
            // Without a settings row, defaults are returned unsaved and DatabaseVersion keeps its
            // previous value.
            if (settingsTable.Rows.Count == 0) {
                return DataSourceManager.CreateDefaultSettings();
            }

            // Only the first row is read. This conversion sits outside the try block, so a DBNull
            // Version throws instead of falling back to defaults.
            base.DatabaseVersion = Convert.ToInt32(settingsTable.Rows[0]["Version"]);
            // DBNull.ToString() gives an empty string, so a null Data column takes the branch
            // below.
            string data = settingsTable.Rows[0]["Data"].ToString();

            if (string.IsNullOrEmpty(data) == true) {
                Daldevel.RemoteDesktopManager.Business.DataSourceSettings defaultSettings = DataSourceManager.CreateDefaultSettings();

                // In that case there is something wrong with the database.
                // We need to save the current DataSourceSettings values
                Upgrade(defaultSettings);

                return defaultSettings;
            }

            try {
                Daldevel.RemoteDesktopManager.Business.DataSourceSettings settings = ObjectSerializer.Deserialize<Daldevel.RemoteDesktopManager.Business.DataSourceSettings>(data, false);

                // A missing DBID gets a new 36-character uppercase GUID string and is saved
                // through Upgrade, so later loads see the same ID.
                if (string.IsNullOrEmpty(settings.DBID) == true) {
                    settings.DBID = System.Guid.NewGuid().ToString().ToUpperInvariant();

                    Upgrade(settings);
                }

                return settings;
            }
            catch (System.Exception ex) {
                Logger.LogMessage(ex.ToString());

                // The raw settings text is shown only when the debug level is above zero.
                if (OptionManager.CurrentOption.DebugLevel > 0) {
                    Diagnostics2.Dialogs.LogError(data, false);
                }

                return DataSourceManager.CreateDefaultSettings();
            }
        }

        /// <summary>
        /// Converts a <see cref="System.Data.IDataReader"/> to a <see cref="RepositoryEntity"/>.
        /// </summary>
        /// <param name="reader"><see cref="System.Data.IDataReader"/> to convert.</param>
        /// <returns>The resulting <see cref="RepositoryEntity"/>.</returns>
        protected virtual RepositoryEntity ReadEntity(System.Data.IDataReader reader) {
            if (reader == null) {
                return null;
            }

            // The result is null whenever auditing is off, before the reader is touched.
            if (this.Security.IsAuditEnabled == false) {
                return null;
            }

            // This moves the reader to the next result set. The entity comes from that set's first
            // row, and a DBNull first column means there is none.
            if (reader.NextResult() == true) {
                if (reader.Read() == true) {
                    if (reader[0] == System.DBNull.Value) {
                        return null;
                    }

                    return RepositoryEntity.FromDataReader(reader);
                }
                else {
                    return null;
                }
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// The entities are all updated to the latest database data.
        /// </summary>
        protected virtual void OnSchemaReady() {
        }

        /// <summary>
        /// Called at the end of data source initialisation to resolve any dependencies.
        /// </summary>
        /// <param name="methodName">The name of the method for the dependency to be resolved.</param>
        /// <param name="allowTransaction">True to allow transactions.</param>
        /// <param name="token">The token to be associated with the dependency.</param>
        protected virtual void AddStep(string methodName, bool allowTransaction = true, string token = null) {
            // Once a final step has been added, later steps are dropped. The debugger break
            // happens only on development machines.
            if (isFinalized) {
                if (AppInfo.IsDevelopmentComputer == true) {
                    System.Diagnostics.Debugger.Break();
                    System.Console.WriteLine("Trying to add a table dependency too late (before GenerateDefaultDatasource was called)");
                }

                return;
            }
            else if (hasDisabledStep) {
                if (AppInfo.IsDevelopmentComputer == true) {
                    System.Diagnostics.Debugger.Break();
                    System.Console.WriteLine("Trying to add a table dependency too late (before the methods was all added to the list)");
                }

                return;
            }

            // Orders are 1-based list positions shared with disabled steps. For example, the third
            // step added gets order 3.
            DatabaseUpgradeStep step = new DatabaseUpgradeStep(methodName, upgradeScripts.Count + 1);
            step.AllowTransaction = allowTransaction;
            step.Token = token;

            // Only enabled steps are counted, so after disabled steps this count is lower than
            // upgradeScripts.Count.
            UpgradeScriptCount++;

            upgradeScripts.Add(step);
        }

        /// <summary>
        /// Called at the end of data source initialisation to resolve any dependencies after the default data source was generated.
        /// </summary>
        /// <param name="methodName">The name of the method for the dependency to be resolved.</param>
        /// <param name="allowTransaction">True to allow transactions.</param>
        /// <param name="token">The token to be associated with the dependency.</param>
        protected virtual void AddDisabledStep(string methodName, bool allowTransaction = true, string token = null) {
            if (isFinalized) {
                if (AppInfo.IsDevelopmentComputer == true) {
                    System.Diagnostics.Debugger.Break();
                    System.Console.WriteLine("Trying to add a table dependency too late (before GenerateDefaultDatasource was called)");
                }

                return;
            }

            // We tell that it's now can't be added to the list at a previous position
            hasDisabledStep = true;

            DatabaseUpgradeStep step = new DatabaseUpgradeStep(methodName, upgradeScripts.Count + 1);
            step.AllowTransaction = allowTransaction;
            step.Token = token;
            // Disabled steps continue the same numbering as enabled ones but are not added to
            // UpgradeScriptCount.
            step.Enabled = false;

            upgradeScripts.Add(step);
        }

        /// <summary>
        /// Called at the end of data source initialisation to resolve any dependencies.
        /// </summary>
        /// <param name="methodName">The name of the method for the dependency to be resolved.</param>
        /// <param name="allowTransaction">True to allow transactions.</param>
        /// <param name="token">The token to be associated with the dependency.</param>
        protected virtual void AddFinalStep(string methodName, bool allowTransaction = true, string token = null) {
            // Final steps are accepted only while initializing. They go into betaUpgradeScripts
            // with order -1, and isFinalized makes AddStep and AddDisabledStep refuse anything
            // further.
            if (initializing == false) {
                if (AppInfo.IsDevelopmentComputer == true) {
                    System.Diagnostics.Debugger.Break();
                    System.Console.WriteLine("You must call AddFinalStep() or GenerateDefaultDatasource(), from the constructor method, only once");
                }

                return;
            }

            // We tell that it's too late to add table dependencies
            isFinalized = true;

            DatabaseUpgradeStep step = new DatabaseUpgradeStep(methodName, -1);
            step.AllowTransaction = allowTransaction;
            step.Token = token;

            betaUpgradeScripts.Add(step);
        }

        /// <summary>
        /// Sets the Connection security fields for Advanced Data Sources.
        /// </summary>
        /// <param name="connection">Connection to save into database.</param>
        /// <param name="parameters">List of SqlParameters.</param>
        protected void AddPasswordParameter(Connection connection, List<IDbDataParameter> parameters) {
            string encryptedPassword = null;

            // Without an encryption key the parameter is still added, with a null value, so
            // queries naming @EncryptionKey always find it.
            if (!string.IsNullOrEmpty(CurrentUser2.EncryptionKey)) {
                encryptedPassword = EncryptValue(ConnectionHandlerRegistry.GetPassword(connection, false));
            }

            parameters.Add(CreateParameter("@EncryptionKey", encryptedPassword));
        }

        /// <summary>
        /// If the content is null or empty and the function ask for less space or dbnull, change the value to <see cref="DBNull.Value"/>.
        /// </summary>
        /// <param name="value">Text to test.</param>
        /// <param name="emptyAsDbNull">True to return dbnull.</param>
        /// <returns>If the value is null, or empty when asked, return dbnull else return the string.</returns>
        protected object ToDbValue(string value, bool emptyAsDbNull = true) {
            // Null always becomes DBNull. An empty string becomes DBNull only by default, so ""
            // gives DBNull while ("", false) gives "".
            if (value == null) {
                return System.DBNull.Value;
            }

            if (emptyAsDbNull == true) {
                if (value == string.Empty) {
                    return System.DBNull.Value;
                }
            }

            return value;
        }

        /// <summary>
        /// Saves the connection.
        /// </summary>
        /// <param name="connection">Connection to save into database.</param>
        /// <param name="transaction">SQL transaction object.</param>
        /// <param name="context">The serializer context.</param>
        /// <param name="recordId">Record ID</param>
        protected virtual void UpdateConnection(Connection connection, System.Data.IDbTransaction transaction, ConnectionIdResolver context, System.Nullable<System.Guid> recordId) {
            connection.SerializationMode = SerializationMode.Default;

            string data = context.Serialize(this, connection);

            // If serialization produced nothing, the row is left unchanged.
            if (string.IsNullOrEmpty(data) == true) {
                return;
            }

            // Outside advanced data sources, every update also stamps a new RowVersion from the
            // database function.
            string query = "UPDATE {0}Connection SET Data = @Data, RowVersion = dbo.GetNewRowVersion() WHERE ID = @ID";
            System.Collections.Generic.List<System.Data.IDbDataParameter> parameters = new System.Collections.Generic.List<System.Data.IDbDataParameter>();
            parameters.Add(CreateParameter("@Data", data));

            bool addIdParameter = true;

            if (IsAdvancedDataSource == true) {
                //Save only IDs for Folder and Owner to DB
                query = "UPDATE {0}Connection SET Data = @Data, SecurityGroup = @SecurityGroup, Name = @Name, ConnectionType = @ConnectionType, ConnectionSubType = @ConnectionSubType, [Group] = @Group, Owner = @Owner, ModifiedByUser = @ModifiedByUser, ModificationDate = @ModificationDate WHERE ID = @ID";
                object id = connection.SecurityGroup;

                if (StringUtils.ToGuid(id) == System.Guid.Empty) {
                    id = System.DBNull.Value;
                }

                parameters.Add(CreateParameter("@SecurityGroup", id));
                parameters.Add(CreateParameter("@Name", connection.Name));
                parameters.Add(CreateParameter("@ConnectionType", connection.ConnectionType));
                parameters.Add(CreateParameter("@ConnectionSubType", connection.ConnectionSubType));
                parameters.Add(CreateParameter("@Group", connection.Group));
                parameters.Add(CreateParameter("@Owner", ConnectionHelper.GetOwner(connection)));

                parameters.Add(CreateParameter("@ModificationDate", System.DateTime.UtcNow));
                parameters.Add(CreateParameter("@ModifiedByUser", ToDbValue(CurrentUser2.UserName2)));
                parameters.Add(CreateParameter("@CreatedByUser", ToDbValue(CurrentUser2.CurrentUserInfoId)));

                AddPasswordParameter(connection, parameters);

                // A new RowVersion GUID is written only when row versioning is on and the
                // connection's permissions changed.
                if (this.Security != null && this.Security.UseRowVersion == true && connection.PermissionChanged == true) {
                    query = query.Replace(" WHERE ID = @ID", ", RowVersion = @RowVersion WHERE ID = @ID");
                    parameters.Add(CreateParameter("@RowVersion", ToDbValue(System.Guid.NewGuid(), null)));
                }
                else {
                    query = query.Replace(", RowVersion = dbo.GetNewRowVersion() WHERE ID = @ID", string.Empty);
                }

                if (this.Security != null && this.Security.IsAuditEnabled == true) {
                    // The audit copy runs in the same batch before the UPDATE, so ConnectionAudit
                    // receives the row as it was before this change. SELECT * with one extra
                    // column and no column list requires ConnectionAudit to have Connection's
                    // columns in the same order, followed by OriginalRepositoryID.
                    string auditTemplate = "INSERT INTO {1}ConnectionAudit SELECT *, {0} AS OriginalRepositoryID FROM {1}Connection WHERE ID = @ID; ";
                    string repositoryParameter = null;

                    if (IsOriginalRepositoryIDSupported) {
                        repositoryParameter = "@LastRepositoryID";
                    }

                    // The template uses {0} for the repository value and {1} for the prefix, so it
                    // is fully resolved before being prepended. Otherwise the {0} replacement
                    // below would put the table prefix into the repository slot. With prefix
                    // "rdm_" and support on, the result starts "INSERT INTO rdm_ConnectionAudit
                    // SELECT *, @LastRepositoryID AS OriginalRepositoryID FROM rdm_Connection
                    // WHERE ID = @ID; ".
                    query = auditTemplate.Replace("{0}", repositoryParameter ?? "NULL").Replace("{1}", SQLTablePrefix) + query;
                    query = query.Replace(", RowVersion = dbo.GetNewRowVersion() WHERE ID = @ID", string.Format(", RowVersion = {0} WHERE ID = @ID", "@RowVersion"));
                    parameters.Add(CreateParameter("@LastRepositoryID", ToIdValue(connection, recordId)));

                    parameters.Add(CreateParameter("@ID", ToDbValue(connection.ID, null)));

                    // @ID was just added for the audit branch, and this flag stops it being added
                    // a second time below.
                    addIdParameter = false;

                    parameters.Add(CreateParameter("@ModifiedCount", ToDbValue(AuditConstants.DefaultRepositoryId, null)));
                }
                else {
                    query = query.Replace(", RowVersion = dbo.GetNewRowVersion() WHERE ID = @ID", string.Empty);
                }
            }

            if (addIdParameter == true) {
                parameters.Add(CreateParameter("@ID", ToDbValue(connection.ID, null)));
            }

            query = query.Replace("{0}", SQLTablePrefix);
            int count = ExecuteCommand(query, transaction, parameters.ToArray(), -1);
        }

        /// <summary>
        /// Encryption check gives the capability to avoid to encrypt specifics <see cref="DataSourceBase"/> keys
        /// and to do custom encryption across data source specific behaviors.
        /// </summary>
        /// <param name="key">Keys is being encrypted or decrypted.</param>
        /// <returns>True if encryptable.</returns>
        protected virtual bool IsLoggingEnabled(Logger.LogKey key) {
            // In the base class every key is enabled.
            return true;
        }

        /// <summary>
        /// Encrypts the value.
        /// </summary>
        /// <param name="value">Value to encrypt.</param>
        /// <returns><paramref name="value"/> encrypted otherwise <see cref="string.Empty"/> if no encryption key is set.</returns>
        private static string EncryptValue(string value) {
            // With no key set, this returns an empty string rather than null.
            if (string.IsNullOrEmpty(CurrentUser2.EncryptionKey)) {
                return string.Empty;
            }

            return EncryptionUtils.Encrypt(value, CurrentUser2.EncryptionKey);
        }

        /// <summary>
        /// Gets <see cref="IDbConnection"/> .NET Type Fully Qualified Name.
        /// </summary>
        /// <returns><see cref="IDbConnection"/> .NET Type Fully Qualified Name.</returns>
        private static string GetQueryText() {
            return "System.Data.SqlClient.SqlConnection, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
        }

        /// <summary>
        /// Checks the connection for malformed XML save.
        /// </summary>
        /// <param name="record">Connection to check.</param>
        private static void LogConnectionDetails(ConnectionRecord record) {
            // Logging happens only when the check and the Connections debug level are both on, and
            // only for records without an Entry. Data falls back to Value and then to the text
            // "null". The deletion marker is appended only when Data itself is non-empty.
            if (IsCheckEnabled == true) {
                if (OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.Connections) == true) {
                    if (record.Entry == null) {
                        string data = record.Data;

                        if (string.IsNullOrEmpty(data) == true) {
                            data = record.Value;

                            if (string.IsNullOrEmpty(data) == true) {
                                data = "null";
                            }
                        }

                        Logger.HandleError(string.Format("Data Problem with the connection {0}, Data = \"{1}\" {2}", record.ConnectionID, data, string.IsNullOrEmpty(record.Data) ? "" : "[Marked for deletion]"), DebugLevel.Connections, false);
                    }
                }
            }
        }

        /// <summary>
        /// Sanitizes the SQL table prefix name.
        /// </summary>
        /// <param name="tablePrefix">Proposed SQL table prefix name.</param>
        /// <returns>The SQL sanitized table prefix name.</returns>
        private static string TrimValue(string tablePrefix) {
            // Null and empty values are returned as is. Otherwise whitespace is removed at both
            // ends, so " rdm_ " becomes "rdm_" and a whitespace-only value becomes "".
            if (string.IsNullOrEmpty(tablePrefix)) {
                return tablePrefix;
            }

            return tablePrefix.Trim();
        }

        /// <summary>
        /// Gets <see cref="System.Data.IDbCommand"/> containing the command text used to delete a connection.
        /// </summary>
        /// <param name="dbConnection">The <see cref="System.Data.IDbConnection"/> used to initialize the <see cref="System.Data.IDbCommand"/>.</param>
        /// <param name="recordId">Record ID to get or delete.</param>
        /// <returns>The <see cref="System.Data.IDbCommand"/>.</returns>
        private System.Data.IDbCommand BuildCommand(System.Data.IDbConnection dbConnection, System.Guid recordId) {
            // Without a connection, no command is built.
            if (dbConnection == null) {
                return null;
            }

            System.Data.IDbCommand command = CreateDbCommand("DELETE FROM {0}Connection WHERE ID = ", dbConnection);
            string idParameter = "@ID";
            ApplyCountColumns(command);
            ApplyUserFilter(command, ref idParameter, recordId);

            // These predicates are stripped in every quoting style (double quotes, brackets,
            // backticks, bare) so the delete does not depend on row version. The stripping must
            // happen before the prefix substitution, because the patterns contain a literal {0}
            // that would otherwise be replaced by the table prefix and no longer match.
            string commandText = command.CommandText.Replace(@" AND ""RowVersion"" = {0}", string.Empty);
            commandText = commandText.Replace(@" AND [RowVersion] = {0}", string.Empty);
            commandText = commandText.Replace(@" AND `RowVersion` = {0}", string.Empty);
            commandText = commandText.Replace(@" AND RowVersion = {0}", string.Empty);
            commandText = commandText.Replace("{0}", SQLTablePrefix);

            command.CommandText = commandText;

            // Parameters are rewritten only once the command text is final.
            ReplaceParameters(command);

            return command;
        }
    }
}
