/*
 * Manages users, logins and subscriptions for a SQL Server backed data source: it answers
 * capability questions about the connected server, saves, deletes and re-passwords users, and
 * stores subscriptions and two-factor data. Every database call goes through ServerDataSource,
 * which is Parent cast to the SQL Server data source type, and most writes run in a transaction
 * opened on a fresh connection. Saving a user branches on the SqlAzure flag into SaveAzureUser or
 * SaveOnPremisesUser. Both first check or create the server login, then write the user rows, then
 * grant database roles. Some capability answers, such as the database owner and the rights to
 * create logins or users, are queried once and cached in nullable fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.Utils;

namespace App
{
    public sealed class SqlServerUserSecurity : UserRepository
    {
        public static string EmptyPassword;
        /// <summary>
        /// Cached owner name read by LoadServerLogin; null means not loaded yet, and a failed load
        /// stores an empty string so that later reads don't query again.
        /// </summary>
        private string databaseOwner;
        /// <summary>
        /// Tri-state cache for CanCreateLogin: null until the first successful query, then true
        /// when that query counted more than zero.
        /// </summary>
        private bool? canCreateLogin;
        /// <summary>
        /// Cache for IsDatabaseOwner, filled together with databaseOwner by LoadServerLogin; a
        /// failed load stores false.
        /// </summary>
        private bool? isDatabaseOwner;
        /// <summary>
        /// Tri-state cache for CanCreateDatabaseUser, filled the same way as canCreateLogin but by
        /// a different query.
        /// </summary>
        private bool? canCreateDatabaseUser;
        /// <summary>
        /// Login name found by QueryLoginName or taken from the connection user name; once it is
        /// set, LoginName returns it without querying again.
        /// </summary>
        private string loginName;
        /// <summary>
        /// Hash format used by ApplyPasswordHash when writing new passwords; SHA2 by default, so
        /// new hashes get no separate salt unless a caller switches it to SHA1.
        /// </summary>
        private Daldevel.RemoteDesktopManager.UserEntityPasswordFormat passwordFormat = Daldevel.RemoteDesktopManager.UserEntityPasswordFormat.SHA2;

        public SqlServerUserSecurity()
        {
        }

        /// <summary>
        /// Loads owner data lazily: the first read runs LoadServerLogin, and a failed load yields
        /// an empty string rather than null.
        /// </summary>
        public override string DatabaseOwner
        {
            get
            {
                if (this.databaseOwner == null)
                {
                    if (!this.LoadServerLogin())
                    {
                        return string.Empty;
                    }
                }
                return this.databaseOwner;
            }
        }

        /// <summary>
        /// Resolves the effective login through a fixed priority, and every result passes through
        /// PathNormalizer. Order: no SQL Server data source gives the OS user; a database login
        /// gives ConnectionUserName, or User when that is empty; a cached loginName comes next;
        /// integrated modes use the restricted-runtime user or a server query; any other mode
        /// copies ConnectionUserName into the cache.
        /// </summary>
        public override string LoginName
        {
            get
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
                // Without a SQL Server parent there is no connection to inspect, so the process's
                // Windows user name stands in.
                if (isu == null) return PathNormalizer.Normalize(Environment.UserName);
                if (this.ServerDataSource.UseDBLogin)
                {
                    if (!string.IsNullOrEmpty(isu.ConnectionUserName))
                        return (PathNormalizer.Normalize(isu.ConnectionUserName));

                    return (PathNormalizer.Normalize(isu.User));
                }
                else if (!string.IsNullOrEmpty(this.loginName))
                {
                    return PathNormalizer.Normalize(this.loginName);
                }
                else
                {
                    // Both plain integrated security and the integrated-DB-credentials login mode
                    // take this branch, so the server decides the name rather than the connection
                    // string.
                    if (isu.IntegratedSecurity || isu.LoginMode == Daldevel.RemoteDesktopManager.SqlServerLoginMode.IntegratedDBCredentialsSecurity)
                    {
                        // In a restricted runtime the server is never queried; the in-app current
                        // user name is returned at once and nothing is cached.
                        if (AppRuntime.IsRestricted)
                            return PathNormalizer.Normalize(CurrentUser2.UserName2);
                        // The server is queried only once the data source reports it can run
                        // queries; until then the fallback below is used and loginName stays
                        // empty, so a later read tries again.
                        if (this.ServerDataSource.ReadyToQueryDatabase)
                        {
                            if (!AppRuntime.IsRestricted)
                                loginName = QueryLoginName();
                        }
                        // A failed or empty query result falls back to the current app user
                        // without caching, so the next read queries again.
                        if (string.IsNullOrEmpty(loginName)) return PathNormalizer.Normalize(CurrentUser2.UserName2);
                    }
                    else
                        loginName = isu.ConnectionUserName;

                    // When normalization yields null, the raw User value from the data source is
                    // returned instead.
                    return PathNormalizer.Normalize(loginName) ?? (isu.User);
                }
            }
        }

        public Daldevel.RemoteDesktopManager.UserEntityPasswordFormat PasswordFormat
        {
            get
            {
                return this.passwordFormat;
            }
            set
            {
                this.passwordFormat = value;
            }
        }

        public override bool CanManageUsers
        {
            get
            {
                return true;
            }
        }

        public override bool CanManageGroups
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Password changes are refused in a restricted runtime, when the current user may not
        /// change passwords, without a SQL Server parent, or when no connection user name is set.
        /// They are also refused when that name equals a fixed login name from the string table.
        /// </summary>
        public override bool CanChangePassword
        {
            get
            {
                if (AppRuntime.IsRestricted) return false;
                if (!CurrentUser2.IsChangePasswordAllowed) return false;

                Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
                if (isu == null) return false;

                if (!string.IsNullOrEmpty(isu.ConnectionUserName))
                    return isu.ConnectionUserName != StringTable.DecodeString(837417);
                else
                    return false;
            }
        }

        /// <summary>
        /// Same lazy pattern as DatabaseOwner; a failed LoadServerLogin returns false, and the
        /// failure also stores false in the cache.
        /// </summary>
        public override bool IsDatabaseOwner
        {
            get
            {
                if (!this.isDatabaseOwner.HasValue)
                {
                    if (!this.LoadServerLogin()) return false;
                }

                return this.isDatabaseOwner.GetValueOrDefault();
            }
        }

        public override bool SupportsUserTypes
        {
            get
            {
                return true;
            }
        }

        public override bool UsesSqlAzure
        {
            get
            {
                return this.IsSqlAzure;
            }
        }

        public override bool SupportsDeleteUser
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsSubscriptions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Answers false at once for database-login connections. Otherwise the query runs on its
        /// own connection and its count is cached as count &gt; 0. A failure is logged and answered
        /// as false but leaves the cache null, so the next read queries again.
        /// </summary>
        public override bool CanCreateLogin
        {
            get
            {
                if (this.ServerDataSource.UseDBLogin) return false;

                if (!this.canCreateLogin.HasValue)
                {
                    try
                    {
                        using (IDbConnection connection = this.ServerDataSource.OpenConnection())
                        {
                            connection.Open();
                            // The data source is cast to SqlDataSource2 to reach the generic
                            // ExecuteScalar overload that takes an explicit connection.
                            int count = ((SqlDataSource2)this.ServerDataSource).ExecuteScalar<int>(StringTable.DecodeString(837422), connection, null);
                            this.canCreateLogin = new bool?(count > 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.IsRetryable(ex);
                        return false;
                    }
                }
                return this.canCreateLogin.GetValueOrDefault();
            }
        }

        public override bool IsRdmsMode
        {
            get
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
                if (isu == null) return false;
                return isu.IsRDMSMode;
            }
        }

        public override bool SupportsTwoFactor
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsSoftDelete
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUserRename
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsLoginEmail
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Windows logins are offered only for the Windows, IntegratedSecurity and
        /// AzureActiveDirectoryIntegrated login modes; every other mode answers false.
        /// </summary>
        public override bool SupportsWindowsLogin
        {
            get
            {
                if (ServerDataSource.LoginMode != Daldevel.RemoteDesktopManager.SqlServerLoginMode.Windows
                    && ServerDataSource.LoginMode != Daldevel.RemoteDesktopManager.SqlServerLoginMode.IntegratedSecurity
                    && ServerDataSource.LoginMode != Daldevel.RemoteDesktopManager.SqlServerLoginMode.AzureActiveDirectoryIntegrated)
                    return false;

                return true;
            }
        }

        public override bool SupportsUserPreferences
        {
            get
            {
                // Gated on the schema version: for example, version 409 answers false and 410
                // answers true.
                return ServerDataSource.DatabaseVersion >= 410;
            }
        }

        public override bool SupportsDisconnect
        {
            get
            {
                return true;
            }
        }

        public bool IsRdmsDatabase
        {
            get
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
                if (isu == null) return false;
                return isu.IsRDMSMode;
            }
        }

        /// <summary>
        /// True only when the data source is in RDMS mode and the parent's schema version is at
        /// least 388; any other case, including a missing SQL Server parent, answers false.
        /// </summary>
        public override bool SupportsRdmsFeatures
        {
            get
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
                if (isu == null) return false;
                if (isu.IsRDMSMode)
                    return this.Parent.DatabaseVersion >= 388;

                return false;
            }
        }

        public override bool SupportsUserInfo
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUserAccount
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUserSettings
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsGroups
        {
            get
            {
                return true;
            }
        }

        public override bool CanCreateDatabaseUser
        {
            get
            {
                if (ServerDataSource.UseDBLogin) return false;

                if (!this.canCreateDatabaseUser.HasValue)
                {
                    try
                    {
                        using (IDbConnection connection = this.ServerDataSource.OpenConnection())
                        {
                            connection.Open();
                            int count = ((SqlDataSource2)this.ServerDataSource).ExecuteScalar<int>(StringTable.DecodeString(837489), connection, null);
                            this.canCreateDatabaseUser = new bool?(count > 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.IsRetryable(ex);
                        return false;
                    }
                }
                return this.canCreateDatabaseUser.GetValueOrDefault();
            }
        }

        public override bool SupportsSecurityKeys
        {
            get
            {
                // Security keys need schema version 397 or later on the data source.
                return ServerDataSource.DatabaseVersion >= 397;
            }
        }

        public override bool SupportsContainedUsers
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUserTypeColumn
        {
            get
            {
                // Unlike the checks above, these version gates read DatabaseVersion from Parent
                // instead of ServerDataSource; both resolve to the same object when Parent is a
                // SQL Server data source.
                return this.Parent.DatabaseVersion >= 398;
            }
        }

        public override bool SupportsPasswordChangeDate
        {
            get
            {
                // Also selects which password update statements ChangePassword and
                // ChangeServerPassword run: version 307 or later writes the extra change-date
                // related parameters.
                return this.Parent.DatabaseVersion >= 307;
            }
        }

        public override bool SupportsOfflineAccess
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsPasswordHistory
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsUserProfile
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsPrivileges
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsCustomRoles
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsAzureActiveDirectory
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reports on-premises only when a SQL Server parent exists and its SqlAzure flag is off;
        /// without a parent it answers false, not true.
        /// </summary>
        public override bool IsOnPremises
        {
            get
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
                if (isu == null) return false;
                return !isu.SqlAzure;
            }
        }

        #region Protected, private members

        protected bool IsSqlAzure
        {
            get
            {
                Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
                if (isu != null) return isu.SqlAzure;

                return false;
            }
        }

        /// <summary>
        /// Parent cast with 'as', so it is null whenever the parent is another data source type;
        /// most members check for that before use.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource ServerDataSource
        {
            get
            {
                return this.Parent as Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource;
            }
        }

        #endregion Protected, private members

        #region Methods

        /// <summary>
        /// Changes the current user's own password. An outer transaction on a non-integrated
        /// connection holds the row updates; for Active Directory users a second connection runs
        /// the login password statement. File users are checked against the stored hash and get a
        /// new hash. On success the new password is also kept in the data source settings so later
        /// connections use it.
        /// </summary>
        public override bool ChangePassword(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, System.Security.SecureString oldPassword, System.Security.SecureString newPassword, out string errorMessage)
        {
            errorMessage = null;
            Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = ServerDataSource;
            if (isu == null) return false;
            if (AppRuntime.IsRestricted) return false;
            // A null user means the caller wants the signed-in user, so it is looked up before the
            // checks below.
            if (user == null) user = GetCurrentUser();

            if (user == null) return false;

            if (!user.UserAccount.IsChangePasswordAllowed) return false;
            // Users whose server type was only assumed, not stored, are refused because the switch
            // below depends on that type.
            if (user.UserSecurity.IsServerUserTypeAssumed) return false;

            // Integrated security is used for the login change only for Active Directory users
            // that are not contained database users; a missing custom security object counts as
            // not contained.
            bool useIntegratedSecurity = !((user.UserSecurity.GetCustomSecurityObject() ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity()).ContainedDatabaseUser) && user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory;

            using (IDbConnection conn = isu.OpenConnection(null, false))
            {
                conn.Open();
                try
                {
                    using (IDbTransaction trans = conn.BeginTransaction())
                    {
                        try
                        {
                            // Parsed from the data source connection string so that its UserID can
                            // be used as the login to change; LoginName is the fallback when
                            // UserID is null.
                            System.Data.SqlClient.SqlConnectionStringBuilder sql = new System.Data.SqlClient.SqlConnectionStringBuilder(ServerDataSource.ConnectionString);

                            switch (user.UserSecurity.ServerUserType)
                            {
                                case Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory:
                                    {
                                        string login = sql.UserID ?? LoginName;
                                        if (isu.SqlAzure)
                                        {
                                            // On Azure, a login containing the string-table marker
                                            // is cut at the first '@', keeping only the part
                                            // before it.
                                            if (!string.IsNullOrEmpty(login) && login.Contains(StringTable.DecodeString(837562)))
                                                login = login.Split('@').First();
                                        }
                                        using (IDbConnection connection = isu.OpenConnection(null, useIntegratedSecurity))
                                        {
                                            connection.Open();
                                            using (IDbTransaction transaction = connection.BeginTransaction())
                                            {
                                                try
                                                {
                                                    // The old and new passwords go through a
                                                    // string-table replacement and then EscapeLiteral
                                                    // before being formatted into the statement, and the
                                                    // login through EscapeIdentifier. The last argument
                                                    // is chosen by useIntegratedSecurity.
                                                    isu.ExecuteCommand(String.Format(StringTable.DecodeString(837565), login == null ? string.Empty : EscapeIdentifier(login), EscapeLiteral(Daldevel.Utils.StringUtils.FromSecureString(newPassword).Replace(StringTable.DecodeString(67405), StringTable.DecodeString(116627))), EscapeLiteral(Daldevel.Utils.StringUtils.FromSecureString(oldPassword).Replace(StringTable.DecodeString(67405), StringTable.DecodeString(116627))), useIntegratedSecurity ? StringTable.DecodeString(1563) : StringTable.DecodeString(837684)), transaction);

                                                    // This inner transaction commits on its own
                                                    // connection before the outer one, so the login
                                                    // password stays changed even if the change-date
                                                    // update below later fails and the outer transaction
                                                    // rolls back.
                                                    transaction.Commit();
                                                    // Clears every ADO.NET connection pool so that
                                                    // pooled connections opened with the old password
                                                    // are not reused.
                                                    System.Data.SqlClient.SqlConnection.ClearAllPools();
                                                }
                                                catch (Exception ex)
                                                {
                                                    SqlDataSource2.RollbackQuietly(transaction);
                                                    // Server errors with one of the listed numbers are
                                                    // returned as a user-facing message with false; any
                                                    // other error is logged and rethrown, and the
                                                    // outermost catch then turns it into false.
                                                    if (ExceptionHelper.MatchesSqlErrorNumber(ex, new int[] { 15114, 15115, 15116, 15117, 15118, 15119, 15120 }))
                                                    {
                                                        errorMessage = ex.Message;
                                                        return false;
                                                    }

                                                    Logger.HandleError(ex);
                                                    throw;
                                                }
                                            }
                                        }

                                        // The change-date update runs in the outer transaction and
                                        // passes the user security ID plus a false flag.
                                        if (this.SupportsPasswordChangeDate)
                                        {
                                            IDbDataParameter[] parameters = new IDbDataParameter[2];
                                            parameters[0] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserSecurity.ID);
                                            parameters[1] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(55291), false);

                                            int result = isu.ExecuteCommand(StringTable.DecodeString(837693), trans, parameters);
                                        }

                                        break;
                                    }

                                case Daldevel.RemoteDesktopManager.ServerUserType.File:
                                    {
                                        // For file users the old password must match what is
                                        // stored for LoginName; a mismatch returns false, and the
                                        // uncommitted outer transaction is discarded when its
                                        // using block ends.
                                        if (!(isu.ValidateCredentials(LoginName, oldPassword)))
                                        {
                                            return false;
                                        }

                                        string hashedPassword = Daldevel.Utils.StringUtils.FromSecureString(newPassword);
                                        string salt;
                                        // Hashes in place: after this call hashedPassword holds
                                        // the hash, and salt is set only for SHA1.
                                        this.ApplyPasswordHash(ref hashedPassword, out salt);

                                        // Older schemas get three parameters with no format
                                        // column; newer ones also write a false flag and the
                                        // PasswordFormat, so each row records which verifier
                                        // VerifyPassword must use.
                                        if (!this.SupportsPasswordChangeDate)
                                        {
                                            IDbDataParameter[] parameters = new IDbDataParameter[3];
                                            parameters[0] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(389017), hashedPassword);
                                            parameters[1] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(837919), salt);
                                            parameters[2] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserSecurity.ID);

                                            int result = isu.ExecuteCommand(StringTable.DecodeString(837946), trans, parameters);
                                        }
                                        else
                                        {
                                            IDbDataParameter[] parameters = new IDbDataParameter[5];
                                            parameters[0] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(389017), hashedPassword);
                                            parameters[1] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(837919), salt);
                                            parameters[2] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(55291), false);
                                            parameters[3] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(389036), this.PasswordFormat);
                                            parameters[4] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserSecurity.ID);

                                            int result = isu.ExecuteCommand(StringTable.DecodeString(838132), trans, parameters);
                                        }
                                        break;
                                    }

                                default:
                                    {
                                        // Any other server user type returns false without
                                        // committing; disposing the transaction ends it
                                        // uncommitted.
                                        return false;
                                    }
                            }

                            trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the switch rolls back the outer transaction, is
                            // logged and rethrown; the catch below turns it into false.
                            SqlDataSource2.RollbackQuietly(trans);
                            Logger.HandleError(ex);
                            throw;
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }

            // After a successful change the stored plain-text password is updated only when the
            // data source doesn't prompt each time. The options are saved either way, and
            // ConnectionPassword gets the new secure string.
            if (!isu.AlwaysAskForPassword)
                isu.Password = Daldevel.Utils.StringUtils.FromSecureString(newPassword);
            OptionManager.SaveOptions(false);
            isu.ConnectionPassword = newPassword;
            return true;
        }

        /// <summary>
        /// Deletes a user's rows, database user and optionally server login in one transaction. The
        /// login decision is made first by ShouldDeleteSqlLogin, which may open its own connection
        /// and ask a question, so no transaction is held open during the prompt.
        /// </summary>
        public override bool DeleteUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user)
        {
            bool deleteLogin = this.ShouldDeleteSqlLogin(user);

            using (IDbConnection connection = this.ServerDataSource.OpenConnection())
            {
                connection.Open();
                using (IDbTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // Deletes by account ID run first, then a statement that also takes the
                        // current user's info ID, then a delete by profile ID; later statements in
                        // the same transaction see the effect of earlier ones.
                        string sql = StringTable.DecodeString(838530);
                        IDbDataParameter[] parms = new IDbDataParameter[1] { ServerDataSource.CreateParameter(StringTable.DecodeString(51639), user.UserAccount.ID) };
                        int resul = ServerDataSource.ExecuteCommand(sql, transaction, parms);

                        sql = StringTable.DecodeString(838631);
                        parms = new IDbDataParameter[1] { ServerDataSource.CreateParameter(StringTable.DecodeString(51639), user.UserAccount.ID) };
                        resul = ServerDataSource.ExecuteCommand(sql, transaction, parms);

                        sql = StringTable.DecodeString(838767);
                        parms = new IDbDataParameter[2]
                            {
                                ServerDataSource.CreateParameter(StringTable.DecodeString(387971), CurrentUser2.UserInfoID),
                                ServerDataSource.CreateParameter(StringTable.DecodeString(388008), user.UserAccount.ID)
                            };
                        resul = ServerDataSource.ExecuteCommand(sql, transaction, parms);

                        sql = StringTable.DecodeString(838939);
                        parms = new IDbDataParameter[1] { ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserProfile.ID) };
                        resul = ServerDataSource.ExecuteCommand(sql, transaction, parms);
                        // A four-parameter statement stamped with DateTime.UtcNow and the current
                        // user's values converted by SqlValues.GetInt, with 0 as the fallback.
                        sql = StringTable.DecodeString(839020);
                        parms = new IDbDataParameter[4];
                        parms[0] = ServerDataSource.CreateParameter(StringTable.DecodeString(36655), user.UserAccount.ID);
                        parms[1] = ServerDataSource.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow);
                        parms[2] = ServerDataSource.CreateParameter(StringTable.DecodeString(37961), SqlValues.GetInt(CurrentUser2.UserName2, 0));
                        parms[3] = ServerDataSource.CreateParameter(StringTable.DecodeString(37996), SqlValues.GetInt(CurrentUser2.LoginName, 0));
                        resul = ServerDataSource.ExecuteCommand(sql, transaction, parms);

                        string loginName = GetLoginName(user, null);
                        // The database user is dropped only if it exists, so deleting an app user
                        // without a matching database user doesn't fail the whole transaction.
                        if (this.DatabaseUserExists(loginName, transaction))
                        {
                            sql = string.Format(StringTable.DecodeString(839828), EscapeIdentifier(loginName));
                            resul = ServerDataSource.ExecuteCommand(sql, transaction);
                        }

                        if (deleteLogin)
                        {
                            Daldevel.RemoteDesktopManager.Business.CustomSecurity customSecurity = user.UserSecurity.GetCustomSecurityObject() ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity();

                            // A using statement accepts a null resource and then skips Dispose. A
                            // contained user has no separate connection, so its login drop joins
                            // the main transaction.
                            using (var connSQL = customSecurity.ContainedDatabaseUser ? null : this.ServerDataSource.CreateConnection(this.GetConnectionString(false)))
                            {
                                if (connSQL != null) connSQL.Open();
                                // For a non-contained user the login drop runs on a second
                                // connection built by GetConnectionString(false) and commits
                                // there. That commit happens before the main transaction commits
                                // and is not undone if the main one later fails.
                                var transDelete = connSQL == null ? transaction : connSQL.BeginTransaction();

                                try
                                {
                                    sql = string.Format(StringTable.DecodeString(839859), EscapeIdentifier(loginName));
                                    resul = ServerDataSource.ExecuteCommand(sql, transDelete);

                                    if (!customSecurity.ContainedDatabaseUser) transDelete.Commit();
                                }
                                catch (Exception)
                                {
                                    if (!customSecurity.ContainedDatabaseUser) SqlDataSource2.RollbackQuietly(transDelete);
                                    throw;
                                }
                            }
                        }

                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Rolls back the main transaction, reports through the parent's exception
                        // handler and shows an error dialog; the method returns false and does not
                        // rethrow.
                        SqlDataSource2.RollbackQuietly(transaction);
                        bool result = this.Parent.HandleException(ex, true);
                        Diagnostics2.Dialogs.ShowError(Messages.UnableToDeleteTheUserCrLfCrLf + ex.Message);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the private overload with extended set to false and no subscription type
        /// filter.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            return GetSubscriptions(false, userId);
        }

        /// <summary>
        /// Reads the stored login data for a file-type user by login name. Schemas older than 306
        /// use a different query; both read five columns in the same order. A NULL server type
        /// column becomes Unknown and a NULL format column becomes SHA1, so rows from before the
        /// format column was added are verified the older way.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.Entities.UserLoginData GetUserLoginData(string login)
        {
            string sql;
            if (ServerDataSource.DatabaseVersion < 306)
            {
                sql = StringTable.DecodeString(839892);
            }
            else
            {
                sql = StringTable.DecodeString(840298);
            }

            using (IDbConnection connection = this.ServerDataSource.OpenConnection())
            {
                connection.Open();
                IDbDataParameter[] parms = new IDbDataParameter[2]
                    {
                        this.ServerDataSource.CreateParameter(StringTable.DecodeString(40216), login),
                        this.ServerDataSource.CreateParameter(StringTable.DecodeString(57128), Daldevel.RemoteDesktopManager.ServerUserType.File)
                    };

                using (IDataReader dr = this.ServerDataSource.ExecuteReader3(sql, connection, parms))
                {
                    try
                    {
                        // Only the first row is used; with no row, or with a read error that is
                        // logged, the method falls through and returns null.
                        if (dr.Read())
                        {
                            return new Daldevel.RemoteDesktopManager.Business.Entities.UserLoginData()
                            {
                                UserID = dr.GetGuid(0),
                                PasswordHash = Daldevel.Utils.DataReaderUtils.ReadString(dr, 1),
                                Salt = Daldevel.Utils.DataReaderUtils.ReadString(dr, 2),
                                ServerUserType = (Daldevel.RemoteDesktopManager.ServerUserType)Daldevel.Utils.DataReaderUtils.ReadInt(dr, 3, (int)Daldevel.RemoteDesktopManager.ServerUserType.Unknown),
                                PasswordFormat = (Daldevel.RemoteDesktopManager.UserEntityPasswordFormat)Daldevel.Utils.DataReaderUtils.ReadInt(dr, 4, (int)Daldevel.RemoteDesktopManager.UserEntityPasswordFormat.SHA1)
                            };
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.IsRetryable(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first column of every row cast to Guid; any failure goes to the parent's
        /// handler and returns null, not an empty array.
        /// </summary>
        public override Guid[] GetUserIds()
        {
            try
            {
                return this.ServerDataSource.ExecuteDataTable(StringTable.DecodeString(840700), null).Rows.Cast<System.Data.DataRow>()
                    .Select(row => (Guid)row[0]).ToArray();
            }
            catch (Exception ex)
            {
                bool result = this.Parent.HandleException(ex, true);
                return null;
            }
        }

        /// <summary>
        /// Sets another user's password as an administrator, with no check of the old password.
        /// Active Directory users get a login statement; file users get a new hash in their row.
        /// Any other type returns false, and the uncommitted transaction ends when its using block
        /// disposes it.
        /// </summary>
        public override bool ChangeServerPassword(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, string newPassword)
        {
            Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
            if (isu == null) return false;

            Daldevel.RemoteDesktopManager.Business.CustomSecurity customSecurity = user.UserSecurity.GetCustomSecurityObject() ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity();

            bool useIntegratedSecurity = !(customSecurity.ContainedDatabaseUser) && user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory;

            // The single connection opens with integrated security for non-contained Active
            // Directory users, so both the login statement and the row update run with those
            // credentials.
            using (IDbConnection conn = isu.OpenConnection(null, useIntegratedSecurity))
            {
                conn.Open();
                using (IDbTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        switch (user.UserSecurity.ServerUserType)
                        {
                            case Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory:
                                {
                                    // Users marked for integrated security have no SQL password to
                                    // set, so the method returns false before running any
                                    // statement.
                                    if (((ICustomSecurity)customSecurity).IntegratedSecurity) return false;
                                    string sql = string.Format(StringTable.DecodeString(840827), EscapeIdentifier(user.UserSecurity.Name),
                                        EscapeLiteral(newPassword.Replace(StringTable.DecodeString(67405), StringTable.DecodeString(116627))),
                                        useIntegratedSecurity ? StringTable.DecodeString(1563) : StringTable.DecodeString(837684));

                                    int resul = isu.ExecuteCommand(sql, trans);

                                    if (this.SupportsPasswordChangeDate)
                                    {
                                        var parms = new IDbDataParameter[2] { ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserAccount.ID), ServerDataSource.CreateParameter(StringTable.DecodeString(55291), false) };
                                        // With integrated security the change-date update runs
                                        // through the overload without the transaction, so it is
                                        // not rolled back if the commit below is never reached.
                                        if (useIntegratedSecurity)
                                        {
                                            int b = isu.ExecuteCommand(StringTable.DecodeString(840902), parms);
                                        }
                                        else
                                        {
                                            int b = isu.ExecuteCommand(StringTable.DecodeString(840902), trans, parms);
                                        }
                                    }
                                    trans.Commit();
                                    return true;
                                }
                            case Daldevel.RemoteDesktopManager.ServerUserType.File:
                                {
                                    // Hashed in place with the current PasswordFormat; salt stays
                                    // null unless the format is SHA1.
                                    string transformedPassword = newPassword;
                                    string salt;
                                    this.ApplyPasswordHash(ref transformedPassword, out salt);
                                    if (this.SupportsPasswordChangeDate)
                                    {
                                        // Newer schemas write hash, salt, account ID, a false flag
                                        // and the format; for example, with the default SHA2
                                        // format the salt parameter carries null.
                                        IDbDataParameter[] parms = new IDbDataParameter[2 + 3]
                                            {
                                                ServerDataSource.CreateParameter(StringTable.DecodeString(389017), transformedPassword),
                                                ServerDataSource.CreateParameter(StringTable.DecodeString(837919), salt),

                                                ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserAccount.ID),
                                                ServerDataSource.CreateParameter(StringTable.DecodeString(55291), false),
                                                ServerDataSource.CreateParameter(StringTable.DecodeString(389036), this.PasswordFormat),
                                            };

                                        int a = isu.ExecuteCommand(StringTable.DecodeString(841128), trans, parms);
                                    }
                                    else
                                    {
                                        IDbDataParameter[] parms = new IDbDataParameter[2 + 1]
                                            {
                                                ServerDataSource.CreateParameter(StringTable.DecodeString(389017), transformedPassword),
                                                ServerDataSource.CreateParameter(StringTable.DecodeString(837919), salt),

                                                ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserAccount.ID),
                                            };

                                        int a = isu.ExecuteCommand(StringTable.DecodeString(841528), trans, parms);
                                    }

                                    trans.Commit();
                                    return true;
                                }
                        }

                        return false;
                    }
                    catch (Exception ex)
                    {
                        SqlDataSource2.RollbackQuietly(trans);
                        Logger.HandleError(ex);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a new hash, salt and, on newer schemas, the format into the caller's transaction.
        /// A null or empty password is stored as null with a null salt instead of being hashed.
        /// </summary>
        public void UpdateUserPassword(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, string password, IDbTransaction transaction)
        {
            string salt = null;
            if (!string.IsNullOrEmpty(password))
            {
                this.ApplyPasswordHash(ref password, out salt);
            }
            else
            {
                password = null;
            }

            string sql;
            IDbDataParameter[] parms;
            // Schemas older than 306 have no password format column, so only three parameters are
            // sent.
            if (this.ServerDataSource.DatabaseVersion < 306)
            {
                sql = StringTable.DecodeString(841714);
                parms = new IDbDataParameter[3]
                {
                    this.ServerDataSource.CreateParameter(StringTable.DecodeString(389017), password),
                    this.ServerDataSource.CreateParameter(StringTable.DecodeString(837919), salt),
                    this.ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserAccount.ID)
                };
            }
            else
            {
                sql = StringTable.DecodeString(841856);
                parms = new IDbDataParameter[4]
                {
                    this.ServerDataSource.CreateParameter(StringTable.DecodeString(389017), password),
                    this.ServerDataSource.CreateParameter(StringTable.DecodeString(837919), salt),
                    this.ServerDataSource.CreateParameter(StringTable.DecodeString(389036), this.PasswordFormat),
                    this.ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserAccount.ID)
                };
            }

            int result = this.ServerDataSource.ExecuteCommand(sql, transaction, parms);
        }

        /// <summary>
        /// Saves each subscription inside one RepeatableRead transaction and commits once. ToArray
        /// forces every SaveSubscription call to run before Commit; a lazy query would run after
        /// the transaction ended. A subscription that fails is caught inside SaveSubscription, so
        /// the others still commit and the failing one is reported as Error.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoItem[] SaveSubscriptions(Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity[] subscriptions)
        {
            using (IDbConnection conn = this.ServerDataSource.OpenConnection())
            {
                conn.Open();

                using (IDbTransaction transaction = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoItem[] result = subscriptions.Select(subscription => this.SaveSubscription(transaction, subscription)).ToArray();
                    transaction.Commit();
                    return result;
                }
            }
        }

        /// <summary>
        /// Wraps the two-factor data in a SecurityKeyInfo, serializes it to XML and writes it for
        /// the given user info ID. Errors go to the parent's handler and return false.
        /// </summary>
        public override bool SaveTwoFactorInfo(string userInfoId, Daldevel.RemoteDesktopManager.Business.TwoFactorInfo twoFactorInfo)
        {
            var parameters = new List<IDbDataParameter>();
            var securityKeyInfo = new Daldevel.RemoteDesktopManager.Business.Info.SecurityKeyInfo();
            securityKeyInfo.UserInfoID = userInfoId;
            securityKeyInfo.TwoFactorInfo = twoFactorInfo;
            parameters.Add(this.ServerDataSource.CreateParameter(StringTable.DecodeString(842038), securityKeyInfo.ToXml()));
            parameters.Add(this.ServerDataSource.CreateParameter(StringTable.DecodeString(34640), userInfoId));
            try
            {
                int i = this.ServerDataSource.ExecuteCommand(StringTable.DecodeString(842063), parameters.ToArray());
            }
            catch (Exception ex)
            {
                bool result = this.Parent.HandleException(ex, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Partial saves are handled first. When the CustomEntry flag is set, that part is saved
        /// alone and its flag removed; if no flags remain, that result is returned. For example,
        /// elements equal to just CustomEntry saves only the custom entry. Anything else falls
        /// through to a full save split by the SqlAzure flag.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.SaveDataRowResult SaveUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, bool loginAlreadyExists, string password, RepositoryBase.SaveUserOptions options, System.Guid[] groupIds, Daldevel.RemoteDesktopManager.SaveUserElement elements)
        {
            if (elements != Daldevel.RemoteDesktopManager.SaveUserElement.All)
            {
                Daldevel.RemoteDesktopManager.SaveDataRowResult lastResult = Daldevel.RemoteDesktopManager.SaveDataRowResult.NoChange;

                if ((elements & Daldevel.RemoteDesktopManager.SaveUserElement.CustomEntry) == Daldevel.RemoteDesktopManager.SaveUserElement.CustomEntry)
                {
                    lastResult = this.SaveUser(user);
                    // Subtracting the flag is the same as clearing it here, because the check
                    // above proved the bit is set.
                    elements -= Daldevel.RemoteDesktopManager.SaveUserElement.CustomEntry;
                }

                if (elements == Daldevel.RemoteDesktopManager.SaveUserElement.None) return lastResult;
            }

            if (this.IsSqlAzure)
            {
                // The options are cast with 'as'; options of another type become null and both
                // save paths then return NoChange without touching the database.
                return SaveAzureUser(user, loginAlreadyExists, password, options as RepositoryBase.SqlLoginOptions, groupIds);
            }
            else
            {
                return SaveOnPremisesUser(user, loginAlreadyExists, password, options as RepositoryBase.SqlLoginOptions, groupIds);
            }
        }

        /// <summary>
        /// Writes the disconnected flag for the given ID; failures are handed to the parent's
        /// handler and not reported to the caller.
        /// </summary>
        public override void UpdateTwoFactorStatus(string id, bool isDisconnected)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(ServerDataSource.CreateParameter(StringTable.DecodeString(842201), isDisconnected));
            parameters.Add(ServerDataSource.CreateParameter(StringTable.DecodeString(34640), id));
            try
            {
                int result = this.ServerDataSource.ExecuteCommand(StringTable.DecodeString(842232), parameters.ToArray());
            }
            catch (Exception ex)
            {
                bool result = this.Parent.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Without a SQL Server parent the base list is used. A security manager override supplies
        /// its own list; otherwise Azure adds AzureActiveDirectory to the Active Directory and File
        /// pair.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.ServerUserType[] GetServerUserTypes()
        {
            if (this.ServerDataSource == null) return base.GetServerUserTypes();

            Daldevel.RemoteDesktopManager.Business.DataSources.SQLServerConnectionDataSource isu = this.ServerDataSource;
            if (isu == null) return base.GetServerUserTypes();

            if (isu.SecurityManagerOverride == null)
            {
                if (isu.SqlAzure)
                {
                    return new Daldevel.RemoteDesktopManager.ServerUserType[] { Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory, Daldevel.RemoteDesktopManager.ServerUserType.File, Daldevel.RemoteDesktopManager.ServerUserType.AzureActiveDirectory };
                }

                return new Daldevel.RemoteDesktopManager.ServerUserType[] { Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory, Daldevel.RemoteDesktopManager.ServerUserType.File };
            }

            return isu.SecurityManagerOverride.GetServerUserTypes();
        }

        /// <summary>
        /// Runs one delete statement per login in a single transaction, so one failure rolls back
        /// them all and shows an error dialog. An empty array commits nothing and still returns
        /// DataSaved.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.SaveDataRowResult DeleteUsers(string[] logins)
        {
            using (IDbConnection conn = this.ServerDataSource.OpenConnection())
            {
                conn.Open();
                using (IDbTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (string s in logins)
                        {
                            IDbDataParameter[] parms = new IDbDataParameter[1] { ServerDataSource.CreateParameter(StringTable.DecodeString(40216), s) };
                            int resul = ServerDataSource.ExecuteCommand(StringTable.DecodeString(842349), trans, parms);
                        }
                        trans.Commit();
                        return Daldevel.RemoteDesktopManager.SaveDataRowResult.DataSaved;
                    }
                    catch (Exception ex)
                    {
                        SqlDataSource2.RollbackQuietly(trans);
                        bool result = this.Parent.HandleException(ex, true);
                        Diagnostics2.Dialogs.ShowError(Messages.UnableToSaveTheGroupCrLfCrLf + ex.Message);
                        return Daldevel.RemoteDesktopManager.SaveDataRowResult.NoChange;
                    }
                }
            }
        }

        /// <summary>
        /// Only file users and Active Directory users not marked for integrated security are
        /// handled; any other user returns false. A scalar query by name and ID gives the current
        /// name; for Active Directory users a statement then uses that name and the new one. File
        /// users only run the query before the commit.
        /// </summary>
        public override bool CreateServerLogin(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user)
        {
            if (user == null) return false;
            if (user.UserSecurity.ServerUserType != Daldevel.RemoteDesktopManager.ServerUserType.File)
            {
                if (user.UserSecurity.ServerUserType != Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory || ((ICustomSecurity)user.UserSecurity.GetCustomSecurityObject()).IntegratedSecurity)
                    return false;
            }

            using (IDbConnection conn = this.ServerDataSource.OpenConnection())
            {
                conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        IDbDataParameter[] parms = new IDbDataParameter[2] { ServerDataSource.CreateParameter(StringTable.DecodeString(40216), user.UserSecurity.Name), ServerDataSource.CreateParameter(StringTable.DecodeString(34640), user.UserSecurity.ID) };
                        string currentName = ServerDataSource.ExecuteScalar<string>(StringTable.DecodeString(842531), transaction, parms);
                        if (user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.ActiveDirectory)
                        {
                            // The first argument depends on whether the user is a contained
                            // database user; both names pass through EscapeIdentifier.
                            string sql = string.Format(StringTable.DecodeString(842977), (user.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser ? StringTable.DecodeString(837684) : StringTable.DecodeString(1563)), EscapeIdentifier(currentName), EscapeIdentifier(user.UserSecurity.Name));
                            int count = ServerDataSource.ExecuteCommand(sql, transaction);
                        }
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Rollback is called directly here, so an exception from the rollback
                        // itself is not caught.
                        transaction.Rollback();
                        bool result = Logger.IsRetryable(ex);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks a password against stored login data using the format recorded with it. SHA1 rows
        /// are re-hashed with the stored salt and compared as strings; SHA2 rows are checked by
        /// CryptoHelper, which needs no separate salt. Any other format fails.
        /// </summary>
        public bool VerifyPassword(Daldevel.RemoteDesktopManager.Business.Entities.UserLoginData loginData, System.Security.SecureString password)
        {
            if (loginData.PasswordFormat == Daldevel.RemoteDesktopManager.UserEntityPasswordFormat.SHA1)
            {
                string hash = StringCipher.HashPassword(StringUtils.FromSecureString(password), loginData.Salt, StringTable.DecodeString(843046));
                return loginData.PasswordHash == hash;
            }
            else if (loginData.PasswordFormat == Daldevel.RemoteDesktopManager.UserEntityPasswordFormat.SHA2)
            {
                return CryptoHelper.VerifyPassword(loginData.PasswordHash, StringUtils.FromSecureString(password));
            }

            return false;
        }

        #endregion Methods

        #region Private methods

        /// <summary>
        /// On Azure the name is cut after the string-table marker through TrimAfter; null, empty
        /// and non-Azure names are returned unchanged.
        /// </summary>
        internal override string NormalizeUserName(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            if (this.IsSqlAzure)
            {
                return Daldevel.Utils.StringUtils.TrimAfter(name, StringTable.DecodeString(837562), true);
            }
            return name;
        }

        /// <summary>
        /// Replaces one string-table sequence with another so the name can be formatted into SQL
        /// text; null and empty names are returned as they are.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            return name.Replace(StringTable.DecodeString(30011), StringTable.DecodeString(418053));
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a single-quoted SQL literal; for example,
        /// it's becomes it''s. Null and empty values pass through.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Returns null for a null user or an empty name, and the plain name when there is no
        /// custom security object or no federation value. Otherwise the name is formatted together
        /// with the federation value, after a string-table replacement inside the name.
        /// </summary>
        private static string GetLoginName(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, Daldevel.RemoteDesktopManager.Business.CustomSecurity customSecurity = null)
        {
            if (user == null) return null;
            if (string.IsNullOrEmpty(user.UserSecurity.Name)) return null;

            string name = user.UserSecurity.Name;
            customSecurity = customSecurity ?? user.UserSecurity.GetCustomSecurityObject();

            if (customSecurity == null)
                return name;

            if (string.IsNullOrEmpty(customSecurity.AzureADFederation))
                return name;

            return string.Format(StringTable.DecodeString(843053), name.Replace(StringTable.DecodeString(837562), StringTable.DecodeString(1184)), customSecurity.AzureADFederation);
        }

        /// <summary>
        /// A contained user is created through CreateLogin with the contained flag set and no
        /// transaction, so the statement runs on the given connection.
        /// </summary>
        private void CreateContainedUser(string login, string password, bool integratedSecurity, IDbConnection connection)
        {
            CreateLogin(true, login, password, integratedSecurity, connection, null);
        }

        /// <summary>
        /// Only contained database users are dropped here; for any other user it logs a
        /// string-table message and returns without running SQL. A null transaction runs the
        /// statement directly on the connection.
        /// </summary>
        private void DropDatabaseUser(bool containedDatabaseUser, string login, IDbConnection connection, IDbTransaction transaction = null)
        {
            if (!containedDatabaseUser)
            {
                Logger.IsRetryable(StringTable.DecodeString(843078));
                return;
            }

            string sql = string.Format(StringTable.DecodeString(843250), EscapeIdentifier(login));

            if (transaction == null)
            {
                int result = this.ServerDataSource.ExecuteNonQuery(sql, connection);
            }
            else
            {
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
        }

        /// <summary>
        /// The prefix is chosen by containedDatabaseUser, then an integrated login is formatted
        /// without a password, and any other login with the password escaped as a literal. A
        /// transaction, when given, is used instead of the connection.
        /// </summary>
        private void CreateLogin(bool containedDatabaseUser, string login, string password, bool integratedSecurity, IDbConnection connection, IDbTransaction transaction)
        {
            string sql = containedDatabaseUser ? StringTable.DecodeString(837684) : StringTable.DecodeString(1563);

            if (integratedSecurity)
            {
                sql = string.Format(StringTable.DecodeString(843333), sql, EscapeIdentifier(login));
            }
            else
            {
                // The password must not be null on this path, since Replace is called on it before
                // escaping.
                sql = string.Format(StringTable.DecodeString(843394), sql, EscapeIdentifier(login), EscapeLiteral(password.Replace(StringTable.DecodeString(67405), StringTable.DecodeString(116627))));
            }

            if (transaction == null)
            {
                int result = this.ServerDataSource.ExecuteNonQuery(sql, connection);
            }
            else
            {
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
        }

        /// <summary>
        /// Saves a user on a non-Azure server in one transaction. Order: reject a duplicate login
        /// email, create the server login when needed, map or create the database user, write user,
        /// security, role, profile and group rows, then set the password for file users. Server
        /// roles are assigned after the commit on their own connection.
        /// </summary>
        private Daldevel.RemoteDesktopManager.SaveDataRowResult SaveOnPremisesUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, bool loginAlreadyExists, string password, RepositoryBase.SqlLoginOptions options, Guid[] groupIds)
        {
            if (options == null) return Daldevel.RemoteDesktopManager.SaveDataRowResult.NoChange;
            bool isRdms = this.IsRdmsDatabase;
            // File users live only in the app tables, so the server-side login and database user
            // steps are skipped for them.
            bool ignoreDatabaseRemoval = user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.File;

            if (this.SupportsLoginEmail)
            {
                if (this.LoginEmailExists(user.UserSecurity.ID.ToString(), user.UserSecurity.LoginEmail))
                {
                    Diagnostics2.Dialogs.ShowWarning(Messages.UnableToSaveUserDuplicateLoginEmail);
                    return Daldevel.RemoteDesktopManager.SaveDataRowResult.NoChange;
                }
            }

            using (IDbConnection connection = this.ServerDataSource.OpenConnection())
            {
                connection.Open();
                using (IDbTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        string login = user.UserSecurity.Name;
                        Daldevel.RemoteDesktopManager.Business.CustomSecurity customSecurity = user.UserSecurity.GetCustomSecurityObject() ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity();

                        // Compares the login, ignoring case, with the same fixed string-table name
                        // CanChangePassword uses; that login is never created and is made an
                        // administrator below.
                        bool isSafeIdentityLogin = login.Equals(StringTable.DecodeString(837417), StringComparison.InvariantCultureIgnoreCase);
                        // Despite its name, deleteLogin is true when the login already exists or
                        // must not be created: file users, a caller-confirmed login, or one
                        // LoginExists finds. LoginExists answers true for any contained user.
                        bool deleteLogin = ignoreDatabaseRemoval || loginAlreadyExists || this.LoginExists(customSecurity.ContainedDatabaseUser, login, transaction);

                        if (!isSafeIdentityLogin && !deleteLogin)
                        {
                            if (options.CreateLogin)
                            {
                                // A missing password is allowed only for integrated logins;
                                // otherwise an error is shown and NoChange is returned before
                                // anything is written.
                                if (string.IsNullOrEmpty(password))
                                {
                                    if (!options.IntegratedSecurity)
                                    {
                                        Diagnostics2.Dialogs.ShowError(Messages.UnableToAddTheUserNoPasswordSpecified);
                                        return Daldevel.RemoteDesktopManager.SaveDataRowResult.NoChange;
                                    }
                                }

                                this.CreateLogin(customSecurity.ContainedDatabaseUser, login, password, options.IntegratedSecurity, null, transaction);
                            }
                        }

                        // File users and the fixed login count as existing users, so no database
                        // user is created or mapped for them.
                        bool userExists = ignoreDatabaseRemoval || isSafeIdentityLogin || this.DatabaseUserExists(login, transaction);

                        if (!isSafeIdentityLogin)
                        {
                            if (options.CreateLogin)
                            {
                                // A missing database user gets CreateLoginIfMissing inside the
                                // transaction. An existing one that is not external is re-mapped
                                // to its login, which keeps the user and login linked after a
                                // login has been recreated.
                                if (!userExists)
                                    this.CreateLoginIfMissing(login, null, transaction);
                                else if (!this.IsExternalUser(login, transaction))
                                    this.MapUserToLogin(login, transaction);
                            }
                        }

                        if (isSafeIdentityLogin)
                            user.UserSecurity.IsAdministrator = true;

                        if (!userExists & isRdms)
                        {
                            if (user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.SqlServerUserWorks)
                                this.UpdateSqlServerUser(login, user);
                        }

                        // SaveUser returns true for a newly added user; that flag later picks
                        // NewUserAdded over DataSaved and decides whether a file user's password
                        // is written.
                        bool result = this.SaveUser(user, transaction);
                        this.SaveUserSecurity2(user, transaction);

                        if (this.SupportsCustomRoles)
                            this.SaveCustomRoles(user, transaction);

                        if (this.SupportsUserProfile)
                            this.SaveUserProfile2(user, transaction);

                        if (!isRdms && !ignoreDatabaseRemoval)
                            this.SetupDatabaseUser(user, transaction);

                        bool resu = this.SaveUserGroupIds(user, groupIds, transaction);
                        // Uses the non-short-circuit '&': a file user's password is written only
                        // for a new user, so editing an existing file user leaves its hash alone.
                        if (result & ignoreDatabaseRemoval)
                        {
                            this.UpdateUserPassword(user, password, transaction);
                        }

                        transaction.Commit();
                        // AssignServerRoles runs after the commit because it opens its own
                        // connection, which would not see the uncommitted rows.
                        if (!isRdms && !ignoreDatabaseRemoval)
                        {
                            this.AssignServerRoles(user);
                        }

                        // When a password was given but the login already existed, a warning
                        // explains that the password was not applied to it.
                        if (password != null)
                        {
                            if (deleteLogin)
                            {
                                if (options.CreateLogin)
                                {
                                    Diagnostics2.Dialogs.ShowWarning(Messages.ThePasswordCantBeSetLoginAlreadyExistsButCreated);
                                }
                            }
                        }

                        if (!result) return Daldevel.RemoteDesktopManager.SaveDataRowResult.DataSaved;
                        return Daldevel.RemoteDesktopManager.SaveDataRowResult.NewUserAdded;
                    }
                    catch (Exception ex)
                    {
                        return this.HandleSaveException(transaction, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Saves a user on Azure in stages, each on its own connection. Here f means no login needs
        /// creating: it is set when creation is disabled, for AzureActiveDirectory or file users,
        /// for contained users, or when LoginExists finds the login. ActvieDirectory, starting true
        /// only for file users, means no database user work is needed.
        /// </summary>
        private Daldevel.RemoteDesktopManager.SaveDataRowResult SaveAzureUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, bool loginAlreadyExists, string password, RepositoryBase.SqlLoginOptions options, Guid[] groupIds)
        {
            if (options == null) return Daldevel.RemoteDesktopManager.SaveDataRowResult.NoChange;

            Daldevel.RemoteDesktopManager.Business.CustomSecurity customSecurity = user.UserSecurity.GetCustomSecurityObject() ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity();
            bool f = (options.CreateLogin == false || user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.AzureActiveDirectory || user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.File) || customSecurity.ContainedDatabaseUser;

            bool ActvieDirectory = user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.File;

            string login = GetLoginName(user, customSecurity);

            if (!f)
            {
                // LoginExists runs on a connection built by GetConnectionString, which changes the
                // catalog unless the user is contained.
                using (IDbConnection conn = this.ServerDataSource.CreateConnection(GetConnectionString(customSecurity.ContainedDatabaseUser)))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            // The existence check is the only work in this transaction; it commits
                            // just to end cleanly.
                            f = loginAlreadyExists || this.LoginExists(customSecurity.ContainedDatabaseUser, login, transaction);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            return this.HandleSaveException(transaction, ex);
                        }
                    }
                }
            }

            if (!f)
            {
                if (options.CreateLogin)
                {
                    //No password, login don't exists, integrated is off
                    if (string.IsNullOrEmpty(password))
                    {
                        if (!options.IntegratedSecurity)
                        {
                            Diagnostics2.Dialogs.ShowError(Messages.UnableToAddTheUserNoPasswordSpecified);
                            return Daldevel.RemoteDesktopManager.SaveDataRowResult.NoChange;
                        }
                    }

                    using (IDbConnection connSQL = this.ServerDataSource.CreateConnection(GetConnectionString(customSecurity.ContainedDatabaseUser)))
                    {
                        connSQL.Open();
                        try
                        {
                            // The login is always created as a password login here, whatever
                            // options.IntegratedSecurity says.
                            this.CreateLogin(customSecurity.ContainedDatabaseUser, login, password, false, connSQL, null);
                        }
                        catch (Exception ex)
                        {
                            // Server error 33151 is treated as the login already being there: both
                            // flags are set, so the database user checks below are skipped and the
                            // save goes on as for an existing login.
                            if (ExceptionHelper.MatchesSqlErrorNumber(ex, new int[] { 33151 }))
                            {
                                f = true;
                                ActvieDirectory = true;
                            }
                            else
                                return this.HandleSaveException(ex);
                        }
                    }
                }
            }

            if (!ActvieDirectory)
            {
                using (IDbConnection conn = this.ServerDataSource.OpenConnection())
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            // Reuses ActvieDirectory as the database-user-exists result, so an
                            // existing database user skips the creation block below.
                            ActvieDirectory = this.DatabaseUserExists(login, transaction);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            return this.HandleSaveException(transaction, ex);
                        }
                    }
                }
            }

            if (!ActvieDirectory)
            {
                using (IDbConnection connSQL = this.ServerDataSource.OpenConnection())
                {
                    connSQL.Open();
                    try
                    {
                        // For an AzureActiveDirectory user DropDatabaseUser runs, which only acts
                        // on contained users. Other contained users get a new contained user, and
                        // other users get CreateLoginIfMissing when login creation is on.
                        if (user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.AzureActiveDirectory)
                        {
                            this.DropDatabaseUser(customSecurity.ContainedDatabaseUser, login, connSQL);
                        }
                        else
                        {
                            if (customSecurity.ContainedDatabaseUser)
                            {
                                // After creating a contained user, f is reset to false so
                                // SaveUserData treats the login as new and shows no password
                                // warning.
                                f = false;
                                this.CreateContainedUser(login, password, options.IntegratedSecurity, connSQL);
                            }
                            else if (options.CreateLogin)
                            {
                                this.CreateLoginIfMissing(login, connSQL);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return this.HandleSaveException(ex);
                    }
                }
            }

            using (IDbConnection conn = this.ServerDataSource.OpenConnection())
            {
                conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // The final row writes run in one transaction; SaveUserData commits it and
                        // then assigns server roles.
                        return this.SaveUserData(user, f, password, transaction, groupIds);
                    }
                    catch (Exception ex)
                    {
                        return this.HandleSaveException(transaction, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Hashes the password in place. SHA1 generates a fresh salt and stores it separately. SHA2
        /// keeps any salt inside the hash string, so salt comes back null. Any other format leaves
        /// the password unchanged with a null salt.
        /// </summary>
        private void ApplyPasswordHash(ref string password, out string salt)
        {
            if (PasswordFormat == Daldevel.RemoteDesktopManager.UserEntityPasswordFormat.SHA1)
            {
                salt = Daldevel.Utils.EncryptionUtils.GenerateSalt();
                password = Daldevel.Utils.EncryptionUtils.HashPassword(password, salt, StringTable.DecodeString(843046));
                return;
            }
            else if (PasswordFormat == Daldevel.RemoteDesktopManager.UserEntityPasswordFormat.SHA2)
            {
                password = CryptoHelper.HashPassword(password);
            }

            salt = null;
        }

        /// <summary>
        /// Builds a statement from a string-table template: a fragment chosen by isAdmin, the given
        /// script, and the escaped login.
        /// </summary>
        private string FormatLoginScript(bool isAdmin, string script, string login)
        {
            string sql = StringTable.DecodeString(843473);
            string s;
            if (!isAdmin)
            {
                s = StringTable.DecodeString(843619);
            }
            else
            {
                s = StringTable.DecodeString(843628);
            }
            return string.Format(sql, s, script, EscapeIdentifier(login));
        }

        /// <summary>
        /// Asks the server for the current login with one scalar query; errors are logged and give
        /// null, which LoginName treats as not found.
        /// </summary>
        private string QueryLoginName()
        {
            try
            {
                string loginName = this.ServerDataSource.ExecuteScalar<string>(StringTable.DecodeString(843641));

                return loginName;
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
            return null;
        }

        /// <summary>
        /// Builds the subscription query by adding filters through a string-table template. wh
        /// starts as the opposite of extended and chooses which of two connecting fragments each
        /// filter uses; after a user filter it is true. Returns null for no rows or on error, not
        /// an empty array.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity[] GetSubscriptions(bool extended, Guid? userId = null, Daldevel.RemoteDesktopManager.EventSubscriptionType? subscriptionType = null)
        {
            try
            {
                string sql = extended ? StringTable.DecodeString(843733) : StringTable.DecodeString(843680);

                bool wh = !extended;
                List<IDbDataParameter> parms = new List<IDbDataParameter>();

                if (userId.HasValue)
                {
                    sql = String.Format(StringTable.DecodeString(843824), sql, wh ? StringTable.DecodeString(843868) : StringTable.DecodeString(843861), StringTable.DecodeString(843879));
                    // A typed UniqueIdentifier parameter is used so the Guid is sent as a
                    // uniqueidentifier value, not converted from text.
                    System.Data.SqlClient.SqlParameter parm = new System.Data.SqlClient.SqlParameter(StringTable.DecodeString(36655), System.Data.SqlDbType.UniqueIdentifier);
                    parm.Value = userId.Value;
                    parms.Add(parm);

                    wh = true;
                }

                if (subscriptionType.HasValue)
                {
                    sql = String.Format(StringTable.DecodeString(843824), sql, wh ? StringTable.DecodeString(843868) : StringTable.DecodeString(843861), StringTable.DecodeString(843892));
                    System.Data.SqlClient.SqlParameter parm = new System.Data.SqlClient.SqlParameter(StringTable.DecodeString(843925), System.Data.SqlDbType.NVarChar);
                    // The subscription type is matched by its enum name as NVarChar, the same text
                    // ReadSubscription parses back.
                    parm.Value = subscriptionType.Value.ToString();
                    parms.Add(parm);
                }

                var dt = this.ServerDataSource.ExecuteDataTable(sql, parms.ToArray());

                if (dt != null && dt.Rows.Count > 0)
                {
                    List<Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity> dss = new List<Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        var data = this.ReadSubscription(dr);
                        if (data != null) dss.Add(data);
                    }
                    return dss.ToArray();
                }
            }
            catch (Exception ex)
            {
                bool result = this.Parent.HandleException(ex, true);
            }

            return null;
        }

        /// <summary>
        /// Grants the role script to users who can add or are administrators; failures are logged
        /// with the server message and not rethrown.
        /// </summary>
        private void CreateUserRole(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, IDbTransaction transaction, string login)
        {
            bool isAdmin;
            try
            {
                isAdmin = user.UserSecurity.CanAdd || user.UserSecurity.IsAdministrator;
                string sql = FormatLoginScript(isAdmin, StringTable.DecodeString(843960), login);
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
            catch (Exception ex)
            {
                Logger.LogFormat(StringTable.DecodeString(843973), System.Environment.NewLine, ex.Message);
            }
        }

        /// <summary>
        /// Runs the create-user statement for the escaped login; errors are only logged, so
        /// SetupDatabaseUser goes on to the next step.
        /// </summary>
        private void CreateDatabaseUser(IDbTransaction transaction, string login)
        {
            try
            {
                string sql = String.Format(StringTable.DecodeString(844024), EscapeIdentifier(login));
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
            catch (Exception ex)
            {
                Logger.LogFormat(StringTable.DecodeString(844071), System.Environment.NewLine, ex.Message);
            }
        }

        /// <summary>
        /// Adds the login to a role chosen by IsAdministrator inside the transaction. If that
        /// fails, it retries on a separate connection with another template that escapes the login
        /// with a string-table replacement instead of EscapeIdentifier. If both fail, both messages
        /// are logged.
        /// </summary>
        private void AddRoleMember(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, IDbTransaction transaction)
        {
            Daldevel.RemoteDesktopManager.Business.CustomSecurity storedSecurity = user.UserSecurity.GetCustomSecurityObject();
            Daldevel.RemoteDesktopManager.Business.CustomSecurity customSecurity = storedSecurity ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity();

            string login = GetLoginName(user, customSecurity);

            try
            {
                string sql = String.Format(StringTable.DecodeString(844130), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(844218) : StringTable.DecodeString(844209)), EscapeIdentifier(login));
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
            catch (Exception ex)
            {
                try
                {
                    using (IDbConnection conn = this.ServerDataSource.CreateConnection(this.GetConnectionString(customSecurity.ContainedDatabaseUser)))
                    {
                        conn.Open();
                        string sql = String.Format(StringTable.DecodeString(844225), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(844381) : StringTable.DecodeString(844346)), login.Replace(StringTable.DecodeString(67405), StringTable.DecodeString(116627)));
                        int result = this.ServerDataSource.ExecuteNonQuery(sql, conn);
                    }
                }
                catch (Exception ex2)
                {
                    Logger.LogFormat(StringTable.DecodeString(844414), System.Environment.NewLine, ex.Message, ex2.Message);
                }
            }
        }

        /// <summary>
        /// Runs the first script with isAdmin meaning CanDelete or administrator. isAdmin is then
        /// recomputed as CanDelete and neither CanEdit nor administrator. For example, a user who
        /// can delete but not edit gets the first fragment in the second statement, and an
        /// administrator gets the other.
        /// </summary>
        private void DropUserRole(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, IDbTransaction transaction, string login)
        {
            bool isAdmin;
            try
            {
                isAdmin = user.UserSecurity.CanDelete || user.UserSecurity.IsAdministrator;
                string sql = FormatLoginScript(isAdmin, StringTable.DecodeString(844497), login);
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
                isAdmin = isAdmin && !user.UserSecurity.CanEdit && !user.UserSecurity.IsAdministrator;

                sql = StringTable.DecodeString(844510);
                sql = String.Format(sql, (isAdmin ? StringTable.DecodeString(844704) : StringTable.DecodeString(843628)), EscapeIdentifier(login));
                result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
            catch (Exception ex)
            {
                Logger.LogFormat(StringTable.DecodeString(844715), System.Environment.NewLine, ex.Message);
            }
        }

        /// <summary>
        /// isAdmin here is CanEdit or IsAdministrator, so an editor gets the administrator form of
        /// the script.
        /// </summary>
        private void GrantConnect(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, IDbTransaction transaction, string login)
        {
            try
            {
                bool isAdmin;
                if (!user.UserSecurity.CanEdit)
                {
                    isAdmin = user.UserSecurity.IsAdministrator;
                }
                else
                    isAdmin = true;

                string sql = FormatLoginScript(isAdmin, StringTable.DecodeString(844772), login);
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
            catch (Exception ex)
            {
                Logger.LogFormat(StringTable.DecodeString(844785), System.Environment.NewLine, ex.Message);
            }
        }

        /// <summary>
        /// Sets the default schema through a formatted statement; failures are logged and not
        /// rethrown.
        /// </summary>
        private void SetDefaultSchema(IDbTransaction transaction, string login)
        {
            try
            {
                string sql = String.Format(StringTable.DecodeString(844852), EscapeIdentifier(login));
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
            catch (Exception ex)
            {
                Logger.LogFormat(StringTable.DecodeString(844945), System.Environment.NewLine, ex.Message);
            }
        }

        /// <summary>
        /// Administrators and other users get different string-table templates, each formatted with
        /// the escaped login; errors are logged.
        /// </summary>
        private void AddUserToRole(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, IDbTransaction transaction, string login)
        {
            try
            {
                if (user.UserSecurity.IsAdministrator)
                {
                    string sql = StringTable.DecodeString(845010);
                    sql = string.Format(sql, EscapeIdentifier(login));
                    int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
                }
                else
                {
                    string sql = StringTable.DecodeString(845548);
                    sql = string.Format(sql, EscapeIdentifier(login));
                    int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
                }
            }
            catch (Exception ex)
            {
                Logger.LogFormat(StringTable.DecodeString(846236), System.Environment.NewLine, ex.Message);
            }
        }

        /// <summary>
        /// Non-administrators first get one role statement with an empty third argument. Every user
        /// then gets a second statement whose third argument is filled only for administrators. The
        /// last argument of both depends on the SqlAzure flag. Errors go to HandleError.
        /// </summary>
        private void AddRoleMembers(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, IDbConnection connection)
        {
            try
            {
                string name = EscapeIdentifier(GetLoginName(user, null));
                if (!user.UserSecurity.IsAdministrator)
                {
                    string sql = string.Format(StringTable.DecodeString(846309), StringTable.DecodeString(843628), name, String.Empty, (IsSqlAzure ? StringTable.DecodeString(846385) : StringTable.DecodeString(846372)));
                    int result = this.ServerDataSource.ExecuteNonQuery(sql, connection);
                }

                {
                    string sql = string.Format(StringTable.DecodeString(846309), StringTable.DecodeString(844704), name, user.UserSecurity.IsAdministrator ? StringTable.DecodeString(846402) : string.Empty, IsSqlAzure ? StringTable.DecodeString(846385) : StringTable.DecodeString(846372));
                    int result = this.ServerDataSource.ExecuteNonQuery(sql, connection);
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
        }

        /// <summary>
        /// Formats the statement with the escaped login and runs it in the transaction when one is
        /// given, otherwise directly on the connection.
        /// </summary>
        private void CreateLoginIfMissing(string login, IDbConnection connection, IDbTransaction transaction = null)
        {
            string sql = string.Format(StringTable.DecodeString(846439), EscapeIdentifier(login));
            if (transaction == null)
            {
                int result = this.ServerDataSource.ExecuteNonQuery(sql, connection);
            }
            else
            {
                int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
            }
        }

        /// <summary>
        /// Reads the owner name and owner flag with one query and fills both caches. A NULL flag
        /// counts as false. With no row it still returns true but leaves the fields unset, so the
        /// next property read queries again. A failure caches an empty owner and false, logs, and
        /// returns false.
        /// </summary>
        private bool LoadServerLogin()
        {
            try
            {
                using (IDbConnection conn = this.ServerDataSource.OpenConnection())
                {
                    conn.Open();
                    using (IDataReader dr = this.ServerDataSource.ExecuteReader3(StringTable.DecodeString(846508), conn, null))
                    {
                        if (dr == null)
                        {
                            return false;
                        }
                        if (dr.Read())
                        {
                            this.databaseOwner = dr.GetString(0);
                            this.isDatabaseOwner = new bool?(!dr.IsDBNull(1) && dr.GetBoolean(1));
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.databaseOwner = string.Empty;
                this.isDatabaseOwner = new bool?(false);
                Logger.HandleError(ex);
                return false;
            }
        }

        /// <summary>
        /// Contained users have no server login, so they count as existing without a query.
        /// Otherwise several probe queries run in order, and the first that returns true wins. If
        /// at least one ran without error, a false answer stands; only when every probe threw is
        /// each error logged and the first rethrown.
        /// </summary>
        private bool LoginExists(bool containedDatabaseUser, string login, IDbTransaction transaction)
        {
            if (containedDatabaseUser)
            {
                return true;
            }

            string[] sp = new string[]
            {
                StringTable.DecodeString(846770),
                StringTable.DecodeString(847152),
                StringTable.DecodeString(847488),
                StringTable.DecodeString(847822),
                StringTable.DecodeString(848156)
            };

            // On Azure the first probe is dropped, leaving four.
            if (this.IsSqlAzure) sp = sp.Skip(1).ToArray();

            List<Exception> le = new List<Exception>();
            bool nul = false;

            foreach (var line in sp)
            {
                try
                {
                    IDbDataParameter[] parms = new IDbDataParameter[1];
                    parms[0] = this.ServerDataSource.CreateParameter(StringTable.DecodeString(848504), login);
                    if (Convert.ToBoolean(this.ServerDataSource.ExecuteScalar(line, transaction, parms))) return true;
                    nul = true;
                }
                catch (Exception ex)
                {
                    le.Add(ex);
                }
            }

            if (nul)
                return false;
            else if (le.Any())
            {
                le.ForEach(exception => Logger.IsRetryable(exception));
                throw le.First();
            }
            else return false;
        }

        /// <summary>
        /// Decides whether deleting a user should also drop the server login. RDMS databases,
        /// contained users, file users and AzureActiveDirectory users never do. An explicit
        /// DeleteSQLLogin value wins; with Default, the login's existence is checked and, if it
        /// exists, the user is asked.
        /// </summary>
        private bool ShouldDeleteSqlLogin(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user)
        {
            if (this.IsRdmsDatabase) return false;

            Daldevel.RemoteDesktopManager.Business.CustomSecurity customSecurity = user.UserSecurity.GetCustomSecurityObject() ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity();
            if (customSecurity.ContainedDatabaseUser) return false;
            if (user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.File) return false;
            if (user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.AzureActiveDirectory) return false;

            Daldevel.RemoteDesktopManager.DefaultBoolean deleteSqlLogin = user.UserSecurity.DeleteSQLLogin;
            if (deleteSqlLogin != Daldevel.RemoteDesktopManager.DefaultBoolean.Default)
                return deleteSqlLogin == Daldevel.RemoteDesktopManager.DefaultBoolean.True;

            using (IDbConnection connection = this.ServerDataSource.CreateConnection(this.GetConnectionString(false)))
            {
                connection.Open();
                // The transaction only serves the read in LoginExists and is always rolled back in
                // the finally block, so the check leaves nothing behind.
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    if (!this.LoginExists(customSecurity.ContainedDatabaseUser, user.UserSecurity.Name, transaction))
                        return false;
                }
                finally
                {
                    transaction.Rollback();
                }
            }

            return Diagnostics2.Dialogs.AskQuestion(string.Format(Messages.ASqlServerLoginExistsForThisUserDoWantTodeleteSqlLoginX, user.UserSecurity.Name), false, System.Windows.Forms.MessageBoxIcon.Question);
        }

        /// <summary>
        /// Does nothing when the connection is null or not open. Otherwise the mapping runs in its
        /// own transaction, and a failure is logged and rolled back without rethrowing.
        /// </summary>
        private void MapUserToLogin(string login, IDbConnection connection)
        {
            if (connection == null) return;
            if (connection.State != ConnectionState.Open) return;

            IDbTransaction transaction = connection.BeginTransaction();
            try
            {
                this.MapUserToLogin(login, transaction);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex.Message, Daldevel.RemoteDesktopManager.DebugLevel.Error, false);
                transaction.Rollback();
            }
        }

        private void MapUserToLogin(string login, IDbTransaction transaction)
        {
            string sql = string.Format(StringTable.DecodeString(848515), EscapeIdentifier(login));
            int result = this.ServerDataSource.ExecuteCommand(sql, transaction);
        }

        /// <summary>
        /// Saves one subscription and reports the outcome in a SaveInfoItem. Add and AddOrUpdate
        /// are first resolved by a scalar query on the ID: a result of 1 selects Add, and anything
        /// else, including null, selects AddOrUpdate. The resolved mode is written back onto the
        /// subscription.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoItem SaveSubscription(IDbTransaction transaction, Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity subscription)
        {
            var item = new Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoItem()
            {
                ID = subscription.ID,
                SaveMode = subscription.SaveMode,
                Result = Daldevel.RemoteDesktopManager.SaveResult.Success
            };

            if (subscription.SaveMode == Daldevel.RemoteDesktopManager.SaveMode.AddOrUpdate || subscription.SaveMode == Daldevel.RemoteDesktopManager.SaveMode.Add)
            {
                int? id = ServerDataSource.ExecuteScalar<int?>(StringTable.DecodeString(848588), transaction, new IDbDataParameter[] { ServerDataSource.CreateParameter(StringTable.DecodeString(34640), subscription.ID) });

                subscription.SaveMode = id.HasValue && id.Value == 1 ? Daldevel.RemoteDesktopManager.SaveMode.Add : Daldevel.RemoteDesktopManager.SaveMode.AddOrUpdate;
            }

            try
            {
                switch (subscription.SaveMode)
                {
                    case Daldevel.RemoteDesktopManager.SaveMode.AddOrUpdate:
                        {
                            // This mode writes every field, including UserID and the type name,
                            // while the Add branch below sends only the ID and the flag and filter
                            // fields.
                            IDbDataParameter[] parameters = new IDbDataParameter[9];
                            parameters[0] = ServerDataSource.CreateParameter(StringTable.DecodeString(34640), subscription.ID);
                            parameters[1] = ServerDataSource.CreateParameter(StringTable.DecodeString(843925), subscription.EventSubscriptionType.ToString());
                            parameters[2] = ServerDataSource.CreateParameter(StringTable.DecodeString(36655), subscription.UserID);
                            parameters[3] = ServerDataSource.CreateParameter(StringTable.DecodeString(848681), subscription.IsActive);
                            parameters[4] = ServerDataSource.CreateParameter(StringTable.DecodeString(848700), subscription.IsAdd);
                            parameters[5] = ServerDataSource.CreateParameter(StringTable.DecodeString(848713), subscription.IsEdit);
                            parameters[6] = ServerDataSource.CreateParameter(StringTable.DecodeString(848728), subscription.IsDelete);
                            parameters[7] = ServerDataSource.CreateParameter(StringTable.DecodeString(848747), subscription.Filter);
                            parameters[8] = ServerDataSource.CreateParameter(StringTable.DecodeString(848762), subscription.FilterID);
                            int qgresult = this.ServerDataSource.ExecuteCommand(StringTable.DecodeString(848781), transaction, parameters);
                        }
                        break;
                    case Daldevel.RemoteDesktopManager.SaveMode.Add:
                        {
                            IDbDataParameter[] parameters = new IDbDataParameter[7];
                            parameters[0] = ServerDataSource.CreateParameter(StringTable.DecodeString(34640), subscription.ID);
                            parameters[1] = ServerDataSource.CreateParameter(StringTable.DecodeString(848681), subscription.IsActive);
                            parameters[2] = ServerDataSource.CreateParameter(StringTable.DecodeString(848700), subscription.IsAdd);
                            parameters[3] = ServerDataSource.CreateParameter(StringTable.DecodeString(848713), subscription.IsEdit);
                            parameters[4] = ServerDataSource.CreateParameter(StringTable.DecodeString(848728), subscription.IsDelete);
                            parameters[5] = ServerDataSource.CreateParameter(StringTable.DecodeString(848747), subscription.Filter);
                            parameters[6] = ServerDataSource.CreateParameter(StringTable.DecodeString(848762), subscription.FilterID);
                            int qgresult = this.ServerDataSource.ExecuteCommand(StringTable.DecodeString(849205), transaction, parameters);
                        }
                        break;
                    case Daldevel.RemoteDesktopManager.SaveMode.Delete:
                        int qgresulta = //Delete
                            this.ServerDataSource.ExecuteCommand(StringTable.DecodeString(849527), transaction, new IDbDataParameter[1] { ServerDataSource.CreateParameter(StringTable.DecodeString(34640), subscription.ID) });
                        break;
                    // Any other save mode runs no SQL and is still reported as Success.
                    default:
                        break;
                }

                return item;
            }
            catch (Exception ex)
            {
                // Errors are reported through the parent's handler and marked Error on the item,
                // so the caller's transaction still commits the other subscriptions.
                bool result = this.Parent.HandleException(ex, true);
                item.Result = Daldevel.RemoteDesktopManager.SaveResult.Error;
                return item;
            }
        }

        /// <summary>
        /// Writes the user, security, profile, database user setup and group rows, then commits the
        /// caller's transaction. A password given for an existing login that is not a file user
        /// only produces a warning. Contained users stop there; others get server roles on a
        /// separate connection.
        /// </summary>
        private Daldevel.RemoteDesktopManager.SaveDataRowResult SaveUserData(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, bool loginExists, string password, IDbTransaction transaction, System.Guid[] groupIds)
        {
            Daldevel.RemoteDesktopManager.SaveDataRowResult saveDataRowResult = this.SaveUser(user, transaction) ? Daldevel.RemoteDesktopManager.SaveDataRowResult.NewUserAdded : Daldevel.RemoteDesktopManager.SaveDataRowResult.DataSaved;
            this.SaveUserSecurity2(user, transaction);
            this.SaveUserProfile2(user, transaction);
            this.SetupDatabaseUser(user, transaction);
            bool result = this.SaveUserGroupIds(user, groupIds, transaction);
            transaction.Commit();
            if (!string.IsNullOrEmpty(password) && loginExists)
            {
                if (user.UserSecurity.ServerUserType != Daldevel.RemoteDesktopManager.ServerUserType.File)
                {
                    Diagnostics2.Dialogs.ShowWarning(Messages.ThePasswordCantBeSetBecauseLoginAlreadyExistsButCreated);
                }
            }
            if (user.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser)
                return saveDataRowResult;

            this.AssignServerRoles(user);
            return saveDataRowResult;
        }

        /// <summary>
        /// Grants server and database roles on a connection whose catalog is changed by
        /// GetConnectionString(false). It skips null users, AzureActiveDirectory and file users,
        /// RDMS databases, empty names, contained users, and the fixed string-table login unless on
        /// Azure. Any error is logged and ignored.
        /// </summary>
        private void AssignServerRoles(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user)
        {
            if (user == null) return;
            if (user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.AzureActiveDirectory) return;
            if (user.UserSecurity.ServerUserType == Daldevel.RemoteDesktopManager.ServerUserType.File) return;

            if (this.IsRdmsDatabase) return;
            if (string.IsNullOrEmpty(user.UserSecurity.Name)) return;
            // The name is lowered before comparing, so this match ignores case only if the
            // string-table value is lower case.
            if (user.UserSecurity.Name.ToLower() == StringTable.DecodeString(837417))
            {
                if (!IsSqlAzure) return;
            }
            if ((user.UserSecurity.GetCustomSecurityObject() ?? new Daldevel.RemoteDesktopManager.Business.CustomSecurity()).ContainedDatabaseUser)
                return;

            try
            {
                using (IDbConnection conn = this.ServerDataSource.CreateConnection(this.GetConnectionString(false)))
                {
                    conn.Open();
                    string v = GetLoginName(user, null);

                    // The user is created on this connection first when missing, so the role
                    // statements that follow find it.
                    if (!this.DatabaseUserExists(v, null, conn))
                        this.CreateLoginIfMissing(v, conn);

                    string sql = string.Format(StringTable.DecodeString(849616), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(844704) : StringTable.DecodeString(843628)), EscapeIdentifier(v), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(846402) : StringTable.DecodeString(849679)));
                    int result = this.ServerDataSource.ExecuteNonQuery(sql, conn);

                    this.AddRoleMembers(user, conn);

                    // On Azure the user is created or re-mapped again and two more role statements
                    // run; elsewhere a single different statement is used.
                    if (IsSqlAzure)
                    {
                        if (!this.DatabaseUserExists(v, null, conn))
                            this.CreateLoginIfMissing(v, conn);
                        else
                            this.MapUserToLogin(v, conn);

                        sql = string.Format(StringTable.DecodeString(849696), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(844704) : StringTable.DecodeString(843628)), EscapeIdentifier(StringUtils.NullToEmpty(v)), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(846402) : StringTable.DecodeString(849679)));
                        result = this.ServerDataSource.ExecuteNonQuery(sql, conn);

                        sql = string.Format(StringTable.DecodeString(849870), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(844218) : StringTable.DecodeString(844209)), EscapeIdentifier(StringUtils.NullToEmpty(v)));
                        result = this.ServerDataSource.ExecuteNonQuery(sql, conn);
                    }
                    else
                    {
                        sql = string.Format(StringTable.DecodeString(850040), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(844704) : StringTable.DecodeString(843628)), EscapeIdentifier(v), (user.UserSecurity.IsAdministrator ? StringTable.DecodeString(846402) : StringTable.DecodeString(849679)));
                        result = this.ServerDataSource.ExecuteNonQuery(sql, conn);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
            }
        }

        /// <summary>
        /// Runs the database user steps in a fixed order, and only when DatabaseUserExists answers
        /// true for the login. Each step catches and logs its own errors, so a failing step doesn't
        /// stop the steps after it.
        /// </summary>
        private void SetupDatabaseUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user, IDbTransaction transaction)
        {
            string login = GetLoginName(user, null);
            if (!DatabaseUserExists(login, transaction))
                return;

            this.CreateDatabaseUser(transaction, login);

            this.AddRoleMember(user, transaction);

            this.SetDefaultSchema(transaction, login);
            this.CreateUserRole(user, transaction, login);
            this.GrantConnect(user, transaction, login);
            this.DropUserRole(user, transaction, login);
            this.AddUserToRole(user, transaction, login);
        }

        /// <summary>
        /// Maps one result row to a subscription entity. A null row or an empty ID column gives
        /// null, and GetSubscriptions skips it. Boolean columns default to false. A missing event
        /// type leaves the entity default, and an unknown name parses to Unknown.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity ReadSubscription(DataRow row)
        {
            if (row == null) return null;

            if (string.IsNullOrEmpty(DataRowReader.GetString(row, StringTable.DecodeString(34992)))) return null; //ID is not found

            var entity = new Daldevel.RemoteDesktopManager.Business.Entities.SubscriptionEntity()
            {
                ID = DataRowReader.GetGuid(row, StringTable.DecodeString(34992)),
                IsAdd = DataRowReader.GetBoolean(row, StringTable.DecodeString(850105), false),
                IsEdit = DataRowReader.GetBoolean(row, StringTable.DecodeString(850116), false),
                IsDelete = DataRowReader.GetBoolean(row, StringTable.DecodeString(850129), false),
                FilterID = DataRowReader.GetNullableGuid(row, StringTable.DecodeString(850146)),
                UserID = DataRowReader.GetGuid(row, StringTable.DecodeString(843879)),
                IsActive = DataRowReader.GetBoolean(row, StringTable.DecodeString(850163), false),
                Filter = DataRowReader.GetString(row, StringTable.DecodeString(850180))
            };

            var eventtype = DataRowReader.GetString(row, StringTable.DecodeString(843892));
            if (!string.IsNullOrEmpty(eventtype))
            {
                entity.EventSubscriptionType = Daldevel.Utils.StringUtils.ToEnum<Daldevel.RemoteDesktopManager.EventSubscriptionType>(eventtype, Daldevel.RemoteDesktopManager.EventSubscriptionType.Unknown);
            }

            return entity;
        }

        /// <summary>
        /// Uses the transaction when one is given and the connection otherwise; the scalar result
        /// is converted with Convert.ToBoolean, so a null result answers false.
        /// </summary>
        private bool DatabaseUserExists(string login, IDbTransaction transaction, IDbConnection connection = null)
        {
            IDbDataParameter[] parms = new IDbDataParameter[1] { ServerDataSource.CreateParameter(StringTable.DecodeString(107542), login) };

            if (transaction != null)
                return Convert.ToBoolean(ServerDataSource.ExecuteScalar(StringTable.DecodeString(850193), transaction, parms));
            else
                return Convert.ToBoolean(ServerDataSource.ExecuteScalar(StringTable.DecodeString(850193), connection, parms));
        }

        /// <summary>
        /// Runs one scalar query on the login within the transaction and converts its result with
        /// Convert.ToBoolean.
        /// </summary>
        private bool IsExternalUser(string login, IDbTransaction transaction)
        {
            IDbDataParameter[] parms = new IDbDataParameter[1] { ServerDataSource.CreateParameter(StringTable.DecodeString(850453), login) };
            return Convert.ToBoolean(ServerDataSource.ExecuteScalar(StringTable.DecodeString(850474), transaction, parms));
        }
        #endregion Private methods

        /// <summary>
        /// Builds a connection string from the data source's. If parsing throws ArgumentException,
        /// a string-table sequence is replaced and parsing retried, but only when that sequence is
        /// present. Contained users keep the original catalog; everyone else gets the catalog set
        /// to a string-table value. If parsing never succeeds, an empty string is returned.
        /// </summary>
        protected string GetConnectionString(bool containedDatabaseUser = false)
        {
            System.Data.SqlClient.SqlConnectionStringBuilder con = null;
            try
            {
                con = new System.Data.SqlClient.SqlConnectionStringBuilder(this.ServerDataSource.ConnectionString);
            }
            catch (ArgumentException)
            {
                if (this.ServerDataSource.ConnectionString.Contains(StringTable.DecodeString(850804)))
                {
                    con = new System.Data.SqlClient.SqlConnectionStringBuilder(this.ServerDataSource.ConnectionString.Replace(StringTable.DecodeString(850804), StringTable.DecodeString(850857)));
                }
            }

            if (con != null)
            {
                if (containedDatabaseUser)
                    return con.ToString();
                con.InitialCatalog = StringTable.DecodeString(34518);

                return con.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gives the user up to three credential prompts to unlock offline security info. Cancel
        /// returns false at once. For example, two wrong passwords and then a right one return true
        /// on the third try; three wrong ones return false.
        /// </summary>
        internal override bool IsSecurityInfoAllowed(Daldevel.RemoteDesktopManager.Business.SecurityInfo securityInfo)
        {
            for (int i = 0; i < 3; i++)
            {
                CredentialPromptResult result = Diagnostics2.Dialogs.PromptCredentials(securityInfo.OfflineUser, false, this.ServerDataSource.ResolvedDatabase, string.Empty, false, true, false, true);
                if (result.Cancel) return false;
                if (this.ValidateOfflinePassword(securityInfo, StringUtils.ToSecureString(result.Password))) return true;
            }
            return false;
        }

        private void UpdateSqlServerUser(string login, Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user)
        {
        }
    }
}
