/*
 * A SQL-backed store for user accounts, roles and the security provider, working through the
 * parent data source cast to SqlDataSource2. Each write method opens a connection, hands it to
 * Database.OpenConnection, runs its statements inside one transaction and commits; on failure it
 * rolls back quietly, reports the error in a dialog and returns false. Read methods run single
 * queries without a transaction. Several of them return null for non-administrators instead of an
 * empty result. Table names are formed with string.Format, putting SQLTablePrefix in place of {0}.
 */
namespace App
{
    using System;
    using System.Linq;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;

    /// <summary>
    /// User repository.
    /// </summary>
    public partial class UserRepository : RepositoryBase
    {
        /// <summary>
        /// User's information.
        /// </summary>
        private UserEntity currentUser;
        
        /// <summary>
        /// Initializes a new instance of the UserRepository class.
        /// </summary>
        public UserRepository()
        {
        }
        
        /// <summary>
        /// Gets a value indicating whether transactions are supported.
        /// </summary>
        /// <value>
        /// <c>true</c> if transactions are supported; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsTransactions
        {
            get
            {
                // Always true; every write method below groups its statements into one transaction
                // on a single connection.
                return true;
            }
        }
        
        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>
        /// The data source.
        /// </value>
        private SqlDataSource2 Database
        {
            get
            {
                // The as cast yields null if the parent is some other kind of data source; only
                // ChangeSecurityProvider checks for that before use.
                return this.Parent as SqlDataSource2;
            }
        }

