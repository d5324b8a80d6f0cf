/*
 * Reads and writes users, roles, groups and repositories through the shared Database object,
 * formatting each SQL text from the string table with the table prefix and binding values as
 * parameters. Most read methods run a single query and map rows or scalars to entities.
 * GetCurrentUser keeps the resolved user in the currentUser field, which ClearCachedUser resets.
 * SaveGroup and SaveRepository open a connection, begin a transaction, check for a clash, write,
 * and then commit. On a clash or an exception they roll back and return SaveDataRowResult.Error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Info;
using Daldevel.Utils;

namespace App
{
    public partial class UserRepository : RepositoryBase
    {
        /// <summary>
        /// Runs a scalar query keyed on the current user's UserInfoID. Any exception is logged and
        /// swallowed, and the method then returns null.
        /// </summary>
        public override string GetUserInfoId()
        {
            try
            {
                string sql = StringTable.DecodeString(53183);
                sql = string.Format(sql, this.Database.SQLTablePrefix);
                IDbDataParameter[] parameters = new IDbDataParameter[]
                {
                                    this.Database.CreateParameter(StringTable.DecodeString(34640), this.Database.ToDbValue(CurrentUser2.UserInfoID.HasValue ? CurrentUser2.UserInfoID : null))
                };
                return (string)this.Database.ExecuteScalar<string>(sql, parameters);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns null when repositories are unsupported. MySQL databases below version 318 take
        /// the GetRepositoriesWithDefault path instead; for example, version 317 goes there and
        /// skips the HideRepository filter below.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity[] GetRepositories(bool includeAll = false)
        {
            if (!SupportsRepositories)
            {
                return null;
            }

            if (this.Database.DataSourceType == DataSourceType.MySql)
            {
                if (this.Database.DatabaseVersion < 318)
                {
                    return this.GetRepositoriesWithDefault(includeAll);
                }
            }

            // Calls the name-taking overload with no name, the same overload GetRepository uses
            // with a name.
            var repositories = GetRepositories(null);
            if (!includeAll)
            {
                // Without includeAll, repositories flagged HideRepository are dropped from the
                // result.
                return repositories.Where(repository => !repository.HideRepository).ToArray();
            }

            return repositories;
        }

        /// <summary>
        /// When includeAll is false, the loaded repositories are returned as they are. When it is
        /// true, a synthetic entry using AuditConstants.DefaultRepositoryId, the default label and
        /// DateTime.MinValue dates is appended to the end of the list.
        /// </summary>
        public RepositoryEntity[] GetRepositoriesWithDefault(bool includeAll)
        {
            var repositories = GetRepositories(null);
            if (!includeAll)
            {
                return repositories;
            }

            List<RepositoryEntity> repositoryList = repositories.ToList();
            repositoryList.Add(
                new RepositoryEntity
                {
                    ID = AuditConstants.DefaultRepositoryId,
                    Name = LabelSource.lblDefault,
                    CreationDate = DateTime.MinValue,
                    ModifiedDate = DateTime.MinValue,
                    ModifiedLoggedUserName = StringTable.DecodeString(53304),
                    ModifiedUserName = StringTable.DecodeString(53304)
                });

            return repositoryList.ToArray();
        }

        /// <summary>
        /// Returns null in three cases: repositories are unsupported, the name is null or empty, or
        /// the lookup finds nothing. Otherwise it returns the first match.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity GetRepository(string name)
        {
            if (!SupportsRepositories)
                return null;
            if (string.IsNullOrEmpty(name))
                return null;
            var repositories = GetRepositories(name);
            if (ArrayUtils.IsNullOrEmpty(repositories))
                return null;
            return repositories.FirstOrDefault();
        }

        public override Daldevel.RemoteDesktopManager.Business.Entities.RoleEntity[] GetRoles()
        {
            // LoadUsers is called with 1 here for roles, while GetAllUsers and GetUser call it
            // with 0 for user entities.
            return this.LoadUsers<Daldevel.RemoteDesktopManager.Business.Entities.RoleEntity>(1);
        }

        /// <summary>
        /// Reads the user's serialized SecurityKeyInfo and deserializes it to get its
        /// TwoFactorInfo. It returns null when the stored text is null or empty, or when any step
        /// throws, since the error goes to Logger.HandleError.
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.TwoFactorInfo GetTwoFactorInfo(Guid userId)
        {
            try
            {
                IDbDataParameter[] parameters = new IDbDataParameter[]
                {
                                    this.Database.CreateParameter(StringTable.DecodeString(34640), this.Database.ToDbValue(userId))
                };

                var serializedKeyInfo = (string)this.Database.ExecuteScalar<string>(string.Format(StringTable.DecodeString(53317), this.Database.SQLTablePrefix), parameters);

                if (string.IsNullOrEmpty(serializedKeyInfo))
                {
                    return null;
                }

                SecurityKeyInfo securityKeyInfo = ObjectSerializer.Deserialize<SecurityKeyInfo>(serializedKeyInfo);
                return securityKeyInfo.TwoFactorInfo;
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }

            return null;
        }

        /// <summary>
        /// When user security is disabled, the base implementation is used. Otherwise the cached
        /// user is reused if its stored name equals either the raw or the normalized current name.
        /// Failing that, the database is queried with both forms of the name.
        /// </summary>
        public override UserEntity GetCurrentUser()
        {
            if (!IsUserSecurityEnabled)
            {
                return base.GetCurrentUser();
            }

            String userName = CurrentUserName;
            String normalizedUserName = NormalizeUserName(userName);

            if (this.currentUser != null)
            {
                // The == comparison is case-sensitive, so a cached name that differs only in case
                // causes a fresh query.
                if (this.currentUser.UserSecurity.Name == userName || this.currentUser.UserSecurity.Name == normalizedUserName)
                {
                    return this.currentUser;
                }
            }

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                this.Database.CreateParameter(StringTable.DecodeString(40216), userName), 
                this.Database.CreateParameter(StringTable.DecodeString(53424), normalizedUserName)
            };

            DataTable table = this.Database.ExecuteDataTable(String.Format(StringTable.DecodeString(53437), this.Database.SQLTablePrefix), parameters);
            // With no rows, the failure is logged and currentUser is left unchanged before it is
            // returned.
            if (table.Rows.Count > 0)
            {
                DataRow userRow = table.Rows[0];

                // Several rows can match because both the raw and the normalized name are queried.
                // The row whose name column equals userName ignoring case wins, and otherwise the
                // first row is kept. For example, with userName "bob" and returned rows "X\bob"
                // then "BOB", the second row is chosen.
                if (table.Rows.Count > 1)
                {
                    foreach (DataRow drUser in table.Rows)
                    {
                        if (((string) drUser[StringTable.DecodeString(1115)]).Equals(userName, StringComparison.OrdinalIgnoreCase))
                        {
                            userRow = drUser;
                            break;
                        }
                    }

                    // At Normal debug level, the chosen name and every matched name are logged,
                    // one per line.
                    if (OptionManager.CurrentOption.IsDebugLevelEnabled(DebugLevel.Normal))
                    {
                        String userNames = string.Empty;
                        foreach (DataRow drUser in table.Rows)
                        {
                            userNames += Environment.NewLine + (string) drUser[StringTable.DecodeString(1115)];
                        }

                        Logger.HandleError(string.Format(StringTable.DecodeString(53965), CurrentUserName, (string) userRow[StringTable.DecodeString(1115)],
                                                                                         userNames), DebugLevel.Normal, false);
                    }
                }

                UserAccountEntity account = UserAccountEntity.ToEntity(userRow);
                UserSecurityEntity security = UserSecurityEntity.ToEntity(userRow);
                // A profile is read from the row only when SupportsUserProfile is true. Otherwise
                // an empty profile is created that shares the security ID.
                UserProfileEntity profile = this.SupportsUserProfile
                                                                 ? UserProfileEntity.ToEntity(userRow)
                                                                 : new UserProfileEntity {ID = security.ID};

                this.currentUser = new UserEntity(account, security, profile);
            }
            else
            {
                Logger.HandleError(string.Format(StringTable.DecodeString(54151), CurrentUserName), DebugLevel.Normal, false);
            }

            return this.currentUser;
        }

        public override UserEntity GetUser(Guid userId)
        {
            // FirstOrDefault on the ID makes the result null when the loaded set has no user with
            // that ID.
            return this.LoadUsers<Daldevel.RemoteDesktopManager.Business.Entities.UserEntity>(0, userId).FirstOrDefault(user => user.ID == userId);
        }

        public override int CountUsers()
        {
            // -1 signals that no database is attached, which keeps it apart from a real count of
            // zero.
            if (this.Database == null)
            {
                return -1;
            }

            var userCount = this.Database.ExecuteScalar(String.Format(StringTable.DecodeString(54274), this.Database.SQLTablePrefix), null);
            return (int)userCount;
        }

        /// <summary>
        /// Returns an empty array when user security is disabled. Otherwise it collects the first
        /// column of each row as a Guid.
        /// </summary>
        public override Guid[] GetSecurityIdsForUser(Guid userId)
        {
            if (!IsUserSecurityEnabled)
            {
                return new Guid[0];
            }

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                this.Database.CreateParameter(StringTable.DecodeString(51639), this.Database.ToDbValue(userId))
            };


            using (IDbConnection connection = this.Database.OpenConnection())
            {
                this.Database.OpenConnection(connection);
                IDataReader reader = this.Database.ExecuteReader3(string.Format(StringTable.DecodeString(54387), this.Database.SQLTablePrefix), connection, parameters);

                List<Guid> securityIds = new List<Guid>();
                while (reader.Read())
                {
                    // DBNull values in the first column are skipped, so the array may be shorter
                    // than the number of rows read.
                    if (!reader.IsDBNull(0))
                    {
                        securityIds.Add(reader[0].ToGuid());
                    }
                }

                return securityIds.ToArray();
            }
        }

        public override Daldevel.RemoteDesktopManager.Business.Entities.UserEntity[] GetAllUsers()
        {
            return this.LoadUsers<Daldevel.RemoteDesktopManager.Business.Entities.UserEntity>(0);
        }

        public override string[] GetNames()
        {
            // Names are returned as strings in the order the query yields them, and an empty table
            // gives an empty array.
            DataTable table = this.Database.ExecuteDataTable(string.Format(StringTable.DecodeString(54510), this.Database.SQLTablePrefix), null);
            List<string> names = new List<string>();
            foreach (DataRow row in table.Rows)
            {
                names.Add(row[StringTable.DecodeString(1115)].ToString());
            }

            return names.ToArray();
        }


        public override bool IsUserMissing(Guid userId)
        {
            string sql = StringTable.DecodeString(54654);
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                this.Database.CreateParameter(StringTable.DecodeString(35679), this.Database.ToDbValue(userId))
            };

            object result = this.Database.ExecuteScalar<object>(string.Format(sql, this.Database.SQLTablePrefix), parameters);
            // A null scalar means the query matched no row, which counts as the user being
            // missing.
            return result == null;
        }

        public override void ClearCachedUser()
        {
            // The next GetCurrentUser call then has to query the database again.
            this.currentUser = null;
        }

        public override SaveDataRowResult SaveGroup(GroupInfoEntity group)
        {
            using (IDbConnection connection = this.Database.OpenConnection())
            {
                this.Database.OpenConnection(connection);
                IDbTransaction transaction = connection.BeginTransaction();

                try
                {
                    // A clash on the group name is checked inside the same transaction, then
                    // rolled back and logged as an error without throwing.
                    if (this.GroupExists(group, transaction))
                    {
                        SqlDataSource2.RollbackQuietly(transaction);
                        Diagnostics2.Dialogs.LogError(Messages.TheGroupAlreadyExists, false);
                        return SaveDataRowResult.Error;
                    }

                    // Whether the group ID already exists decides between update and insert, and
                    // that choice also sets the returned Updated or Saved value.
                    Boolean isUpdate = this.GroupIdExists(group, transaction);
                    if (isUpdate)
                    {
                        this.SaveGroup(group, transaction);
                    }
                    else
                    {
                        this.InsertGroup(group, transaction);
                    }

                    transaction.Commit();
                    return isUpdate ? SaveDataRowResult.Updated : SaveDataRowResult.Saved;
                }
                catch (Exception ex)
                {
                    // On failure the transaction is rolled back, the parent gets the exception,
                    // and an error dialog shows its message.
                    SqlDataSource2.RollbackQuietly(transaction);
                    Boolean handled = this.Parent.HandleException(ex);
                    Diagnostics2.Dialogs.ShowError(Messages.UnableToSaveTheGroupCrLfCrLf + ex.Message);
                    return SaveDataRowResult.Error;
                }
            }
        }

        /// <summary>
        /// If the current user has no UserInfoID yet, a user record is created first and the user
        /// info is reloaded. A failed creation returns false before any personal connections are
        /// saved.
        /// </summary>
        public override Boolean AuthenticateUser(String value)
        {
            if (!CurrentUser2.UserInfoID.HasValue)
            {
                if (!this.CreateUser())
                    return false;

                Boolean loaded = CurrentUser2.LoadUserInfo(this.Database);
            }

            this.SavePersonalConnections(value);
            return true;
        }

        public override SaveDataRowResult SaveRepository(RepositoryEntity repository)
        {
            using (IDbConnection connection = this.Database.OpenConnection())
            {
                this.Database.OpenConnection(connection);
                IDbTransaction transaction = connection.BeginTransaction();

                try
                {
                    // A repository name clash inside the transaction rolls back, logs, and returns
                    // Error.
                    if (this.RepositoryNameExists(repository, transaction))
                    {
                        SqlDataSource2.RollbackQuietly(transaction);
                        Diagnostics2.Dialogs.LogError(Messages.TheRepositoryAlreadyExists, false);
                        return SaveDataRowResult.Error;
                    }

                    // The transactional overload reports whether an existing repository was
                    // updated rather than inserted.
                    Boolean isUpdate = this.SaveRepository(repository, transaction);

                    // A newly inserted repository gets a default root connection, saved in the
                    // same transaction under repository.ID, so the repository and its root
                    // connection commit or roll back together.
                    if (!isUpdate)
                    {
                        var rootConnection = Connection.CreateDefault();

                        // When the data source is locked down by default, the root connection's
                        // role override is set to Disabled.
                        if (DataSourceManager.CurrentSettings.IsLockedDownByDefault)
                        {
                            rootConnection.Security.RoleOverride = SecurityRoleOverride.Disabled;
                        }

                        this.Database.SaveConnectionsInTransaction(new[] {rootConnection}, transaction, SecurityProviderRegistry.CurrentSecurityProvider, repository.ID );
                    }

                    transaction.Commit();
                    return isUpdate ? SaveDataRowResult.Updated : SaveDataRowResult.Saved;
                }
                catch (Exception ex)
                {
                    // After a rollback the exception goes to the parent, and execution falls
                    // through to return Error.
                    SqlDataSource2.RollbackQuietly(transaction);
                    Boolean handled = this.Parent.HandleException(ex);
                }
            }

            return SaveDataRowResult.Error;
        }

        public override SaveDataRowResult SaveRole(RoleEntity role, Guid[] memberIds, SaveRoleElement elements)
        {
            // For any value other than All, the RoleOnly bit is handled first by saving the role
            // row through SaveUser outside a transaction, and that bit is then cleared. For
            // example, with elements set to RoleOnly alone, the result of SaveUser is returned at
            // once. With RoleOnly plus another bit, execution continues to the transactional save
            // below.
            if (elements != SaveRoleElement.All)
            {
                // Error is only the starting value. When RoleOnly is absent, elements cannot
                // become None here, so this value is never returned.
                var result = SaveDataRowResult.Error;
                if ((elements & SaveRoleElement.RoleOnly) == SaveRoleElement.RoleOnly)
                {
                    result = this.SaveUser(role);
                    elements &= ~SaveRoleElement.RoleOnly;
                }

                if (elements == SaveRoleElement.None)
                {
                    return result;
                }
            }

            using (IDbConnection connection = this.Database.OpenConnection())
            {
                this.Database.OpenConnection(connection);
                IDbTransaction transaction = connection.BeginTransaction();

                try
                {
                    // The role row is saved before its members, and both are in one transaction so
                    // they commit together.
                    var isUpdate = this.SaveRole(role, transaction);
                    var membersSaved = this.SaveRoleMembers(role, memberIds, transaction);

                    transaction.Commit();
                    return isUpdate ? SaveDataRowResult.Updated : SaveDataRowResult.Saved;
                }
                catch (Exception ex)
                {
                    return this.HandleSaveException(transaction, ex);
                }
            }
        }

        /// <summary>
        /// Runs a statement keyed on the role's security ID, then calls InsertUserGroups with the
        /// given member IDs, all within the caller's transaction. The caller's transaction must be
        /// open.
        /// </summary>
        public Boolean SaveRoleMembers(RoleEntity role, Guid[] memberIds, IDbTransaction transaction)
        {
            String sql = StringTable.DecodeString(51540);
            Guid roleId = role.UserSecurity.ID;

            IDbDataParameter[] parameters = new IDbDataParameter[]
                                                              {
                                                                  this.Database.CreateParameter(
                                                                      StringTable.DecodeString(51639),
                                                                      this.Database.ToDbValue(roleId))
                                                              };

            int affectedRows = this.Database.ExecuteCommand(
                String.Format(sql, this.Database.SQLTablePrefix), transaction, parameters);


            this.InsertUserGroups(roleId, memberIds, transaction);
            return true;
        }
    }
}
