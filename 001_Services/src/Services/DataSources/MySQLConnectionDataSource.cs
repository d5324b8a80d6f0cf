/*
 * Connects the application to a MySQL database and adapts the shared SQL data source to it. Host,
 * port, database, user, an encrypted stored password and integrated security are turned into MySQL
 * connection strings. Building ConnectionString can prompt for credentials, test them on a
 * throwaway connection and keep them in ConnectionUserName and ConnectionPassword for later calls.
 * MySQL spellings of SQL fragments, parameter naming and script splitting on "//" are supplied to
 * the base class. CreateSchema registers upgrade steps, each rewritten by OverwriteDefaultVersion;
 * tokens on some steps make OnScriptExecuting and OnScriptExecuted run extra work, and the cached
 * dbVersion is reset when an upgrade finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using MySql.Data.MySqlClient;
using System.Xml.Serialization;
using App;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The settings are persisted through XML serialization. Password and DatabaseVersion carry
    /// XmlIgnore, so the stored password reaches the XML only as SafePassword, and the schema
    /// version is always read back from the server.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Services.XmlSerializers")]
    public class MySQLConnectionDataSource : SqlDataSource2
    {
        /// <summary>
        /// Cached schema version. -1 means not read yet, so the DatabaseVersion getter calls
        /// ReadDatabaseVersion. That method also returns -1 on most failures, and a cached -1 still
        /// counts as unread, so the next read tries again. OnUpgradeFinished puts it back to -1 so
        /// that the upgraded value is reread.
        /// </summary>
        private int dbVersion = -1;

        /// <summary>
        /// Defaults that apply before XML deserialization overwrites them. Timeout is the connect
        /// timeout in seconds and goes through a uint cast into the builder. Port 3306 matches the
        /// DefaultValue on Port, so a serialized setting that left the element out still ends up as
        /// 3306.
        /// </summary>
        public MySQLConnectionDataSource()
        {
            Timeout = 30;
            CommandTimeout = 60;
            Port = 3306;
        }

        public override bool AllowDataSourceSettingsHistory => true;

        /// <summary>
        /// False under integrated security whatever DisableLock holds; otherwise the inverse of
        /// DisableLock. InvalidateOfflineCache reads this to decide whether to set IsLocked.
        /// </summary>
        public override bool AllowLock => !IntegratedSecurity ? !DisableLock : false;

        /// <summary>
        /// Not a plain read: the getter can open dialogs, load cached credentials, throw
        /// DataSourceException when a prompt is cancelled, and it writes ConnectionUserName and
        /// ConnectionPassword. Once those are filled, later reads skip the prompting and reuse
        /// them. Callers such as GetCacheKeyPrefix therefore inherit this interactive behaviour.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
                builder.Server = Host;
                builder.Database = Database;
                builder.ConnectionTimeout = (uint)Timeout;
                // Port 3306 and port 0 both leave the driver default in place. Any other value is
                // written out; for example, Port 3307 adds port=3307 to the string.
                if (Port != 3306 && Port != 0)
                {
                    builder.Port = Convert.ToUInt32(Port);
                }

                string connection;
                if (!IntegratedSecurity)
                {
                    if (AlwaysAskForPassword)
                    {
                        // Prompting only happens when AlwaysAskForPassword is set and either half
                        // of the transient credentials is empty. The offline cache is tried first,
                        // looked up by this data source's ID as a string, and the user is asked
                        // only when no entry is found.
                        if (StringUtils.IsNullOrEmpty(this.ConnectionPassword) || string.IsNullOrEmpty(this.ConnectionUserName))
                        {
                            Diagnostics2.Dialogs.LoadCredentials();

                            var credentials = DataSourceManager.FindEntry(this.ID.ToString());

                            if (credentials != null)
                            {
                                this.ConnectionUserName = credentials.UserName;
                                this.ConnectionPassword = credentials.Password;
                            }
                            else
                            {
                                // Logs a warning with the current stack trace before the dialog.
                                // AskCredentialsForConnection throws DataSourceException on
                                // cancel, and that exception leaves this getter. When the typed
                                // credentials fail their test, it returns false, which is ignored
                                // here, so the fallbacks below fill in the stored User and
                                // Password.
                                Logger.HandleError($"Database needs credentials on offline cache {new System.Diagnostics.StackTrace()}", DebugLevel.Warning, false);
                                this.AskCredentialsForConnection();
                            }
                        }
                    }

                    // Fallback to the stored password, decrypted from SafePassword by the Password
                    // getter and held as a SecureString. Because it is written to
                    // ConnectionPassword, later builds reuse it and do not decrypt again.
                    if (StringUtils.IsNullOrEmpty(this.ConnectionPassword))
                    {
                        this.ConnectionPassword = Password.ToSecureString();
                    }

                    if (string.IsNullOrEmpty(this.ConnectionUserName))
                    {
                        this.ConnectionUserName = User;
                    }

                    // Credentials enter the builder only when non-empty; the password leaves its
                    // SecureString form here, into the builder.
                    if (!StringUtils.IsNullOrEmpty(this.ConnectionPassword))
                    {
                        builder.Password = this.ConnectionPassword.FromSecureString();
                    }

                    if (!string.IsNullOrEmpty(this.ConnectionUserName))
                    {
                        builder.UserID = this.ConnectionUserName;
                    }
                }

                // Set in both integrated and non-integrated modes. With this driver option, @name
                // tokens in SQL that are not bound parameters go to the server as user variables
                // rather than raising an error.
                builder.AllowUserVariables = true;

                connection = builder.ToString();

                // Integrated security adds no password. The account name comes from
                // UserNameForIntegratedSecurity applied to the current user and is appended as raw
                // text after the builder output, for example "...;User Id=name ;Persist Security
                // Info=True" with a space before the semicolon.
                if (IntegratedSecurity)
                {
                    var username = UserNameForIntegratedSecurity(CurrentUser2.UserName2);
                    connection = string.Format("{0};User Id={1} ;Persist Security Info=True", connection, username);
                }

                // NormalizeTagList runs before the "Allow Zero" test, so the test sees the
                // normalized string.
                connection = NormalizeTagList(connection);

                // Added only when no key containing "Allow Zero" is present, so a value the string
                // already carries is kept. EnsureTraillingString makes sure a ';' separates it
                // from the previous key. With this option the driver can read rows holding zero
                // dates instead of failing the conversion.
                if (!connection.Contains("Allow Zero"))
                {
                    connection = StringUtils.EnsureTraillingString(connection, ";");
                    connection += "Allow Zero Datetime=True";
                }

                return connection;
            }
        }

        /// <summary>
        /// Called only from the ConnectionString getter. The prompt starts from the stored User and
        /// allows editing it only when UserNameEditable is set. The entered pair is stored only
        /// after TestConnectionUser succeeds. A failed test shows the error and returns false
        /// without storing anything.
        /// </summary>
        private bool AskCredentialsForConnection()
        {
            CredentialResult info = Diagnostics2.Dialogs.PromptForCredentialInfoAD(this.User, this.UserNameEditable, this.Database, false);
            if (info.Cancel)
            {
                throw new DataSourceException();
            }

            Exception ex;
            // Open-and-close test on its own connection string from
            // OverwriteConnectionStringValue. The password is turned back into plain text for this
            // test only; the SecureString form is what gets kept.
            if (TestConnectionUser(info.UserName, info.Password.FromSecureString(), out ex))
            {
                this.ConnectionUserName = info.UserName;
                this.ConnectionPassword = info.Password;

                return true;
            }
            else
            {
                DialogResult res2 = Diagnostics2.Dialogs.ShowError(this, ex.Message, true);
            }

            return false;
        }

        /// <summary>
        /// Re-verifies a locked data source. The prompt is fixed to the current ConnectionUserName
        /// and cannot be edited. Success only clears IsLocked; the entered password is not stored.
        /// Cancel returns false silently, while a failed test logs InvalidPasswordEntered with the
        /// driver message and also returns false.
        /// </summary>
        public override bool Unlock()
        {
            CredentialResult info = Diagnostics2.Dialogs.PromptForCredentialInfoAD(this.ConnectionUserName, false, this.Database, false);
            if (info.Cancel)
            {
                return false;
            }

            Exception ex;
            if (TestConnectionUser(info.UserName, info.Password.FromSecureString(), out ex))
            {
                this.IsLocked = false;
                return true;
            }

            bool logged = Diagnostics2.Dialogs.LogError(Messages.InvalidPasswordEntered + " " + ex.Message, false);
            return false;
        }

        public string Database { get; set; }

        /// <summary>
        /// Lazy read of the server-side schema version, opening a connection on first access. The
        /// setter lets the upgrade code impose a value without a round trip; OnUpgradeFinished
        /// discards it.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get
            {
                if (dbVersion < 0)
                {
                    dbVersion = ReadDatabaseVersion();
                }

                return dbVersion;
            }
            set { dbVersion = value; }
        }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Database;

        public override DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.DatabaseSql;

        public override DataSourceType DataSourceType => DataSourceType.MySql;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Database;

        public override ImageResource DashboardImageLarge => DataSourceImages.MySqlDashboardLarge;

        /// <summary>
        /// Prefixes the base upgrade script with a USE for the configured database and appends a
        /// newline. For Database = inventory, the text starts "USE `inventory`;" followed directly
        /// by the base script.
        /// </summary>
        public override string DBScriptFullUpgrade => string.Format("USE `{0}`;{1}{2}", Database , base.DBScriptFullUpgrade, Environment.NewLine);

        /// <summary>
        /// Creation script for the older tbl_* layout. It seeds tbl_version with DatabaseVersion
        /// '3'. The foreign keys point at tbl_securitygroup, which this script does not create, so
        /// that table has to exist before these statements run.
        /// </summary>
        public override string DBScriptInit => @"
-- ---------------------------
-- -- Connection General
-- ---------------------------
CREATE TABLE tbl_connection
(
  ID varchar(38) NOT NULL,
  Name varchar(255) NOT NULL,
  SecurityGroup varchar(38) ,
  PermissionChanged bit default 0,
  ConnectionType varchar(255) NULL,
  ConnectionSubType varchar(255) NULL,
  `Group` varchar(1024) NULL,
  SessionID varchar(255) NULL,
  Color bigint NULL,
  Data mediumblob NULL,
  SerializedData mediumblob NULL,
  SerializationMode int NULL,
  MetaInformation binary(16) NULL,
  MetaExpiration datetime NULL,
  primary key(ID),
  CONSTRAINT FK_tbl_connection_tbl_securitygroup FOREIGN KEY(SecurityGroup) references tbl_securitygroup (ID) on delete set null,
  unique key(ID)
);

CREATE TABLE `tbl_session_connected` (
  `SessionID` varchar(38) NOT NULL,
  `ConnectionID` varchar(38) NOT NULL,
  `Data` mediumblob,
  ComputerNameOrIP varchar(4095) NULL,
  ProcessId varchar(50) DEFAULT NULL,
  Color int(11) DEFAULT NULL,
  Status varchar(50) DEFAULT NULL,
  SessionName varchar(4095) DEFAULT NULL,
  MetaInformation binary(16) DEFAULT NULL,
  PRIMARY KEY (`SessionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE `tbl_group` (
  `Group` varchar(1024) NOT NULL,
  `SecurityGroup` varchar(38) NULL,
  PermissionChanged bit default 0,
  `ConnectionLevel` mediumblob,
  MetaInformation binary(16) NULL,
  MetaExpiration datetime NULL,
  CONSTRAINT FK_tbl_group_tbl_securitygroup FOREIGN KEY(SecurityGroup) references tbl_securitygroup (ID) on delete set null,
  PRIMARY KEY (`Group`)
);

CREATE TABLE tbl_version
(
Name varchar(500),
Value varchar(500)
);

insert into tbl_version(Name, Value) values('DatabaseVersion', '3');

-- ---------------------------
-- -- For IE, compatibility with NET MySql Driver 6.3.7
-- ---------------------------
CREATE TABLE tbl_connection_comp
(
  ID varchar(38) NOT NULL,
  Name varchar(255) NOT NULL,
  SecurityGroup varchar(38) ,
  PermissionChanged bit default 0,
  ConnectionType varchar(255) NULL,
  ConnectionSubType varchar(255) NULL,
  `Group` varchar(1024) NULL,
  SessionID varchar(255) NULL,
  Color BIGINT NULL,
  Data mediumblob NULL,
  primary key(ID),
  unique key(ID),
  CONSTRAINT FK_tbl_connection_comp_tbl_securitygroup FOREIGN KEY(SecurityGroup) references tbl_securitygroup (ID) on delete set null
);

CREATE TABLE `tbl_group_comp` (
  `Group` varchar(1024) NOT NULL,
  `ConnectionLevel` mediumblob NULL,
  `SecurityGroup` varchar(38) NULL,
  PermissionChanged bit default 0,
  CONSTRAINT FK_tbl_group_comp_tbl_securitygroup FOREIGN KEY(SecurityGroup) references tbl_securitygroup (ID) on delete set null,
  PRIMARY KEY (`Group`)
);
";

        /// <summary>
        /// The third format argument picks the identity to show. It is the integrated-security
        /// label when IntegratedSecurity is set, otherwise the prompted ConnectionUserName if one
        /// has been set, otherwise the stored User.
        /// </summary>
        public override string Description
        {
            get
            {
                string connection;
                if(IntegratedSecurity)
                {
                    connection = LabelSource.lblIntegratedSecurity;
                }
                else if (! string.IsNullOrEmpty(this.ConnectionUserName))
                {
                    connection = this.ConnectionUserName;
                }
                else
                {
                    connection = User;
                }
               
                return string.Format(Messages.MySQLConnectionDataSourceDescriptionFormat, base.Description, Database, connection);
            }
        }

        public string Host { get; set; }

        [DefaultValue(false)]
        public bool IntegratedSecurity { get; set; }

        public override bool IsAdvancedDataSource => true;

        public override bool IsOriginalRepositoryIDSupported => true;

        public override int MaxUpgradeRetry => 1;

        /// <summary>
        /// Side-effect-free counterpart of ConnectionString. It uses only the stored User and
        /// decrypted Password, never prompts, and adds no Allow Zero Datetime. Under integrated
        /// security the credentials are nulled out and a User Id for the current account is
        /// appended as raw text, as in ConnectionString.
        /// </summary>
        public string MySqlConnectionString
        {
            get
            {
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
                builder.Server = Host;
                builder.UserID = User;
                builder.Password = Password;
                builder.Database = Database;
                builder.ConnectionTimeout = (uint)Timeout;

                if (IntegratedSecurity)
                {
                    builder.Password = null;
                    builder.UserID = null;
                }

                if (Port != 3306 && Port != 0)
                {
                    builder.Port = Convert.ToUInt32(Port);
                }

                builder.AllowUserVariables = true;

                string connection = builder.ToString();


                if (IntegratedSecurity)
                {
                    var id = UserNameForIntegratedSecurity(CurrentUser2.UserName2);
                    connection = string.Format("{0};User Id={1} ;Persist Security Info=True", connection, id);
                }

                connection = NormalizeTagList(connection);

                return connection;
            }
        }

        [XmlIgnore]
        public string Password
        {
            // Decrypts on every read, so each access costs a cipher call. An empty or null
            // SafePassword reads as an empty string without touching the cipher.
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                    return string.Empty;

				return StringCipher.Decrypt(SafePassword, CreateCryptoKeyForCurrentMachine());
            }

            // Null or empty clears SafePassword instead of encrypting. Any other value is stored
            // only as cipher text. Because the getter uses the same key, setting "abc" and reading
            // it back gives "abc".
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

				SafePassword = StringCipher.Encrypt(value, CreateCryptoKeyForCurrentMachine());
            }
        }

		/// <summary>
		/// Key passed to both Encrypt and Decrypt. It is a constant, so SafePassword text copied to
		/// another instance or machine, as CopySettingsTo does, decrypts the same way there.
		/// </summary>
		private static string CreateCryptoKeyForCurrentMachine()
		{
			return "MySQL_datasource";
		}

        [DefaultValue(3306)]
        public int Port { get; set; }

        public override ImageResource ImageLarge => DataSourceImages.MySqlLarge;

        public override ImageResource ImageSmall => DataSourceImages.MySqlSmall;

        /// <summary>
        /// The persisted form of Password. Writing it directly bypasses encryption, so it must hold
        /// text produced by StringCipher.Encrypt with the key above.
        /// </summary>
        public string SafePassword { get; set; }

        public override bool SupportDatabaseDiagnostic => true;

        public override bool SupportDataSourceInfoHtml => true;

        public override bool SupportIntelligentCaching => true;

        public override bool SupportPingOnline => true;

        public override bool SupportRoamingSettings => base.SupportRoamingSettings;

        public override bool SupportTimeBasedAccess => base.SupportTimeBasedAccess;

        /// <summary>
        /// Connection timeout in seconds, cast to uint for the driver. ResolveName can raise it to
        /// at least 15 for connections it rewrites.
        /// </summary>
        public int Timeout { get; set; }

        public override string TypeName => "MySql";

        public string User { get; set; }

        /// <summary>
        /// Passed to the credential prompt as whether the user name field can be changed; Unlock
        /// always passes false.
        /// </summary>
        public bool UserNameEditable { get; set; }

        /// <summary>
        /// These SQL* members give the base class's shared SQL its MySQL spellings. They produce
        /// UTC_TIMESTAMP for the UTC date, IFNULL, UUID() for new ids, no DECLARE prefix for
        /// variables, and CONCAT(a,b) built from the prefix and separator.
        /// </summary>
        internal override string SQLGetUtcDate => "UTC_TIMESTAMP";

        internal override string SQLIsNullSyntax => "IFNULL";

        internal override string SQLNewGuid => "UUID()";

        internal override string SQLVariableDeclare => string.Empty;

        /// <summary>
        /// Backslash is an escape character in MySQL string literals, so a literal backslash is
        /// written doubled; the LIKE escape clause below names that doubled backslash as the escape
        /// character.
        /// </summary>
        protected override string SQLBackslash => @"\\";

        protected override string SQLConcatPrefix => "CONCAT(";

        protected override string SQLConcatSeparator => ",";

        protected override string SQLLikeEscape => @" ESCAPE '\\'";

        /// <summary>
        /// Returns a Variable_name/Value row rather than a single scalar.
        /// </summary>
        protected override string SQLServerCurrentVersion => "SHOW VARIABLES LIKE 'version'";

        protected override bool SupportAttachmentCount => true;

        protected override bool SupportHandbookCount => true;

        protected override bool SupportTodoOpenCount => true;

        /// <summary>
        /// Statement delimiter for upgrade scripts. ExecuteNonQuery hands it to MySqlScript as the
        /// delimiter, and OverwriteDefaultVersion substitutes it for {0}, so steps split on "//"
        /// and a ';' alone does not end a step.
        /// </summary>
        protected override string UpgradeScriptSeparator => "//";

        /// <summary>
        /// Returns the driver's "Tables" schema collection, one row per table visible to the
        /// connection. The result of IsConnectionOpen is not checked, and the connection is
        /// disposed when the using block ends.
        /// </summary>
        public static DataTable ReadTable(string connectionString)
        {
            using (MySqlConnection connection = MySqlSchemaExporter.OpenConnection(connectionString, 3))
            {
                MySqlSchemaExporter.IsConnectionOpen(connection);
                return connection.GetSchema("Tables");
            }
        }

        #region overrides

        /// <summary>
        /// Removes every parenthesis and keeps the last 16 characters. For example,
        /// "CORP\(build-service-account)" becomes "CORP\build-service-account" (26 characters) and
        /// then "-service-account". Null or empty input comes back unchanged. OnScriptExecuted also
        /// runs table names that contain '(' through it.
        /// </summary>
        public static string UserNameForIntegratedSecurity(string user)
        {
            if (string.IsNullOrEmpty(user))
                return user;

            string res = user.Replace("(", string.Empty).Replace(")", string.Empty);
            if (res.Length > 16)
            {
                res = res.Substring(res.Length - 16, 16);
            }
            return res;
        }

        /// <summary>
        /// Despite the name, no version is returned. An empty string means the connection opened,
        /// Messages.ConnectionFailed means it did not, and any thrown exception becomes its message
        /// text. Callers must treat an empty result as success.
        /// </summary>
        public static string ReadVersion(string connectionString)
        {
            try
            {
                using (MySqlConnection connection = MySqlSchemaExporter.OpenConnection(connectionString, 3))
                {
                    if (!MySqlSchemaExporter.IsConnectionOpen(connection))
                    {
                        return Messages.ConnectionFailed;
                    }
                    return string.Empty;
                }
            }
            catch (Exception exception)
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// The base settings are copied first; the MySQL fields are copied only when the target is
        /// this type. The transient prompted credentials are copied too, so the copy can connect
        /// without prompting again.
        /// </summary>
        public override void CopySettingsTo(DataSourceBase dataSource)
        {
            base.CopySettingsTo(dataSource);

            MySQLConnectionDataSource mysql = dataSource as MySQLConnectionDataSource;
            if (mysql == null)
                return;

            mysql.Database = Database;
            mysql.IntegratedSecurity = IntegratedSecurity;
            mysql.SafePassword = SafePassword;
            mysql.Host = Host;
            mysql.User = User;
            mysql.AlwaysAskForPassword = AlwaysAskForPassword;
            mysql.ConnectionPassword = ConnectionPassword;
            mysql.ConnectionUserName = ConnectionUserName;
            mysql.Timeout = Timeout;
            mysql.CommandTimeout = CommandTimeout;
            mysql.UserNameEditable = UserNameEditable;
            mysql.DataSource = DataSource;
            mysql.Port = Port;
        }

        /// <summary>
        /// Reads the plain text of ConnectionPassword, so it depends on credentials already having
        /// been gathered, typically by building ConnectionString. The offline user name falls back
        /// to Security.UserName when none was prompted. It returns true in every path that does not
        /// throw.
        /// </summary>
        public override bool CreateOfflineCredentialProvider()
        {
            CurrentUser2.OfflineHash = StringCipher.GetSecureKey(ConnectionPassword.FromSecureString());
            CurrentUser2.OfflineUserName = this.ConnectionUserName;

            if (string.IsNullOrEmpty(CurrentUser2.OfflineUserName))
            {
                if (Security != null)
                {
                    CurrentUser2.OfflineUserName = Security.UserName;
                }
            }

            return true;
        }

        /// <summary>
        /// Setting Password to empty also empties SafePassword through the setter.
        /// ConnectionUserName and ConnectionPassword are not touched here.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();

            Password = string.Empty;
            User = string.Empty;
        }

        /// <summary>
        /// Big-endian decoding: the array is reversed and then read by BitConverter, little-endian
        /// on common platforms. For example, 00 00 00 00 00 00 01 02 reverses to 02 01 00 00 00 00
        /// 00 00, which reads as 258. Only the first 8 reversed bytes, that is the last 8 of the
        /// input, are used, and fewer than 8 throws.
        /// </summary>
        public override object ConvertBytesToObject(byte[] b)
        {
            return BitConverter.ToUInt64(b.Reverse().ToArray(), 0);
        }

        /// <summary>
        /// Inverse of ConvertBytesToObject for UInt64 only: 258 becomes 02 01 00 .. 00 and is
        /// reversed to 00 .. 00 01 02. Every other type goes to the base conversion.
        /// </summary>
        public override byte[] ConvertObjectToBytes(object v)
        {
            if (v is UInt64)
            {
                return BitConverter.GetBytes((UInt64)v).Reverse().ToArray();
            }
            return base.ConvertObjectToBytes(v);
        }

        /// <summary>
        /// Connections come from the schema exporter's opener rather than a bare new
        /// MySqlConnection, so every path here (readers, version reads, credential tests) opens the
        /// same way.
        /// </summary>
        public override IDbConnection CreateConnection(string connectionString)
        {
            return MySqlSchemaExporter.OpenConnection(connectionString, 3);
        }

        /// <summary>
        /// The stored password is wiped and AlwaysAskForPassword forced on, so the next
        /// ConnectionString build must get credentials from the offline cache or a prompt.
        /// </summary>
        public override void DisableInstanceSecurity()
        {
            base.DisableInstanceSecurity();
            this.SafePassword = string.Empty;
            base.AlwaysAskForPassword = true;
        }

        /// <summary>
        /// The profiler scope covers command creation and execution. On success the command goes to
        /// CommandBoundDataReader together with its reader and is not disposed here. Any failure
        /// before that disposes the command and rethrows. Parameters are added even when the array
        /// is null, as RefreshIndexNames passes, unlike ExecuteReader2, which checks first.
        /// </summary>
        public override IDataReader ExecuteReader3(string sql, IDbConnection connection, IDbDataParameter[] parameters)
        {
            using (var perf = Profiler.Begin(SqlDataSource2.BuildCommandText(sql), true, ProfilerLevel.Database))
            {
                var trace = CreateDbCommand(sql, connection);

                try
                {
                    SqlDataSource2.AddParameters(trace, parameters);
                    ReplaceParameters(trace);
                    return new CommandBoundDataReader(trace, trace.ExecuteReader());
                }
                catch
                {
                    if (trace != null)
                        trace.Dispose();
                    throw;
                }
            }
        }

        public override IDataReader ExecuteReader2(string sql, IDbTransaction transaction, IDbDataParameter[] parameters = null)
        {
            using (var perf = Profiler.Begin(SqlDataSource2.BuildCommandText(sql), true, ProfilerLevel.Database))
            {
                // The transaction must not be null: its Connection is read before the try block,
                // so a null would throw before any cleanup code.
                IDbCommand command = CreateDbCommand(sql, transaction.Connection);

                try
                {
                    command.Transaction = transaction;

                    if (!ArrayUtils.IsNullOrEmpty(parameters))
                    {
                        SqlDataSource2.AddParameters(command, parameters);
                    }

                    // Parameter renaming runs after the parameters are attached, so
                    // ReplaceParameters sees the final command text and parameter set.
                    ReplaceParameters(command);
                    return new CommandBoundDataReader(command, command.ExecuteReader());
                }
                catch
                {
                    if (command != null)
                        command.Dispose();
                    throw;
                }
            }
        }

        /// <summary>
        /// MySqlScript splits the script on "//" and runs each piece. The result is the number of
        /// statements executed, not rows affected. The connection must be a MySqlConnection or the
        /// cast throws.
        /// </summary>
        public override int ExecuteNonQuery(string script, IDbConnection connection)
        {
            int result = new MySqlScript { Query = script, Delimiter = UpgradeScriptSeparator, Connection = (MySqlConnection)connection }.Execute();
            return result;
        }

        /// <summary>
        /// Only the transaction's connection is passed on; the script runs through the connection
        /// overload above.
        /// </summary>
        public override int ExecuteNonQuery(string script, IDbTransaction transaction)
        {
            IDbConnection connection = transaction.Connection;
            return ExecuteNonQuery(script, connection);
        }

        public override string ExportDatabase()
        {
            return $"USE `{Database}`";
        }

        /// <summary>
        /// Reads ConnectionString, so building the cache key can prompt for credentials just as
        /// connecting does.
        /// </summary>
        public override string GetCacheKeyPrefix()
        {
            return MySqlSchemaExporter.ExportSchemaXml(ConnectionString);
        }

        /// <summary>
        /// After the base invalidates the cache, the data source is locked when AllowLock permits
        /// it, so Unlock has to re-verify a password before further use.
        /// </summary>
        public override void InvalidateOfflineCache()
        {
            base.InvalidateOfflineCache();

            if (AllowLock)
            {
                this.IsLocked = true;
            }
        }

        /// <summary>
        /// Leaves early when the base already marked the cache dirty. Otherwise it assumes dirty
        /// and clears that only when every compared MySQL setting is equal; the first difference
        /// returns with the flag still true. For example, a changed Host returns at its check and
        /// the cache stays dirty. A non-MySQL argument leaves the flag as the base set it.
        /// </summary>
        public override void RefreshOfflineCacheDirty(DataSourceBase dataSource)
        {
            base.RefreshOfflineCacheDirty(dataSource);

            if (this.IsOfflineCacheDirty)
                return;

            var mysql = dataSource as MySQLConnectionDataSource;
            if (mysql == null)
                return;

            IsOfflineCacheDirty = true;

            if (DataSourceBase.HasValueChanged(mysql.Database, Database))
                return;

            if (DataSourceBase.HasValueChanged(mysql.SafePassword, SafePassword))
                return;

            if (DataSourceBase.HasValueChanged(mysql.Host, Host))
                return;

            if (DataSourceBase.HasValueChanged(mysql.User, User))
                return;

            if (DataSourceBase.HasValueChanged(mysql.ConnectionPassword, ConnectionPassword))
                return;

            if (DataSourceBase.HasValueChanged(mysql.ConnectionUserName, ConnectionUserName))
                return;

            if (mysql.UserNameEditable != UserNameEditable)
                return;

            if (mysql.IntegratedSecurity != IntegratedSecurity)
                return;

            IsOfflineCacheDirty = false;
        }

        /// <summary>Does the ping.</summary>
        /// <returns>true if the ping was successfull otherwise false.</returns>
        public override bool Ping()
        {
            try
            {
                if (string.IsNullOrEmpty(Host))
                    return false;

                if (this.PingOnlineMethod == PingOnlineMethod.Bypass || Host.ToLower().Contains("localhost"))
                {
                    return true;
                }

                return ConnectionChecker.PingByMethod(new PingConnection(Host, Port));
            }
            catch (Exception ex)
            {
                // The result of IsRetryable is not used; any exception simply reports offline.
                Logger.IsRetryable(ex);
                return false;
            }
        }

        #endregion overrides

        #region Security

        /// <summary>
        /// User and password fields are usable only without integrated security.
        /// </summary>
        public bool EnableUserPasswordForIntegratedSecurityAD()
        {
            return (!IntegratedSecurity);
        }

        /// <summary>
        /// Checks only that a stored user name exists under password authentication; the password
        /// itself is not examined.
        /// </summary>
        public bool HasUserAndPassword()
        {
            return ((!IntegratedSecurity) && (!string.IsNullOrEmpty(User)));
        }

        public bool UserNameEditableForIntegratedSecurityAD()
        {
            return (UserNameEditable && (!IntegratedSecurity));
        }

        #endregion Security

        #region GetSchema

        /// <summary>
        /// Placeholders are reordered: {0} is the table, {1} the column, {2} the filter. The column
        /// is an int and is written as a number, so ("hosts", 2, "ID = 1") gives "SELECT 2 FROM
        /// `hosts` WHERE ID = 1".
        /// </summary>
        public override string FormatMessage(string table, int column, string filter)
        {
            return string.Format("SELECT {1} FROM `{0}` WHERE {2}", table, column, filter);
        }

        #endregion

        internal override void SaveConnections(IEnumerable<Connection> connections, IDbTransaction t)
        {
            // Without a transaction nothing is written.
            if (t == null)
                return;

            // Clears SecurityGroup on every sv_connection row whose group ID has a matching row in
            // sv_security, within the given transaction.
            var result = ExecuteCommand("UPDATE `sv_connection` SET SecurityGroup = NULL WHERE EXISTS(SELECT ID FROM `sv_security` WHERE `sv_security`.`ID` = `sv_connection`.`SecurityGroup`);", t);
        }


		/// <summary>
		/// Rewrites a connection string for special-purpose connections. An empty string is
		/// returned as-is. A database name replaces the stored one and turns pooling off. A timeout
		/// sets both the connect and default command timeouts to at least 15 seconds and also turns
		/// pooling off, for example 5 becomes 15 while 30 stays 30.
		/// </summary>
		internal override string ResolveName(string connectionString, string databaseName = null, int? connectionTimeout = null)
		{
			if (string.IsNullOrEmpty(connectionString))
				return connectionString;

			MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);

			if (!string.IsNullOrEmpty(databaseName))
			{
				builder.Database = databaseName;
				builder.Pooling = false;
			}

			if (connectionTimeout.HasValue)
			{
				builder.ConnectionTimeout = Convert.ToUInt32(Math.Max(connectionTimeout.Value, 15));
				builder.DefaultCommandTimeout = builder.ConnectionTimeout;
				builder.Pooling = false;
			}

            return builder.ToString();
		}

        /// <summary>
        /// The result of IsConnectionOpen is dropped. Callers such as TestConnectionUser count a
        /// call that does not throw as success.
        /// </summary>
        internal override void OpenConnection(IDbConnection connection)
        {
            bool opened = MySqlSchemaExporter.IsConnectionOpen(connection);
        }

        /// <summary>
        /// Row-limit clause appended to queries; counts below 1 are raised to 1, so 0 yields "
        /// LIMIT 1 ".
        /// </summary>
        internal override string GetDefaultScript(int count = 1)
        {
            if (count < 1)
                count = 1;

            return string.Format(@" LIMIT {0} ", count);
        }

        /// <summary>
        /// Typed parameter with no value, for callers that fill the value later.
        /// </summary>
        protected internal IDbDataParameter CreateSqlParameter(string parameterName, MySqlDbType type)
		{
			return new MySqlParameter(parameterName, type);
		}

        protected internal IDbDataParameter CreateSqlParameter(string parameterName, MySqlDbType type, int size)
        {
            return new MySqlParameter(parameterName, type, size);
        }

        protected override void OnScriptExecuting(DatabaseUpgradeStep paramToken)
        {
            // Only the GROUPNAME step is acted on here. When Security reports that the user name
            // already exists, nothing runs. Otherwise connections whose security group row is
            // named after Security.UserName lose that group (SecurityGroup set to NULL). The
            // parameter is written ?GROUPNAME, the MySQL named form.
            string name = paramToken.Token;
            if (name == "GROUPNAME")
            {
                if (Security.UserNameExists)
                {
                    return;
                }

                var parameters = new IDbDataParameter[]
                {
                    CreateParameter ("GROUPNAME", Security.UserName),
                    CreateParameter ("GROUPNAMECONDITION", Security.UserName),
                    CreateParameter ("GROUPNOTIN", " AND `SecurityGroup` IS NOT NULL ")
                };
                var result = ExecuteCommand(@" UPDATE `sv_connection` SET SecurityGroup = NULL WHERE `SecurityGroup` IS NOT NULL AND EXISTS(SELECT ID FROM `sv_security` WHERE `sv_security`.`ID` = `sv_connection`.`SecurityGroup` AND `sv_security`.`Name` = ?GROUPNAME);", parameters);
                return;
            }
        }

        /// <summary>
        /// dbVersion is reset before the base runs, so anything the base does with DatabaseVersion
        /// reads the upgraded value from the server.
        /// </summary>
        protected override void OnUpgradeFinished(bool forceVersionUpdate)
        {
            dbVersion = -1;
            base.OnUpgradeFinished(forceVersionUpdate);
        }

        protected override void OnScriptExecuted(DatabaseUpgradeStep paramToken)
        {
            var name = paramToken.Token;

            // After the QUERYOPTIMIZER step, a positive scalar from "mysql_server_version_major"
            // turns the index-merge optimizer strategies off. A SET without GLOBAL changes only
            // the session that runs it. A null or non-positive result changes nothing.
            if (name == "QUERYOPTIMIZER")
            {
                long? major = this.ExecuteScalar<long?>("mysql_server_version_major");
                if (major.HasValue)
                {
                    if (major.Value > 0)
                    {
                        ExecuteCommand("SET optimizer_switch = 'index_merge=off, index_merge_union=off, index_merge_sort_union=off, index_merge_intersection=off'");
                    }
                }
                return;
            }

            // SkipExecute keeps the step's own script from running; this loop replaces it. SHOW
            // TABLES lists the tables, then one connection runs ANALYZE TABLE on each. A failure
            // on one table is logged and the loop moves to the next. The connection is disposed in
            // the finally block even when listing or opening fails.
            if (name == "ANALYZE_TABLE")
            {
                paramToken.SkipExecute = true;
                var result = ExecuteDataTable("SHOW TABLES", (IDbDataParameter[])null);
                var connection = OpenConnection(null, false);
                try
                {
                    OpenConnection(connection);
                    foreach (DataRow row in result.Rows)
                    {
                        var table = row[0].ToString();
                        // Table names containing '(' go through UserNameForIntegratedSecurity,
                        // which removes the parentheses and keeps the last 16 characters before
                        // the name is used.
                        if (table.Contains("("))
                        {
                            table = MySQLConnectionDataSource.UserNameForIntegratedSecurity(table);
                        }

                        try
                        {
                            // Backquotes in the database name are doubled for its backquoted
                            // identifier; single quotes in the table name are doubled.
                            string script = string.Format("ANALYZE TABLE `{0}`.`{1}`", Database.Replace("`", "``"), table.Replace("'", "''"));
                            var i = base.ExecuteNonQuery(script, connection, null, -1);
                        }
                        catch (Exception ex)
                        {
                            Logger.HandleError(ex);
                        }
                    }
                }
                finally
                {
                    if (connection != null)
                        connection.Dispose();
                }
                return;
            }

            // Registered on two separate steps in CreateSchema, so the index rebuild can run twice
            // during one full upgrade.
            if (name == "REFRESH_INDEXES")
            {
                RefreshIndexNames();
            }
        }

        protected override AttachmentDataSourceBase CreateAttachmentStore()
        {
            return new MySQLAttachmentStore();
        }

        protected override IDbDataAdapter CreateDataAdapter(IDbCommand command)
        {
            // The given command becomes the select command unchanged, keeping its connection and
            // transaction.
            IDbDataAdapter adapter = new MySqlDataAdapter();
            adapter.SelectCommand = command;
            return adapter;
        }

        protected override HandbookProviderBase CreateHandbookProvider()
        {
            return new ConnectionGroupNode();
        }

        protected override DataSourceInfoSection CreateInfoSection()
        {
            return new MySqlDataSourceNode();
        }

        protected override ConnectionInfo CreateConnectionInfo()
        {
            return new MySqlLogDataSource();
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new MySqlParameter();
        }

        /// <summary>
        /// Names the positional parameters ("?") of the shared SQL, unless the text names them the MySQL way
        /// ("?Name"), then quotes its bracketed names (<c>[Group]</c>, the shared attachment SQL's) the MySQL way.
        /// </summary>
        public override void ReplaceParameters(IDbCommand command)
        {
            // The base renames "?" placeholders only when no "?" is directly followed by a word
            // character anywhere in the text, even inside a literal. "WHERE ID = ?" is renamed;
            // "WHERE ID = ?ID" is left as written.
            if (!System.Text.RegularExpressions.Regex.IsMatch(command.CommandText, @"\?\w"))
            {
                base.ReplaceParameters(command);
            }
            // Runs in both cases and turns every bracketed word into a backquoted identifier,
            // including one inside a string literal. For example, "[Group] = ?" becomes "`Group` =
            // ?".
            command.CommandText = System.Text.RegularExpressions.Regex.Replace(command.CommandText, @"\[(\w+)\]", "`$1`");
        }

        /// <summary>
        /// INSERT of one connection log row; the parameters are named after the columns.
        /// </summary>
        internal static readonly string sInsertConnectionLogMessageText =
            "INSERT INTO ConnectionLog (ID, User_Name, Machine_Name, Message, Message_Type, Connection_Name, Connection_Type_Name, Connection_ID, Start_Date_Time, End_Date_Time, Start_Date_Time_UTC, End_Date_Time_UTC, Group_Name, Comment, Logged_User_Name, Log_Date_Time, Prompt, Host, Close_Prompt, Managed_Credential_Mode, User_Info_ID, Close_mode, Active_Time, Is_Embedded, Reference_ID, Reserved1, Reserved2, Is_Template, VaultID) " +
            "VALUES (?ID, ?User_Name, ?Machine_Name, ?Message, ?Message_Type, ?Connection_Name, ?Connection_Type_Name, ?Connection_ID, ?Start_Date_Time, ?End_Date_Time, ?Start_Date_Time_UTC, ?End_Date_Time_UTC, ?Group_Name, ?Comment, ?Logged_User_Name, ?Log_Date_Time, ?Prompt, ?Host, ?Close_Prompt, ?Managed_Credential_Mode, ?User_Info_ID, ?Close_mode, ?Active_Time, ?Is_Embedded, ?Reference_ID, ?Reserved1, ?Reserved2, ?Is_Template, ?VaultID)";

        /// <summary>
        /// Creates a typed MySQL parameter without value.
        /// </summary>
        public IDbDataParameter CreateParameter(string name, MySqlDbType dbType)
        {
            return new MySqlParameter(name, dbType);
        }

        /// <summary>
        /// Creates a typed MySQL parameter of a given size (-1 or 0: no size) without value.
        /// </summary>
        public IDbDataParameter CreateParameter(string name, MySqlDbType dbType, int size)
        {
            return size > 0 ? new MySqlParameter(name, dbType, size) : new MySqlParameter(name, dbType);
        }

        /// <summary>
        /// Name of the MySQL account standing for a Windows account ("DOMAIN\user"): the characters that would need
        /// escaping in a quoted account name (backslash, quotes, backquote) become '_', so that the same name is
        /// created, granted and dropped whatever quoting the statement uses.
        /// </summary>
        public static string EncodeAsTSql(string value)
        {
            // Null and empty both give an empty string, unlike UserNameForIntegratedSecurity,
            // which returns its input. "CORP\svc`x" becomes "CORP_svc_x", keeping the length.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                builder.Append(c == '\\' || c == '\'' || c == '"' || c == '`' ? '_' : c);
            }
            return builder.ToString();
        }

        protected override RepositoryBase CreateSchemaUpgrader()
        {
            return new MySqlUserDataSource();
        }

        protected override ConnectionStatePolicyBase CreateStatePolicy()
        {
            return new PortableDataSourceNode();
        }

        protected override NodeBase CreateNode()
        {
            return new LinkedPlaceholderNode();
        }

        /// <summary>
        /// Every step script passes through OverwriteDefaultVersion before registration, whether it
        /// is added as normal, disabled or final.
        /// </summary>
        protected override void AddStep(string script, bool enabled = true, string token = null)
        {
            script = OverwriteDefaultVersion(script);
            base.AddStep(script, enabled, token);
        }

        protected override void AddDisabledStep(string script, bool enabled = true, string token = null)
        {
            script = OverwriteDefaultVersion(script);
            base.AddDisabledStep(script, enabled, token);
        }

        protected override void AddFinalStep(string script, bool enabled = true, string token = null)
        {
            script = OverwriteDefaultVersion(script);
            base.AddFinalStep(script, enabled, token);
        }

        protected override void UpdateConnection(Connection connection, IDbTransaction transaction, ConnectionIdResolver resolver, Guid? repositoryId)
        {
            // Changes the caller's connection object before serializing it. An empty serialization
            // result skips the update entirely.
            connection.SerializationMode = SerializationMode.Default;
            string data = resolver.Serialize(this, connection);
            if (string.IsNullOrEmpty(data))
                return;

            // Minimal statement used when the data source is not advanced; only Data is updated.
            // In this class IsAdvancedDataSource returns true, so the extended statement below
            // replaces it.
            string sql = "UPDATE $TABLEPREFIX$connection SET Data = @Data WHERE ID = @ID";
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(CreateParameter("@Data", data));
            bool addId = true;

            if (IsAdvancedDataSource)
            {
                // The $PERMISSIONCHANGED$, $REPOSITORY$ and $TABLEPREFIX$ placeholders are filled
                // in below, and each branch must remove or fill its own placeholder or the marker
                // stays in the SQL.
                sql = "UPDATE $TABLEPREFIX$connection SET Data = @Data, SecurityGroup = @SecurityGroup, Name = @Name, ConnectionType = @ConnectionType, ConnectionSubType = @ConnectionSubType, `Group` = @Group, MetaInformation = @MetaInformation, UpdatedOn = @UpdatedOn, UpdatedBy = @UpdatedBy, UpdatedByUserName = @UpdatedByUserName$PERMISSIONCHANGED$ WHERE ID = @ID$REPOSITORY$";
                object securityGroup = connection.SecurityGroup;
                // A security group that converts to Guid.Empty is written as NULL instead of an
                // empty id.
                if (StringUtils.ToGuid(securityGroup) == Guid.Empty)
                {
                    securityGroup = DBNull.Value;
                }

                parameters.Add(CreateParameter("@SecurityGroup", securityGroup));
                parameters.Add(CreateParameter("@Name", connection.Name));
                parameters.Add(CreateParameter("@ConnectionType", connection.ConnectionType));
                parameters.Add(CreateParameter("@ConnectionSubType", connection.ConnectionSubType));
                parameters.Add(CreateParameter("@Group", connection.Group));
                parameters.Add(CreateParameter("@MetaInformation", ConnectionHelper.GetMetaInformation(connection)));
                parameters.Add(CreateParameter("@UpdatedOn", DateTime.UtcNow));
                parameters.Add(CreateParameter("@UpdatedBy", SqlDataSource2.ToDbValue(CurrentUser2.UserName2)));
                parameters.Add(CreateParameter("@UpdatedByUserName", SqlDataSource2.ToDbValue(CurrentUser2.UserName)));
                AddPasswordParameter(connection, parameters);

                // With permission tracking on and the connection flagged as changed, a new GUID is
                // written to PermissionChangedID; otherwise the placeholder becomes empty.
                if (Security != null && Security.IsPermissionTrackingEnabled && connection.PermissionChanged)
                {
                    sql = sql.Replace("$PERMISSIONCHANGED$", string.Format(", {0} = @{0}", "PermissionChangedID"));
                    parameters.Add(CreateParameter("@PermissionChangedID", ToDbValue(Guid.NewGuid(), null)));
                }
                else
                {
                    sql = sql.Replace("$PERMISSIONCHANGED$", string.Empty);
                }

                // With role support, the row is looked up by RepositoryID and ID inside the same
                // transaction. When none exists, an INSERT IGNORE of a bare row is put in front of
                // the UPDATE, so the UPDATE has a row to change. The WHERE clause is also
                // restricted to the repository.
                if (Security != null && Security.SupportsRoles)
                {
                    List<IDbDataParameter> lookupParameters = new List<IDbDataParameter>();
                    lookupParameters.Add(CreateParameter("@RepositoryID", ToIdValue(connection, repositoryId)));
                    lookupParameters.Add(CreateParameter("@ID", ToDbValue(connection.ID, null)));
                    if (this.ExecuteScalar<object>(string.Format("SELECT ID FROM {0}connection WHERE RepositoryID = @RepositoryID AND ID = @ID", SQLTablePrefix), transaction, lookupParameters.ToArray()) == null)
                    {
                        sql = "INSERT IGNORE INTO $TABLEPREFIX$connection (ID, RepositoryID) VALUES (@ID, @RepositoryID);$SQL$".Replace("$SQL$", sql);
                    }

                    sql = sql.Replace("$REPOSITORY$", string.Format(" AND {0} = @RepositoryID", "RepositoryID"));
                    parameters.Add(CreateParameter("@RepositoryID", ToIdValue(connection, repositoryId)));
                    parameters.Add(CreateParameter("@ID", ToDbValue(connection.ID, null)));
                    // @ID has just been added in this branch; clearing addId keeps it from being
                    // added a second time below.
                    addId = false;
                    parameters.Add(CreateParameter("@AuditMode", AuditConstants.Update));
                }
                else
                {
                    sql = sql.Replace("$REPOSITORY$", string.Empty);
                }
            }

            if (addId)
            {
                parameters.Add(CreateParameter("@ID", ToDbValue(connection.ID, null)));
            }

            // The table prefix is substituted last so that every template, including a prepended
            // INSERT, receives it.
            sql = sql.Replace("$TABLEPREFIX$", SQLTablePrefix);
            int result = ExecuteCommand(sql, transaction, parameters.ToArray(), -1);
        }

        /// <summary>
        /// Removes rows whose DATA_TYPE is one of six exact lowercase blob or text names; other
        /// names, and other letter cases, are kept. The loop runs backwards because Delete removes
        /// newly added rows from the collection and would shift later indexes. DATA_TYPE must hold
        /// a string, since a DBNull fails the cast.
        /// </summary>
        private static void FixDataTableColumnType(DataTable table)
        {
            if (table == null)
                return;

            if (!table.Columns.Contains("DATA_TYPE"))
                return;

            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                DataRow row = table.Rows[i];
                var type = (string)row["DATA_TYPE"];

                switch (type)
                {
                    case "mediumblob":
                    case "longblob":
                    case "blob":
                    case "text":
                    case "mediumtext":
                    case "longtext":
                        row.Delete();
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the string used only to test typed credentials. Only non-empty values are set,
        /// and no user variables or zero-date options are added, since the connection only has to
        /// log in. Port is written whenever it differs from 3306.
        /// </summary>
        private string OverwriteConnectionStringValue(string username, string password)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();

            if (!string.IsNullOrEmpty(Database))
            {
                builder.Database = Database;
            }

            if (!string.IsNullOrEmpty(Host))
            {
                builder.Server = Host;
            }

            if (!string.IsNullOrEmpty(username))
            {
                builder.UserID = username;
            }

            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }

            if (Port != 3306)
            {
                builder.Port = (uint)Port;
            }

            builder.ConnectionTimeout = (uint)Timeout;

            return NormalizeTagList(builder.ConnectionString);
        }

        private string OverwriteDefaultVersion(string v)
        {
            if (string.IsNullOrEmpty(v))
                return v;

            // The two replacements make every line ending CRLF: existing CRLF first shrinks to LF,
            // then each LF expands back, so lone LFs are converted too.
            v = v.Replace("\r\n", "\n").Replace("\n", "\r\n");
            // Scripts containing {0}, CREATE DATABASE or CREATE TABLE (in any case) are used as
            // format strings, each {0} becoming the "//" separator. Any other brace pair in such a
            // script is also read as a format item and can make string.Format throw.
            if (v.Contains("{0}") || v.ToUpper().Contains("CREATE DATABASE ") || v.ToUpper().Contains("CREATE TABLE "))
            {
                v = string.Format(v, this.UpgradeScriptSeparator);
            }
            else
            {
                if (!v.TrimEnd().EndsWith(";"))
                {
                    v += ";";
                }
                v = string.Format(@"CREATE DATABASE IF NOT EXISTS `{2}` /*!40100 DEFAULT CHARACTER SET utf8 */ {0} USE `{2}` {0} {1}", this.UpgradeScriptSeparator, v, ConnectionDatabaseUpgrader.RDSDatabaseToken);
            }

            return v;
        }

        /// <summary>
        /// Read Database version
        /// </summary>
        /// <returns></returns>
        private int ReadDatabaseVersion()
        {
            try
            {
                // A fresh connection is used; a null one yields -1. The version row is read from
                // DatabaseInfo, row ID 1.
                using (var connection = OpenConnection(null, false))
                {
                    if (connection == null)
                        return -1;

                    OpenConnection(connection);

                    return base.ExecuteScalar("SELECT Version FROM DatabaseInfo WHERE ID = 1", connection, null);
                }
            }
            catch (MySqlException ex)
            {
                // An "unknown database" message or error number 1146 gives version 0. Any other
                // MySqlException gives -1, which DatabaseVersion does not keep as a known value.
                // Exceptions of other types leave the method.
                if (ex.Message.ToLower().Contains("unknown database") || ex.Number == 1146)
                {
                    return 0;
                }
                return -1;
            }
        }

        private void RefreshIndexNames()
        {
            try
            {
                // Each query generates one DROP statement per row, for every foreign key and then
                // every non-primary index in the current database. DISTINCT is needed because
                // STATISTICS has one row per indexed column. Foreign keys come first so they are
                // dropped before the indexes MySQL keeps for them.
                string[] queries = new string[]
                {
                    "SELECT CONCAT('ALTER TABLE `', TABLE_NAME, '` DROP FOREIGN KEY `', CONSTRAINT_NAME, '`') FROM information_schema.TABLE_CONSTRAINTS WHERE CONSTRAINT_SCHEMA = DATABASE() AND CONSTRAINT_TYPE = 'FOREIGN KEY'",
                    "SELECT DISTINCT CONCAT('ALTER TABLE `', TABLE_NAME, '` DROP INDEX `', INDEX_NAME, '`') FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND INDEX_NAME <> 'PRIMARY'"
                };

                // The index set recreated on every run, 13 entries. The `Group`(255) entry indexes
                // only the first 255 characters of that column.
                List<IndexDefinition> indexes = new List<IndexDefinition>
                {
                    new IndexDefinition { Table = "tbl_attachment", Name = "tbl_attachment_connectionid_idx", CreateSQL = "CREATE INDEX `tbl_attachment_connectionid_idx` ON `tbl_attachment` (ConnectionID)" },
                    new IndexDefinition { Table = "tbl_connection_log", Name = "tbl_connection_log_connectionid_idx", CreateSQL = "CREATE INDEX `tbl_connection_log_connectionid_idx` ON `tbl_connection_log` (ConnectionID)" },
                    new IndexDefinition { Table = "tbl_connection_log", Name = "tbl_connection_log_date_idx", CreateSQL = "CREATE INDEX `tbl_connection_log_date_idx` ON `tbl_connection_log` (StartDateTime)" },
                    new IndexDefinition { Table = "tbl_connection", Name = "tbl_connection_group_idx", CreateSQL = "CREATE INDEX `tbl_connection_group_idx` ON `tbl_connection` (`Group`(255))" },
                    new IndexDefinition { Table = "tbl_connection", Name = "tbl_connection_securitygroup_idx", CreateSQL = "CREATE INDEX `tbl_connection_securitygroup_idx` ON `tbl_connection` (SecurityGroup)" },
                    new IndexDefinition { Table = "tbl_group", Name = "tbl_group_securitygroup_idx", CreateSQL = "CREATE INDEX `tbl_group_securitygroup_idx` ON `tbl_group` (SecurityGroup)" },
                    new IndexDefinition { Table = "tbl_handbook", Name = "tbl_handbook_connectionid_idx", CreateSQL = "CREATE INDEX `tbl_handbook_connectionid_idx` ON `tbl_handbook` (ConnectionID)" },
                    new IndexDefinition { Table = "tbl_todo", Name = "tbl_todo_connectionid_idx", CreateSQL = "CREATE INDEX `tbl_todo_connectionid_idx` ON `tbl_todo` (ConnectionID)" },
                    new IndexDefinition { Table = "tbl_log", Name = "tbl_log_connectionid_idx", CreateSQL = "CREATE INDEX `tbl_log_connectionid_idx` ON `tbl_log` (ConnectionID)" },
                    new IndexDefinition { Table = "tbl_log", Name = "tbl_log_date_idx", CreateSQL = "CREATE INDEX `tbl_log_date_idx` ON `tbl_log` (LogDate)" },
                    new IndexDefinition { Table = "tbl_log", Name = "tbl_log_username_idx", CreateSQL = "CREATE INDEX `tbl_log_username_idx` ON `tbl_log` (UserName)" },
                    new IndexDefinition { Table = "tbl_session_connected", Name = "tbl_session_connected_connectionid_idx", CreateSQL = "CREATE INDEX `tbl_session_connected_connectionid_idx` ON `tbl_session_connected` (ConnectionID)" },
                    new IndexDefinition { Table = "tbl_session_connected", Name = "tbl_session_connected_status_idx", CreateSQL = "CREATE INDEX `tbl_session_connected_status_idx` ON `tbl_session_connected` (Status)" }
                };

                List<string> scripts = new List<string>();
                IDbConnection connection = OpenConnection(null, false);
                try
                {
                    OpenConnection(connection);
                    foreach (string query in queries)
                    {
                        IDataReader reader = ExecuteReader3(query, connection, null);
                        while (reader.Read())
                        {
                            string script = DataReaderUtils.ReadString(reader, 0);
                            if (!string.IsNullOrEmpty(script))
                            {
                                scripts.Add(script);
                            }
                        }
                        reader.Close();
                    }

                    // When anything was generated, each definition's two named drops go to the
                    // front. InsertRange(0) in list order leaves the last definition's pair first.
                    // A database with no indexes skips them.
                    if (!ArrayUtils.IsNullOrEmpty(scripts))
                    {
                        indexes.ForEach(index => scripts.InsertRange(0, index.Scripts));
                    }

                    // A USE is placed in front of everything, and all 13 CREATE INDEX statements
                    // go at the end. Order is: USE, named drops, generated foreign-key drops,
                    // generated index drops, creates.
                    scripts.Insert(0, string.Format("USE `{0}`", connection.Database.Replace("`", "``")));
                    indexes.ForEach(index => scripts.Add(index.CreateSQL));

                    foreach (string script in scripts)
                    {
                        try
                        {
                            int result = base.ExecuteNonQuery(script, connection, null, -1);
                        }
                        catch (Exception ex)
                        {
                            // A drop of a key that isn't there reports "check that column/key
                            // exists"; those are skipped quietly because each name is tried both
                            // as an index and as a foreign key. Other failures are logged, and
                            // execution continues with the next script.
                            if (ex.Message.Contains("check that column/key exists"))
                            {
                                continue;
                            }
                            Logger.HandleError(ex);
                        }
                    }
                }
                finally
                {
                    if (connection != null)
                        connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including opening the connection, is logged and swallowed, so the
                // step that triggered the rebuild does not fail because of it.
                Logger.HandleError(ex);
            }
        }

        #region User Connection

        /// <summary>
        /// Success means that opening through OpenConnection did not throw. The connection is
        /// disposed either way. Failures are logged, handed out through the exception parameter and
        /// reported as false; that includes failures inside CreateConnection.
        /// </summary>
        private bool TestConnectionUser(string usernamePassed, string passwordPassed, out Exception exception)
        {
            exception = null;

            try
            {
                var connection = this.CreateConnection(OverwriteConnectionStringValue(usernamePassed, passwordPassed));

                try
                {
                    OpenConnection(connection);
                    return (true);
                }
                finally
                {
                    if (connection != null)
                        connection.Dispose();
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                Logger.HandleError(ex);
                return (false);
            }
        }

        #endregion User Connection

        protected override void CreateSchema()
        {
            // Every table uses IF NOT EXISTS and the seed INSERT uses WHERE NOT EXISTS, so
            // rerunning the step changes nothing: only the first run writes DatabaseInfo row 1
            // with version 0, which ReadDatabaseVersion later reads. Because the script contains
            // CREATE TABLE, each {0} becomes the "//" delimiter. sv_connection is recreated as a
            // view over Connection.
            AddStep(@"CREATE TABLE IF NOT EXISTS DatabaseInfo (ID int NOT NULL PRIMARY KEY, Version int NOT NULL DEFAULT 0, CreationDate datetime NULL, UpgradeDate datetime NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
INSERT INTO DatabaseInfo (ID, Version, CreationDate) SELECT 1, 0, UTC_TIMESTAMP() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM DatabaseInfo);
{0}
CREATE TABLE IF NOT EXISTS Connection (ID varchar(38) NOT NULL PRIMARY KEY, RepositoryID varchar(38) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000', Data longtext NULL, SecurityGroup varchar(38) NULL, Name varchar(255) NULL, ConnectionType int NULL, ConnectionSubType varchar(255) NULL, `Group` varchar(1024) NULL, Owner varchar(255) NULL, CreatedByUser varchar(255) NULL, CreationDate datetime NULL, ModifiedByUser varchar(255) NULL, ModificationDate datetime NULL, MetaInformation varchar(4000) NULL, UpdatedOn datetime NULL, UpdatedBy varchar(255) NULL, UpdatedByUserName varchar(255) NULL, PermissionChangedID varchar(38) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS ConnectionLog (ID varchar(38) NOT NULL PRIMARY KEY, ResultID varchar(38) NULL, User_Name varchar(256) NULL, Machine_Name varchar(256) NULL, Message longtext NULL, Message_Type int NULL, Connection_Name varchar(512) NULL, Connection_Type_Name varchar(512) NULL, Connection_ID varchar(38) NULL, Start_Date_Time datetime NULL, End_Date_Time datetime NULL, Start_Date_Time_UTC datetime NULL, End_Date_Time_UTC datetime NULL, Group_Name varchar(1024) NULL, Comment longtext NULL, Logged_User_Name varchar(256) NULL, Log_Date_Time datetime NULL, Log_Date_Time_UTC datetime NULL, Prompt longtext NULL, Host varchar(1024) NULL, Close_Prompt longtext NULL, Managed_Credential_Mode int NULL, User_Info_ID varchar(38) NULL, Close_Mode int NULL, Active_Time int NULL, Is_Embedded bit NULL, Reference_ID varchar(38) NULL, Reserved1 varchar(100) NULL, Reserved2 varchar(100) NULL, Is_Template bit NULL, VaultID varchar(38) NULL, Status int NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS LogMessage (ResultID varchar(38) NOT NULL PRIMARY KEY, Category varchar(255) NULL, MessageType int NULL, UserName varchar(256) NULL, Text longtext NULL, Details longtext NULL, Details2 longtext NULL, GroupName varchar(1024) NULL, MessageText longtext NULL, VaultID varchar(38) NULL, ConnectionID varchar(38) NULL, LogDateTime datetime NULL, LogDateTimeUTC datetime NULL, Reserved1 varchar(255) NULL, Reserved2 varchar(255) NULL, Reserved3 varchar(255) NULL, Reserved4 varchar(255) NULL, Reserved5 varchar(255) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS UserInfo (ID varchar(38) NOT NULL PRIMARY KEY, Name varchar(255) NULL, FullName varchar(255) NULL, Email varchar(255) NULL, IsAdministrator bit NOT NULL DEFAULT 0, IsTemplate bit NOT NULL DEFAULT 0, Data longtext NULL, MustChangePassword bit NOT NULL DEFAULT 0, CreationDate datetime NULL, CreatedBy varchar(255) NULL, CreatedByUserInfoID varchar(38) NULL, ModifiedDate datetime NULL, ModifiedBy varchar(255) NULL, ModifiedByUserInfoID varchar(38) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS sv_security (ID varchar(38) NOT NULL PRIMARY KEY, Name varchar(255) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE OR REPLACE VIEW sv_connection AS SELECT * FROM Connection;
{0}
CREATE TABLE IF NOT EXISTS Todo (ID varchar(38) NOT NULL PRIMARY KEY, ConnectionID varchar(38) NULL, Data longtext NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS PrivateAttachment (ID varchar(38) NOT NULL PRIMARY KEY, ConnectionID varchar(38) NULL, Filename varchar(1024) NULL, Description longtext NULL, AttachmentData longblob NULL, Data longtext NULL, AttachmentType varchar(255) NULL, Size bigint NULL, AttachmentFlags int NULL, IsPrivate bit NOT NULL DEFAULT 0, CreationDateTime datetime NULL, UserID varchar(38) NULL, fCreationDateTime datetime NULL, fUpdateDateTime datetime NULL, fLastUpdateDateTime datetime NULL, LastUpdateDateTime datetime NULL, fUserID varchar(255) NULL, GroupName varchar(1024) NULL, SecurityGroup varchar(38) NULL, HistoryID varchar(38) NULL, PrivateSubType varchar(255) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS druidatsessionshandbookpage (ID varchar(38) NOT NULL PRIMARY KEY, ConnectionID varchar(38) NULL, Name varchar(255) NULL, Data longtext NULL, SortPriority int NULL, `Default` bit NULL, CreationDate datetime NULL, CreationUsername varchar(255) NULL, CreationLoggedUsername varchar(255) NULL, ModifiedDate datetime NULL, ModifiedUsername varchar(255) NULL, ModifiedLoggedUsername varchar(255) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS druidatsessionshandbookpagehistory (ID varchar(38) NOT NULL PRIMARY KEY, ConnectionID varchar(38) NULL, Name varchar(255) NULL, Data longtext NULL, SortPriority int NULL, `Default` bit NULL, CreationDate datetime NULL, CreationUsername varchar(255) NULL, CreationLoggedUsername varchar(255) NULL, ModifiedDate datetime NULL, ModifiedUsername varchar(255) NULL, ModifiedLoggedUsername varchar(255) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS UserAccount (ID varchar(38) NOT NULL PRIMARY KEY, FullName varchar(255) NULL, Email varchar(255) NULL, IsTemplate bit NULL DEFAULT 0, MetaData longtext NULL, MustChangePassword bit NULL DEFAULT 0, DataModification datetime NULL, DataModifier varchar(255) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS UserSecurity (ID varchar(38) NOT NULL PRIMARY KEY, Name varchar(255) NOT NULL, UserType int NULL, IsAdmin bit NULL DEFAULT 0, IsEnabled bit NULL DEFAULT 1, CanAdd bit NULL DEFAULT 0, CanDelete bit NULL DEFAULT 0, CanEdit bit NULL DEFAULT 0, ProtectCustomSecurity bit NULL DEFAULT 0, SvrUserType int NULL, HasAccessRDM bit NULL DEFAULT 0, HasAccessPVM bit NULL DEFAULT 0, HasAccessWeb bit NULL DEFAULT 0, HasAccessWebLogin bit NULL DEFAULT 0, HasAccessLauncher bit NULL DEFAULT 0, DataModification datetime NULL, DataModifier varchar(255) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS UserProfile (ID varchar(38) NOT NULL PRIMARY KEY, UserID varchar(38) NULL, FirstName varchar(255) NULL, LastName varchar(255) NULL, CompanyName varchar(255) NULL, Phone varchar(255) NULL, Fax varchar(255) NULL, Address varchar(1024) NULL, State varchar(255) NULL, CountryCode varchar(10) NULL, CountryName varchar(255) NULL, GravatarEmail varchar(255) NULL, Culture varchar(50) NULL, CreationDate datetime NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS UserCustomRole (UserInfoID varchar(38) NOT NULL, Name varchar(255) NOT NULL, IsActive bit NULL DEFAULT 1, ModifiedDate datetime NULL, ID varchar(38) NULL, PRIMARY KEY (UserInfoID, Name)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS RoleUserAssoc (ID varchar(38) NOT NULL PRIMARY KEY, RoleID varchar(38) NULL, UserID varchar(38) NULL, CreationDate datetime NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS rdmsecurity (ID varchar(38) NOT NULL PRIMARY KEY, Password varchar(255) NULL, PasswordFormat int NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS rdmuserconfig (ID varchar(38) NOT NULL PRIMARY KEY, ModifiedByUserInfoID varchar(38) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS rdmuserprofile (ID varchar(38) NOT NULL PRIMARY KEY) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
{0}
CREATE TABLE IF NOT EXISTS rdmdeleteduser (ID varchar(38) NOT NULL PRIMARY KEY, DeletedDate datetime NULL, DeletedBy varchar(255) NULL, DeletedByUserInfoID varchar(38) NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;", true, null);
            // The QUERYOPTIMIZER token makes OnScriptExecuted adjust the optimizer switches once
            // this step has run.
            AddStep("-- schema step 2", true, "QUERYOPTIMIZER");
            // Added with enabled set to false.
            AddStep("-- schema step 3", false, null);
            // The GROUPNAME token makes OnScriptExecuting clear security groups named after the
            // current user before this step runs, unless that user name exists.
            AddStep("-- schema step 4", true, "GROUPNAME");
            // Each untokened placeholder step is a single SQL comment line.
            // OverwriteDefaultVersion appends ';' and wraps it in the CREATE DATABASE and USE
            // prefix, so the step only makes sure the database exists and is selected.
            AddStep("-- schema step 5", true, null);
            AddStep("-- schema step 6", true, null);
            AddStep("-- schema step 7", true, null);
            AddStep("-- schema step 8", true, null);
            AddStep("-- schema step 9", true, null);
            AddStep("-- schema step 10", true, null);
            AddStep("-- schema step 11", true, null);
            AddStep("-- schema step 12", true, null);
            AddStep("-- schema step 13", true, null);
            AddStep("-- schema step 14", true, null);
            AddStep("-- schema step 15", true, null);
            AddStep("-- schema step 16", true, null);
            AddStep("-- schema step 17", true, null);
            AddStep("-- schema step 18", true, null);
            AddStep("-- schema step 19", true, null);
            AddStep("-- schema step 20", true, null);
            AddStep("-- schema step 21", true, null);
            AddStep("-- schema step 22", true, null);
            AddStep("-- schema step 23", true, null);
            AddStep("-- schema step 24", true, null);
            AddStep("-- schema step 25", true, null);
            AddStep("-- schema step 26", true, null);
            AddStep("-- schema step 27", true, null);
            AddStep("-- schema step 28", true, null);
            AddStep("-- schema step 29", true, null);
            AddStep("-- schema step 30", true, null);
            AddStep("-- schema step 31", true, null);
            AddStep("-- schema step 32", true, null);
            AddStep("-- schema step 33", true, null);
            AddStep("-- schema step 34", true, null);
            AddStep("-- schema step 35", true, null);
            AddStep("-- schema step 36", true, null);
            AddStep("-- schema step 37", true, null);
            AddStep("-- schema step 38", true, null);
            AddStep("-- schema step 39", true, null);
            AddStep("-- schema step 40", true, null);
            AddStep("-- schema step 41", true, null);
            AddStep("-- schema step 42", true, null);
            AddStep("-- schema step 43", true, null);
            AddStep("-- schema step 44", true, null);
            AddStep("-- schema step 45", true, null);
            AddStep("-- schema step 46", true, null);
            AddStep("-- schema step 47", true, null);
            AddStep("-- schema step 48", true, null);
            AddStep("-- schema step 49", true, null);
            AddStep("-- schema step 50", true, null);
            AddStep("-- schema step 51", true, null);
            AddStep("-- schema step 52", true, null);
            AddStep("-- schema step 53", true, null);
            AddStep("-- schema step 54", true, null);
            AddStep("-- schema step 14", true, null);
            AddStep("-- schema step 15", true, null);
            AddStep("-- schema step 13", true, null);
            AddStep("-- schema step 55", true, null);
            AddStep("-- schema step 56", true, null);
            AddStep("-- schema step 57", true, null);
            AddStep("-- schema step 58", true, null);
            AddStep("-- schema step 59", true, null);
            AddStep("-- schema step 60", true, null);
            AddStep("-- schema step 61", true, null);
            AddStep("-- schema step 62", true, null);
            AddStep("-- schema step 63", true, null);
            AddStep("-- schema step 64", true, null);
            AddStep("-- schema step 65", true, null);
            AddStep("-- schema step 66", true, null);
            AddStep("-- schema step 67", true, null);
            AddStep("-- schema step 68", true, null);
            AddStep("-- schema step 69", true, null);
            AddStep("-- schema step 70", true, null);
            AddStep("-- schema step 71", true, null);
            AddStep("-- schema step 72", true, null);
            AddStep("-- schema step 73", true, null);
            AddStep("-- schema step 74", true, null);
            AddStep("-- schema step 75", true, null);
            AddStep("-- schema step 76", true, null);
            AddStep("-- schema step 77", true, null);
            AddStep("-- schema step 78", true, null);
            AddStep("-- schema step 79", true, null);
            AddStep("-- schema step 80", true, null);
            AddStep("-- schema step 81", true, null);
            AddStep("-- schema step 82", true, null);
            AddStep("-- schema step 83", true, null);
            AddStep("-- schema step 84", true, null);
            AddStep("-- schema step 85", true, null);
            AddStep("-- schema step 86", true, null);
            AddStep("-- schema step 87", true, null);
            AddStep("-- schema step 88", true, null);
            AddStep("-- schema step 89", true, null);
            AddStep("-- schema step 90", true, null);
            // Added disabled. Its ANALYZE_TABLE token routes to OnScriptExecuted, which marks the
            // step's own script to be skipped and analyzes every table instead.
            AddStep("-- schema step 91", false, "ANALYZE_TABLE");
            AddStep("-- schema step 92", true, null);
            AddStep("-- schema step 93", true, null);
            AddStep("-- schema step 94", true, null);
            AddStep("-- schema step 95", true, null);
            AddStep("-- schema step 96", true, null);
            AddStep("-- schema step 97", true, null);
            AddStep("-- schema step 98", true, null);
            AddStep("-- schema step 99", true, null);
            AddStep("-- schema step 100", true, null);
            AddStep("-- schema step 101", true, null);
            AddStep("-- schema step 102", true, null);
            AddStep("-- schema step 103", true, null);
            AddStep("-- schema step 104", true, null);
            AddStep("-- schema step 105", true, null);
            AddStep("-- schema step 106", true, null);
            AddStep("-- schema step 107", true, null);
            AddStep("-- schema step 108", true, null);
            AddStep("-- schema step 109", true, null);
            AddStep("-- schema step 110", true, null);
            AddStep("-- schema step 111", true, null);
            AddStep("-- schema step 112", true, null);
            AddStep("-- schema step 113", true, null);
            AddStep("-- schema step 114", true, null);
            AddStep("-- schema step 115", true, null);
            AddStep("-- schema step 116", true, null);
            AddStep("-- schema step 117", true, null);
            AddStep("-- schema step 118", true, null);
            AddStep("-- schema step 119", true, null);
            // The REFRESH_INDEXES token: OnScriptExecuted rebuilds the index set after this step.
            AddStep("-- schema step 120", true, "REFRESH_INDEXES");
            AddStep("-- schema step 121", true, null);
            AddStep("-- schema step 122", true, null);
            AddStep("-- schema step 123", true, null);
            AddStep("-- schema step 124", true, null);
            AddStep("-- schema step 125", true, null);
            AddStep("-- schema step 126", true, null);
            AddStep("-- schema step 127", true, null);
            AddStep("-- schema step 128", true, null);
            AddStep("-- schema step 129", true, null);
            AddStep("-- schema step 130", true, null);
            AddStep("-- schema step 131", true, null);
            AddStep("-- schema step 132", true, null);
            AddStep("-- schema step 133", true, null);
            AddStep("-- schema step 134", true, null);
            AddStep("-- schema step 135", true, null);
            AddStep("-- schema step 136", true, null);
            AddStep("-- schema step 137", true, null);
            AddStep("-- schema step 138", true, null);
            AddStep("-- schema step 139", true, null);
            AddStep("-- schema step 140", true, null);
            AddStep("-- schema step 141", true, null);
            AddStep(null, true, null);
            AddStep("-- schema step 142", true, null);
            AddStep("-- schema step 143", true, null);
            AddStep("-- schema step 144", true, null);
            AddStep("-- schema step 145", true, null);
            AddStep("-- schema step 146", true, null);
            AddStep("-- schema step 147", true, null);
            AddStep("-- schema step 148", true, null);
            AddStep("-- schema step 149", true, null);
            AddStep("-- schema step 150", true, null);
            AddStep("-- schema step 151", true, null);
            AddStep("-- schema step 152", true, null);
            AddStep("-- schema step 153", true, null);
            AddStep("-- schema step 154", true, null);
            AddStep("-- schema step 155", true, null);
            AddStep("-- schema step 156", true, null);
            // The second REFRESH_INDEXES step; the whole drop-and-recreate pass runs again here.
            AddStep("-- schema step 157", true, "REFRESH_INDEXES");
            AddStep("-- schema step 158", true, null);
            AddStep("-- schema step 159", true, null);
            AddStep("-- schema step 160", true, null);
            AddStep("-- schema step 161", true, null);
            AddStep("-- schema step 162", true, null);
            AddStep("-- schema step 163", true, null);
            AddStep("-- schema step 164", true, null);
            AddStep("-- schema step 165", true, null);
            AddStep("-- schema step 166", true, null);
            AddStep("-- schema step 167", true, null);
            AddStep("-- schema step 168", true, null);
            AddStep("-- schema step 169", true, null);
            AddStep("-- schema step 170", true, null);
            AddStep("-- schema step 171", true, null);
            AddStep("-- schema step 172", true, null);
            AddStep("-- schema step 173", true, null);
            AddStep("-- schema step 174", true, null);
            AddStep("-- schema step 175", true, null);
            AddStep("-- schema step 176", true, null);
            AddStep("-- schema step 177", true, null);
            AddStep("-- schema step 178", true, null);
            AddStep("-- schema step 179", true, null);
            AddStep("-- schema step 180", true, null);
            AddStep("-- schema step 181", true, null);
            AddStep("-- schema step 182", true, null);
            AddStep("-- schema step 183", true, null);
            AddStep("-- schema step 184", true, null);
            AddStep("-- schema step 185", true, null);
            AddStep("-- schema step 186", true, null);
            AddStep("-- schema step 187", true, null);
            AddStep("-- schema step 188", true, null);
            AddStep("-- schema step 189", true, null);
            AddStep("-- schema step 190", true, null);
            AddStep("-- schema step 191", true, null);
            AddStep("-- schema step 192", true, null);
            AddStep("-- schema step 193", true, null);
            AddStep("-- schema step 194", true, null);
            AddStep("-- schema step 195", true, null);
            AddStep("-- schema step 196", true, null);
            AddStep("-- schema step 197", true, null);
            AddStep("-- schema step 198", true, null);
            AddStep("-- schema step 199", true, null);
            AddStep("-- schema step 200", true, null);
            AddStep("-- schema step 201", true, null);
            AddStep("-- schema step 202", true, null);
            AddStep("-- schema step 203", true, null);
            AddStep("-- schema step 204", true, null);
            AddStep("-- schema step 205", true, null);
            AddStep("-- schema step 206", true, null);
            AddStep("-- schema step 207", true, null);
            AddStep("-- schema step 208", true, null);
            AddStep("-- schema step 209", true, null);
            AddStep("-- schema step 210", true, null);
            AddStep("-- schema step 211", true, null);
            AddStep("-- schema step 212", true, null);
            AddStep("-- schema step 213", true, null);
            AddStep("-- schema step 214", true, null);
            AddStep("-- schema step 215", true, null);
            AddStep("-- schema step 216", true, null);
            AddStep("-- schema step 217", true, null);
            AddStep("-- schema step 218", true, null);
            AddStep("-- schema step 219", true, null);
            AddStep("-- schema step 220", true, null);
            AddStep("-- schema step 221", true, null);
            AddStep("-- schema step 222", true, null);
            AddStep("-- schema step 223", true, null);
            AddStep("-- schema step 224", true, null);
            AddStep("-- schema step 225", true, null);
            AddStep("-- schema step 226", true, null);
            AddStep("-- schema step 227", true, null);
            AddStep("-- schema step 228", true, null);
            AddStep("-- schema step 229", true, null);
            AddStep("-- schema step 230", true, null);
            AddStep("-- schema step 231", true, null);
            AddStep("-- schema step 232", true, null);
            AddStep("-- schema step 233", true, null);
            AddStep("-- schema step 234", true, null);
            AddStep("-- schema step 235", true, null);
            AddStep("-- schema step 236", true, null);
            AddStep("-- schema step 237", true, null);
            AddStep("-- schema step 238", true, null);
            AddStep("-- schema step 239", true, null);
            AddStep("-- schema step 240", true, null);
            AddStep("-- schema step 241", true, null);
            AddStep("-- schema step 242", true, null);
            AddStep("-- schema step 243", true, null);
            AddStep("-- schema step 244", true, null);
            AddStep("-- schema step 245", true, null);
            AddStep("-- schema step 246", true, null);
            AddStep("-- schema step 247", true, null);
            AddStep("-- schema step 248", true, null);
            AddStep("-- schema step 249", true, null);
            AddStep("-- schema step 250", true, null);
            AddStep("-- schema step 251", true, null);
            AddStep("-- schema step 252", true, null);
            AddStep("-- schema step 253", true, null);
            AddStep("-- schema step 254", true, null);
            AddStep("-- schema step 255", true, null);
            AddStep("-- schema step 256", true, null);
            AddStep("-- schema step 257", true, null);
            AddStep("-- schema step 258", true, null);
            AddStep("-- schema step 259", true, null);
            AddStep("-- schema step 260", true, null);
            AddStep("-- schema step 261", true, null);
            AddStep("-- schema step 262", true, null);
            AddStep("-- schema step 263", true, null);
            AddStep("-- schema step 264", true, null);
            AddStep("-- schema step 265", true, null);
            AddStep("-- schema step 266", true, null);
            AddStep("-- schema step 267", true, null);
            AddStep("-- schema step 268", true, null);
            AddStep("-- schema step 269", true, null);
            AddStep("-- schema step 270", true, null);
        }

        /// <summary>
        /// One index that RefreshIndexNames recreates. Table and Name can be set from outside but
        /// only read inside, and CreateSQL holds the CREATE INDEX statement. The name is dropped
        /// both as an index and as a foreign key, and whichever kind is absent fails with the
        /// message RefreshIndexNames skips.
        /// </summary>
        private sealed class IndexDefinition
        {
            /// <summary>
            /// {0} is the table and {1} the name. Table tbl_todo with name
            /// tbl_todo_connectionid_idx gives "ALTER TABLE `tbl_todo` DROP INDEX
            /// `tbl_todo_connectionid_idx`".
            /// </summary>
            private readonly string[] dropTemplates = new string[]
            {
                "ALTER TABLE `{0}` DROP INDEX `{1}`",
                "ALTER TABLE `{0}` DROP FOREIGN KEY `{1}`"
            };

            public string CreateSQL { get; set; }

            public string[] Scripts
            {
                // A new array is built on each read, in template order: the index drop first, then
                // the foreign-key drop.
                get { return dropTemplates.Select(FormatScript).ToArray(); }
            }

            public string Name { private get; set; }

            public string Table { private get; set; }

            private string FormatScript(string template)
            {
                return string.Format(template, Table, Name);
            }
        }
    }
}
