/*
 * Provides a data source backed by a local SQLite file. The connection string comes from the
 * expanded file path plus a password, taken either from the encrypted SafePassword or from the
 * session ConnectionPassword, and the user is prompted when AlwaysAskForPassword is set. The first
 * CreateConnection call runs Initialize. For an existing file, Initialize probes whether it is
 * encrypted; otherwise it creates the file, sets its key, runs the init script and applies the
 * upgrade steps listed in CreateSchema. During an upgrade, OnScriptExecuting rewrites identity
 * values at one marker step, and OnUpgradeFinished clears the cached database version. Other
 * members list, save and validate connections, and copy the file into other folders.
 */
using App;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The XML form keeps public read/write settings such as Database, SafePassword and
    /// RequiresPassword, while the plain-text Password and the computed DatabaseVersion and
    /// DefaultSettingsRequired are marked XmlIgnore. As a result only the encrypted form of the
    /// password is written out.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Services.XmlSerializers")]
    public class SQLiteConnectionDataSource : SqlDataSource2
    {
        /// <summary>
        /// CreateConnection sets this to true before it calls Initialize, so connections opened
        /// during initialization do not start Initialize again. Initialize then overwrites it with
        /// its own result, so a failed creation leaves it false and the next CreateConnection
        /// retries.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// HasNoForbiddenCharacters rejects connection strings containing any of these, and
        /// ForbiddenCharacters lists them for display.
        /// </summary>
        private static readonly string[] ForbiddenSQLiteCharacters = new[] { @"\" };

        /// <summary>
        /// Builds a quoted, space-separated list. With the single backslash entry, the loop yields
        /// a quoted backslash followed by ", ", TrimEnd removes the trailing space and Replace
        /// deletes the comma, leaving just the quoted backslash. With two entries a and b the
        /// result would be 'a' 'b'.
        /// </summary>
        public static string ForbiddenCharacters
        {
            get
            {
                var builder = string.Empty;

                foreach (var forbiddenSqLiteCharacter in ForbiddenSQLiteCharacters)
                {
                    builder += $"'{forbiddenSqLiteCharacter}', ";
                }

                return builder.TrimEnd().Replace(",", "");
            }
        }

        /// <summary>
        /// The defaults suppress upgrade prompts, set the command timeout to 60 and forbid offline
        /// mode, which matches SupportOfflineMode being false.
        /// </summary>
        public SQLiteConnectionDataSource()
        {
            SilentUpdate = true;
            CommandTimeout = 60;
            OfflineMode = OfflineMode.NotAllowed;
        }

        /// <summary>
        /// Locking is only offered for password-protected files, and Unlock treats an unprotected
        /// file as always unlocked.
        /// </summary>
        public override bool AllowLock => RequiresPassword;

        /// <summary>
        /// Reading this property can prompt the user and always fills the session password as a
        /// side effect. When a password is required, ask mode is on and no session password exists,
        /// the getter loops until a password works; a cancel throws DataSourceException out of the
        /// getter. In other cases an empty session password is filled from the stored Password.
        /// When no password is required, any session password that is set is still used.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                if (RequiresPassword)
                {
                    if (AlwaysAskForPassword)
                    {
                        if (StringUtils.IsNullOrEmpty(ConnectionPassword))
                        {
                            // ask for password each time
                            Diagnostics2.Dialogs.BeginPasswordPrompt();

                            // Each pass shows a new-password dialog when the file does not exist
                            // yet, and the database password dialog when it does.
                            while (true)
                            {
                                string password;

                                if (!File.Exists(DatabasePathExpanded))
                                {
                                    password = PromtPasswordOrCancel();
                                }
                                else
                                {
                                    password = PromtPasswordOrCancelStepCreation();
                                }

                                // Open it with the provided password, if there is an exception it returns a string
                                // so we can display it to the user
                                var exceptionMessage = string.Empty;

                                // Only an existing file can be checked. For a missing file any
                                // entry is accepted and cached here, and InitializeDataSource
                                // later hands the resulting ConnectionString to
                                // SqliteHelper.SetMasterKey.
                                if (File.Exists(DatabasePathExpanded))
                                {
                                    exceptionMessage = TestPassword(password);
                                }

                                if (string.IsNullOrEmpty(exceptionMessage))
                                {
                                    // Caching the password for the session means later reads of
                                    // this property skip the prompt until the credentials are
                                    // cleared.
                                    ConnectionPassword = StringUtils.ToSecureString(password);
                                    return CreateSQLiteConnectionString(StringUtils.FromSecureString(ConnectionPassword));
                                }
                                else
                                {
                                    // The raw driver message is shown only with debug logging
                                    // enabled or on a development computer; otherwise the user
                                    // sees the generic text. In both cases the loop prompts again.
                                    if (OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.Debug) || AppInfo.IsDevelopmentComputer)
                                    {
                                        Diagnostics2.Dialogs.LogError(
                                            Messages.TheDatabasePasswordIsInvalid + Environment.NewLine + Environment.NewLine +
                                            exceptionMessage, false);
                                    }
                                    else
                                    {
                                        Diagnostics2.Dialogs.LogError(Messages.TheDatabasePasswordIsInvalid, false);
                                    }
                                }
                            }
                        }
                    }

                    // This step is reached when ask mode is off, or when a session password
                    // already exists. The decrypted stored password seeds the session value only
                    // while that value is empty.
                    if (StringUtils.IsNullOrEmpty(ConnectionPassword))
                    {
                        ConnectionPassword = StringUtils.ToSecureString(Password);
                    }
                }

                return CreateSQLiteConnectionString(StringUtils.FromSecureString(ConnectionPassword));
            }
        }

        public string Database { get; set; }

        /// <summary>
        /// Every file operation goes through this expanded form, while Database keeps the path as
        /// it was assigned, for persistence and display.
        /// </summary>
        public string DatabasePathExpanded
        {
            get
            {
                return PathNormalizer.ExpandPath(Database);
            }
        }

        /// <summary>
        /// A value of -1 means the version has not been loaded. GetDatabaseVersion can itself
        /// return -1 (no connection, or an encrypted file), in which case the next read queries the
        /// file again. OnUpgradeFinished resets the cache to -1 after each upgrade.
        /// </summary>
        private int version = -1;
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get
            {
                // Only load the database version when requested
                if (version < 0)
                {
                    version = GetDatabaseVersion();
                }

                return version;
            }
            set { version = value; }
        }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Local;

        public override DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.Connection;

        public override DataSourceType DataSourceType => DataSourceType.SQLite;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Sharing;

        /// <summary>
        /// InitializeDataSource runs this script right after it creates a new file, before the
        /// upgrade steps.
        /// </summary>
        public override string DBScriptInit => CommonResources.QueryDefaultDataSourceUnsecureSQLite;

        [XmlIgnore]
        public override bool DefaultSettingsRequired
        {
            get
            {
                return string.IsNullOrWhiteSpace(Database);
            }
        }

        public override string Description
        {
            get
            {
                // The raw Database value is used here, not the expanded path.
                return string.Format(Messages.SQLiteConnectionDataSourceDescriptionFormat, base.Description, Database);
            }
        }

        public override bool IsAdvancedDataSource => true;

        public override bool IsDataSourceSettingsSupported => false;

        /// <summary>
        /// Converts between plain text and the SafePassword value using StringCipher and the fixed
        /// key. Both null and empty map to an empty SafePassword, and an empty SafePassword reads
        /// back as an empty string.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return StringCipher.Decrypt(SafePassword, GetStaticKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = StringCipher.Encrypt(value, GetStaticKey());
                }
            }
        }

        public bool RequiresPassword { get; set; }

        public string SafePassword { get; set; }

        /// <summary>
        /// Builds the same kind of string as CreateSQLiteConnectionString, but from the stored
        /// decrypted Password rather than the session ConnectionPassword. For a
        /// DbConnectionStringBuilder, ToString returns the same text as ConnectionString.
        /// </summary>
        public string SqliteConnectionString
        {
            get
            {
                var builder = new SQLiteConnectionStringBuilder
                {
                    DataSource = DatabasePathExpanded,
                    DateTimeKind = DateTimeKind.Utc,
                };

                if (!string.IsNullOrEmpty(Password))
                {
                    builder.Password = Password;
                }

                var connectionString = builder.ToString();

                return NormalizeTagList(connectionString);
            }
        }

        /// <summary>
        /// Opens a connection and always disposes it. It returns an empty string if Open succeeds,
        /// otherwise the exception message, so callers test the result with IsNullOrEmpty.
        /// </summary>
        public static string TestConnection(string connectionString)
        {
            var openTestConnection = new SQLiteConnection(connectionString);

            try
            {
                openTestConnection.Open();
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                openTestConnection?.Dispose();
            }
        }

        public override bool SupportBackup => true;

        public override bool SupportDataSourceInfoHtml => true;

        public override bool SupportOfflineMode => false;

        public override bool SupportPackDataSource => true;

        public override bool SupportStoredDataSourceSettings => false;

        /// <summary>
        /// Returns false as soon as any forbidden string occurs in the input. For example, a
        /// Windows path containing a backslash gives false.
        /// </summary>
        public static bool HasNoForbiddenCharacters(string connectionString)
        {
            return !ForbiddenSQLiteCharacters.Any(connectionString.Contains);
        }

        public override string TypeName => "SQLite";

        protected override string UpgradeScriptSeparator => string.Empty;

        /// <summary>
        /// These are SQLite-dialect fragments for queries built by the base class: the current UTC
        /// timestamp and the null-coalescing function.
        /// </summary>
        internal override string SQLGetUtcDate => "datetime('now')";

        internal override string SQLIsNullSyntax => "IFNULL";

        /// <summary>
        /// Builds an SQLite datetime modifier expression. "mi" maps to minutes, "hh" to hours and
        /// every other unit to days. For example, ("hh", 3, "datetime('now')") gives
        /// datetime(datetime('now'), '3 hours'), and an amount of -5 with unit "dd" gives '-5
        /// days'.
        /// </summary>
        public override string FormatMessage(string unit, int amount, string date)
        {
            return string.Format("datetime({0}, '{1} {2}')", date, amount, unit == "mi" ? "minutes" : unit == "hh" ? "hours" : "days");
        }

        public override ImageResource DashboardImageLarge => DataSourceImages.SqliteDashboardLarge;

        public override ImageResource ImageLarge => DataSourceImages.SqliteLarge;

        public override ImageResource ImageSmall => DataSourceImages.SqliteSmall;

        /// <summary>
        /// The SQLite-specific fields are copied only when the target is also an
        /// SQLiteConnectionDataSource. The session password is copied as well, so the copy does not
        /// prompt again in ask mode.
        /// </summary>
        public override void CopySettingsTo(DataSourceBase dataSource)
        {
            base.CopySettingsTo(dataSource);

            var ds = dataSource as SQLiteConnectionDataSource;
            if (ds == null) return;

            ds.Database = Database;
            ds.SafePassword = SafePassword;
            ds.AlwaysAskForPassword = AlwaysAskForPassword;
            ds.ConnectionPassword = ConnectionPassword;
            ds.CommandTimeout = CommandTimeout;
            ds.DataSource = DataSource;
            ds.RequiresPassword = RequiresPassword;
        }

        /// <summary>
        /// Clears the stored encrypted password in addition to the base reset.
        /// </summary>
        public override void ResetPassword()
        {
            base.ResetPassword();

            Password = string.Empty;
        }

        /// <summary>
        /// The flag is set before Initialize runs because Initialize and the upgrade it may start
        /// open connections through this same method. The connection is returned even when
        /// Initialize fails.
        /// </summary>
        public override IDbConnection CreateConnection(string connectionString)
        {
            if (!initialized)
            {
                // the creation's own queries come back here: they find it under way (Initialize sets the result)
                initialized = true;
                Initialize();
            }

            return new SQLiteConnection(connectionString);
        }

        /// <summary>
        /// Removes the stored encrypted password and forces a prompt on the next unlocked use. The
        /// session ConnectionPassword is left alone; ClearCredentials resets that.
        /// </summary>
        public override void ClearCredentials3()
        {
            base.ClearCredentials3();

            SafePassword = string.Empty;

            AlwaysAskForPassword = true;
        }

        public override string GetLocation()
        {
            return DatabasePathExpanded;
        }

        public override DataTable GetUserTable()
        {
            return ExecuteDataTable(CommonResources.QueryPreferenceCount, null);
        }

        /// <summary>
        /// The display text is a resource prefix followed by the expanded file path.
        /// </summary>
        public override string GetDisplayPath()
        {
            return CommonResources.QueryPreferenceCountQuery + DatabasePathExpanded;
        }

        public override DataSourceBase.DataSourceCopyOperation CreateCopyOperation()
        {
            return new DatabaseCopyOperation(this);
        }

        /// <summary>
        /// Reads the last-modified connection rows. A null connection from OpenConnection yields an
        /// empty array. A row whose ConnectionID does not parse as a GUID is logged and skipped
        /// while the other rows are kept. The "as Guid?" cast gives a null SecurityGroup whenever
        /// the column value is not a boxed Guid, for example DBNull.
        /// </summary>
        public override Connection[] GetConnections2()
        {
            var connections = new List<ConnectionDebugInfo>();
            using (IDbConnection connection = OpenConnection(null, false))
            {
                try
                {
                    if (connection == null)
                    {
                        return new Connection[0];
                    }

                    connection.Open();

                    using (IDbCommand command = CreateDbCommand(CommonResources.QueryLastModifiedConnections, connection))
                    {
                        ReplaceParameters(command);

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    var dsConnection = new ConnectionDebugInfo
                                    {
                                        ConnectionID = new Guid(reader["ConnectionID"].ToString()),
                                        Value = reader["Value"] as string,
                                        SecurityGroup = reader["SecurityGroup"] as Guid?
                                    };

                                    connections.Add(dsConnection);
                                }
                                catch (Exception ex)
                                {
                                    Logger.HandleError(ex);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    connection?.Dispose();
                }
            }

            return ConnectionDebugInfo.FromDataSourceConnectionList(this, connections);
        }

        public override byte[][] GetVersionBytes()
        {
            return null;
        }

        /// <summary>
        /// Any SQLiteException raised while loading is logged, reported as an invalid saved master
        /// key and marked as handled by returning true. All other exceptions go to the base class.
        /// </summary>
        public override bool HandleLoadException(Exception ex)
        {
            if (ex is SQLiteException)
            {
                Logger.HandleError(ex);

                Diagnostics2.Dialogs.LogError(Messages.UnableToLoadTheSQLiteDataSourceTheSavedMasterKeyIsInvalid, false);
                return true;
            }

            return base.HandleLoadException(ex);
        }

        /// <summary>
        /// For an existing file this checks whether the file is encrypted. If RequiresPassword is
        /// false, it tries an empty password, and a "file is encrypted" error message switches on
        /// both RequiresPassword and ask mode so that the next ConnectionString read prompts. A
        /// missing file is created by InitializeDataSource, whose result becomes the initialized
        /// state.
        /// </summary>
        public override bool Initialize()
        {
            var ret = base.Initialize();

            if (File.Exists(DatabasePathExpanded))
            {
                // Database found
                initialized = true;

                if (!RequiresPassword)
                {
                    var errorMessage = TestPassword(string.Empty);
                    // The check matches the exception message text, not an error code.
                    if (errorMessage.Contains("file is encrypted"))
                    {
                        RequiresPassword = true;
                        AlwaysAskForPassword = true;
                    }
                }
            }
            else
            {
                initialized = InitializeDataSource();
            }

            return initialized;
        }

        public override void Lock()
        {
            base.Lock();

            IsLocked = true;
        }

        /// <summary>
        /// Offline mode is forced back to NotAllowed after the base reset, because this source does
        /// not support it.
        /// </summary>
        public override void ResetOfflineMode()
        {
            base.ResetOfflineMode();

            if (this.OfflineMode != OfflineMode.NotAllowed)
            {
                this.OfflineMode = OfflineMode.NotAllowed;
            }
        }

        /// <summary>
        /// Copies the file, without moving it, into the data directory under the same file name and
        /// points Database at the copy's full path. The original file stays in place. It returns
        /// false when FileNotEquals reports that both paths are the same file, or when the copy
        /// throws, which File.Copy does if the destination already exists.
        /// </summary>
        public override bool MoveDatabase()
        {
            string sourceFile = Path.GetFullPath(PathNormalizer.ExpandPath(DatabasePathExpanded));
            string destinationFile = Path.GetFullPath(PathNormalizer.ExpandPath(FileUtils.Combine(AppDirectories.DataDirectory, Path.GetFileName(Database))));

            if (!DataSourceBase.FileNotEquals(sourceFile, destinationFile))
            {
                return false;
            }

            try
            {
                File.Copy(sourceFile, destinationFile);

                Database = destinationFile;

                return true;
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
                return false;
            }
        }

        /// <summary>
        /// All connections are saved in one transaction. Any exception rolls it back, shows the
        /// full exception text and returns false. A null connection also gives false.
        /// </summary>
        public override bool SaveConnectionsAndSettings(Connection[] localConnections, DataSourceSettings settings)
        {
            using (IDbConnection connection = OpenConnection(null, false))
            {
                try
                {
                    if (connection == null)
                    {
                        return false;
                    }

                    connection.Open();

                    using (var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            SaveConnectionsInTransaction(localConnections, transaction, SecurityProviderRegistry.CurrentSecurityProvider, null);
                            transaction.Commit();
                            return true;
                        }
                        catch (Exception e)
                        {
                            RollbackQuietly(transaction);
                            Diagnostics2.Dialogs.LogError(e.ToString(), false);
                            return false;
                        }
                    }
                }
                finally
                {
                    connection?.Dispose();
                }
            }
        }

        /// <summary>
        /// Resets the session password to the empty secure string and clears _passwordEntryType.
        /// </summary>
        public override void ClearCredentials()
        {
            ConnectionPassword = StringUtils.EmptySecureString;
            _passwordEntryType = string.Empty;
        }

        /// <summary>
        /// First runs the timestamp reset query; if that query throws, or no connection is
        /// available, the method returns false. Each connection is then saved on its own, outside
        /// any transaction, and the method returns true regardless of the individual save results.
        /// </summary>
        public override bool? ValidateConnections(Connection[] connections)
        {
            using (IDbConnection connection = OpenConnection(null, false))
            {
                try
                {
                    if (connection == null)
                    {
                        return false;
                    }

                    connection.Open();

                    try
                    {
                        int n = ExecuteNonQuery(CommonResources.QueryResetConnectionTimestamp, connection, null, -1);
                    }
                    catch
                    {
                        return false;
                    }
                }
                finally
                {
                    connection?.Dispose();
                }
            }

            foreach (Connection connection in connections)
            {
                bool? ret = SaveConnection(connection);
            }

            return true;
        }

        /// <summary>
        /// Chooses the first free name in the default support directory: default.dat, then
        /// default-1.dat, default-2.dat and so on. For example, if default.dat and default-1.dat
        /// exist, the result is default-2.dat. Existence is checked on the expanded path, but the
        /// unexpanded path is stored.
        /// </summary>
        public override void GenerateDatabasePath()
        {
            base.GenerateDatabasePath();

            string defaultPath = Path.Combine(AppDirectories.DefaultSupportDirectory, "default.dat");
            int i = 0;
            while (File.Exists(PathNormalizer.ExpandPath(defaultPath)))
            {
                defaultPath = Path.Combine(AppDirectories.DefaultSupportDirectory, $"default-{++i}.dat");
            }

            Database = defaultPath;
        }

        /// <summary>
        /// Returns an empty string when the file opens with this password and the master-key query
        /// runs; otherwise it returns the error message, which is also logged. The query forces a
        /// read of the file, which is where a wrong key shows up as the "file is encrypted" text
        /// checked elsewhere. Because the connection comes from CreateConnection, the first call
        /// can trigger Initialize.
        /// </summary>
        public string TestPassword(string password)
        {
            try
            {
                using (var c = CreateConnection(CreateSQLiteConnectionString(password)))
                {
                    c.Open();
                    var ret = ExecuteScalar<int>(CommonResources.QueryMasterKeyTest, c, null);
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Password uses this key for both encryption and decryption, so changing it would make
        /// existing SafePassword values unreadable.
        /// </summary>
        private static string GetStaticKey()
        {
            return "<encryption-key>";
        }

        /// <summary>
        /// Does nothing for other source types. The entered password is checked with
        /// SqliteHelper.TestDatabase against the current ConnectionString, and reading that string
        /// can itself prompt. On success the password becomes the session password, and it is
        /// stored encrypted only when ask mode is off; in ask mode the stored copy is cleared. The
        /// source and options are then saved. The password-changed event fires whenever the dialog
        /// was not cancelled, even if the test failed.
        /// </summary>
        public static void PromptAndApplyPassword(DataSourceBase data)
        {
            var sql = data as SQLiteConnectionDataSource;
            if (sql == null)
                return;

            var ret = Diagnostics2.Dialogs.ShowPasswordDialog(false);
            if (!ret.Cancel)
            {
                var pwd = StringUtils.ToSecureString(ret.Password);
                if (SqliteHelper.TestDatabase(sql.ConnectionString, pwd))
                {
                    sql.RequiresPassword = !string.IsNullOrEmpty(StringUtils.FromSecureString(pwd));
                    sql.ConnectionPassword = pwd;
                    if (!sql.AlwaysAskForPassword)
                    {
                        sql.Password = StringUtils.FromSecureString(pwd);
                    }
                    else
                    {
                        sql.Password = null;
                    }

                    if (pwd == StringUtils.EmptySecureString)
                    {
                        sql.AlwaysAskForPassword = false;
                    }

                    bool? blah = sql.SaveConnection(null);
                    OptionManager.SaveOptions(false);
                }

                Diagnostics2.Dialogs.DataSources.OnPasswordChanged();
            }
        }

        /// <summary>
        /// A password-protected source is unlocked only when the entered password passes
        /// TestPassword. That password is tested but not stored as the session password. An invalid
        /// password shows an error and returns false, and a cancel also returns false.
        /// </summary>
        public override bool Unlock()
        {
            if (!RequiresPassword)
            {
                IsLocked = false;
                return true;
            }

            var ret = Diagnostics2.Dialogs.ShowDatabasePasswordDialog();
            if (!ret.Cancel)
            {
                if (string.IsNullOrEmpty(TestPassword(ret.Password)))
                {
                    IsLocked = false;
                    return true;
                }
                else
                {
                    Diagnostics2.Dialogs.LogError(Messages.InvalidPasswordEntered, false);
                }
            }
            else
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Used by the ConnectionString loop when the file does not exist yet. A cancel throws
        /// DataSourceException, which ends the loop. InitializeDataSource catches that type and
        /// returns false without showing a message.
        /// </summary>
        private string PromtPasswordOrCancel()
        {
            var ret = Diagnostics2.Dialogs.ShowPasswordDialog(true);

            if (!ret.Cancel)
            {
                return ret.Password;
            }
            else
            {
                throw new DataSourceException();
            }
        }

        /// <summary>
        /// Same as PromtPasswordOrCancel but shows the database password dialog; it is used when
        /// the file already exists.
        /// </summary>
        private string PromtPasswordOrCancelStepCreation()
        {
            var ret = Diagnostics2.Dialogs.ShowDatabasePasswordDialog();

            if (!ret.Cancel)
            {
                return ret.Password;
            }
            else
            {
                throw new DataSourceException();
            }
        }

        /// <summary>
        /// The steps run in order: require a file name, refuse an existing database, create the
        /// empty file, set the key if a password is required, run the init script, then apply the
        /// upgrade steps. The method returns true when every step ran without throwing. Cancelling
        /// a password prompt returns false quietly, and any other exception is logged and shown to
        /// the user.
        /// </summary>
        private bool InitializeDataSource()
        {
            try
            {
                if (string.IsNullOrEmpty(Database))
                {
                    Diagnostics2.Dialogs.ShowMessage(Messages.TheDatabaseFilenameIsRequired);
                    return false;
                }

                // This is the first ConnectionString read here, and it happens before the file
                // exists. In ask mode the getter therefore shows the new-password dialog and
                // accepts the entry without testing it.
                if (SqliteHelper.DatabaseExists(Database, ConnectionString))
                {
                    Diagnostics2.Dialogs.ShowMessage(Messages.DatabaseAlreadyExists);
                    return false;
                }

                // This will create the database
                // If the file path isn't valid, it will raise an exception
                SQLiteConnection.CreateFile(DatabasePathExpanded);

                if (RequiresPassword)
                {
                    bool set = SqliteHelper.SetMasterKey(ConnectionString);
                }

                var t = SqliteHelper.ExecuteScript(ConnectionString, DBScriptInit, false);
                var retStep = UpgradeDatabase(true, null);

                return true;
            }
            catch (DataSourceException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Diagnostics2.Dialogs.ShowMessage(Messages.UnableToCreateDatabaseCrLfCrLf + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Registers the upgrade steps in order, each carrying a script from StringTable. One step
        /// has an empty script and a token instead. OnScriptExecuting reacts to that token, so the
        /// identity rewrite runs at that exact point in the sequence. Moving that step changes
        /// which schema the rewrite sees.
        /// </summary>
        protected override void CreateSchema()
        {
            AddStep(StringTable.DecodeString(69181), true, null);
            AddStep(StringTable.DecodeString(70051), true, null);
            AddStep(StringTable.DecodeString(70671), true, null);
            AddStep(StringTable.DecodeString(71075), true, null);
            AddStep(StringTable.DecodeString(71583), true, null);
            AddStep(StringTable.DecodeString(71735), true, null);
            AddStep(StringTable.DecodeString(71852), true, null);
            AddStep(StringTable.DecodeString(71959), true, null);
            AddStep(StringTable.DecodeString(72062), true, null);
            AddStep(StringTable.DecodeString(72870), true, null);
            AddStep(StringTable.DecodeString(73518), true, null);
            AddStep(StringTable.DecodeString(73968), true, null);
            AddStep(StringTable.DecodeString(74053), true, null);
            AddStep(StringTable.DecodeString(74160), true, null);
            AddStep(StringTable.DecodeString(74277), true, null);
            AddStep(StringTable.DecodeString(74384), true, null);
            AddStep(StringTable.DecodeString(74507), true, null);
            AddStep(StringTable.DecodeString(74626), true, null);
            AddStep(StringTable.DecodeString(74719), true, null);
            AddStep(StringTable.DecodeString(74816), true, null);
            AddStep(StringTable.DecodeString(74911), true, null);
            AddStep(StringTable.DecodeString(75002), true, null);
            AddStep(StringTable.DecodeString(75101), true, null);
            AddStep(StringTable.DecodeString(75222), true, null);
            AddStep(StringTable.DecodeString(75678), true, null);
            AddStep(StringTable.DecodeString(75832), true, null);
            AddStep(StringTable.DecodeString(75982), true, null);
            AddStep(StringTable.DecodeString(76544), true, null);
            AddStep(StringTable.DecodeString(77004), true, null);
            AddStep(StringTable.DecodeString(77462), true, null);
            AddStep(StringTable.DecodeString(77596), true, null);
            AddStep(StringTable.DecodeString(77721), true, null);
            AddStep(StringTable.DecodeString(77891), true, null);
            AddStep(StringTable.DecodeString(78043), true, null);
            AddStep(StringTable.DecodeString(78160), true, null);
            AddStep(StringTable.DecodeString(78302), true, null);
            AddStep(StringTable.DecodeString(78411), true, null);
            AddStep(StringTable.DecodeString(78516), true, null);
            AddStep(StringTable.DecodeString(78613), true, null);
            AddStep(StringTable.DecodeString(78712), true, null);
            AddStep(StringTable.DecodeString(78817), true, null);
            AddStep(StringTable.DecodeString(78918), true, null);
            AddStep(StringTable.DecodeString(79021), true, null);
            AddStep(StringTable.DecodeString(79138), true, null);
            AddStep(StringTable.DecodeString(79239), true, null);
            AddStep(StringTable.DecodeString(79330), true, null);
            AddStep(StringTable.DecodeString(79441), true, null);
            AddStep(StringTable.DecodeString(79544), true, null);
            AddStep(StringTable.DecodeString(79643), true, null);
            AddStep(StringTable.DecodeString(79754), true, null);
            AddStep(StringTable.DecodeString(79954), true, null);
            AddStep(StringTable.DecodeString(80158), true, null);
            AddStep(StringTable.DecodeString(80354), true, null);
            AddStep(StringTable.DecodeString(80558), true, null);
            AddStep(StringTable.DecodeString(80752), true, null);
            AddStep(StringTable.DecodeString(80950), true, null);
            AddStep(StringTable.DecodeString(81053), true, null);
            AddStep(StringTable.DecodeString(81152), true, null);
            AddStep(StringTable.DecodeString(81257), true, null);
            AddStep(StringTable.DecodeString(81358), true, null);
            AddStep(StringTable.DecodeString(81467), true, null);
            AddStep(StringTable.DecodeString(81572), true, null);
            AddStep(StringTable.DecodeString(81689), true, null);
            AddStep(StringTable.DecodeString(81804), true, null);
            AddStep(StringTable.DecodeString(81899), true, null);
            AddStep(StringTable.DecodeString(82975), true, null);
            AddStep(StringTable.DecodeString(83074), true, null);
            AddStep(StringTable.DecodeString(83189), true, null);
            AddStep(StringTable.DecodeString(83276), true, null);
            AddStep(StringTable.DecodeString(83458), true, null);
            AddStep(StringTable.DecodeString(83569), true, null);
            AddStep(StringTable.DecodeString(84295), true, null);
            AddStep(StringTable.DecodeString(84384), true, null);
            AddStep(StringTable.DecodeString(84477), true, null);
            AddStep(StringTable.DecodeString(84578), true, null);
            AddStep(StringTable.DecodeString(84697), true, null);
            AddStep(StringTable.DecodeString(84802), true, null);
            AddStep(StringTable.DecodeString(84927), true, null);
            AddStep(StringTable.DecodeString(85036), true, null);
            AddStep(StringTable.DecodeString(85186), true, null);
            AddStep(StringTable.DecodeString(85330), true, null);
            AddStep(StringTable.DecodeString(85431), true, null);
            AddStep(StringTable.DecodeString(85544), true, null);
            AddStep(StringTable.DecodeString(85659), true, null);
            AddStep(StringTable.DecodeString(85780), true, null);
            AddStep(StringTable.DecodeString(85903), true, null);
            AddStep(StringTable.DecodeString(86030), true, null);
            AddStep(StringTable.DecodeString(87240), true, null);
            AddStep(StringTable.DecodeString(89190), true, null);
            AddStep(StringTable.DecodeString(90648), true, null);
            AddStep(StringTable.DecodeString(92154), true, null);
            AddStep(StringTable.DecodeString(92444), true, null);
            AddStep(StringTable.DecodeString(92734), true, null);
            AddStep(StringTable.DecodeString(93024), true, null);
            AddStep(StringTable.DecodeString(93298), true, null);
            AddStep(StringTable.DecodeString(93572), true, null);
            AddStep(StringTable.DecodeString(93846), true, null);
            AddStep(StringTable.DecodeString(94116), true, null);
            AddStep(StringTable.DecodeString(94386), true, null);
            AddStep(StringTable.DecodeString(94656), true, null);
            AddStep(StringTable.DecodeString(94804), true, null);
            AddStep(StringTable.DecodeString(94934), true, null);
            AddStep(StringTable.DecodeString(95029), true, null);
            AddStep(StringTable.DecodeString(95561), true, null);
            AddStep(StringTable.DecodeString(95672), true, null);
            AddStep(StringTable.DecodeString(95775), true, null);
            AddStep(StringTable.DecodeString(95911), true, null);
            AddStep(StringTable.DecodeString(96061), true, null);
            AddStep(StringTable.DecodeString(96191), true, null);
            AddStep(StringTable.DecodeString(96300), true, null);
            AddStep(StringTable.DecodeString(96401), true, null);
            AddStep(StringTable.DecodeString(96502), true, null);
            AddStep(StringTable.DecodeString(96613), true, null);
            AddStep(StringTable.DecodeString(96714), true, null);
            AddStep(StringTable.DecodeString(97540), true, null);
            AddStep(StringTable.DecodeString(97641), true, null);
            AddStep(StringTable.DecodeString(98467), true, null);
            AddStep(StringTable.DecodeString(100437), true, null);
            AddStep(StringTable.DecodeString(100500), true, null);
            AddStep(StringTable.DecodeString(100589), true, null);
            AddStep(StringTable.DecodeString(100704), true, null);
            AddStep(StringTable.DecodeString(101536), true, null);
            AddStep(StringTable.DecodeString(101918), true, null);
            // This is the marker step: it has no script, and its token makes OnScriptExecuting
            // rewrite the identity values in two tables before this step runs.
            AddStep(string.Empty, true, CommonResources.QueryDBScriptTestPreferenceCount);
            AddStep(StringTable.DecodeString(96613), true, null);
            AddStep(StringTable.DecodeString(101971), true, null);
            AddStep(StringTable.DecodeString(102841), true, null);
            AddStep(StringTable.DecodeString(102966), true, null);
            AddStep(StringTable.DecodeString(104874), true, null);
            AddStep(StringTable.DecodeString(105800), true, null);
            AddStep(StringTable.DecodeString(105853), true, null);
        }

        /// <summary>
        /// For the marker token, this opens its own connection and rewrites the credential and
        /// connection tables in one transaction. Any failure rolls back both tables and rethrows so
        /// the upgrade sees the error. If no connection is available, the rewrite is skipped
        /// silently. The base handler runs for every step, after this hook.
        /// </summary>
        protected override void OnScriptExecuting(DatabaseUpgradeStep token)
        {
            var tok = token.Token;

            if (tok == CommonResources.QueryDBScriptTestPreferenceCount)
            {
                using (var conn = OpenConnection(null, false))
                {
                    if (conn != null)
                    {
                        conn.Open();
                        using (var transaction = conn.BeginTransaction())
                        {
                            try
                            {
                                CopyIfNotExistsAndReplace(conn, transaction, CommonResources.QueryDBScriptTestCredentialIdentity, "ConnectionID");
                                CopyIfNotExistsAndReplace(conn, transaction, CommonResources.QueryDBScriptTestConnectionIdentity, CommonResources.Identity);
                                transaction.Commit();
                            }
                            catch (Exception)
                            {
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }

            base.OnScriptExecuting(token);
        }

        protected override void OnUpgradeFinished(bool fail)
        {
            // We must reset the version because the upgrade can fail. So at that point the datasource must ask again the database version.
            version = -1;
            base.OnUpgradeFinished(fail);
        }

        protected override AttachmentDataSourceBase CreateSchemaProvider()
        {
            return new AllowAllPolicy();
        }

        /// <summary>
        /// A command that is not a SQLiteCommand leaves SelectCommand null, because of the "as"
        /// cast.
        /// </summary>
        protected override IDbDataAdapter CreateDataAdapter(IDbCommand selectCommand)
        {
            return new SQLiteDataAdapter { SelectCommand = selectCommand as SQLiteCommand };
        }

        protected override DataSourceInfoSection CreateDataReaderHelper()
        {
            return new SqliteDataSourceNode();
        }

        protected override ConnectionInfo CreateSchemaHelper()
        {
            return new SqliteConnectionLogDataSource();
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new SQLiteParameter();
        }

        protected override RepositoryBase CreateSchemaUpgrader()
        {
            return new DefaultDataSourceFeatures();
        }

        protected override NodeBase CreateTransactionHelper()
        {
            return new EmptyFolderNode();
        }

        /// <summary>
        /// Returns a new GUID generated by running QueryGenerateGuid on the database, converted to
        /// text.
        /// </summary>
        protected override string BuildSelectQuery()
        {
            return ExecuteScalar<Guid>(CommonResources.QueryGenerateGuid, null).ToString();
        }

        /// <summary>
        /// Uses the expanded path and UTC DateTimeKind. A null or empty password adds no password
        /// at all, which gives an unencrypted connection. The result is passed through
        /// NormalizeTagList, as SqliteConnectionString is.
        /// </summary>
        private string CreateSQLiteConnectionString(string password)
        {
            var builder = new SQLiteConnectionStringBuilder
            {
                DataSource = DatabasePathExpanded,
                DateTimeKind = DateTimeKind.Utc
            };

            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }

            var connectionString = builder.ConnectionString;

            return NormalizeTagList(connectionString);
        }

        /// <summary>
        /// Reads every identity value as text, then for each one runs the update template, binding
        /// the value parsed as a Guid as the new value and the original text as the old value. If
        /// an update is refused with SQLite result code 19 (constraint violation), that old value
        /// is collected and its row is removed afterwards with the delete template. Any other
        /// SQLite error is rethrown. Text that does not parse as a GUID throws FormatException, and
        /// both of these end the caller's transaction.
        /// </summary>
        private void CopyIfNotExistsAndReplace(IDbConnection connection, IDbTransaction transaction,
                                               string tableName,
                                               string identityField)
        {
            var existingIds = new List<string>();

            string checkId = string.Format(CommonResources.QueryDBScriptTestSelect, tableName, identityField);

            using (IDbCommand idCommand = CreateDbCommand(checkId, connection))
            {
                idCommand.Transaction = transaction;
                ReplaceParameters(idCommand);

                using (var reader = idCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var id = reader.GetString(0);
                        existingIds.Add(id);
                    }
                }
            }

            // If the table has no rows, there is nothing to rewrite.
            if (existingIds.Count == 0)
            {
                return;
            }

            var returnNewIds = new List<string>();

            string updateSQL = string.Format(CommonResources.QueryDBScriptTestUpdate, tableName, identityField);
            using (IDbCommand command = CreateDbCommand(updateSQL, connection))
            {
                command.Transaction = transaction;

                var paramNew = command.CreateParameter();
                paramNew.ParameterName = "@New_" + FieldType.Identity;
                paramNew.Value = Guid.Empty;
                command.Parameters.Add(paramNew);

                var paramOld = command.CreateParameter();
                paramOld.ParameterName = "@Old_" + FieldType.Identity;
                paramOld.Value = Guid.Empty.ToString();
                command.Parameters.Add(paramOld);

                ReplaceParameters(command);

                // Each command is prepared once; the loop only rebinds the parameter values.
                command.Prepare();

                foreach (var existingId in existingIds)
                {
                    paramNew.Value = new Guid(existingId);
                    paramOld.Value = existingId;

                    try
                    {
                        int n = command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        if (ex.ErrorCode != 19)
                        {
                            throw;
                        }

                        returnNewIds.Add(existingId);
                    }
                }
            }

            if (returnNewIds.Count == 0)
            {
                return;
            }

            updateSQL = string.Format(CommonResources.QueryDBScriptTestDelete, tableName, identityField);
            using (IDbCommand command = CreateDbCommand(updateSQL, connection))
            {
                command.Transaction = transaction;

                var paramOld = command.CreateParameter();
                paramOld.ParameterName = "@Old_" + FieldType.Identity;
                paramOld.Value = Guid.Empty.ToString();
                command.Parameters.Add(paramOld);

                ReplaceParameters(command);

                command.Prepare();

                // Errors from these deletes are ignored, so a row that cannot be removed simply
                // stays.
                foreach (var returnedId in returnNewIds)
                {
                    paramOld.Value = returnedId;
                    try
                    {
                        int n = command.ExecuteNonQuery();
                    }
                    catch
                    {
                        // Do nothing
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when no connection is available or the file is encrypted, so the version
        /// stays unloaded and is queried again on the next read. Any other query failure returns 0,
        /// and DatabaseVersion caches that value.
        /// </summary>
        private int GetDatabaseVersion()
        {
            using (IDbConnection connection = OpenConnection(null, false))
            {
                try
                {
                    if (connection == null)
                    {
                        return -1;
                    }

                    connection.Open();

                    try
                    {
                        return ExecuteScalar<int>(CommonResources.QueryDatabaseVersion, connection, null);
                    }
                    catch (Exception e)
                    {
                        if (e.Message.Contains("file is encrypted"))
                            return -1;
                        else
                            return 0;
                    }
                }
                finally
                {
                    connection?.Dispose();
                }
            }
        }

        /// <summary>
        /// The copy target is a file with the same name in the parent of the cache directory. For a
        /// cache directory a\b\cache, the destination folder is a\b; with a trailing separator,
        /// GetDirectoryName would return the cache directory itself. For another source type, or an
        /// empty folder or file name, Source and Destination stay unset and Execute returns early.
        /// Source is the raw Database value, not the expanded path.
        /// </summary>
        public sealed class DatabaseCopyOperation : DataSourceBase.DataSourceCopyOperation
        {
            public DatabaseCopyOperation(DataSourceBase dataSource) : base(dataSource)
            {
                var source = Datasource as SQLiteConnectionDataSource;
                if (source == null)
                {
                    return;
                }

                var directory = Path.GetDirectoryName(AppDirectories.CacheDirectory);
                var fileName = Path.GetFileName(source.Database);
                if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                Destination = Path.Combine(directory, fileName);
                Source = source.Database;
            }

            /// <summary>
            /// Returns early when either path is empty or the two strings are equal, compared
            /// case-sensitively. If the destination exists, the user chooses between overwrite and
            /// skip. The file is copied only when the destination is new or overwrite was chosen,
            /// and Database is switched to the copy only in that case.
            /// </summary>
            public override void Execute()
            {
                base.Execute();

                if (Datasource == null || string.IsNullOrEmpty(Source) || string.IsNullOrEmpty(Destination))
                {
                    return;
                }

                if (Source == Destination)
                {
                    return;
                }

                var overwrite = false;
                var destinationExists = DestinationExists;
                if (DestinationExists)
                {
                    var message = string.Format(Messages.TheFileXAlreadyExistsInTheDestinationFolderWhatWillYouDoWithIt, Path.GetFileName(Source));
                    if (Diagnostics2.Dialogs.ShowQuestion(null, message, Messages.OverwriteTheFile, Messages.SkipTheFile) == DialogResult.Yes)
                    {
                        overwrite = true;
                    }
                }

                if (!destinationExists || overwrite)
                {
                    File.Copy(Source, Destination, overwrite);

                    var target = Datasource as SQLiteConnectionDataSource;
                    if (target == null)
                    {
                        return;
                    }

                    target.Database = Destination;
                }
            }
        }
    }
}
