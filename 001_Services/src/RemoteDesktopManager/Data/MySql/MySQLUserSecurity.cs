/*
 * Manages user accounts stored in a MySQL database. It covers capability flags, password changes,
 * user deletion, saving users with their server logins and grants, password checks through a test
 * login, and post-processing of loaded users. Almost every member reaches the server through the
 * parent data source, which is cast to MySQLConnectionDataSource. The three nullable fields are
 * filled lazily on first read and reused after that. A user save runs the login, entity rows,
 * grants, group links and account row inside one transaction, and commits only after all of them
 * succeed.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System.Security;
using System.Data;
using MySqlClientHelper = MySql.Data.MySqlClient.MySqlHelper;

namespace Daldevel.RemoteDesktopManager
{
}

namespace App
{
    using Daldevel.RemoteDesktopManager;

    /// <summary>
    /// Repository for a MySQL parent data source. Most members cast Parent or use
    /// CurrentDataSource, so they expect that parent type.
    /// </summary>
    public sealed class MySqlUserDataSource : UserRepository
    {
        public static string DefaultUserName;
        /// <summary>
        /// Null until ReadRowVersion runs. After a failed read it holds an empty string, so the
        /// read is not repeated.
        /// </summary>
        private string _serverVersion;
        /// <summary>
        /// Set together with _serverVersion by ReadRowVersion, and cached the same way.
        /// </summary>
        private bool? _supportsPasswdProc;
        /// <summary>
        /// Cached result of SupportsPasswdProc. It is set on the first successful call and then
        /// returned for every later call, whatever user name is passed.
        /// </summary>
        private bool? _supportsUT8;

        public MySqlUserDataSource()
        {
        }

        /// <summary>
        /// Returns the cached _serverVersion, triggering ReadRowVersion on first access. After
        /// failed reads the value is an empty string.
        /// </summary>
        public override string RoleName
        {
            get
            {
                if (_serverVersion == null)
                    if (!ReadRowVersion())
                        return string.Empty;

                return _serverVersion;
            }
        }

        public override string UserName
        {
            // Without a MySQL parent this falls back to the OS account name. With integrated
            // security it uses the current application user's name instead of the connection's
            // login.
            get
            {
                MySQLConnectionDataSource ds = this.Parent as MySQLConnectionDataSource;
                if (ds == null)
                    return Environment.UserName;

                var user = ds.ConnectionUserName;
                if (ds.IntegratedSecurity)
                    user = CurrentUser2.UserName2;
                return user;
            }
        }

        public UserEntityPasswordFormat PasswordFormat => UserEntityPasswordFormat.Sha1;

        public override bool CanChangePassword
        {
            // Each check can veto in turn: restricted runtime, per-user permission, missing MySQL
            // parent, then the login name. An empty login or "root" in any casing gives false; for
            // example "Root" lowers to "root" and is refused.
            get
            {
                if (AppRuntime.IsRestricted)
                    return false;

                if (!CurrentUser2.IsChangePasswordAllowed)
                    return false;

                MySQLConnectionDataSource ds = this.Parent as MySQLConnectionDataSource;
                if (ds == null)
                    return false;
                if (!string.IsNullOrEmpty(ds.ConnectionUserName))
                {
                    return ds.ConnectionUserName.ToLower() != @"root";
                }

                return false;
            }
        }

        public override bool IsRoleNameLoaded
        {
            // Lazily reads the server info on first access, then returns the cached flag. A failed
            // read yields false.
            get
            {
                if (!_supportsPasswdProc.HasValue)
                    if (!ReadRowVersion())
                        return false;

                return _supportsPasswdProc.GetValueOrDefault();
            }
        }

        public override bool SupportsUserSecurity
        {
            get { return true; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool SupportsUserAccount
        {
            get { return true; }
        }

        public override bool UserAlreadyExists
        {
            // Delegates to UserNameExists, so the answer is cached after the first successful
            // query.
            get
            {
                return UserNameExists;
            }
        }

        public override bool SupportsCustomSecurity
        {
            get { return true; }
        }

        public override bool RequiresPassword
        {
            // Password is required only when the parent connection does not use integrated
            // security.
            get { return !CurrentDataSource.IntegratedSecurity; }
        }

        public override bool SupportsUserAccounts
        {
            get { return true; }
        }

        public override bool SupportsRoles
        {
            get { return true; }
        }

        /// <summary>
        /// Role assignment and role sync both follow SupportsRoles, so changing that flag changes
        /// all three.
        /// </summary>
        public override bool SupportsRoleAssignment
        {
            get { return SupportsRoles; }
        }

        public override bool SupportsGroups
        {
            get { return true; }
        }

        public override bool SupportsLogin
        {
            get { return true; }
        }

        public override bool UserNameExists
        {
            // Checks the name from UserName through the cached lookup, so only the first call
            // reaches the server.
            get { return SupportsPasswdProc(this.UserName); }
        }

        public override bool SupportsPasswordReset
        {
            get { return true; }
        }

        public override bool SupportsRoleSync
        {
            get { return SupportsRoles; }
        }

        public override bool SupportsAudit
        {
            get { return true; }
        }

        public override bool SupportsImport
        {
            get { return true; }
        }

        public override bool SupportsPermissions
        {
            get { return true; }
        }

        public override bool SupportsTokens
        {
            get { return true; }
        }

        public override bool SupportsSessions
        {
            get { return true; }
        }

        public override bool SupportsOfflineUsers
        {
            get { return true; }
        }

        /// <summary>
        /// Null when the parent is not a MySQL data source. Callers that use it without a check
        /// expect a MySQL parent.
        /// </summary>
        private MySQLConnectionDataSource CurrentDataSource => this.Parent as MySQLConnectionDataSource;

        /// <summary>
        /// Checks the supplied current password against the stored one before touching the server.
        /// A mismatch or any server failure returns false with error still null.
        /// </summary>
        public override bool ChangePassword(UserEntity sec, SecureString currentPassword, SecureString newPassword, out string error)
        {
            error = null;
            MySQLConnectionDataSource ds = this.Parent as MySQLConnectionDataSource;
            if (ds == null)
                return false;

            var currentPass = ds.Password;
            // When the password is prompted each time, the comparison uses the prompted secure
            // value instead of the saved option.
            if (ds.AlwaysAskForPassword)
                currentPass = StringUtils.FromSecureString(ds.ConnectionPassword);

            var pass = StringUtils.FromSecureString(currentPassword);
            // Plain string comparison of the decoded passwords; no server round trip is made for
            // this check.
            if (pass != currentPass)
            {
                return false;
            }

            using (var connection = ds.OpenConnection(null, false))
            {
                CurrentDataSource.OpenConnection(connection);
                try
                {
                    // The ALTER USER and the follow-up statement share this transaction. A failure
                    // of the ALTER rolls back the transaction and leaves the password unchanged.
                    var transaction = connection.BeginTransaction();
                    try
                    {
                        ((SqlDataSource2)ds).ExecuteCommand(string.Format("ALTER USER '{1}'@'%' IDENTIFIED BY \"{0}\"", MySqlClientHelper.EscapeString(StringUtils.FromSecureString(newPassword)), MySqlClientHelper.EscapeString(ds.ConnectionUserName ?? string.Empty)), transaction, null, -1);
                        // Errors here are only logged by SafeExecute, so they do not stop the
                        // commit.
                        SafeExecute(transaction, StringTable.DecodeString(387552));
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back and logs, then rethrows to the outer catch, which turns any
                        // failure into a false result.
                        SqlDataSource2.RollbackQuietly(transaction);
                        Logger.IsRetryable(ex);
                        throw;
                    }
                }
                catch
                {
                    return false;
                }
            }

            // The new password is saved into the options only when it is not prompted each time.
            // The options are then written in either case.
            if (!ds.AlwaysAskForPassword)
                ds.Password = StringUtils.FromSecureString(newPassword);

            OptionManager.SaveOptions(false);

            // Updates the in-memory secure password so later connections log in with the new one.
            ds.ConnectionPassword = newPassword;
            
            return true;
        }

        /// <summary>
        /// Removes the user: deletes the rows keyed by the security ID and account ID, writes a row
        /// with the current user and a UTC timestamp, and then drops the server login if one
        /// exists. All of it runs in one transaction. Any failure other than the drop rolls back,
        /// shows an error dialog and returns false.
        /// </summary>
        public override bool AddUser(UserEntity userSecurity)
        {
            bool useTSql = false;
            // Reads integrated security from the serialized custom security. An empty or missing
            // value leaves the plain login name in use.
            if (!string.IsNullOrEmpty(userSecurity.UserSecurity.CustomSecurity))
            {
                useTSql = ((ICustomSecurity)ObjectSerializer.Deserialize<CustomSecurity>(userSecurity.UserSecurity.CustomSecurity, true)).IntegratedSecurity;
            }

            var ds = this.CurrentDataSource;
            using (var connection = ds.OpenConnection(null, false))
            {
                ds.OpenConnection(connection);
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    var id = userSecurity.UserSecurity.ID;
                    // The affected-row counts are not checked, so deleting zero rows is not
                    // treated as an error.
                    int i;
                    i = ds.ExecuteCommand("DELETE FROM `rdmsecurity` WHERE ID=@ID;", transaction, new IDbDataParameter[] { ds.CreateParameter("@ID", id) }, -1);
                    i = ds.ExecuteCommand("DELETE FROM `rdmuserconfig` WHERE ID=@ID;", transaction, new IDbDataParameter[] { ds.CreateParameter("@ID", id) }, -1);
                    i = ds.ExecuteCommand(StringTable.DecodeString(387807), transaction, new IDbDataParameter[] { ds.CreateParameter(StringTable.DecodeString(387971), CurrentUser2.UserInfoID), ds.CreateParameter(StringTable.DecodeString(388008), userSecurity.UserAccount.ID) }, -1);
                    i = ds.ExecuteCommand(StringTable.DecodeString(388037), transaction, new IDbDataParameter[] { ds.CreateParameter(StringTable.DecodeString(34640), id) }, -1);
                    // SqlValues.GetInt turns each user value into an int and falls back to 0.
                    i = ds.ExecuteCommand(StringTable.DecodeString(388118), transaction, new IDbDataParameter[] { ds.CreateParameter(StringTable.DecodeString(36655), userSecurity.UserAccount.ID), ds.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow), ds.CreateParameter(StringTable.DecodeString(37961), SqlValues.GetInt(CurrentUser2.UserName2, 0)), ds.CreateParameter(StringTable.DecodeString(37996), SqlValues.GetInt(CurrentUser2.CurrentUserInfoId, 0)) }, -1);
                    var userName = userSecurity.UserSecurity.Name;
                    // The existence check runs on the raw name, outside the transaction. The name
                    // is encoded only afterwards, for the DROP statement.
                    if (IsUserExisting(userName))
                    {
                        if (useTSql)
                        {
                            userName = MySQLConnectionDataSource.EncodeAsTSql(userName);
                        }

                        try
                        {
                            i = ((SqlDataSource2)ds).ExecuteCommand(string.Format("DROP USER '{0}';", MySqlClientHelper.EscapeString(userName)), transaction, null, -1);  // don't care if we successfully remove the login
                        }
                        catch (Exception ex)
                        {
                            // A failed drop is logged and ignored, so the row deletions above
                            // still commit.
                            Logger.IsRetryable(ex);
                        }
                    }

                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    SqlDataSource2.RollbackQuietly(transaction);
                    bool c = Logger.HandleFriendlyException(ex);
                    Diagnostics2.Dialogs.ShowError(Messages.UnableToDeleteTheUserCrLfCrLf + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Base loading plus the MySQL-specific fix-ups. A null user passes through unchanged.
        /// </summary>
        public override UserEntity GetCurrentUser()
        {
            UserEntity user = base.GetCurrentUser();
            PostProcessUserSecurity(user);
            return user;
        }

        public override UserEntity GetUser(Guid id)
        {
            UserEntity user = base.GetUser(id);
            PostProcessUserSecurity(user);
            return user;
        }

        /// <summary>
        /// Checks the password by opening a fresh, unpooled connection with the user's name and
        /// password. Only an exact empty string from TestConnection counts as success, so null or
        /// any message fails. It then opens the normal connection and commits an empty transaction;
        /// a failure there is logged and returns false.
        /// </summary>
        public override bool ValidateUserPassword(UserEntity userSecurity, string password)
        {
            MySQLConnectionDataSource ds = this.Parent as MySQLConnectionDataSource;
            if (ds == null)
                return false;

            var userLogin = new MySql.Data.MySqlClient.MySqlConnectionStringBuilder(ds.ConnectionString) { UserID = userSecurity.UserSecurity.Name, Password = password, Pooling = false };
            if (MySqlSchemaExporter.TestConnection(userLogin.ConnectionString) != string.Empty)
                return false;

            using (var connection = ds.OpenConnection(null, false))
            {
                CurrentDataSource.OpenConnection(connection);
                var transaction = connection.BeginTransaction();
                try
                {
                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    SqlDataSource2.RollbackQuietly(transaction);
                    Logger.HandleError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes the account's password row with the hashed password and the fixed Sha1 format. An
        /// empty password stores a null hash. The row count is ignored.
        /// </summary>
        public void InsertUserAccount(UserEntity userSecurity, string password, IDbTransaction transaction)
        {
            string sql = StringTable.DecodeString(388879);
            IDbDataParameter[] parameters = new IDbDataParameter[] { CurrentDataSource.CreateParameter(StringTable.DecodeString(389017), CreateHashedPasswordFromPassword(password)), CurrentDataSource.CreateParameter(StringTable.DecodeString(389036), PasswordFormat), CurrentDataSource.CreateParameter(StringTable.DecodeString(34640), userSecurity.UserAccount.ID) };
            int res = CurrentDataSource.ExecuteCommand(sql, transaction, parameters, -1);
        }

        // Save the UserEntity configuration info - does not save security info (MySql security is considered a server element)
        public override SaveDataRowResult SaveUser(UserEntity userSecurity, bool isHavingCredential, string password, RepositoryBase.SaveUserOptions changedUserElement, Guid[] groups, SaveUserElement saveElement)
        {
            // A missing options object, or one that is not an IntegratedSaveUserOptions (the cast
            // below yields null), causes nothing to be saved.
            if (changedUserElement == null)
                return SaveDataRowResult.Ignored;

            if (saveElement != SaveUserElement.All)
            {
                SaveDataRowResult res = SaveDataRowResult.Ignored;
                // Example: with Server plus another flag, the server part is saved first and the
                // Server bit is cleared. If only NoSaving remains, that result is returned;
                // otherwise the full save below still runs.
                if ((saveElement & SaveUserElement.Server) == SaveUserElement.Server)
                {
                    res = SaveUser(userSecurity);
                    saveElement &= ~SaveUserElement.Server;
                }

                if (saveElement == SaveUserElement.NoSaving)
                    return res;
            }

            return SaveDataRowInternal(userSecurity, isHavingCredential, password, changedUserElement as RepositoryBase.IntegratedSaveUserOptions, groups);
        }

        /// <summary>
        /// Applies the same post-processing as the single-user getters to every loaded user.
        /// </summary>
        protected override T[] LoadUsers<T>(int count, Guid? id = null)
        {
            T[] users = base.LoadUsers<T>(count, id);
            ExtensionUtils.ForEach(users, new Action<T>(PostProcessUserSecurity));
            return users;
        }

        /// <summary>
        /// Users without an authentication type are marked as database users. Password change is
        /// allowed only when their custom security is not integrated.
        /// </summary>
        private static void PostProcessUserSecurity(UserEntity user)
        {
            if (user == null)
                return;

            if (!user.UserSecurity.AuthenticationType.HasValue)
                user.UserSecurity.ServerUserType = ServerUserType.Database;

            user.UserSecurity.IsServerUserTypeAssumed = false;
            user.UserAccount.IsChangePasswordAllowed = !((ICustomSecurity)user.UserSecurity.GetCustomSecurityObject()).IntegratedSecurity;
        }

        /// <summary>
        /// Creates the server login inside the caller's transaction. Integrated logins use the
        /// encoded name with backticks doubled and quotes escaped in the raw name. Other logins
        /// double backticks in the name and escape the password. Exceptions propagate to
        /// SaveDataRowInternal, which rolls back.
        /// </summary>
        private void PerformLoginOperations(string userName, string password, bool integratedSecurity, IDbTransaction transaction)
        {
            string sql;
            if (integratedSecurity)
            {
                string encodedUserName = MySQLConnectionDataSource.EncodeAsTSql(userName);
                sql = string.Format(StringTable.DecodeString(389067), encodedUserName.Replace("`", "``"), userName.Replace(StringTable.DecodeString(13455), StringTable.DecodeString(114472)).Replace("\"", "\\\""));
            }
            else
            {
                sql = string.Format(StringTable.DecodeString(389201), userName.Replace("`", "``"), MySqlClientHelper.EscapeString(password));
            }

            int res = ((SqlDataSource2)CurrentDataSource).ExecuteCommand(sql, transaction, null, -1);
        }

        private void ResetTlsOptions(IDbTransaction transaction, string database, string user, TlsOption tlsOption)
        {
            // Undoes the \" escaping that UpdateCurrentUser applied, then MySQL-escapes the name;
            // for example a\"b becomes a"b and then is escaped again for the literal.
            user = MySqlClientHelper.EscapeString(user.Replace("\\\"", "\""));
            // Any TlsOption other than the three listed issues no statement. Errors are only
            // logged by SafeExecute.
            switch (tlsOption)
            {
                case TlsOption.SSL:
                    SafeExecute(transaction, string.Format("GRANT USAGE ON *.* TO '{1}'@'%' REQUIRE SSL;", database, user));
                    break;
                case TlsOption.X509:
                    SafeExecute(transaction, string.Format("GRANT USAGE ON *.* TO '{1}'@'%' REQUIRE X509;", database, user));
                    break;
                case TlsOption.NONE:
                    SafeExecute(transaction, string.Format("GRANT USAGE ON *.* TO '{1}'@'%' REQUIRE NONE;", database, user));
                    break;
            }
        }

        /// <summary>
        /// The full save. Users of the CustomUser type keep a hashed password in the account row;
        /// other users get a server login and server grants. A duplicate login email stops the save
        /// before any connection is opened.
        /// </summary>
        private SaveDataRowResult SaveDataRowInternal(UserEntity userSecurity, bool isHavingCredential, string password, RepositoryBase.IntegratedSaveUserOptions changedUserElement, Guid[] groups)
        {
            if (changedUserElement == null)
                return SaveDataRowResult.Ignored;

            bool customHasPassword = userSecurity.UserSecurity.ServerUserType == ServerUserType.CustomUser;

            //Check if userentity loginemail exists. USERENTITY_loginemail_constraint
            if (SupportsLoginEmail)
            {
                if (LoginEmailExists(userSecurity.UserSecurity.ID.ToString(), userSecurity.UserSecurity.LoginEmail))
                {
                    Diagnostics2.Dialogs.ShowWarning(Messages.UnableToSaveUserDuplicateLoginEmail);
                    return SaveDataRowResult.Ignored;
                }
            }

            using (var connection = CurrentDataSource.OpenConnection(null, false))
            {
                CurrentDataSource.OpenConnection(connection);
                var transaction = connection.BeginTransaction();
                try
                {
                    // Example: "ROOT" gives isAdmin true and newserveruser true. No login is
                    // created, IsAdministrator is forced on, and a supplied password only triggers
                    // the warning after commit.
                    bool isAdmin = string.Equals(userSecurity.UserSecurity.Name, @"root", StringComparison.OrdinalIgnoreCase);
                    // True when the login already exists on the server, or for root. In that case
                    // no login is created and no password is applied.
                    bool newserveruser = isAdmin || IsUserExisting(userSecurity.UserSecurity.Name);

                    // A login is created only for a non-admin, non-custom user without stored
                    // credentials whose login does not exist yet. An empty password is accepted
                    // only with integrated security.
                    if (!isAdmin && !customHasPassword && !isHavingCredential && !newserveruser)
                    {
                        if (string.IsNullOrEmpty(password))
                        {
                            if (!changedUserElement.IntegratedSecurity)
                            {
                                Diagnostics2.Dialogs.ShowError(Messages.UnableToAddTheUserNoPasswordSpecified);
                                return SaveDataRowResult.Ignored;
                            }
                        }

                        PerformLoginOperations(userSecurity.UserSecurity.Name, password, changedUserElement.IntegratedSecurity, transaction);
                    }

                    if (isAdmin)
                        userSecurity.UserSecurity.IsAdministrator = true;

                    // Whether the entity row was newly created decides both the account-row insert
                    // and the Created or Updated result.
                    bool newEntityUser = SaveUser(userSecurity, transaction);
                    SaveUserSecurity2(userSecurity, transaction);

                    if (SupportsTokens)
                        SaveCustomRoles(userSecurity, transaction);

                    if (SupportsPermissions)
                        SaveUserProfile2(userSecurity, transaction);

                    // Custom users have no server login, so server grants are skipped for them.
                    if (!customHasPassword)
                    {
                        UpdateCurrentUser(userSecurity, true, transaction);
                    }

                    bool updated = SaveUserGroupIds(userSecurity, groups, transaction);

                    // Only newly created custom users get a password row. Existing ones keep their
                    // stored hash.
                    if (newEntityUser && customHasPassword)
                    {
                        InsertUserAccount(userSecurity, password, transaction);
                    }

                    transaction.Commit();

                    // Runs after commit: the login already existed, so the supplied password was
                    // not set on the server.
                    if (!string.IsNullOrEmpty(password) && newserveruser)
                    {
                        Diagnostics2.Dialogs.ShowWarning(Messages.ThePasswordCantBeSetLoginAlreadyExistsButCreated);
                    }

                    if (newEntityUser)
                    {
                        return SaveDataRowResult.Created;
                    }

                    return SaveDataRowResult.Updated;
                }
                catch (Exception ex)
                {
                    // Any failure in the steps above is passed to HandleSaveException along with
                    // the open transaction.
                    return HandleSaveException(transaction, ex);
                }
            }
        }

        private string CreateHashedPasswordFromPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;

            // PasswordFormat is always Sha1 in this type, so a non-empty password always gets
            // hashed.
            if (PasswordFormat == UserEntityPasswordFormat.Sha1)
            {
                return CryptoHelper.HashPassword(password);
            }

            return null;
        }

        /// <summary>
        /// Runs a statement in the transaction and logs any failure instead of throwing. Optional
        /// grants therefore cannot abort a save.
        /// </summary>
        private void SafeExecute(IDbTransaction transaction, string sql)
        {
            try
            {
                int res = ((SqlDataSource2)CurrentDataSource).ExecuteCommand(sql, transaction, null, -1);
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs either the admin or the user variant of a statement. Errors whose message contains
        /// the specific text are ignored silently; other errors are logged. It never throws.
        /// </summary>
        private void UpdateSecurity(IDbTransaction transaction, bool isAdmin, string adminSql, string userSql)
        {
            try
            {
                MySQLConnectionDataSource ds = CurrentDataSource;
                string sql = isAdmin ? adminSql : userSql;
                int res = ((SqlDataSource2)ds).ExecuteCommand(sql, transaction, null, -1);
            }
            catch (Exception ex)
            {
                if (!ex.Message.Contains(StringTable.DecodeString(389573)))
                    Logger.HandleError(ex);
            }
        }

        /// <summary>
        /// The first successful call counts matching rows for the name and caches count &gt; 0. A
        /// failure with the specific message caches false; any other failure is rethrown and leaves
        /// the cache empty, so the next call retries.
        /// </summary>
        private bool SupportsPasswdProc(string userName)
        {
            if (!_supportsUT8.HasValue)
            {
                try
                {
                    using (IDbConnection c = CurrentDataSource.OpenConnection(null, false))
                    {
                        CurrentDataSource.OpenConnection(c);
                        IDbDataParameter[] parameters = new IDbDataParameter[] { CurrentDataSource.CreateParameter(StringTable.DecodeString(389652), userName) };
                        int count = CurrentDataSource.ExecuteScalar(StringTable.DecodeString(389673), c, parameters);
                        _supportsUT8 = count > 0;
                    }
                }
                catch (Exception ex)
                {
                    if (!ex.Message.Contains(StringTable.DecodeString(389809)))
                        throw;

                    _supportsUT8 = false;
                }
            }

            return _supportsUT8.GetValueOrDefault();
        }

        /// <summary>
        /// Tries the stored function first, reading the second column of its first row; the flag is
        /// true when that value is non-empty. If that yields no row or fails, it falls back to
        /// version_string(), where the flag is true only for exactly "2.24" in any casing. Every
        /// path returns true; failures leave the fields empty and false.
        /// </summary>
        private bool ReadRowVersion()
        {
            try
            {
                using (IDbConnection c = CurrentDataSource.OpenConnection(null, false))
                {
                    CurrentDataSource.OpenConnection(c);

                    using (IDataReader r = CurrentDataSource.ExecuteReader3(@"select stor_update_myinfo();", c, null))
                    {
                        while (r.Read())
                        {
                            _serverVersion = DataReaderUtils.ReadString(r, 1);
                            _supportsPasswdProc = !string.IsNullOrEmpty(_serverVersion);
                            return true;
                        }
                    }
                }
            }
            catch
            {
                _serverVersion = string.Empty;
                _supportsPasswdProc = false;
            }

            try
            {
                using (IDbConnection c = CurrentDataSource.OpenConnection(null, false))
                {
                    CurrentDataSource.OpenConnection(c);
                    _serverVersion = ((SqlDataSource2)CurrentDataSource).ExecuteScalar<string>(@"select version_string()", c, null);
                    _supportsPasswdProc = string.Compare(_serverVersion, "2.24", StringComparison.OrdinalIgnoreCase) == 0;
                }
            }
            catch
            {
                _serverVersion = string.Empty;
                _supportsPasswdProc = false;
            }

            return true;
        }

        /// <summary>
        /// Applies the server grants for an existing login; without a login it does nothing. The
        /// name is encoded when updating, then quotes are escaped in the name and backticks are
        /// doubled in the database name before they are put into the statements.
        /// </summary>
        private void UpdateCurrentUser(UserEntity userSecurity, bool isUpdating, IDbTransaction transaction)
        {
            string newUserName = userSecurity.UserSecurity.Name;

            if (!IsUserExisting(newUserName))
                return;

            string database = CurrentDataSource.Database;

            if (isUpdating)
                newUserName = MySQLConnectionDataSource.EncodeAsTSql(newUserName);

            newUserName = newUserName.Replace("\"", "\\\"");
            database = database.Replace("`", "``");

            // Each call chooses the admin or user statement from IsAdministrator. Errors are
            // filtered by UpdateSecurity and never abort the save.
            UpdateSecurity(transaction, userSecurity.UserSecurity.IsAdministrator, string.Format(StringTable.DecodeString(390106),
                                        newUserName), string.Format(StringTable.DecodeString(390231), newUserName));

            UpdateSecurity(transaction, userSecurity.UserSecurity.IsAdministrator, string.Format(StringTable.DecodeString(390326),
                                        database, newUserName), string.Format(StringTable.DecodeString(390453), database, newUserName));

            UpdateSecurity(transaction, userSecurity.UserSecurity.IsAdministrator, string.Format(StringTable.DecodeString(390550),
                                        newUserName), string.Format(StringTable.DecodeString(390663), newUserName));

            // Only non-administrators get the two extra database-scoped statements.
            if (!userSecurity.UserSecurity.IsAdministrator)
            {
                SafeExecute(transaction, string.Format(StringTable.DecodeString(390746), database, newUserName));
                SafeExecute(transaction, string.Format(StringTable.DecodeString(116550), database, newUserName));
            }

            CustomSecurity custom = userSecurity.UserSecurity.GetCustomSecurityObject();
            if (custom != null)
            {
                ResetTlsOptions(transaction, database, newUserName, custom.TlsOption);
            }

            // Runs last so the grant tables are reloaded after all the statements above.
            SafeExecute(transaction, "FLUSH PRIVILEGES;");
        }

        /// <summary>
        /// A non-null scalar means at least one mysql.user row has that User value on any host. The
        /// query runs outside any caller transaction.
        /// </summary>
        private bool IsUserExisting(string newUserName)
        {
            string sql = string.Format("SELECT USER FROM mysql.user WHERE USER=@USER;");

            return (CurrentDataSource.ExecuteScalar<object>(sql, new IDbDataParameter[] { CurrentDataSource.CreateParameter("@USER", newUserName) })) != null;
        }

        internal override bool IsSecurityInfoAllowed(SecurityInfo s)
        {
            // Each pass prompts for credentials. Cancel returns false at once, a valid offline
            // password returns true, and three failed attempts return false.
            for (int i = 0; i < 3; i++)  // only allow a total of 3 tries
            {
                CredentialResult lc = Diagnostics2.Dialogs.GetLoginCredential(s.OfflineUser, false, this.CurrentDataSource.Database, true);
                
                if (lc.Cancel)
                    return false;

                if (ValidateOfflinePassword(s, lc.Password))
                    return true;
            }

            return false;
        }
    }
}