        /// <summary>
        /// Rolls back the transaction, ignoring any error.
        /// </summary>
        /// <param name="trans">The transaction.</param>
        public static void RollbackQuietly(System.Data.IDbTransaction trans)
        {
            // With no transaction there is nothing to undo, so the call returns without effect.
            if (trans == null)
            {
                return;
            }

            // Any exception from Rollback is swallowed, so the error reported by the caller's
            // catch block is the one that started the failure and not a secondary rollback error.
            try
            {
                trans.Rollback();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes the security provider.
        /// </summary>
        /// <returns>
        /// Result.
        /// </returns>
        public override bool ChangeSecurityProvider(ISecurityProviderHost security, ProviderSettings dataSourceSettings)
        {
            SqlDataSource2 dataSource = this.Parent as SqlDataSource2;
            
            // Either input missing means nothing is touched and false is returned.
            if (dataSource == null || dataSourceSettings == null)
            {
                return false;
            }
            
            using (System.Data.IDbConnection connection = dataSource.OpenConnection(null, false))
            {
                // The using block disposes the connection on every exit, including this early
                // return and the returns inside the transaction.
                if (connection == null)
                {
                    return false;
                }

                // The repository IDs are collected before the transaction starts, and the default
                // repository is added so its connections are re-saved along with the listed ones.
                var entities = dataSource.Security.GetRepositories(true).Select(repository => repository.ID).ToList();
                entities.Add(GroupIds.Repositories.Default);
                // The opened connection is handed to the data source before BeginTransaction;
                // every write method here follows this same order.
                this.Database.OpenConnection(connection);

                using (System.Data.IDbTransaction trans = connection.BeginTransaction())
                {
                    try
                    {
                        // The provider is configured with the new settings before any connection
                        // is re-saved, so the saves below resolve IDs through the newly configured
                        // provider.
                        bool reset = security.Configure(this.Parent, dataSourceSettings);
                        
                        // The current repository ID is kept here because the loop overwrites it
                        // for each repository.
                        string dataSourcePicture = dataSource.CurrentRepositoryId;
                        
                        foreach (var entity in entities)
                        {
                            // Each repository's connections are loaded within the transaction,
                            // then CurrentRepositoryId is pointed at that repository so the save
                            // writes back to it. Casting security to ConnectionIdResolver throws
                            // if the host does not implement it, which lands in the catch and
                            // rolls everything back.
                            var currentRepositories = dataSource.LoadConnections(entity, trans);
                            dataSource.CurrentRepositoryId = entity.ToString();
                            dataSource.SaveConnectionsInTransaction(currentRepositories, trans, (ConnectionIdResolver)security, entity);
                        }
                        
                        dataSource.CurrentRepositoryId = dataSourcePicture;
                        
                        // If no settings are stored yet, a new DataSourceSettings object receives
                        // the provider name and configuration and is saved.
                        var settings = dataSource.LoadDataSourceSettings(trans) ?? new DataSourceSettings();
                        settings.SecurityProviderName = security.Name;
                        settings.SecurityProviderSettings = dataSourceSettings.Configuration;
                        dataSource.SaveDataSourceSettings(settings, trans);

                        // The active resolver is switched only after every save has succeeded,
                        // just before the commit.
                        dataSource.ActiveConnection = (ConnectionIdResolver)security;
                        
                        trans.Commit();
                        
                        return true;
                    }
                    catch (Exception e)
                    {
                        // Rollback comes before the dialog; the full exception text is shown as a
                        // warning, and the method returns false.
                        SqlDataSource2.RollbackQuietly(trans);

                        AppHost.Dialogs.ShowWarning(e.ToString(), false);
                        
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the user.
        /// </summary>
        /// <returns>
        /// Result.
        /// </returns>
        public override bool CreateUser()
        {
            using (System.Data.IDbConnection connection = this.Database.OpenConnection(null, false))
            {
                this.Database.OpenConnection(connection);

                using (System.Data.IDbTransaction trans = connection.BeginTransaction())
                {
                    try
                    {
                        // A new entity is built in memory; nothing reaches the database until the
                        // saves below.
                        var user = UserEntity.Create();
                        user.UserSecurity.Name = this.UserName;
                        // The account becomes an administrator if it is the first user or if
                        // administrator rights were requested. For example, the first user is
                        // always an administrator whatever was requested.
                        user.UserSecurity.IsAdministrator = this.IsFirstUser || this.IsAdministratorRequested;
                        
                        // Account, security and profile are written in the same transaction, so a
                        // failure in any of them leaves none of the three stored.
                        this.SaveUserAccount(user, trans);
                        this.SaveUserSecurity(user, trans);
                        
                        this.SaveUserProfile(user, trans);
                        
                        trans.Commit();
                        
                        return true;
                    }
                    catch (Exception e)
                    {
                        RollbackQuietly(trans);

                        // The exception is passed to the parent's handler before the error dialog
                        // is shown.
                        this.Parent.HandleException(e, true);
                        AppHost.Dialogs.ShowError(Messages.UnableToSaveUser + Environment.NewLine + e.Message);
                    }
                }
            }
            
            // This line is reached only after the catch ran, because the successful path returns
            // from inside the try.
            return false;
        }

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="userID">The user identifier.</param>
        /// <returns>
        /// Result.
        /// </returns>
        public override bool DeleteUser(System.Guid userID)
        {
            using (System.Data.IDbConnection connection = this.Database.OpenConnection(null, false))
            {
                this.Database.OpenConnection(connection);
                
                using (System.Data.IDbTransaction trans = connection.BeginTransaction())
                {
                    try
                    {
                        // Role associations are deleted first, then method associations, and the
                        // user row last, so rows that reference the user are gone before the user
                        // itself. Each statement is given a fresh parameter array.
                        string script = @"DELETE FROM [{0}RoleUserAssoc] WHERE UserID = @ID";
                        // ToDbValue converts the Guid into the value the data source stores for an
                        // ID.
                        System.Data.IDbDataParameter[] parameters = new[] { this.Database.CreateParameter("ID", this.Database.ToDbValue(userID, null)) };
                        this.Database.ExecuteCommand(string.Format(script, this.Database.SQLTablePrefix), trans, parameters, -1);
                        
                        // Deletes the methods
                        script = @"DELETE FROM [{0}UserRoleMethodAssoc] WHERE UserID = @ID";
                        parameters = new[] { this.Database.CreateParameter("ID", this.Database.ToDbValue(userID, null)) };
                        this.Database.ExecuteCommand(string.Format(script, this.Database.SQLTablePrefix), trans, parameters, -1);
                        
                        script = @"DELETE FROM [{0}Users] WHERE [ID] = @ID";
                        parameters = new[]
                        {
                            this.Database.CreateParameter("ID", this.Database.ToDbValue(userID, null)),
                            this.Database.CreateParameter(StringTable.DecodeString(49006), this.Database.ToDbValue(userID, null)),
                            this.Database.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow),
                            this.Database.CreateParameter(StringTable.DecodeString(37961), ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
                            this.Database.CreateParameter(StringTable.DecodeString(37996), ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)),
                            this.Database.CreateParameter(StringTable.DecodeString(49033), this.Database.ToDbValue(userID, null))
                        };
                        this.Database.ExecuteCommand(string.Format(script, this.Database.SQLTablePrefix, this.Database.SQLVariableDeclare), trans, parameters, -1);
                        // The three deletes become visible together only at this commit.
                        trans.Commit();
                        return true;
                    }
                    catch (Exception e)
                    {
                        // On failure none of the deletes persist, the error is passed to the
                        // parent's handler, and it is also shown with the user-facing message.
                        SqlDataSource2.RollbackQuietly(trans);

                        this.Parent.HandleException(e, true);
                        AppHost.Dialogs.ShowError(string.Format(Messages.UnableToDeleteTheUserX, e.Message));
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the role association of a user.
        /// </summary>
        /// <param name="userID">The user identifier.</param>
        /// <param name="roleID">The role identifier.</param>
        /// <returns>
        /// Result.
        /// </returns>
        public override bool SaveUserRole(System.Guid userID, System.Nullable<System.Guid> roleID)
        {
            using (System.Data.IDbConnection connection = this.Database.OpenConnection(null, false))
            {
                this.Database.OpenConnection(connection);
                
                using (System.Data.IDbTransaction trans = connection.BeginTransaction())
                {
                    try
                    {
                        string script;

                        // If a role is given and the user is already linked to exactly that role,
                        // only that one link is removed. Otherwise every role link of the user is
                        // removed. For example, for a user in roles A and B, roleID A removes only
                        // A, while roleID C or null removes both. ExecuteScalar yields null when
                        // no row matches.
                        if (roleID.HasValue && this.Database.ExecuteScalar<object>(string.Format(@"
SELECT [ID]
    FROM [{0}RoleUserAssoc]
    WHERE [UserID] = @UserID AND [RoleID] = @RoleID"
                            , this.Database.SQLTablePrefix), new[] { this.Database.CreateParameter("UserID", this.Database.ToDbValue(userID, null)), this.Database.CreateParameter("RoleID", this.Database.ToDbValue(roleID, null)) }) != null)
                        {
                            script = @"DELETE FROM [{0}RoleUserAssoc] WHERE [UserID] = @UserID AND [RoleID] = @RoleID";
                        }
                        else
                        {
                            script = @"DELETE FROM [{0}RoleUserAssoc] WHERE [UserID] = @UserID";
                        }

                        // Object security rows in which the ID appears as user or as group, and
                        // all method associations of the user, are removed in the same batch. The
                        // single string.Format below fills {0} in all three statements.
                        script += @"
; DELETE FROM [{0}ObjectSecurity] WHERE (UserID = @UserID OR GroupID = @UserID)
;DELETE FROM [{0}UserRoleMethodAssoc] WHERE UserID = @UserID";

                        System.Data.IDbDataParameter[] parameters = new[]
                        {
                            this.Database.CreateParameter("UserID", this.Database.ToDbValue(userID, null)),
                            this.Database.CreateParameter("RoleID", this.Database.ToDbValue(roleID, null)),
                            this.Database.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow),
                            this.Database.CreateParameter(StringTable.DecodeString(37961), ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
                            this.Database.CreateParameter(StringTable.DecodeString(37996), ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0))
                        };
                        this.Database.ExecuteCommand(string.Format(script, this.Database.SQLTablePrefix), trans, parameters, -1);

                        // The role-link deletion and the cleanup deletes commit together or not at
                        // all.
                        trans.Commit();
                        return true;
                    }
                    catch (Exception e)
                    {
                        // The failure message speaks of deleting the role, although this method
                        // updates a user's role links.
                        SqlDataSource2.RollbackQuietly(trans);

                        this.Parent.HandleException(e, true);
                        AppHost.Dialogs.ShowError(Messages.UnableToDeleteTheRoleCrLfCrLf + e.Message);
                    }
                }
            }

            return false;
        }
    
        /// <summary>
        /// Deletes the role.
        /// </summary>
        /// <returns>
        /// Result.
        /// </returns>
        public override bool DeleteRole(RoleEntity role)
        {
            using (System.Data.IDbConnection connection = this.Database.OpenConnection(null, false))
            {
                this.Database.OpenConnection(connection);
                
                using (System.Data.IDbTransaction trans = connection.BeginTransaction())
                {
                    try
                    {
                        // The role row is removed first. The orphan cleanup below runs as a second
                        // command in the same transaction, so both commit or roll back together.
                        string script = string.Format(@"DELETE FROM [{0}Roles] WHERE ID = @RoleID", this.Database.SQLTablePrefix);
                        // The role's key is read as UserAccount.ID, which needs the role to be a
                        // UserEntity; any other type makes the cast throw, and the catch rolls
                        // back.
                        var parameters = new[] { this.Database.CreateParameter("RoleID", this.Database.ToDbValue(((UserEntity)role).UserAccount.ID, null)) };
                        this.Database.ExecuteCommand(script, trans, parameters, -1);

                        // Deletes orphan records
                        script = string.Format(@"DELETE FROM [{0}RoleUserAssoc] WHERE RoleID = @RoleID
; DELETE FROM [{0}ObjectSecurity] WHERE GroupID = @RoleID AND UserID IS NULL AND GroupID IS NOT NULL
; DELETE FROM [{0}UserRoleMethodAssoc] WHERE RoleID = @RoleID{2}", this.Database.SQLTablePrefix, this.Database.SQLVariableDeclare, string.Empty);
                        // The second command gets its own parameter array; its ID parameter is
                        // again the role's UserAccount.ID.
                        parameters = new[]
                        {
                            this.Database.CreateParameter(StringTable.DecodeString(36655), this.Database.ToDbValue(((UserEntity)role).UserAccount.ID, null)),
                            this.Database.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow),
                            this.Database.CreateParameter(StringTable.DecodeString(37961), ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
                            this.Database.CreateParameter(StringTable.DecodeString(37996), ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0))
                        };
                        this.Database.ExecuteCommand(script, trans, parameters, -1);
                        // Both commands become visible together at this commit.
                        trans.Commit();
                        return true;
                    }
                    catch (Exception e)
                    {
                        // Rollback, the parent's handler and then an error dialog; the method then
                        // returns false.
                        SqlDataSource2.RollbackQuietly(trans);

                        this.Parent.HandleException(e, true);
                        AppHost.Dialogs.ShowError(Messages.UnableToDeleteTheRoleCrLfCrLf + e.Message);
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <returns>
        /// Result.
        /// </returns>
        public override System.Data.DataTable GetUsersTable()
        {
            // Non-administrators get null, not an empty table, so callers must check for null.
            if (!this.IsAdministrator)
            {
                return null;
            }

            // The query takes no parameters, runs without a transaction and sorts the users by
            // name.
            return this.Database.ExecuteDataTable(string.Format("SELECT [ID], [Name], [IsAdministrator] FROM [{0}Users] ORDER BY Name", this.Database.SQLTablePrefix), null);
        }

        /// <summary>
        /// Gets the password of the current user.
        /// </summary>
        /// <returns>
        /// The password.
        /// </returns>
        public override string GetUserLogin()
        {
            // The row is found by base.UserId, and the Password column is read from it.
            var parameters = new[] { this.Database.CreateParameter("ID", this.Database.ToDbValue(base.UserId, null)) };
            return this.Database.ExecuteScalar<string>(string.Format(@"SELECT [Password] FROM [{0}Users] WHERE [ID] = @ID", this.Database.SQLTablePrefix), parameters);
        }
        
        /// <summary>
        /// Gets the Name.
        /// </summary>
        /// <returns>
        /// The name.
        /// </returns>
        public override string GetCurrentUserName()
        {
            // Without a current user, null is returned before any query runs.
            UserEntity user = this.GetCurrentUser();
            if (user == null)
            {
                return null;
            }
            
            try
            {
                string script = string.Format(@"SELECT [Name] FROM [{0}Users] WHERE [ID] = @ID", this.Database.SQLTablePrefix);
                // The name is read from the Users table by the current user's account ID.
                return this.Database.ExecuteScalar<string>(script, new[] { this.Database.CreateParameter("ID", this.Database.ToDbValue(user.UserAccount.ID, null)) });
            }
            catch
            {
                // Any query failure falls back to the base class's name.
                return base.GetCurrentUserName();
            }
        }
        
        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <returns>
        /// Result.
        /// </returns>
        public override GroupInfoEntity[] GetGroups()
        {
            // The template is declared before the administrator check but filled in only after it
            // passes.
            string script = @"SELECT [ID], [Name] FROM [{0}Roles] ORDER BY Name";
            if (!this.IsAdministrator)
            {
                return null;
            }
            
            script = string.Format(script, this.Database.SQLTablePrefix);
            // Each role row is mapped through GroupInfoEntity.ToEntity, keeping the name order of
            // the query.
            return this.Database.ExecuteDataTable(script, null).Rows.Cast<System.Data.DataRow>().Select(x => GroupInfoEntity.ToEntity(x)).ToArray();
        }

        /// <summary>
        /// Gets the groups of a user.
        /// </summary>
        /// <returns>
        /// Result.
        /// </returns>
        public override GroupInfoEntity[] GetGroups(System.Guid userID)
        {
            // The same administrator gate as GetUsersTable applies: null for anyone else.
            if (!this.IsAdministrator)
            {
                return null;
            }

            string script = @"SELECT [RoleID] FROM [{0}RoleUserAssoc] WHERE UserID = @UserID";
            script = string.Format(script, this.Database.SQLTablePrefix);
            // Only the RoleID column is selected, and each row goes through the same ToEntity
            // mapping as the overload above.
            return this.Database.ExecuteDataTable(script, new[] { this.Database.CreateParameter("UserID", this.Database.ToDbValue(userID, null)) }).Rows.Cast<System.Data.DataRow>().Select(x => GroupInfoEntity.ToEntity(x)).ToArray();
        }
        
        /// <summary>
        /// Gets the user information identifier.
        /// </summary>
        /// <returns>
        /// Result.
        /// </returns>
        public override string GetUserInfoIdentifier()
        {
            try
            {
                string script = @"SELECT [ID] FROM [{0}Users] WHERE [Name] = @UserName";
                script = string.Format(script, this.Database.SQLTablePrefix);
                // The lookup matches the Name column against UserSession.UserInfoID.
                System.Data.IDbDataParameter[] parameters = new[] { this.Database.CreateParameter("UserName", this.Database.ToDbValue(UserSession.UserInfoID, null)) };
                return this.Database.ExecuteScalar<string>(script, parameters);
            }
            catch (System.Exception ex)
            {
                // Any failure is logged and turned into a null result, so callers see null both
                // for a missing row and for an error.
                ErrorLogger.Log(ex);
                return null;
            }
        }
    }
}
