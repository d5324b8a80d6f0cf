/*
 * Provides a SQL Server or Azure SQL repository that builds connection strings, handles login and
 * credential prompts, registers schema scripts and runs database maintenance. The ConnectionString
 * getter picks a builder for the current LoginMode. The password-based modes first call
 * ResolveToken, which fills the session ConnectionUserName and ConnectionPassword from a stored
 * credential entry, the saved User/Password, or a prompt. Login, PromptLogin and
 * ValidateCredentials check names and passwords against the repository's user table through the
 * Security object. The version field caches the schema version and sets that object's password
 * format. OnUpgradeFinished clears the cache, and GetIndexNames must run before RebuildIndex so
 * the indexes field holds rebuild commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using App;
using Daldevel.RemoteDesktopManager.Business.Entities;
using DevUtils = Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Serialized both as a .NET serializable object and through XmlSerializer. Members marked
    /// XmlIgnore are never written, so secrets reach storage only through the encoded SafePassword
    /// and SafeForceConnectionString strings.
    /// </summary>
    [XmlSerializerAssembly("Services.XmlSerializers")]
    [Serializable]
    public class SQLServerConnectionDataSource : SqlDataSource2
    {
        /// <summary>
        /// Rebuild statements filled by GetIndexNames, kept at the same positions as the labels
        /// that method returns. RebuildIndex picks one by position, so it returns false until
        /// GetIndexNames has run.
        /// </summary>
        private string[] indexes;
        /// <summary>
        /// Backing field shared by LoginMode, IntegratedSecurity and UseDBLogin. The two boolean
        /// setters can only switch the mode to their own value; assigning false to them changes
        /// nothing.
        /// </summary>
        private SqlServerLoginMode loginMode;
        internal static string SchemaVersionQuery;
        internal static string ServerVersionQuery;
        internal static string CredentialsQuery;
        /// <summary>
        /// Cached schema version, where -1 means not read yet. CheckDatabaseVersion also returns -1
        /// when the query fails, so a failed read is retried on the next DatabaseVersion access
        /// instead of being cached.
        /// </summary>
        private int version = -1;

        /// <summary>
        /// Defaults: a 30-second connect timeout, a 60-second command timeout, no forced connection
        /// string, and SQL Server authentication. The empty SafeForceConnectionString matches its
        /// DefaultValue, so XmlSerializer omits it until one is set.
        /// </summary>
        public SQLServerConnectionDataSource()
        {
            Timeout = 30;
            CommandTimeout = 60;
            SafeForceConnectionString = string.Empty;
            RememberCredentialsVisible = true;
            LoginMode = SqlServerLoginMode.SqlServerAuthentication;
        }

        /// <summary>
        /// Runs the default constructor first, so every default above still applies and only the
        /// Azure flag differs.
        /// </summary>
        public SQLServerConnectionDataSource(bool sqlAzure)
            : this()
        {
            SqlAzure = sqlAzure;
        }

        public override bool AllowDataSourceSettingsHistory
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Locking is refused whenever DisableLock is set. It is also refused in IntegratedSecurity
        /// or ActiveDirectoryInteractive mode, whatever DisableLock holds. For example,
        /// IntegratedSecurity with DisableLock false still yields false, and ApplyLock then leaves
        /// IsLocked untouched.
        /// </summary>
        public override bool AllowLock
        {
            get { return !this.DisableLock && !(LoginMode == SqlServerLoginMode.IntegratedSecurity || LoginMode == SqlServerLoginMode.ActiveDirectoryInteractive); }
        }

        /// <summary>
        /// Excluded from XML, so it lives only for the session; CopySettingsTo carries it to the
        /// target object.
        /// </summary>
        [XmlIgnore]
        public SecureString AuthenticationPassword { get; set; }

        public string AzureApplicationID { get; set; }

        public string AzureRedirectUri { get; set; }

        /// <summary>
        /// A non-empty ForceConnectionString overrides every login mode. Otherwise the mode picks a
        /// builder. Reading this property can open dialogs and throw DataSourceException (prompt
        /// cancelled) or GoOfflineException (user gave up after connection errors), which
        /// GetRepositories catches.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ForceConnectionString))
                    return this.ForceConnectionString;

                switch (this.LoginMode)
                {
                    case SqlServerLoginMode.ActiveDirectoryPassword:
                        // ResolveToken must run before the builder because the builder reads
                        // ConnectionUserName and ConnectionPassword, which ResolveToken fills from
                        // a stored entry, saved settings or a prompt.
                        this.ResolveToken();
                        return this.GetConnectionStringForActiveDirectoryPassword();
                    case SqlServerLoginMode.ActiveDirectoryInteractive:
                        return this.GetConnectionStringForActiveDirectoryInteractive();
                    case SqlServerLoginMode.IntegratedWindowsAuthentication:
                        return this.GetConnectionStringForIntegratedWindowsAuthentication();
                    case SqlServerLoginMode.SqlServerAuthentication:
                        {
                            this.ResolveToken();
                            // Uses the session credentials, not the saved User/Password, and an
                            // empty domain. IntegratedSecurity is false in this branch, so
                            // GetConnectionString takes its SQL-login format.
                            return this.GetConnectionString(this.ConnectionUserName, String.Empty, DevUtils.StringUtils.FromSecureString(this.ConnectionPassword));
                        }
                    case SqlServerLoginMode.RDMAuthentication:
                        // Puts DBLoginUserName in the user position and the value of DatabaseName
                        // in the password position. No prompt runs, because ResolveToken is not
                        // called here.
                        return this.GetConnectionString(PathNormalizer.GetValueOrDefault(this.DBLoginUserName), string.Empty, this.DatabaseName);
                    case SqlServerLoginMode.IntegratedSecurity:
                        // This builder calls ResolveToken itself, so integrated security can
                        // prompt too.
                        return this.GetConnectionStringForAuthenticationType();
                    default:
                        // Any mode value not listed above yields a connection string with an empty
                        // user and an empty password.
                        return this.GetConnectionString(string.Empty, string.Empty, string.Empty);
                }
            }
        }

        public string Database { get; set; }

        /// <summary>
        /// Read lazily. The first get queries the database and sets the user password format: below
        /// 306 it is BlowFish, otherwise Pbkdf2. For example, 305 gives BlowFish and 306 gives
        /// Pbkdf2. The setter applies the same rule. Both cast Security to SqlServerUserSecurity,
        /// so any other security type throws InvalidCastException.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get
            {
                if (this.version < 0)
                {
                    // When the query fails this stores -1, the format becomes BlowFish, and the
                    // next read queries again because the value is still below zero.
                    this.version = this.CheckDatabaseVersion();

                    ((SqlServerUserSecurity)this.Security).PasswordFormat = this.version < 306 ? UserEntityPasswordFormat.BlowFish : UserEntityPasswordFormat.Pbkdf2;
                }

                return this.version;
            }

            set
            {
                this.version = value;

                SqlServerUserSecurity security = (SqlServerUserSecurity)this.Security;
                security.PasswordFormat = (this.version >= 306) ? UserEntityPasswordFormat.Pbkdf2 : UserEntityPasswordFormat.BlowFish;
            }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.Local; }
        }

        public override DataSourceCategoryDetail DataSourceCategoryDetail
        {
            get { return DataSourceCategoryDetail.Local; }
        }

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.SQLServer; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.RepositoryProvider; }
        }

        public override string DBScriptInit
        {
            get { return StringTable.DecodeString(393390); }
        }

        /// <summary>
        /// The login part of the description is the integrated-security label in that mode.
        /// Otherwise it is the session user name when one is set, else the saved User. The result
        /// is formatted with the base description and ResolvedDatabase.
        /// </summary>
        public override string Description
        {
            get
            {
                string loginDescription;

                if (this.LoginMode == SqlServerLoginMode.IntegratedSecurity)
                {
                    loginDescription = LabelSource.lblIntegratedSecurity;
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.ConnectionUserName))
                    {
                        loginDescription = this.ConnectionUserName;
                    }
                    else
                    {
                        loginDescription = PathNormalizer.GetValueOrDefault(this.User);
                    }
                }

                return string.Format(Messages.SQLServerConnectionDataSourceDescriptionFormat, base.Description, this.ResolvedDatabase, loginDescription);
            }
        }

        public string Domain { get; set; }

        /// <summary>
        /// A plaintext view over SafeForceConnectionString, encoded with the fixed key from
        /// GetEncryptionKey. Null and empty map to an empty string in both directions, so an empty
        /// value is never run through the cipher.
        /// </summary>
        [XmlIgnore]
        public string ForceConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeForceConnectionString))
                {
                    return string.Empty;
                }

                return StringCipher.DecodeConnectionString(this.SafeForceConnectionString, SQLServerConnectionDataSource.GetEncryptionKey());
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeForceConnectionString = string.Empty;
                }
                else
                {
                    this.SafeForceConnectionString = StringCipher.EncodeConnectionString(value, SQLServerConnectionDataSource.GetEncryptionKey());
                }
            }
        }

        /// <summary>
        /// Writing true switches the mode to IntegratedSecurity, and writing false is ignored. So
        /// an XML document that carries IntegratedSecurity=true overrides whatever LoginMode it
        /// also carries, depending on the order the serializer assigns them.
        /// </summary>
        public bool IntegratedSecurity
        {
            get
            {
                return this.loginMode == SqlServerLoginMode.IntegratedSecurity;
            }
            set
            {
                if (!value)
                    return;

                this.loginMode = SqlServerLoginMode.IntegratedSecurity;
            }
        }

        public override bool IsAdvancedDataSource
        {
            get
            {
                return true;
            }
        }

        public override bool IsIndexRebuildSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Needs schema version 397 or higher. Reading it can trigger the version query when
        /// nothing is cached.
        /// </summary>
        public override bool IsOriginalRepositoryIDSupported
        {
            get { return this.DatabaseVersion >= 397; }
        }

        [XmlIgnore]
        public bool IsRDMSMode { get; set; }

        /// <summary>
        /// XmlSerializer leaves the element out when the mode equals SqlServerAuthentication, and a
        /// document without it keeps the constructor's default.
        /// </summary>
        [DefaultValue(SqlServerLoginMode.SqlServerAuthentication)]
        public SqlServerLoginMode LoginMode
        {
            get
            {
                return this.loginMode;
            }
            set
            {
                this.loginMode = value;
            }
        }

        /// <summary>
        /// Follows the same encoding as ForceConnectionString but with SafePassword. Setting an
        /// empty value clears the stored cipher text, which ClearCredentials2 relies on.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                {
                    return string.Empty;
                }

                return StringCipher.DecodeConnectionString(this.SafePassword, SQLServerConnectionDataSource.GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    this.SafePassword = StringCipher.EncodeConnectionString(value, SQLServerConnectionDataSource.GetEncryptionKey());
                }
            }
        }

        [XmlIgnore]
        public bool RememberCredentialsVisible { get; set; }

        /// <summary>
        /// Database and Server are always read through PathNormalizer.GetValueOrDefault before use
        /// in descriptions, SqlServerConnectionString, the Azure builders and PingServer.
        /// </summary>
        public string ResolvedDatabase
        {
            get
            {
                return PathNormalizer.GetValueOrDefault(this.Database);
            }
        }

        public string ResolvedServer
        {
            get
            {
                return PathNormalizer.GetValueOrDefault(this.Server);
            }
        }

        /// <summary>
        /// Omitted from XML when empty, matching the constructor's initial value.
        /// </summary>
        [DefaultValue("")]
        public string SafeForceConnectionString { get; set; }

        public string SafePassword { get; set; }

        public string SchemaInfo { get; set; }

        /// <summary>
        /// Written only by SetSecurityManager.
        /// </summary>
        [XmlIgnore]
        public ISecurityFacade SecurityManagerOverride { get; private set; }

        public string Server { get; set; }

        public bool SqlAzure { get; set; }

        /// <summary>
        /// Builds a connection string from the saved settings (User and the decoded Password), not
        /// the session credentials, and never prompts, unlike ConnectionString. Null values become
        /// empty strings before they reach the builder.
        /// </summary>
        public string SqlServerConnectionString
        {
            get
            {
                var conn = new SqlConnectionStringBuilder();

                conn.DataSource = DevUtils.StringUtils.NullToEmpty(this.ResolvedServer);
                conn.InitialCatalog = DevUtils.StringUtils.NullToEmpty(this.ResolvedDatabase);
                conn.ConnectTimeout = this.Timeout;

                switch (this.LoginMode)
                {
                    // Saved user and password are used as they stand.
                    case SqlServerLoginMode.SqlServerAuthentication:
                        conn.UserID = DevUtils.StringUtils.NullToEmpty(PathNormalizer.GetValueOrDefault(this.User));
                        conn.Password = DevUtils.StringUtils.NullToEmpty(this.Password);
                        break;
                    case SqlServerLoginMode.IntegratedSecurity:
                        // Windows authentication is switched on, and the saved domain, user and
                        // password are added as well.
                        conn.IntegratedSecurity = true;
                        this.HandleIntegratedSecurityDomainCredentials(conn);
                        break;
                    case SqlServerLoginMode.RDMAuthentication:
                        conn.UserID = DevUtils.StringUtils.NullToEmpty(PathNormalizer.GetValueOrDefault(this.DBLoginUserName));
                        // The same pairing as in ConnectionString: DBLoginUserName as the user and
                        // DatabaseName in the password position.
                        conn.Password = DevUtils.StringUtils.NullToEmpty(this.DatabaseName);
                        break;
                    case SqlServerLoginMode.ActiveDirectoryInteractive:
                        // Interactive mode maps to the driver's ActiveDirectoryIntegrated method,
                        // with no user or password set.
                        conn.Authentication = SqlAuthenticationMethod.ActiveDirectoryIntegrated;
                        break;
                    case SqlServerLoginMode.IntegratedWindowsAuthentication:
                        HandleIntegratedWindowsAuthentication(conn);
                        break;
                    // Azure AD password mode sends the saved user and password together with the
                    // ActiveDirectoryPassword method.
                    case SqlServerLoginMode.ActiveDirectoryPassword:
                        conn.UserID = DevUtils.StringUtils.NullToEmpty(PathNormalizer.GetValueOrDefault(this.User));
                        conn.Password = DevUtils.StringUtils.NullToEmpty(this.Password);
                        conn.Authentication = SqlAuthenticationMethod.ActiveDirectoryPassword;
                        break;
                }

                // The Azure rewrite runs after the switch, on whatever DataSource holds. For
                // example, "myserver" becomes "tcp:myserver.database.windows.net".
                if (this.SqlAzure)
                {
                    conn.DataSource = DevUtils.StringUtils.NullToEmpty(GetAzureDataSource(conn.DataSource));
                }

                string conString = conn.ToString();
                return this.NormalizeTagList(conString);
            }
        }

        public override bool SupportDatabaseDiagnostic
        {
            get { return true; }
        }

        public override bool SupportDataSourceInfoHtml
        {
            get
            {
                return true;
            }
        }

        public override bool SupportDynamicRootCreation
        {
            get { return false; }
        }

        public override bool SupportIntelligentCaching
        {
            get { return true; }
        }

        public override bool SupportPackDataSource
        {
            get
            {
                return true;
            }
        }

        public override bool SupportPingOnline
        {
            get
            {
                return true;
            }
        }

        public override bool SupportResetConnectionHistorySQL
        {
            get
            {
                return true;
            }
        }

        public override bool SupportRoamingSettings
        {
            get
            {
                return true;
            }
        }

        public override bool SupportTimeBasedAccess
        {
            get
            {
                return true;
            }
        }

        public int Timeout { get; set; }

        /// <summary>
        /// The name comes from one of two string-table entries, chosen by SqlAzure.
        /// </summary>
        public override string TypeName
        {
            get
            {
                if (this.SqlAzure)
                {
                    return StringTable.DecodeString(393916);
                }
                else
                {
                    return StringTable.DecodeString(393955);
                }
            }
        }

        /// <summary>
        /// Follows the same one-way rule as IntegratedSecurity: true selects RDMAuthentication, and
        /// false is ignored.
        /// </summary>
        public override bool UseDBLogin
        {
            get
            {
                return this.loginMode == SqlServerLoginMode.RDMAuthentication;
            }
            set
            {
                if (!value)
                    return;

                this.loginMode = SqlServerLoginMode.RDMAuthentication;
            }
        }

        public string User { get; set; }

        [DefaultValue(false)]
        public bool UserNameEditable { get; set; }

        public string WebAppPhysicalPath { get; set; }

        #region Internal Properties

        /// <summary>
        /// SQL Server spellings for shared query text: ISNULL for null replacement and the dbo.
        /// schema prefix, which OnSettingsChanged uses.
        /// </summary>
        internal override string SQLIsNullSyntax
        {
            get { return "ISNULL"; }
        }

        internal override string SQLTablePrefix
        {
            get { return "dbo."; }
        }

        #endregion

        #region Protected Properties

        protected override bool SupportAttachmentCount
        {
            get { return true; }
        }

        protected override bool SupportHandbookCount
        {
            get
            {
                return true;
            }
        }

        protected override bool SupportTodoOpenCount
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Upgrade scripts are split on GO because GO is a batch separator for client tools, not a
        /// T-SQL statement the server accepts.
        /// </summary>
        protected override string UpgradeScriptSeparator
        {
            get { return "GO"; }
        }

        #endregion

        /// <summary>
        /// The three image properties pick the Azure or plain SQL Server variant from SqlAzure
        /// alone.
        /// </summary>
        public override ImageResource DashboardImageLarge
        {
            get
            {
                if (this.SqlAzure)
                {
                    return DataSourceImages.SQLServerAzureDashboard48;
                }
                else
                {
                    return DataSourceImages.SQLServerDashboard48;
                }
            }
        }

        public override ImageResource ImageLarge
        {
            get
            {
                if (this.SqlAzure)
                {
                    return DataSourceImages.SQLServerAzure48;
                }
                else
                {
                    return DataSourceImages.SQLServer48;
                }
            }
        }

        public override ImageResource ImageSmall
        {
            get
            {
                if (this.SqlAzure)
                {
                    return DataSourceImages.SQLServerAzure24;
                }
                else
                {
                    return DataSourceImages.SQLServer24;
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// Returns an empty string when a connection opens and the exception message otherwise; it
        /// never throws. The connection is closed by the using block right after opening.
        /// </summary>
        public static string TestConnection(string connectionString)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Opens a connection and returns the "TABLES" schema collection, with one row per table,
        /// as a copied table. Open or schema errors propagate to the caller.
        /// </summary>
        public static DataTableCopy GetServerSchema(string connectionString)
        {
            using (SqlConnection sqlCnn = new SqlConnection(connectionString))
            {
                sqlCnn.Open();

                return FrameworkExtensions.ToDataTableCopy(sqlCnn.GetSchema("TABLES"));
            }
        }

        /// <summary>
        /// Returns null on success, or the exception that occurred. Success needs both Open and a
        /// "SELECT 1" round trip, so a login that connects but cannot run a query is reported too.
        /// </summary>
        public static Exception TryConnectForError(string connectionString)
        {
            try
            {
                using (SqlConnection sqlCnn = new SqlConnection(connectionString))
                {
                    // At verbose debug level the connection string is traced with any password
                    // replaced by "***". The builder is a separate copy, so the string used to
                    // connect is unchanged.
                    if (OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.Verbose))
                    {
                        SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(connectionString);
                        if (!string.IsNullOrEmpty(stringBuilder.Password))
                        {
                            stringBuilder.Password = "***";
                        }

                        Diagnostics2.Dialogs.Trace(string.Format(Messages.UsingConnectionStringX, stringBuilder));
                    }

                    sqlCnn.Open();

                    SqlDataReader result = new SqlCommand("SELECT 1", sqlCnn).ExecuteReader();
                    return null;
                }
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Applies an add-connection policy to an existing repository. It first locks the default
        /// connection entry when the policy demands it, then copies the policy flags into the
        /// settings and writes them back through Upgrade. A null policy does nothing.
        /// </summary>
        public void ApplySecurityPolicy(IAddConnection addCommander, string connectionString)
        {
            if (addCommander == null)
                return;

            var connection = this.LoadConnection(connectionString);
            // When LoadConnection finds nothing, a default entry is created so the lock can still
            // be recorded.
            if (connection == null)
                connection = Connection.CreateDefaultConnection();

            if (addCommander.IsLockedDownByDefault)
            {
                connection.Security.RoleOverride = SecurityRoleOverride.Lock;
                // The active provider is replaced before the save, so SaveConnection runs with the
                // local provider, and it stays in place after this method returns.
                this.ActiveConnection = new LocalSecurityProvider();
                bool? locked = this.SaveConnection(connection);
            }

            var settings = this.LoadSettings(connectionString);
            // Sub-connections are only ever turned off here. When the policy allows them, the
            // stored setting keeps its current value.
            if (!addCommander.AllowSubConnection)
                settings.AllowSubConnection = DefaultBoolean.False;
            settings.AllowVirtualGroups = addCommander.AllowVirtualGroups;
            settings.AllowLocalPasswordTemplates = addCommander.AllowLocalPasswordTemplates;
            settings.AllowLocalTemplates = addCommander.AllowLocalTemplates;
            settings.IsLockedDownByDefault = addCommander.IsLockedDownByDefault;
            settings.UseLegacySecurity = addCommander.UseLegacySecurity;

            // The pwned-password check is only switched on, never off, so an existing setting
            // survives a policy that leaves it disabled.
            if (addCommander.EnablePwnedCheckByDefault)
                settings.PasswordPwnedUsage = PasswordPwnedUsage.EnableAndUsePasswordAdvanced;

            this.Upgrade(settings, connectionString);
        }

        /// <summary>
        /// The base copy runs first. A target of any other type receives only the base settings.
        /// The encoded SafePassword is copied rather than the plaintext, along with the session
        /// credentials and the Azure application settings.
        /// </summary>
        public override void CopySettingsTo(DataSourceBase target)
        {
            base.CopySettingsTo(target);

            SQLServerConnectionDataSource sqlSource = target as SQLServerConnectionDataSource;
            if (sqlSource == null)
                return;

            sqlSource.Database = this.Database;
            sqlSource.Domain = this.Domain;
            sqlSource.LoginMode = this.LoginMode;
            sqlSource.SafePassword = this.SafePassword;
            sqlSource.Server = this.Server;
            sqlSource.User = this.User;
            sqlSource.AlwaysAskForPassword = this.AlwaysAskForPassword;
            sqlSource.SqlAzure = this.SqlAzure;
            sqlSource.AuthenticationPassword = this.AuthenticationPassword;
            sqlSource.ConnectionPassword = this.ConnectionPassword;
            sqlSource.ConnectionUserName = this.ConnectionUserName;
            sqlSource.Timeout = this.Timeout;
            sqlSource.CommandTimeout = this.CommandTimeout;
            sqlSource.UserNameEditable = this.UserNameEditable;
            sqlSource.DataSource = this.DataSource;
            sqlSource.PingOnlineMethod = this.PingOnlineMethod;
            sqlSource.AzureApplicationID = this.AzureApplicationID;
            sqlSource.AzureRedirectUri = this.AzureRedirectUri;
        }

        /// <summary>
        /// Has two paths. With RDMAuthentication and legacy security, credentials come from
        /// ResolveLegacyToken and are checked against the user table here. Otherwise base.Login
        /// decides. Both paths then handle a forced password change and store offline login data
        /// before setting IsLogged.
        /// </summary>
        public override void Login()
        {
            bool rValue;
            UserEntity data;

            if (this.LoginMode == SqlServerLoginMode.RDMAuthentication && this.Security.UseLegacySecurity)
            {
                this.ResolveLegacyToken();

                rValue = this.ValidateCredentials(this.ConnectionUserName, this.ConnectionPassword);

                SqlServerUserSecurity security = (SqlServerUserSecurity)this.Security;
                data = this.Security.GetCurrentUser();
                // The password is re-stored when its stored format differs from the one
                // DatabaseVersion selected. For example, a BlowFish password on a schema of
                // version 306 or higher is rewritten as Pbkdf2 using the password just entered.
                if (rValue && data != null && data.UserAccount.PasswordFormat != security.PasswordFormat)
                {
                    // The connection is opened explicitly after OpenConnection, as everywhere in
                    // this class. The rewrite runs in its own transaction so a partial update is
                    // rolled back.
                    using (IDbConnection cn = this.OpenConnection(null, false))
                    {
                        IDbTransaction tr = null;
                        try
                        {
                            cn.Open();
                            tr = cn.BeginTransaction();
                            security.UpdateUserPassword(data, DevUtils.StringUtils.FromSecureString(this.ConnectionPassword), tr);
                            tr.Commit();
                        }
                        catch (Exception e)
                        {
                            // A failed rewrite is logged and rolled back, but the login result
                            // stays as validated; the old format remains and the rewrite is tried
                            // again at the next login.
                            Logger.HandleError(e);
                            if (tr != null)
                                SqlDataSource2.RollbackQuietly(tr);
                        }
                    }
                }
            }
            else
            {
                base.Login(); rValue = this.IsLogged;
                data = this.Security.GetCurrentUser();
            }

            if (rValue && data != null)
            {
                // ChangeUserPasswordNow throws DataSourceException when the dialog is cancelled,
                // so the login aborts before IsLogged is assigned.
                if (data.UserAccount.UserMustChangePasswordAtNextLogon)
                {
                    ChangeUserPasswordNow(data);
                }
            }

            // Runs even when validation failed. It stores a hash of the session password and the
            // user name for offline use, computed from whatever ConnectionPassword holds.
            CurrentUser2.OfflineHash = StringCipher.CreateHash(DevUtils.StringUtils.FromSecureString(this.ConnectionPassword));
            CurrentUser2.OfflineUserName = this.ConnectionUserName;

            this.IsLogged = rValue;
        }

        /// <summary>
        /// Returns false when the user has no login data or when Security is not a
        /// SqlServerUserSecurity. Otherwise the password check is left to VerifyPassword.
        /// </summary>
        public bool ValidateCredentials(string userName, SecureString password)
        {
            UserLoginData userData = this.Security.GetUserLoginData(userName);
            if (userData == null)
                return false;

            SqlServerUserSecurity security = this.Security as SqlServerUserSecurity;
            if (security == null)
                return false;

            return security.VerifyPassword(userData, password);
        }

        /// <summary>
        /// On top of the base clearing, the saved password (through the Password setter, which
        /// empties SafePassword), user and domain are blanked.
        /// </summary>
        public override void ClearCredentials2()
        {
            base.ClearCredentials2();
            Password = string.Empty;
            User = string.Empty;
            Domain = string.Empty;
        }

        public override IDbConnection CreateConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Clearing SafePassword and setting AlwaysAskForPassword makes ResolveToken prompt on the
        /// next connection whenever no session credentials are set.
        /// </summary>
        public override void ResetCredentials()
        {
            base.ResetCredentials();
            SafePassword = string.Empty;
            AlwaysAskForPassword = true;
        }

        /// <summary>
        /// Builds a SqlCommand on the given connection, so the connection must be a SqlConnection
        /// or the cast throws. A timeout of -1 keeps the command's default. ReplaceParameters runs
        /// after the parameters are added, and the caller receives the ExecuteNonQueryAsync task.
        /// </summary>
        public Task<int> ExecuteCommandAsync(string commandText, IDbConnection connection, IDbDataParameter[] parameters, int commandTimeout = -1)
        {
            using (SqlCommand command = (SqlCommand)CreateDbCommand(commandText, connection))
            {
                AddParameters(command, parameters);

                if (commandTimeout != -1)
                    command.CommandTimeout = commandTimeout;

                ReplaceParameters(command);

                return command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// SQL errors, and any failure with a SocketException somewhere among its wrapped
        /// exceptions, are turned into MaintenanceException with the same message. Everything else
        /// is rethrown with its original stack.
        /// </summary>
        public override T ExecuteScalar<T>(string commandText, IDbDataParameter[] parameters)
        {
            try
            {
                return base.ExecuteScalar<T>(commandText, parameters);
            }
            catch (Exception ex)
            {
                if (ex is SqlException || ExceptionTools.FindException(ex, typeof(SocketException)))
                {
                    throw new MaintenanceException(ex.Message);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// A failure to load the batch-parser assembly gets the native-client message. Otherwise
        /// the base text is used, and an "SSPI context" failure in it is replaced with the Azure AD
        /// authentication message. A null base result is returned as is.
        /// </summary>
        public override string GetErrorMessage(Exception ex, bool showPopup = true)
        {
            // This probably means that the user didn't install the "Microsoft SQL Server 2008 Native Client 10.0" hence not being able to use "SQL Server" "Microsoft SQL Native Client 10.0".
            if (ex.Message.Contains("Could not load file or assembly 'Microsoft.SqlServer.BatchParser"))
            {
                return Messages.UnableToConnectToTheServerNativeClientNotInstalled + ex.Message;
            }

            var sqlException = base.GetErrorMessage(ex, showPopup);

            if (sqlException != null)
            {
                if (sqlException.Contains("Cannot generate SSPI context"))
                    return Messages.AzureActiveDirectoryAuthenticationWithSqlServerFailed;
            }

            return sqlException;
        }

        /// <summary>
        /// Reads the tbSettings row whose KeyName equals TableName, formatted into the query inside
        /// quotes. It runs against the given connection string rather than the current one.
        /// </summary>
        public DataSourceSettings LoadSettings(string connectionString)
        {
            var command = string.Format("SELECT * FROM [dbo].[tbSettings] WHERE [KeyName] = '{0}'",
                                        this.TableName);

            var dataTable = this.ExecuteDataTable(command, null, connectionString);

            return this.LoadSettings(dataTable);
        }

        /// <summary>
        /// Forms the version label from the schema version; for example, version 400 gives
        /// "tbLogin_d400". Reading DatabaseVersion may query the database, and an unreadable
        /// version gives "tbLogin_d-1".
        /// </summary>
        public override string GetVersionLabel()
        {
            return "tbLogin_d" + this.DatabaseVersion;
        }

        public override string GetCacheKeyPrefix()
        {
            DataSet databaseInfo = DevUtils.SqlClientUtils.GetDataSet(StringTable.DecodeString(394182), this.ConnectionString, (IDbDataParameter[])null);

            string selectStatement = DataTableEnumerator.GetRows(databaseInfo.Tables[0]).Select(r => r[0].ToString()).Aggregate((cur, next) => cur + @" UNION ALL " + next);

            var allParams = new IDbDataParameter[]
                            {
                                new SqlParameter { ParameterName = "@SecondsRequired", Value = AppInfo.BundleVersion }
                            };
            string report = DevUtils.SqlClientUtils.ExecuteScalar<string>(string.Format(StringTable.DecodeString(394869), selectStatement), this.ConnectionString, allParams);

            // SchemaInfo is spliced into the result only when both are present and the result
            // starts with "<?xml"; it goes after the first eight characters.
            if (!string.IsNullOrEmpty(this.SchemaInfo) && report != null)
            {
                if (report.StartsWith("<?xml"))
                {
                    report = report.Insert(8, this.SchemaInfo);
                }
            }

            return report;
        }

        /// <summary>
        /// Runs the rebuild statement at the given position in the list GetIndexNames built. It
        /// returns false for a negative position, an empty list, a position past the end, or any
        /// execution error, which is logged.
        /// </summary>
        public override bool RebuildIndex(int index)
        {
            if (index < 0)
            {
                return false;
            }

            if (DevUtils.ArrayUtils.IsNullOrEmpty(this.indexes))
            {
                return false;
            }

            if (index >= this.indexes.Length)
            {
                return false;
            }

            try
            {
                using (IDbConnection connection = this.OpenConnection(null, false))
                {
                    connection.Open();

                    Task<int> task = this.ExecuteCommandAsync(this.indexes[index], connection, null);
                    // The command runs asynchronously while this thread polls every 100 ms,
                    // calling ProductInfo.Reset2 on each pass; GetResult then rethrows any failure
                    // so the catch turns it into false.
                    while (!task.IsCompleted)
                    {
                        ProductInfo.Reset2();
                        System.Threading.Thread.Sleep(100);
                    }

                    task.GetAwaiter().GetResult();
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return false;
            }
        }

        /// <summary>
        /// The base lock runs first, and IsLocked is set only when AllowLock permits it for this
        /// login mode.
        /// </summary>
        public override void ApplyLock()
        {
            base.ApplyLock();

            if (AllowLock)
                this.IsLocked = true;
        }

        /// <summary>
        /// After the base update, Compatible offline mode is promoted to ReadWrite; every other
        /// mode stays as the base left it.
        /// </summary>
        public override void UpdateOfflineMode()
        {
            base.UpdateOfflineMode();

            if (this.OfflineMode == OfflineMode.Compatible)
                this.OfflineMode = OfflineMode.ReadWrite;
        }

        /// <summary>
        /// Stays dirty when the base already marked it. An update of another source type leaves the
        /// flag alone. Otherwise the flag is set first and cleared only when every compared setting
        /// matches, so each early return leaves it dirty. For example, a change only in Timeout is
        /// not compared and ends with the flag cleared.
        /// </summary>
        public override void RefreshOfflineCacheDirty(DataSourceBase updatedDS)
        {
            base.RefreshOfflineCacheDirty(updatedDS);

            if (this.IsOfflineCacheDirty)
                return;

            SQLServerConnectionDataSource mySQLDS = updatedDS as SQLServerConnectionDataSource;
            if (mySQLDS == null)
                return;

            this.IsOfflineCacheDirty = true;

            if (DataSourceBase.IsDifferent(mySQLDS.ResolvedDatabase, this.ResolvedDatabase))
                return;

            if (mySQLDS.LoginMode != this.LoginMode)
                return;

            if (DataSourceBase.IsDifferent(mySQLDS.SafePassword, this.SafePassword))
                return;

            if (DataSourceBase.IsDifferent(mySQLDS.ResolvedServer, this.ResolvedServer))
                return;

            if (DataSourceBase.IsDifferent(mySQLDS.User, this.User))
                return;

            if (DataSourceBase.IsDifferent(mySQLDS.ConnectionPassword, this.ConnectionPassword))
                return;

            if (DataSourceBase.IsDifferent(mySQLDS.ConnectionUserName, this.ConnectionUserName))
                return;

            if (mySQLDS.UserNameEditable != this.UserNameEditable)
                return;

            if (DataSourceBase.IsDifferent(mySQLDS.AzureApplicationID, this.AzureApplicationID))
                return;

            if (DataSourceBase.IsDifferent(mySQLDS.AzureRedirectUri, this.AzureRedirectUri))
                return;

            this.IsOfflineCacheDirty = false;
        }

        public override bool PingServer()
        {
            try
            {
                if (string.IsNullOrEmpty(this.ResolvedServer))
                {
                    return false;
                }

                // NoPing, or a server with the "np:" named-pipes prefix, reports online without
                // touching the network.
                if (this.PingOnlineMethod == PingOnlineMethod.NoPing
                    || this.ResolvedServer.ToLower().Contains("np:"))
                {
                    return true;
                }

                // Anything after a backslash (the instance name) is dropped, and a ",port" suffix
                // is split off. For example, "db01,1500" pings db01 on port 1500, while
                // "db01\SQLEXPRESS" pings db01 on 1433, SQL Server's default TCP port. 1433 is
                // also passed as the fallback to ToInt for the port text.
                string serverName = this.ResolvedServer.Split('\\')[0].Trim();
                int serverPort = 1433;

                if (serverName.Contains(","))
                {
                    string[] serverNameAndPort = serverName.Split(',');
                    serverName = serverNameAndPort[0].Trim();
                    if (serverNameAndPort.Length > 1)
                    {
                        serverPort = DevUtils.StringUtils.ToInt(serverNameAndPort[1], 1433);
                    }
                }

                // The Ping method sends one ICMP-style ping; every other method checks the port
                // instead.
                bool rValue = ConnectionChecker.PingByMethod(new PingConnection(serverName)
                {
                    Method = this.PingOnlineMethod == PingOnlineMethod.Ping ? PingConnectionMethod.Ping : PingConnectionMethod.PortScan,
                    Port = serverPort,
                    PacketCount = 1
                });
                return rValue;
            }
            catch (Exception e)
            {
                // Any failure, such as a name that cannot be resolved, reports offline.
                Logger.IsRetryable(e);
                return false;
            }
        }

        /// <summary>
        /// Builds two parallel lists: display labels, and rebuild statements at the same positions.
        /// Position 0 is a fixed string-table entry, followed by one "ALTER INDEX ALL ... REBUILD"
        /// per table named like tbLogin_d%, in descending name order. The statements are kept in
        /// the indexes field for RebuildIndex.
        /// </summary>
        public override string[] GetIndexNames()
        {
            List<string> rLabels = new List<string>();
            List<string> indexes = new List<string>();

            rLabels.Add(StringTable.DecodeString(411036));
            indexes.Add(StringTable.DecodeString(411071));

            using (IDbConnection connection = this.OpenConnection(null, false))
            {
                connection.Open();
                using (IDataReader a2FarmsTable = this.ExecuteReader3("SELECT TABLE_NAME, 'ALTER INDEX ALL ON [' + TABLE_NAME + '] REBUILD' FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME LIKE 'tbLogin_d%' ORDER BY TABLE_NAME DESC", connection, null))
                {
                    try
                    {
                        while (a2FarmsTable.Read())
                        {
                            rLabels.Add(DevUtils.DataReaderUtils.ReadString(a2FarmsTable, 0));
                            indexes.Add(DevUtils.DataReaderUtils.ReadString(a2FarmsTable, 1));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.HandleError(e);
                    }
                }
            }

            this.indexes = indexes.ToArray();

            return rLabels.ToArray();
        }

        /// <summary>
        /// Reads every tbAgentKey row, decrypts its password with the old key and re-encrypts it
        /// with the new key in the version-2 format. It then writes the results back in batches of
        /// 100 UPDATE statements through ExecuteUsingBatch.
        /// </summary>
        public void ReencryptCredentials(byte[] legacyOldKeyBytes, byte[] legacyNewKeyBytes)
        {
            this.ExecuteUsingBatch("SELECT [ID], [Password] FROM [dbo].[tbAgentKey]", (dr, i, sqlCommandText, sqlParameters) =>
            {
                int idOrdinal = dr.GetOrdinal("ID");
                int pwdOrdinal = dr.GetOrdinal("Password");

                var agentKeyID = dr.GetGuid(idOrdinal);

                var agentKeyPassword = CryptoHelper.EncryptVersion2Header(CryptoHelper.Decrypt(dr.GetValue(pwdOrdinal) as byte[], legacyOldKeyBytes), legacyNewKeyBytes);
                // An empty result means the old key could not decrypt the value; the row is
                // skipped with a warning and does not advance the batch counter.
                if (DevUtils.ArrayUtils.IsNullOrEmpty(agentKeyPassword))
                {
                    Logger.Warn($"Agent DES key Password for AgentKeyID {agentKeyID} failed to decrypt. Skipping.");
                    return false;
                }

                // Parameter names carry the row's position in the current batch so the statements
                // sharing one command do not collide; for example, position 3 uses @Password3 and
                // @AgentKeyID3. Positions restart at 0 after each flush.
                sqlParameters.Add(this.CreateParameter("@Password" + i, agentKeyPassword));
                sqlParameters.Add(this.CreateParameter("@AgentKeyID" + i, agentKeyID));

                sqlCommandText.AppendLine(string.Format("UPDATE [dbo].[tbAgentKey] SET [Password] = @Password{0} WHERE ID = @AgentKeyID{0};", i));

                return true;
            }, 100);
        }

        /// <summary>
        /// Re-encrypts the session key inside each serialized token record. It hex-decodes
        /// SafeSessionKey, decrypts it with the old key, re-encrypts it with the new key,
        /// hex-encodes it again and saves the record back. Each row is matched on CreationTime plus
        /// ConnectionID, in batches of 100.
        /// </summary>
        public void ReencryptTokens(byte[] legacyOldKeyBytes, byte[] legacyNewKeyBytes)
        {
            this.ExecuteUsingBatch(StringTable.DecodeString(413054), (dr, i, sqlCommandText, sqlParameters) =>
            {
                int connectionIdOrdinal = dr.GetOrdinal("SafeSessionKey");
                int creationTimeOrdinal = dr.GetOrdinal("CreationTime");
                int tokenInfoOrdinal = dr.GetOrdinal("SafeTokenInfo");

                string connectionID = dr.GetString(connectionIdOrdinal);
                DateTime creationTime = dr.GetDateTime(creationTimeOrdinal);
                RDMOTokenInfoEntity tokenInfo = DevUtils.SerializationUtils.LoadObjectFromString<RDMOTokenInfoEntity>(dr.GetString(tokenInfoOrdinal), false);
                // A record that cannot be deserialized is logged and skipped without taking a
                // batch position.
                if (tokenInfo == null)
                {
                    Logger.Warn("TokenInfo corrupted in table tbRDMOLogin, for ConnectionID " + connectionID);
                    return false;
                }

                byte[] sessionKey = CryptoHelper.EncryptVersion2Header(CryptoHelper.Decrypt(DevUtils.StringUtils.HexStringToByteArray(tokenInfo.SafeSessionKey), legacyOldKeyBytes), legacyNewKeyBytes);
                tokenInfo.SafeSessionKey = DevUtils.StringUtils.ByteArrayToHexString(sessionKey);
                string serializedTokenInfo = DevUtils.SerializationUtils.SaveObjectToString(tokenInfo);

                sqlParameters.Add(this.CreateParameter("@SafeTokenInfo" + i, serializedTokenInfo));
                sqlParameters.Add(this.CreateParameter("@CreationTime" + i, creationTime));
                sqlParameters.Add(this.CreateParameter("@ConnectionID" + i, connectionID));

                sqlCommandText.AppendLine(string.Format("UPDATE tbRDMOLogin SET SafeTokenInfo = @SafeTokenInfo{0} WHERE CreationTime = @CreationTime{0} AND ConnectionID = @ConnectionID{0}", i));

                return true;
            }, 100);
        }

        /// <summary>
        /// Marks every row with Favorite=1 as ConnectionType 'Favorite', using the dbo. table
        /// prefix.
        /// </summary>
        public override void OnSettingsChanged()
        {
            Logger.TraceMethod();

            int rows = this.ExecuteCommand(string.Format("UPDATE {0}[tbConnections] SET ConnectionType='Favorite' WHERE Favorite=1", this.SQLTablePrefix));
        }

        public void SetSecurityManager(ISecurityFacade securityManager)
        {
            this.SecurityManagerOverride = securityManager;
        }

        /// <summary>
        /// Both checks report true only in IntegratedWindowsAuthentication mode, and only when the
        /// value is already filled in; every other mode returns false.
        /// </summary>
        public virtual bool IsAzureClientIdRequired()
        {
            if (this.LoginMode == SqlServerLoginMode.IntegratedWindowsAuthentication)
                return !string.IsNullOrEmpty(this.AzureApplicationID);

            return false;
        }

        public virtual bool IsAzureRedirectUriRequired()
        {
            if (this.LoginMode == SqlServerLoginMode.IntegratedWindowsAuthentication)
                return !string.IsNullOrEmpty(this.AzureRedirectUri);

            return false;
        }

        /// <summary>
        /// Requires the base check and RDMAuthentication mode, so every other mode reports no login
        /// user name.
        /// </summary>
        public override bool HasLoginUserName()
        {
            return base.HasLoginUserName() && this.loginMode == SqlServerLoginMode.RDMAuthentication;
        }

        public bool UsesIntegratedSecurity()
        {
            return this.IntegratedSecurity;
        }

        public override bool HasLoginPassword()
        {
            return base.HasLoginUserName() && this.loginMode == SqlServerLoginMode.RDMAuthentication;
        }

        /// <summary>
        /// A user name can be edited only when UserNameEditable is set and the mode is not
        /// integrated security.
        /// </summary>
        public bool CanEditUserName()
        {
            return this.UserNameEditable && !this.IntegratedSecurity;
        }

        /// <summary>
        /// Lets the user pick a repository. Reading ConnectionString may prompt, and a cancelled
        /// prompt or going offline returns null. A failed test connection shows the error and
        /// returns null. The list starts with a Default entry whose ID is Guid.Empty, followed by
        /// the repositories sorted by name.
        /// </summary>
        public RepositoryEntity GetRepositories()
        {
            string connectionString;

            try
            {
                // The flag is not restored afterwards, so later prompts on this object also hide
                // the remember option.
                this.RememberCredentialsVisible = false; // We don't want to remember SQL Server login data from the connection dialog

                connectionString = this.ConnectionString;
            }
            catch (GoOfflineException)
            {
                return null;
            }
            catch (DataSourceException)
            {
                return null;
            }

            string msg = SQLServerConnectionDataSource.TestConnection(connectionString);

            if (!string.IsNullOrEmpty(msg))
            {
                if (!string.IsNullOrEmpty(msg))
                    Diagnostics2.Dialogs.ShowError(Messages.UnableToConnectToTheDatabaseCrLfCrLf + msg);
                return null;
            }

            var ew = new List<RepositoryEntity>();
            ew.Add(new RepositoryEntity() { ID = Guid.Empty, Name = LabelSource.lblDefault });
            ew.AddRange(this.Security.GetRepositories(false).OrderBy(r => r.Name).ToArray());

            RepositorySelection repository = Diagnostics2.Dialogs.SelectRepository(ew);

            if (repository.Canceled)
                return null;

            return repository.Repository;
        }

        /// <summary>
        /// Asks again for a login. In RDMAuthentication mode the entry is checked against the user
        /// table; in other modes a real SQL connection is attempted with it. Success unlocks the
        /// source and returns true. A failure logs the error text and returns false, as does a
        /// cancel, and the session credentials are not changed either way.
        /// </summary>
        public override bool PromptLogin()
        {
            LoginPasswordData loginAndPassword = Diagnostics2.Dialogs.PromptForLoginAndPassword(this.ConnectionUserName, false, this.Database, this.ConnectionDomain, this.IntegratedSecurity, false, false, true);
            if (!loginAndPassword.Cancel)
            {
                string message = string.Empty;

                if (this.LoginMode == SqlServerLoginMode.RDMAuthentication)
                {
                    if (this.ValidateCredentials(loginAndPassword.UserName, DevUtils.StringUtils.ToSecureString(loginAndPassword.Password)))
                    {
                        IsLocked = false;
                        return true;
                    }
                }
                else
                {
                    if (this.CheckSQLConnect(loginAndPassword.UserName, loginAndPassword.Domain, loginAndPassword.Password, out message))
                    {
                        IsLocked = false;
                        return true;
                    }

                    // A fixed string-table prefix goes in front of the connection error text
                    // before it is logged.
                    message = StringTable.DecodeString(48177) + message;
                }

                bool messageBoxResult = Diagnostics2.Dialogs.LogError(Messages.InvalidPasswordEntered + message, false);
            }

            return false;
        }

        public bool AlwaysTrue()
        {
            return true;
        }

        public bool HasUserName()
        {
            return !string.IsNullOrEmpty(this.User);
        }

        /// <summary>
        /// Rewrites a connection string. A database override replaces the initial catalog, and a
        /// timeout is raised to at least 15 seconds; for example, 5 becomes 15 and 30 stays 30.
        /// Either change also turns pooling off. An empty input comes back unchanged.
        /// </summary>
        internal override string ResolveName(string connectionString, string database = null, int? timeout = null)
        {
            if (string.IsNullOrEmpty(connectionString))
                return connectionString;

            var builder = new SqlConnectionStringBuilder(connectionString);

            if (!string.IsNullOrEmpty(database))
            {
                builder.InitialCatalog = database;
                builder.Pooling = false;
            }

            if (timeout.HasValue)
            {
                builder.ConnectTimeout = Math.Max(timeout.Value, 15);
                builder.Pooling = false;
            }

            return builder.ToString();
        }

        /// <summary>
        /// The count is clamped to at least 1 before it is formatted into the script template; for
        /// example, 0 and -5 both become 1.
        /// </summary>
        internal override string GetFallbackScript(int count = 1)
        {
            if (count < 1)
                count = 1;

            return string.Format(StringTable.DecodeString(413598), count);
        }

        /// <summary>
        /// Fills two values into a string-table template; CreateSchema uses it to build its seed
        /// steps.
        /// </summary>
        internal string FormatSeedValue(string first, string second)
        {
            return string.Format(StringTable.DecodeString(818301), first, second);
        }

        /// <summary>
        /// Typed parameter factories. The second overload also fixes the size, and the value is
        /// assigned after construction.
        /// </summary>
        protected internal IDbDataParameter CreateParameter(string parameterName, SqlDbType parameterType, object value)
        {
            var parameter = new SqlParameter(parameterName, parameterType);
            parameter.Value = value;
            return parameter;
        }

        protected internal IDbDataParameter CreateParameter(string parameterName, SqlDbType parameterType, object value, int size)
        {
            var parameter = new SqlParameter(parameterName, parameterType, size);
            parameter.Value = value;
            return parameter;
        }

        /// <summary>
        /// Clearing the cached version before the base runs makes the next DatabaseVersion read
        /// query the upgraded schema and recompute the password format.
        /// </summary>
        protected override void OnUpgradeFinished(bool isFirstQuery)
        {
            this.version = -1;
            base.OnUpgradeFinished(isFirstQuery);
        }

        /// <summary>
        /// Runs the index clean-up in ConfirmDatabase; the base implementation is not called.
        /// </summary>
        protected override void OnUpgradeCompleted(bool isFirstQuery)
        {
            this.ConfirmDatabase();
        }

        /// <summary>
        /// These factory overrides each return a new instance of the concrete type this source
        /// supplies for the matching base hook.
        /// </summary>
        protected override AttachmentDataSourceBase CreateAbstractCacheManagerInstance()
        {
            return new AlwaysEnabledFeature();
        }

        protected override IDbDataAdapter CreateDataAdapter(IDbCommand command)
        {
            return new SqlDataAdapter() { SelectCommand = command as SqlCommand };
        }

        protected override HandbookProviderBase CreateHistoryManagerInstance()
        {
            return new SecureGroupNode();
        }

        protected override DataSourceInfoSection CreateImportManagerInstance()
        {
            return new SqlServerDataSourceNode();
        }

        protected override ConnectionInfo CreateHealthCheckInstance()
        {
            return new ConnectionLogSqlStore();
        }

        protected override IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }

        protected override RepositoryBase CreateSchemaUpgrader()
        {
            return new SqlServerUserSecurity();
        }

        protected override ConnectionStatePolicyBase CreateWellKnownConstantsInstance()
        {
            return new UnrestrictedHandbookPolicy();
        }

        protected override NodeBase CreateWellKnownSecurityGroupTemplatesInstance()
        {
            return new PlaceholderNode();
        }

        /// <summary>
        /// Before the database is ready for queries, the three Azure AD or Windows token modes
        /// report no transaction support, and every other mode reports support. Once the database
        /// is ready, every mode reports support.
        /// </summary>
        protected override bool CanUseTransactions()
        {
            if (!this.ReadyToQueryDatabase)
            {
                if (LoginMode == SqlServerLoginMode.ActiveDirectoryInteractive
                    || LoginMode == SqlServerLoginMode.ActiveDirectoryPassword
                    || LoginMode == SqlServerLoginMode.IntegratedWindowsAuthentication)
                    return false;

                return true;
            }

            return true;
        }

        /// <summary>
        /// Runs the health-check stored procedure, which returns one name/value row per check, and
        /// reports true only when every value read is non-zero. For example, rows (A,1) and (B,0)
        /// give false and start the report. No rows gives true.
        /// </summary>
        protected override bool IsLoggingEnabled(Logger.LogKey outputContext)
        {
            Dictionary<string, int> results = new Dictionary<string, int>();
            bool rValue = true;

            using (IDbConnection cn = this.OpenConnection(null, false))
            {
                cn.Open();
                using (var dr = this.ExecuteReader3("dbo.spRdmsHealthCheckResults", cn, null))
                {
                    while (dr.Read())
                    {
                        try
                        {
                            string name = DevUtils.DataReaderUtils.ReadString(dr, 0);
                            int value = DevUtils.DataReaderUtils.ReadInt(dr, 1, 0);

                            // A duplicate name makes Dictionary.Add throw before the value is
                            // combined, so that row is only logged and does not affect the result.
                            results.Add(name, value);

                            rValue &= value != 0;
                        }
                        catch (Exception ex)
                        {
                            Logger.IsRetryable("Error while reading SQL SP Health Check result.");
                            bool errorHandled = Logger.IsRetryable(ex);
                            Logger.WriteOutput(StringTable.DecodeString(47910) + ex, outputContext);
                        }
                    }
                }
            }

            if (!rValue)
            {
                GenerateHealthCheckReport(results);
            }

            return rValue;
        }

        /// <summary>
        /// Registers the schema scripts, one string-table entry per step, in the order of these
        /// calls. Some entries appear at several positions, so each call is a separate step, and
        /// adding or removing one changes the place of everything after it.
        /// </summary>
        protected override void CreateSchema()
        {
            AddStep(StringTable.DecodeString(418703), true, null);
            AddStep(StringTable.DecodeString(419231), true, null);
            AddStep(StringTable.DecodeString(420027), true, null);
            AddStep(StringTable.DecodeString(420605), true, null);
            AddStep(StringTable.DecodeString(421843), true, null);
            AddStep(StringTable.DecodeString(422579), true, null);
            AddStep(StringTable.DecodeString(424611), true, null);
            AddStep(StringTable.DecodeString(425255), true, null);
            AddStep(StringTable.DecodeString(425429), true, null);
            AddStep(StringTable.DecodeString(426009), true, null);
            AddStep(StringTable.DecodeString(426335), true, null);
            AddStep(StringTable.DecodeString(426703), true, null);
            AddStep(StringTable.DecodeString(434257), true, null);
            AddStep(StringTable.DecodeString(434671), true, null);
            AddStep(StringTable.DecodeString(435053), true, null);
            AddStep(StringTable.DecodeString(436325), true, null);
            AddStep(StringTable.DecodeString(436753), true, null);
            AddStep(StringTable.DecodeString(437133), true, null);
            AddStep(StringTable.DecodeString(437483), true, null);
            AddStep(StringTable.DecodeString(438161), true, null);
            AddStep(StringTable.DecodeString(439197), true, null);
            AddStep(StringTable.DecodeString(439539), true, null);
            AddStep(StringTable.DecodeString(441025), true, null);
            AddStep(StringTable.DecodeString(441413), true, null);
            AddStep(StringTable.DecodeString(442547), true, null);
            AddStep(StringTable.DecodeString(459299), true, null);
            AddStep(StringTable.DecodeString(460027), true, null);
            AddStep(StringTable.DecodeString(463123), true, null);
            AddStep(StringTable.DecodeString(463465), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465454), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(468320), true, null);
            AddStep(StringTable.DecodeString(468622), true, null);
            AddStep(StringTable.DecodeString(468928), true, null);
            AddStep(StringTable.DecodeString(470328), true, null);
            AddStep(StringTable.DecodeString(470508), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(471374), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(471514), true, null);
            AddStep(StringTable.DecodeString(474998), true, null);
            AddStep(StringTable.DecodeString(476684), true, null);
            AddStep(StringTable.DecodeString(477010), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(477398), true, null);
            AddStep(StringTable.DecodeString(477564), true, null);
            AddStep(StringTable.DecodeString(477754), true, null);
            AddStep(StringTable.DecodeString(477986), true, null);
            AddStep(StringTable.DecodeString(478502), true, null);
            AddStep(StringTable.DecodeString(479420), true, null);
            AddStep(StringTable.DecodeString(479764), true, null);
            AddStep(StringTable.DecodeString(480634), true, null);
            AddStep(StringTable.DecodeString(480918), true, null);
            AddStep(StringTable.DecodeString(481828), true, null);
            AddStep(StringTable.DecodeString(482794), true, null);
            AddStep(StringTable.DecodeString(483158), true, null);
            AddStep(StringTable.DecodeString(483538), true, null);
            AddStep(StringTable.DecodeString(483538), true, null);
            AddStep(StringTable.DecodeString(483926), true, null);
            AddStep(StringTable.DecodeString(484688), true, null);
            AddStep(StringTable.DecodeString(485046), true, null);
            AddStep(StringTable.DecodeString(485412), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(485794), true, null);
            AddStep(StringTable.DecodeString(486550), true, null);
            AddStep(StringTable.DecodeString(487998), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(488812), true, null);
            AddStep(StringTable.DecodeString(489148), true, null);
            AddStep(StringTable.DecodeString(489624), true, null);
            // The only step in the list registered with false as its second argument, and its
            // script is empty.
            AddStep(string.Empty, false, null);
            AddStep(StringTable.DecodeString(489870), true, null);
            AddStep(StringTable.DecodeString(490144), true, null);
            AddStep(StringTable.DecodeString(491534), true, null);
            AddStep(StringTable.DecodeString(492522), true, null);
            AddStep(StringTable.DecodeString(492994), true, null);
            AddStep(StringTable.DecodeString(493466), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(493808), true, null);
            AddStep(StringTable.DecodeString(495248), true, null);
            // Seed steps combine two string-table entries through FormatSeedValue instead of using
            // one script directly.
            AddStep(FormatSeedValue(StringTable.DecodeString(122564), StringTable.DecodeString(68656)), true, null);
            AddStep(FormatSeedValue(StringTable.DecodeString(120359), StringTable.DecodeString(495606)), true, null);
            AddStep(FormatSeedValue(StringTable.DecodeString(68598), StringTable.DecodeString(495606)), true, null);
            AddStep(FormatSeedValue(StringTable.DecodeString(122564), StringTable.DecodeString(495606)), true, null);
            AddStep(StringTable.DecodeString(495627), true, null);
            AddStep(StringTable.DecodeString(496037), true, null);
            AddStep(StringTable.DecodeString(496441), true, null);
            AddStep(StringTable.DecodeString(496835), true, null);
            AddStep(StringTable.DecodeString(497157), true, null);
            AddStep(StringTable.DecodeString(497399), true, null);
            AddStep(StringTable.DecodeString(497649), true, null);
            AddStep(StringTable.DecodeString(498107), true, null);
            AddStep(StringTable.DecodeString(499001), true, null);
            AddStep(StringTable.DecodeString(500037), true, null);
            AddStep(StringTable.DecodeString(501259), true, null);
            AddStep(StringTable.DecodeString(502089), true, null);
            AddStep(StringTable.DecodeString(502735), true, null);
            AddStep(StringTable.DecodeString(503443), true, null);
            AddStep(StringTable.DecodeString(503885), true, null);
            AddStep(StringTable.DecodeString(504403), true, null);
            AddStep(StringTable.DecodeString(505273), true, null);
            AddStep(StringTable.DecodeString(506519), true, null);
            AddStep(StringTable.DecodeString(507551), true, null);
            AddStep(StringTable.DecodeString(508699), true, null);
            AddStep(StringTable.DecodeString(509761), true, null);
            AddStep(StringTable.DecodeString(510613), true, null);
            AddStep(StringTable.DecodeString(511571), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(512537), true, null);
            AddStep(StringTable.DecodeString(513773), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(514631), true, null);
            AddStep(StringTable.DecodeString(515957), true, null);
            AddStep(StringTable.DecodeString(516909), true, null);
            AddStep(StringTable.DecodeString(517373), true, null);
            AddStep(StringTable.DecodeString(517997), true, null);
            AddStep(StringTable.DecodeString(518473), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(518907), true, null);
            AddStep(StringTable.DecodeString(519313), true, null);
            AddStep(StringTable.DecodeString(519701), true, null);
            AddStep(StringTable.DecodeString(520171), true, null);
            AddStep(StringTable.DecodeString(520613), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(521069), true, null);
            AddStep(StringTable.DecodeString(521439), true, null);
            AddStep(StringTable.DecodeString(521837), true, null);
            AddStep(StringTable.DecodeString(522209), true, null);
            AddStep(StringTable.DecodeString(522597), true, null);
            AddStep(StringTable.DecodeString(523373), true, null);
            AddStep(StringTable.DecodeString(523863), true, null);
            AddStep(StringTable.DecodeString(527911), true, null);
            AddStep(StringTable.DecodeString(528597), true, null);
            AddStep(StringTable.DecodeString(530779), true, null);
            AddStep(StringTable.DecodeString(531077), true, null);
            AddStep(StringTable.DecodeString(531375), true, null);
            AddStep(StringTable.DecodeString(531627), true, null);
            AddStep(StringTable.DecodeString(532081), true, null);
            AddStep(StringTable.DecodeString(532547), true, null);
            AddStep(StringTable.DecodeString(532911), true, null);
            AddStep(StringTable.DecodeString(533247), true, null);
            AddStep(StringTable.DecodeString(533607), true, null);
            AddStep(StringTable.DecodeString(534011), true, null);
            AddStep(StringTable.DecodeString(536369), true, null);
            AddStep(StringTable.DecodeString(537875), true, null);
            AddStep(StringTable.DecodeString(541699), true, null);
            AddStep(StringTable.DecodeString(542967), true, null);
            AddStep(StringTable.DecodeString(543259), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(545369), true, null);
            AddStep(StringTable.DecodeString(546425), true, null);
            AddStep(FormatSeedValue(StringTable.DecodeString(123380), StringTable.DecodeString(546903)), true, null);
            AddStep(FormatSeedValue(StringTable.DecodeString(122564), StringTable.DecodeString(546903)), true, null);
            AddStep(StringTable.DecodeString(546924), true, null);
            AddStep(StringTable.DecodeString(547418), true, null);
            AddStep(StringTable.DecodeString(547912), true, null);
            AddStep(StringTable.DecodeString(523373), true, null);
            AddStep(StringTable.DecodeString(548352), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(548584), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(548964), true, null);
            AddStep(string.Empty, true, null);
            AddStep(StringTable.DecodeString(549031), true, null);
            AddStep(StringTable.DecodeString(549513), true, null);
            AddStep(StringTable.DecodeString(549911), true, null);
            AddStep(StringTable.DecodeString(550279), true, null);
            AddStep(StringTable.DecodeString(550735), true, null);
            AddStep(StringTable.DecodeString(551085), true, null);
            AddStep(StringTable.DecodeString(551433), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(552773), true, null);
            AddStep(StringTable.DecodeString(554795), true, null);
            AddStep(StringTable.DecodeString(555181), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(555627), true, null);
            AddStep(StringTable.DecodeString(556849), true, null);
            AddStep(StringTable.DecodeString(557191), true, null);
            AddStep(StringTable.DecodeString(557551), true, null);
            AddStep(StringTable.DecodeString(557909), true, null);
            AddStep(StringTable.DecodeString(558297), true, null);
            AddStep(StringTable.DecodeString(558789), true, null);
            AddStep(StringTable.DecodeString(559287), true, null);
            AddStep(StringTable.DecodeString(559791), true, null);
            AddStep(StringTable.DecodeString(560337), true, null);
            AddStep(StringTable.DecodeString(560438), true, null);
            AddStep(StringTable.DecodeString(560541), true, null);
            AddStep(StringTable.DecodeString(560646), true, null);
            AddStep(StringTable.DecodeString(560765), true, null);
            AddStep(StringTable.DecodeString(561619), true, null);
            AddStep(StringTable.DecodeString(563521), true, null);
            AddStep(StringTable.DecodeString(563893), true, null);
            AddStep(StringTable.DecodeString(564281), true, null);
            AddStep(StringTable.DecodeString(564665), true, null);
            AddStep(StringTable.DecodeString(565041), true, null);
            AddStep(StringTable.DecodeString(565429), true, null);
            AddStep(StringTable.DecodeString(565809), true, null);
            AddStep(StringTable.DecodeString(567769), true, null);
            AddStep(StringTable.DecodeString(568875), true, null);
            AddStep(StringTable.DecodeString(569587), true, null);
            AddStep(StringTable.DecodeString(571209), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(572449), true, null);
            AddStep(StringTable.DecodeString(574231), true, null);
            AddStep(StringTable.DecodeString(577895), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(582155), true, null);
            AddStep(StringTable.DecodeString(583409), true, null);
            AddStep(StringTable.DecodeString(584293), true, null);
            AddStep(StringTable.DecodeString(584619), true, null);
            AddStep(StringTable.DecodeString(584971), true, null);
            AddStep(StringTable.DecodeString(585409), true, null);
            AddStep(StringTable.DecodeString(587397), true, null);
            AddStep(StringTable.DecodeString(592761), true, null);
            AddStep(StringTable.DecodeString(593229), true, null);
            AddStep(StringTable.DecodeString(593591), true, null);
            AddStep(StringTable.DecodeString(593835), true, null);
            AddStep(StringTable.DecodeString(546425), true, null);
            AddStep(StringTable.DecodeString(595583), true, null);
            AddStep(StringTable.DecodeString(595991), true, null);
            AddStep(StringTable.DecodeString(596599), true, null);
            AddStep(StringTable.DecodeString(596907), true, null);
            AddStep(StringTable.DecodeString(598611), true, null);
            AddStep(StringTable.DecodeString(599593), true, null);
            AddStep(StringTable.DecodeString(600239), true, null);
            AddStep(StringTable.DecodeString(600659), true, null);
            AddStep(StringTable.DecodeString(601063), true, null);
            AddStep(StringTable.DecodeString(601459), true, null);
            AddStep(StringTable.DecodeString(602067), true, null);
            AddStep(StringTable.DecodeString(602423), true, null);
            AddStep(StringTable.DecodeString(604739), true, null);
            AddStep(StringTable.DecodeString(605733), true, null);
            AddStep(StringTable.DecodeString(606091), true, null);
            AddStep(StringTable.DecodeString(607217), true, null);
            AddStep(StringTable.DecodeString(607543), true, null);
            AddStep(StringTable.DecodeString(608481), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(609603), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(609883), true, null);
            AddStep(StringTable.DecodeString(610137), true, null);
            AddStep(StringTable.DecodeString(610507), true, null);
            AddStep(StringTable.DecodeString(610901), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(611259), true, null);
            AddStep(StringTable.DecodeString(611617), true, null);
            AddStep(StringTable.DecodeString(612113), true, null);
            AddStep(StringTable.DecodeString(612491), true, null);
            AddStep(StringTable.DecodeString(613015), true, null);
            AddStep(StringTable.DecodeString(614103), true, null);
            AddStep(StringTable.DecodeString(616969), true, null);
            AddStep(StringTable.DecodeString(618359), true, null);
            AddStep(StringTable.DecodeString(619827), true, null);
            AddStep(StringTable.DecodeString(620237), true, null);
            AddStep(StringTable.DecodeString(620577), true, null);
            AddStep(StringTable.DecodeString(620917), true, null);
            AddStep(StringTable.DecodeString(621283), true, null);
            AddStep(StringTable.DecodeString(621701), true, null);
            AddStep(StringTable.DecodeString(622385), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(623007), true, null);
            AddStep(StringTable.DecodeString(623435), true, null);
            AddStep(StringTable.DecodeString(623707), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(624789), true, null);
            AddStep(StringTable.DecodeString(624937), true, null);
            AddStep(StringTable.DecodeString(625325), true, null);
            AddStep(StringTable.DecodeString(626659), true, null);
            AddStep(StringTable.DecodeString(628029), true, null);
            AddStep(StringTable.DecodeString(628397), true, null);
            AddStep(StringTable.DecodeString(628801), true, null);
            AddStep(StringTable.DecodeString(629461), true, null);
            AddStep(StringTable.DecodeString(630379), true, null);
            AddStep(StringTable.DecodeString(630939), true, null);
            AddStep(StringTable.DecodeString(631719), true, null);
            AddStep(StringTable.DecodeString(632151), true, null);
            AddStep(StringTable.DecodeString(632673), true, null);
            AddStep(StringTable.DecodeString(634041), true, null);
            AddStep(StringTable.DecodeString(636059), true, null);
            AddStep(StringTable.DecodeString(636523), true, null);
            AddStep(StringTable.DecodeString(637101), true, null);
            AddStep(StringTable.DecodeString(638311), true, null);
            AddStep(StringTable.DecodeString(641005), true, null);
            AddStep(StringTable.DecodeString(643441), true, null);
            AddStep(StringTable.DecodeString(643887), true, null);
            AddStep(StringTable.DecodeString(644609), true, null);
            AddStep(StringTable.DecodeString(645043), true, null);
            AddStep(StringTable.DecodeString(645473), true, null);
            AddStep(StringTable.DecodeString(645943), true, null);
            AddStep(StringTable.DecodeString(646727), true, null);
            AddStep(StringTable.DecodeString(647075), true, null);
            AddStep(StringTable.DecodeString(647993), true, null);
            AddStep(StringTable.DecodeString(648371), true, null);
            AddStep(StringTable.DecodeString(649919), true, null);
            AddStep(StringTable.DecodeString(650375), true, null);
            AddStep(StringTable.DecodeString(651639), true, null);
            AddStep(StringTable.DecodeString(652155), true, null);
            AddStep(StringTable.DecodeString(654927), true, null);
            AddStep(StringTable.DecodeString(656689), true, null);
            AddStep(StringTable.DecodeString(657669), true, null);
            AddStep(StringTable.DecodeString(659457), true, null);
            AddStep(StringTable.DecodeString(661209), true, null);
            AddStep(StringTable.DecodeString(661639), true, null);
            AddStep(StringTable.DecodeString(662077), true, null);
            AddStep(StringTable.DecodeString(662551), true, null);
            AddStep(StringTable.DecodeString(663201), true, null);
            AddStep(StringTable.DecodeString(663569), true, null);
            AddStep(StringTable.DecodeString(663973), true, null);
            AddStep(StringTable.DecodeString(664395), true, null);
            AddStep(StringTable.DecodeString(665009), true, null);
            AddStep(StringTable.DecodeString(665615), true, null);
            AddStep(StringTable.DecodeString(666221), true, null);
            AddStep(StringTable.DecodeString(667023), true, null);
            AddStep(StringTable.DecodeString(667731), true, null);
            AddStep(StringTable.DecodeString(668415), true, null);
            AddStep(StringTable.DecodeString(669093), true, null);
            AddStep(StringTable.DecodeString(670009), true, null);
            AddStep(StringTable.DecodeString(670821), true, null);
            AddStep(StringTable.DecodeString(671551), true, null);
            AddStep(StringTable.DecodeString(671813), true, null);
            AddStep(StringTable.DecodeString(672189), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(672593), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(672883), true, null);
            AddStep(StringTable.DecodeString(674371), true, null);
            AddStep(StringTable.DecodeString(675047), true, null);
            AddStep(StringTable.DecodeString(675767), true, null);
            AddStep(StringTable.DecodeString(676773), true, null);
            AddStep(StringTable.DecodeString(677097), true, null);
            AddStep(StringTable.DecodeString(677549), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(678043), true, null);
            AddStep(StringTable.DecodeString(680211), true, null);
            AddStep(StringTable.DecodeString(681175), true, null);
            AddStep(StringTable.DecodeString(683271), true, null);
            AddStep(StringTable.DecodeString(683947), true, null);
            AddStep(StringTable.DecodeString(686029), true, null);
            AddStep(StringTable.DecodeString(686757), true, null);
            AddStep(StringTable.DecodeString(689305), true, null);
            AddStep(StringTable.DecodeString(692011), true, null);
            AddStep(StringTable.DecodeString(692435), true, null);
            AddStep(StringTable.DecodeString(697303), true, null);
            AddStep(StringTable.DecodeString(699769), true, null);
            AddStep(StringTable.DecodeString(699864), true, null);
            AddStep(StringTable.DecodeString(700276), true, null);
            AddStep(StringTable.DecodeString(700416), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(701166), true, null);
            AddStep(StringTable.DecodeString(702362), true, null);
            AddStep(StringTable.DecodeString(593591), true, null);
            AddStep(StringTable.DecodeString(704228), true, null);
            AddStep(StringTable.DecodeString(705320), true, null);
            AddStep(StringTable.DecodeString(705688), true, null);
            AddStep(StringTable.DecodeString(706678), true, null);
            AddStep(StringTable.DecodeString(707466), true, null);
            AddStep(StringTable.DecodeString(707870), true, null);
            AddStep(StringTable.DecodeString(709784), true, null);
            AddStep(StringTable.DecodeString(710124), true, null);
            AddStep(StringTable.DecodeString(712910), true, null);
            AddStep(StringTable.DecodeString(714184), true, null);
            AddStep(StringTable.DecodeString(714682), true, null);
            AddStep(StringTable.DecodeString(714787), true, null);
            AddStep(StringTable.DecodeString(715133), true, null);
            AddStep(StringTable.DecodeString(465367), true, null);
            AddStep(StringTable.DecodeString(715501), true, null);
            AddStep(StringTable.DecodeString(716539), true, null);
            AddStep(StringTable.DecodeString(717581), true, null);
            AddStep(StringTable.DecodeString(717959), true, null);
            AddStep(StringTable.DecodeString(718381), true, null);
            AddStep(StringTable.DecodeString(718787), true, null);
            AddStep(StringTable.DecodeString(719267), true, null);
            AddStep(StringTable.DecodeString(719949), true, null);
            AddStep(StringTable.DecodeString(720417), true, null);
            AddStep(StringTable.DecodeString(723125), true, null);
            AddStep(StringTable.DecodeString(724695), true, null);
            AddStep(StringTable.DecodeString(725371), true, null);
            AddStep(StringTable.DecodeString(725703), true, null);
            AddStep(StringTable.DecodeString(726063), true, null);
            AddStep(StringTable.DecodeString(727455), true, null);
            AddStep(StringTable.DecodeString(729517), true, null);
            AddStep(StringTable.DecodeString(729981), true, null);
            AddStep(StringTable.DecodeString(732347), true, null);
            AddStep(StringTable.DecodeString(732867), true, null);
            AddStep(StringTable.DecodeString(733283), true, null);
            AddStep(StringTable.DecodeString(740855), true, null);
            AddStep(StringTable.DecodeString(743657), true, null);
            AddStep(StringTable.DecodeString(748489), true, null);
            AddStep(StringTable.DecodeString(749039), true, null);
            AddStep(StringTable.DecodeString(751957), true, null);
            AddStep(StringTable.DecodeString(752761), true, null);
            AddStep(StringTable.DecodeString(753319), true, null);
            AddStep(StringTable.DecodeString(754001), true, null);
            AddStep(StringTable.DecodeString(755231), true, null);
            AddStep(StringTable.DecodeString(756127), true, null);
            AddStep(StringTable.DecodeString(756371), true, null);
            AddStep(StringTable.DecodeString(757697), true, null);
            AddStep(StringTable.DecodeString(758481), true, null);
            AddStep(string.Empty, true, null);
            AddStep(StringTable.DecodeString(758867), true, null);
            AddStep(StringTable.DecodeString(759277), true, null);
            AddStep(StringTable.DecodeString(761069), true, null);
            AddStep(StringTable.DecodeString(761441), true, null);
            AddStep(StringTable.DecodeString(763727), true, null);
            AddStep(StringTable.DecodeString(764279), true, null);
            AddStep(string.Empty, true, null);
            AddStep(StringTable.DecodeString(764927), true, null);
            AddStep(StringTable.DecodeString(765285), true, null);
            AddStep(string.Empty, true, null);
            AddStep(StringTable.DecodeString(765769), true, null);
            AddStep(StringTable.DecodeString(766329), true, null);
            AddStep(StringTable.DecodeString(766923), true, null);
            AddStep(StringTable.DecodeString(768471), true, null);
            AddStep(StringTable.DecodeString(770729), true, null);
            AddStep(StringTable.DecodeString(777487), true, null);
            AddStep(StringTable.DecodeString(781499), true, null);
            AddStep(StringTable.DecodeString(784093), true, null);
            AddStep(StringTable.DecodeString(785051), true, null);
            AddStep(StringTable.DecodeString(786721), true, null);
            AddStep(StringTable.DecodeString(789581), true, null);
            AddStep(StringTable.DecodeString(789851), true, null);
            AddStep(StringTable.DecodeString(790093), true, null);
            AddStep(StringTable.DecodeString(791077), true, null);
            AddStep(StringTable.DecodeString(791495), true, null);
            AddStep(StringTable.DecodeString(791867), true, null);
            AddStep(StringTable.DecodeString(792333), true, null);
            AddStep(StringTable.DecodeString(792695), true, null);
            AddStep(StringTable.DecodeString(793087), true, null);
            AddStep(StringTable.DecodeString(793411), true, null);
            AddStep(StringTable.DecodeString(794537), true, null);
            AddStep(StringTable.DecodeString(794995), true, null);
            AddStep(StringTable.DecodeString(798385), true, null);
            AddStep(StringTable.DecodeString(798781), true, null);
            AddStep(StringTable.DecodeString(799281), true, null);
            AddStep(StringTable.DecodeString(801023), true, null);
            AddStep(StringTable.DecodeString(801503), true, null);
            // The last twelve steps are registered through AddDisabledStep rather than AddStep.
            AddDisabledStep(StringTable.DecodeString(802993), true, null);
            AddDisabledStep(StringTable.DecodeString(803679), true, null);
            AddDisabledStep(StringTable.DecodeString(804163), true, null);
            AddDisabledStep(StringTable.DecodeString(804677), true, null);
            AddDisabledStep(StringTable.DecodeString(806731), true, null);
            AddDisabledStep(StringTable.DecodeString(807929), true, null);
            AddDisabledStep(StringTable.DecodeString(808829), true, null);
            AddDisabledStep(StringTable.DecodeString(810271), true, null);
            AddDisabledStep(StringTable.DecodeString(811243), true, null);
            AddDisabledStep(StringTable.DecodeString(812619), true, null);
            AddDisabledStep(StringTable.DecodeString(813975), true, null);
            AddDisabledStep(StringTable.DecodeString(816519), true, null);
        }

        /// <summary>
        /// Registers 25 final steps through AddFinalStep once the schema is ready.
        /// </summary>
        protected override void OnSchemaReady()
        {
            AddFinalStep(StringTable.DecodeString(819379), true, null);
            AddFinalStep(StringTable.DecodeString(821253), true, null);
            AddFinalStep(StringTable.DecodeString(824883), true, null);
            AddFinalStep(StringTable.DecodeString(829065), true, null);
            AddFinalStep(StringTable.DecodeString(829511), true, null);
            AddFinalStep(StringTable.DecodeString(829961), true, null);
            AddFinalStep(StringTable.DecodeString(830427), true, null);
            AddFinalStep(StringTable.DecodeString(830877), true, null);
            AddFinalStep(StringTable.DecodeString(831311), true, null);
            AddFinalStep(StringTable.DecodeString(831777), true, null);
            AddFinalStep(StringTable.DecodeString(832235), true, null);
            AddFinalStep(StringTable.DecodeString(832677), true, null);
            AddFinalStep(StringTable.DecodeString(833077), true, null);
            AddFinalStep(StringTable.DecodeString(833457), true, null);
            AddFinalStep(StringTable.DecodeString(833859), true, null);
            AddFinalStep(StringTable.DecodeString(834285), true, null);
            AddFinalStep(StringTable.DecodeString(834505), true, null);
            AddFinalStep(StringTable.DecodeString(834831), true, null);
            AddFinalStep(StringTable.DecodeString(835181), true, null);
            AddFinalStep(StringTable.DecodeString(835559), true, null);
            AddFinalStep(StringTable.DecodeString(835901), true, null);
            AddFinalStep(StringTable.DecodeString(836239), true, null);
            AddFinalStep(StringTable.DecodeString(836487), true, null);
            AddFinalStep(StringTable.DecodeString(836785), true, null);
            AddFinalStep(StringTable.DecodeString(837085), true, null);
        }

        /// <summary>
        /// Forces Azure SQL host form. The value is trimmed, "tcp:" is added when missing, and
        /// ".database.windows.net" is appended when missing; for example, "myserver" becomes
        /// "tcp:myserver.database.windows.net". The checks are case-sensitive, and null or empty
        /// input comes back unchanged.
        /// </summary>
        private static string GetAzureDataSource(string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource))
                return dataSource;

            dataSource = dataSource.Trim();

            if (!dataSource.StartsWith("tcp:"))
                dataSource = "tcp:" + dataSource;

            if (!dataSource.EndsWith(".database.windows.net"))
                dataSource += ".database.windows.net";

            return dataSource;
        }

        /// <summary>
        /// A fixed key shared by the Password and ForceConnectionString encodings. Values already
        /// stored in SafePassword and SafeForceConnectionString would no longer decode if it
        /// changed.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "SQLServer";
        }

        /// <summary>
        /// Deletes rows whose ConnectionType is Favorite, RDConnection, RDP or RDG. The loop runs
        /// backwards because Delete removes rows that were only added, and going backwards keeps
        /// the remaining indexes valid. A null table or a missing column is a no-op.
        /// </summary>
        private static void ResetTableHistory(DataTable connections)
        {
            if (connections == null)
                return;

            if (!connections.Columns.Contains("ConnectionType"))
                return;

            for (int i = connections.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = connections.Rows[i];

                // The direct string cast throws on a DBNull ConnectionType.
                string type = (string)dr["ConnectionType"];

                if (type == "Favorite" || type == "RDConnection" || type == "RDP" || type == "RDG")
                {
                    dr.Delete();
                }
            }
        }

        /// <summary>
        /// Reads the schema version with a 15-second timeout. A DataSourceException propagates as
        /// is, and an access error is wrapped in one. Any other failure, or a null connection,
        /// returns -1 so that DatabaseVersion tries again later.
        /// </summary>
        private int CheckDatabaseVersion()
        {
            try
            {
                using (IDbConnection connection = this.OpenConnection(15, false))
                {
                    if (connection == null)
                        return -1;

                    connection.Open();

                    return base.ExecuteScalar("SELECT VERSION FROM dbo.[tbDatabaseVersion](NOLOCK)", connection, null);
                }
            }
            catch (DataSourceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.MatchesException<SqlAccessException>(ex, Array.Empty<string>()))
                {
                    throw new DataSourceException(ex);
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Runs the index clean-up query from the string table. A failed query or an empty result
        /// does nothing. For each row, a null MinVersion is skipped, a null MaxVersion drops the
        /// index named in MinVersion from TableName, and otherwise a templated command runs. Any
        /// "dbo." prefix is removed from both names first.
        /// </summary>
        private void ConfirmDatabase()
        {
            DataTable dataTable = null;

            try
            {
                dataTable = this.ExecuteDataTable(StringTable.DecodeString(415087), null);
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
            }

            if (dataTable == null)
                return;

            if (dataTable.Rows.Count == 0)
                return;

            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    if (row.IsNull("MinVersion"))
                    {
                        continue;
                    }

                    if (row.IsNull("MaxVersion"))
                    {
                        this.ExecuteCommand(string.Format("DROP INDEX [{0}] ON [{1}]", row["MinVersion"].ToString().Replace("dbo.", string.Empty), row["TableName"].ToString().Replace("dbo.", string.Empty)));
                        continue;
                    }

                    this.ExecuteCommand(string.Format(StringTable.DecodeString(418069), row["MinVersion"].ToString().Replace("dbo.", string.Empty), row["TableName"].ToString().Replace("dbo.", string.Empty)));
                }
                catch (Exception ex)
                {
                    Logger.IsRetryable(ex);
                }
            }
        }

        /// <summary>
        /// Fills the session credentials. It prompts when they are incomplete and either a prompt
        /// is forced or the saved User or Password is missing. Otherwise an empty session password
        /// is taken from the saved Password. For example, with an empty session,
        /// AlwaysAskForPassword false, User "sa" and a saved password, no prompt appears and the
        /// session gets "sa" and that password.
        /// </summary>
        private void ResolveToken()
        {
            bool hasCredentials = !DevUtils.StringUtils.IsNullOrEmpty(this.ConnectionPassword) && !string.IsNullOrEmpty(this.ConnectionUserName);

            if (!hasCredentials && (this.AlwaysAskForPassword || string.IsNullOrEmpty(this.User) || string.IsNullOrEmpty(this.Password)))
            {
                this.PromptForCredentials(this.User);
            }
            else if (DevUtils.StringUtils.IsNullOrEmpty(this.ConnectionPassword))
            {
                this.ConnectionPassword = DevUtils.StringUtils.ToSecureString(this.Password);
            }

            if (string.IsNullOrEmpty(this.ConnectionUserName))
                this.ConnectionUserName = PathNormalizer.GetValueOrDefault(this.User);

            if (string.IsNullOrEmpty(this.ConnectionDomain))
                this.ConnectionDomain = this.Domain;

            // The resolved credentials are registered under this data source's ID, so later
            // prompts in PromptForCredentials and ResolveLegacyToken find them.
            DataSourceManager.AddProfile(new DataSourceProfile(this.ID.ToString(), this.ConnectionUserName, string.Empty, this.ConnectionPassword));
        }

        /// <summary>
        /// Differs from ResolveToken in three ways. A stored entry for this ID replaces the session
        /// credentials first. The prompt is checked against the user table with a limit of three
        /// tries. The user name is normalized even when it came from the stored entry.
        /// </summary>
        private void ResolveLegacyToken()
        {
            Credential info = DataSourceManager.FindEntry(this.ID.ToString());
            if (info != null)
            {
                this.ConnectionUserName = info.UserName;
                this.ConnectionPassword = info.Password;
            }

            bool hasCredentials = !DevUtils.StringUtils.IsNullOrEmpty(this.ConnectionPassword) && !string.IsNullOrEmpty(this.ConnectionUserName);

            if (!hasCredentials && (this.AlwaysAskForPassword || string.IsNullOrEmpty(this.User) || string.IsNullOrEmpty(this.Password)))
            {
                this.PromptAndValidateCredentials(this.User);
            }
            else if (DevUtils.StringUtils.IsNullOrEmpty(this.ConnectionPassword))
            {
                this.ConnectionPassword = DevUtils.StringUtils.ToSecureString(this.Password);
            }

            if (string.IsNullOrEmpty(this.ConnectionUserName))
                this.ConnectionUserName = this.User;

            this.ConnectionUserName = PathNormalizer.GetValueOrDefault(this.ConnectionUserName);

            if (string.IsNullOrEmpty(this.ConnectionDomain))
                this.ConnectionDomain = this.Domain;

            DataSourceManager.AddProfile(new DataSourceProfile(this.ID.ToString(), this.ConnectionUserName, string.Empty, this.ConnectionPassword));
        }

        /// <summary>
        /// Reads rows with the query inside one ReadCommitted transaction and gives each row to the
        /// handler. The handler returns true when it appended an UPDATE and its parameters, and
        /// accepted rows are sent with ExecuteCommand every batchSize rows. For example, 250
        /// accepted rows with a batch size of 100 run commands of 100, 100 and 50. A null handler
        /// or empty query does nothing.
        /// </summary>
        private void ExecuteUsingBatch(string query, Func<IDataRecord, int, StringBuilder, List<IDbDataParameter>, bool> rowHandler, int batchSize = 100)
        {
            if (rowHandler == null || string.IsNullOrEmpty(query))
                return;

            using (IDbConnection connection = this.OpenConnection(null, false))
            {
                connection.Open();
                using (IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandType = CommandType.Text;
                        command.CommandText = query;

                        using (IDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                int count = 0;
                                StringBuilder sqlCommandText = new StringBuilder();
                                List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();

                                do
                                {
                                    if (rowHandler(reader, count, sqlCommandText, sqlParameters))
                                    {
                                        // Only accepted rows advance the counter, so rejected rows
                                        // leave no gap in the numbered parameter names.
                                        count++;
                                        if (count >= batchSize)
                                        {
                                            this.ExecuteCommand(sqlCommandText.ToString(), sqlParameters.ToArray());
                                            sqlParameters.Clear();
                                            sqlCommandText.Clear();
                                            count = 0;
                                        }
                                    }
                                }
                                while (reader.Read());

                                // Flushes the last partial batch; an empty result set never enters
                                // the loop and sends nothing.
                                if (count > 0)
                                {
                                    this.ExecuteCommand(sqlCommandText.ToString(), sqlParameters.ToArray());
                                }
                            }
                        }

                        transaction.Commit();
                    }
                }
            }
        }

        private void GenerateHealthCheckReport(Dictionary<string, int> results)
        {
        }

        /// <summary>
        /// The Azure host rewrite applies here whatever SqlAzure holds, and no user or password is
        /// set because the driver's ActiveDirectoryIntegrated method supplies the identity.
        /// </summary>
        private string GetConnectionStringForActiveDirectoryInteractive()
        {
            var conn = new SqlConnectionStringBuilder();
            conn.DataSource = GetAzureDataSource(this.ResolvedServer);
            conn.InitialCatalog = this.ResolvedDatabase;
            conn.Authentication = SqlAuthenticationMethod.ActiveDirectoryIntegrated;
            conn.ConnectTimeout = this.Timeout;

            return this.NormalizeTagList(conn.ToString());
        }

        /// <summary>
        /// Keywords come from string-table entries and are set through the builder's indexer. The
        /// user is the session name, and pooling is switched on.
        /// </summary>
        private string GetConnectionStringForIntegratedWindowsAuthentication()
        {
            var conn = new SqlConnectionStringBuilder();
            conn[StringTable.DecodeString(418296)] = this.ResolvedServer;
            conn.UserID = this.ConnectionUserName;
            conn[StringTable.DecodeString(418319)] = this.ResolvedDatabase;
            conn[StringTable.DecodeString(418350)] = this.Timeout;
            conn[StringTable.DecodeString(418381)] = true;
            conn.Pooling = true;

            string connectionString = conn.ToString();
            return this.NormalizeTagList(connectionString);
        }

        /// <summary>
        /// Uses the session credentials, unlike SqlServerConnectionString, which uses the saved
        /// ones, and always applies the Azure host rewrite.
        /// </summary>
        private string GetConnectionStringForActiveDirectoryPassword()
        {
            var conn = new SqlConnectionStringBuilder();
            conn.DataSource = GetAzureDataSource(this.ResolvedServer);
            conn.InitialCatalog = this.ResolvedDatabase;
            conn.Authentication = SqlAuthenticationMethod.ActiveDirectoryPassword;
            conn.ConnectTimeout = this.Timeout;
            conn.UserID = this.ConnectionUserName;
            conn.Password = DevUtils.StringUtils.FromSecureString(this.ConnectionPassword);

            return this.NormalizeTagList(conn.ToString());
        }

        /// <summary>
        /// Has two formats. In integrated security mode SSPI is used, with the user given as the
        /// domain-qualified name. Otherwise a plain SQL login is used. The raw Server and Database
        /// values are used, not the Resolved ones.
        /// </summary>
        private string GetConnectionString(string userName, string domain, string password)
        {
            if (this.IntegratedSecurity)
            {
                var comboConnectionString = string.Format(@"Data Source={0};Initial Catalog={1};Connect Timeout={2};Integrated Security=SSPI;User ID={3}", this.Server, this.Database, this.Timeout, Diagnostics2.Accounts.FormatUserName(domain, userName));
                comboConnectionString = this.NormalizeTagList(comboConnectionString);

                // The password is added through SqlConnectionStringBuilder rather than the format
                // string, so the builder quotes characters such as ';' that would otherwise split
                // the string.
                string biggerConnectionString = new SqlConnectionStringBuilder(comboConnectionString) { Password = password }.ToString();

                return biggerConnectionString;
            }
            else
            {
                var connectionString = string.Format(@"Data Source={0};Initial Catalog={1};User ID={2};Connect Timeout={3}", this.Server, this.Database, userName, this.Timeout);
                connectionString = this.NormalizeTagList(connectionString);

                string biggerConnectionString = new SqlConnectionStringBuilder(connectionString) { Password = password }.ToString();

                return biggerConnectionString;
            }
        }

        /// <summary>
        /// Resolves the session credentials first, which may prompt. It then builds an SSPI string
        /// with the session domain, user and password, the password again added through the
        /// builder.
        /// </summary>
        private string GetConnectionStringForAuthenticationType()
        {
            this.ResolveToken();

            string connectionString = string.Format(@"Data Source={0};Initial Catalog={1};Connect Timeout={2};Integrated Security=SSPI;User ID={3}", this.Server, this.Database, this.Timeout, Diagnostics2.Accounts.FormatUserName(this.ConnectionDomain, this.ConnectionUserName));
            connectionString = this.NormalizeTagList(connectionString);

            string biggerConnectionString = new SqlConnectionStringBuilder(connectionString) { Password = DevUtils.StringUtils.FromSecureString(this.ConnectionPassword) }.ToString();

            return biggerConnectionString;
        }

        /// <summary>
        /// On success only the in-memory flag on the given entity is cleared. Cancelling throws
        /// DataSourceException, which aborts Login.
        /// </summary>
        private void ChangeUserPasswordNow(UserEntity user)
        {
            if (Diagnostics2.Dialogs.ShowChangePassword(this.Security, (UserEntity)null, false))
            {
                user.UserAccount.UserMustChangePasswordAtNextLogon = false;
            }
            else
            {
                throw new DataSourceException();
            }
        }

        private void HandleIntegratedWindowsAuthentication(SqlConnectionStringBuilder connectionStringBuilder)
        {
        }

        /// <summary>
        /// Fills the SSPI user as the domain-qualified saved User and adds the decoded saved
        /// Password.
        /// </summary>
        private void HandleIntegratedSecurityDomainCredentials(SqlConnectionStringBuilder comboConnectionString)
        {
            comboConnectionString.UserID = UserNameFormatter.FormatUserName(this.Domain, PathNormalizer.GetValueOrDefault(this.User));
            comboConnectionString.Password = this.Password;
        }

        /// <summary>
        /// Loops until the user gets in or gives up. A stored credential entry for this ID ends it
        /// at once. Otherwise the dialog is shown, and a cancel throws DataSourceException. The
        /// entered values are tested with a real SQL connection, and after each failure a
        /// connection-error dialog is shown. Choosing Cancel there throws GoOfflineException.
        /// </summary>
        private void PromptForCredentials(string userName)
        {
            DialogResult messageBoxResult;
            do
            {
                Credential info = DataSourceManager.FindEntry(this.ID.ToString());
                if (info != null)
                {
                    this.ConnectionUserName = info.UserName;
                    this.ConnectionPassword = info.Password;
                    return;
                }

                LoginPasswordData data = Diagnostics2.Dialogs.PromptForLoginAndPassword(PathNormalizer.GetValueOrDefault(this.User), this.UserNameEditable, this.Database, this.Domain, this.IntegratedSecurity, false, false, true);
                if (data.Cancel)
                    throw new DataSourceException();

                // Remember-credentials saves the entry and turns off prompting before the
                // connection test, so a failed attempt is also saved.
                if (data.RememberCredentials)
                {
                    this.User = data.UserName;
                    this.Password = data.Password;
                    this.AlwaysAskForPassword = false;
                    this.UserNameEditable = false;
                }

                string message;
                if (this.CheckSQLConnect(data.UserName, data.Domain, data.Password, out message))
                {
                    this.ConnectionUserName = data.UserName;
                    this.ConnectionPassword = DevUtils.StringUtils.ToSecureString(data.Password);
                    this.ConnectionDomain = data.Domain;
                    return;
                }

                messageBoxResult = Diagnostics2.Dialogs.ShowConnectionError(this, message, true);
            }
            while (messageBoxResult != DialogResult.Cancel);

            throw new GoOfflineException();
        }

        /// <summary>
        /// Allows three tries, each counted only after a prompt that was not cancelled. For
        /// example, three wrong passwords take attempts from 2 to 1 to 0 and then throw
        /// DataSourceException. Only a validated entry is saved when remember is ticked, and it
        /// always becomes the session credentials.
        /// </summary>
        private void PromptAndValidateCredentials(string userName)
        {
            int attempts = 3;
            LoginPasswordData data;

            while (true)
            {
                data = Diagnostics2.Dialogs.PromptForLoginAndPassword(PathNormalizer.GetValueOrDefault(userName), this.UserNameEditable, this.Database, this.Domain, this.IntegratedSecurity, false, false, true);
                if (data.Cancel)
                    throw new DataSourceException();

                attempts--;

                if (this.ValidateCredentials(data.UserName, DevUtils.StringUtils.ToSecureString(data.Password)))
                    break;

                if (attempts <= 0)
                    throw new DataSourceException();
            }

            if (data.RememberCredentials)
            {
                this.User = data.UserName;
                this.Password = data.Password;
                this.AlwaysAskForPassword = false;
                this.UserNameEditable = false;
            }

            this.ConnectionUserName = data.UserName;
            this.ConnectionPassword = DevUtils.StringUtils.ToSecureString(data.Password);
            this.ConnectionDomain = data.Domain;
        }

        /// <summary>
        /// Tests credentials by opening a real connection built by GetConnectionString. The message
        /// is empty on success; on failure it carries the exception text, and the error is logged
        /// as well.
        /// </summary>
        private bool CheckSQLConnect(string userName, string domain, string password, out string message)
        {
            message = string.Empty;

            try
            {
                using (IDbConnection connection = this.CreateConnection(this.GetConnectionString(userName, domain, password)))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                Logger.HandleError(ex);

                return false;
            }
        }

        #endregion
    }
}
