/*
 * Persists user, group and custom-role data for a partial UserRepository and validates user names
 * and offline access. Every write formats a decoded SQL string with Database.SQLTablePrefix and
 * runs it on the caller's IDbTransaction, so a caller can commit or roll back a whole save
 * together. SaveUserGroupIds hands off to InsertUserGroups. SaveUser2 and InsertGroup stamp audit
 * parameters from CurrentUser2 and DateTime.UtcNow. Several internal virtual members return fixed
 * values, so subclasses can override them.
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
    public partial class UserRepository : RepositoryBase
    {
        /// <summary>
        /// Runs one command keyed on the user's security ID, then adds one row per entry in rolesID
        /// through InsertUserGroups, all in the same transaction. It returns true whatever the
        /// command's row count; a database failure surfaces as an exception instead.
        /// </summary>
        public virtual bool SaveUserGroupIds(UserEntity user, Guid[] rolesID, IDbTransaction dbTransaction)
        {
            IDbDataParameter[] parameters = { Database.CreateParameter(StringTable.DecodeString(51639), Database.ToDbValue(user.UserSecurity.ID, null)) };
            int result = Database.ExecuteCommand(string.Format(StringTable.DecodeString(51540), Database.SQLTablePrefix), dbTransaction, parameters, -1);

            InsertUserGroups(user.UserSecurity.ID, rolesID, dbTransaction);
            
            return true;
        }

        /// <summary>
        /// If CurrentUser2 has no UserInfoID, CreateUser runs first. When it returns false, the
        /// method exits and SaveUser is skipped; in every other case SaveUser runs.
        /// </summary>
        public override void EnsureLoaded()
        {
            if(!CurrentUser2.UserInfoID.HasValue)
            {
                if(!CreateUser())
                {
                    return;
                }
            }

            this.SaveUser();
        }

        /// <summary>
        /// When no user is loaded, the override string is dropped and nothing is stored.
        /// </summary>
        public override void SetConnectionOverrides(string userOverride)
        {
            if (currentUser == null)
                return;

            currentUser.UserAccount.ConnectionOverrides = userOverride;
        }

        public override ServerUserType[] GetServerUserTypes()
        {
            return new ServerUserType[]{ServerUserType.User };
        }

        /// <summary>
        /// The two branches differ only in query text and in one extra parameter. When
        /// PasswordHashingEnabled is true, UserMustChangePasswordAtNextLogon is also sent. The
        /// modified-by values go through SqlValues.GetInt with a fallback of 0, and the timestamp
        /// is UTC.
        /// </summary>
        public virtual void SaveUser2(UserEntity user, IDbTransaction dbTransaction)
        {
            if(this.PasswordHashingEnabled)
            {
                var query = StringTable.DecodeString(54834);

                IDbDataParameter[] parameters = new IDbDataParameter[]
                {
                    Database.CreateParameter(StringTable.DecodeString(55236), GetDisplayName(user)),
                    Database.CreateParameter(StringTable.DecodeString(55255), user.UserAccount.IsTemplate),
                    Database.CreateParameter(StringTable.DecodeString(55278), user.UserAccount.Email),
                    Database.CreateParameter(StringTable.DecodeString(39598), user.GetMetaData().ToXml()),
                    Database.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow),
                    Database.CreateParameter(StringTable.DecodeString(37961), SqlValues.GetInt(CurrentUser2.UserName2, 0)),
                    Database.CreateParameter(StringTable.DecodeString(37996), SqlValues.GetInt(CurrentUser2.CurrentUserInfoId, 0)),
                    Database.CreateParameter(StringTable.DecodeString(55291), user.UserAccount.UserMustChangePasswordAtNextLogon),
                    Database.CreateParameter(StringTable.DecodeString(34640), Database.ToDbValue(user.UserAccount.ID, null))
                };
                
                int result = Database.ExecuteCommand(
                    string.Format(query, Database.SQLTablePrefix), dbTransaction, parameters, -1);
            }
            else
            {
                var query = StringTable.DecodeString(55360);
                
                IDbDataParameter[] parameters = new IDbDataParameter[]
                {
                    Database.CreateParameter(StringTable.DecodeString(55236), GetDisplayName(user)),
                    Database.CreateParameter(StringTable.DecodeString(55255), user.UserAccount.IsTemplate),
                    Database.CreateParameter(StringTable.DecodeString(55278), user.UserAccount.Email),
                    Database.CreateParameter(StringTable.DecodeString(39598), user.GetMetaData().ToXml()),
                    Database.CreateParameter(StringTable.DecodeString(37934), DateTime.UtcNow),
                    Database.CreateParameter(StringTable.DecodeString(37961), SqlValues.GetInt(CurrentUser2.UserName2, 0)),
                    Database.CreateParameter(StringTable.DecodeString(37996), SqlValues.GetInt(CurrentUser2.CurrentUserInfoId, 0)),
                    Database.CreateParameter(StringTable.DecodeString(34640), Database.ToDbValue(user.UserAccount.ID, null))
                };

                int result = Database.ExecuteCommand(
                    string.Format(query, Database.SQLTablePrefix), dbTransaction, parameters, -1);
            }
        }

        /// <summary>
        /// The decision follows the PromptForOfflinePassword setting. With
        /// OnlyIfNotPreviouslyStored, a non-null securityInfo is passed to IsSecurityInfoAllowed,
        /// and a null one falls through to false. With Always, the result is true. Any other value
        /// also returns false.
        /// </summary>
        public override bool ValidateOfflineAccess(SecurityInfo securityInfo)
        {
            switch (ConnectionService2.Settings.PromptForOfflinePassword)
            {
                case PromptForOfflinePassword.OnlyIfNotPreviouslyStored:
                {
                    if (securityInfo != null)
                    {
                        return IsSecurityInfoAllowed(securityInfo);
                    }
                }
                    break;

                case PromptForOfflinePassword.Always:
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty or null name is rejected. A name containing '@' is rejected only when
        /// usehostname is false and prompt is true. For example, "user@domain" with
        /// usehostname=false and prompt=true logs an error and returns false; with prompt=false it
        /// returns true.
        /// </summary>
        public override bool ValidateUserName(string username, bool usehostname, bool prompt)
        {    
            if (String.IsNullOrEmpty(username))
                return false;
            
            // check that the username doesn't contain an @domain, except when username dialog used with Windows Authentication.
            if (!usehostname && username.Contains(@"@") && prompt)
            {
                // The second argument is passed as false to LogError, and then the validation
                // fails.
                Diagnostics2.Dialogs.LogError(Messages.TheUserNameIsInvalidUseTheWindowsAuthentication, false);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// This base version returns the name unchanged, so a subclass override is the only place
        /// normalization can happen.
        /// </summary>
        internal virtual string NormalizeUserName(string cUsername)
        {
            return cUsername;
        }

        /// <summary>
        /// The base version accepts every SecurityInfo. ValidateOfflineAccess relies on this hook
        /// when the OnlyIfNotPreviouslyStored setting is active.
        /// </summary>
        internal virtual bool IsSecurityInfoAllowed(SecurityInfo securityInfo)
        {
            return true;
        }

        /// <summary>
        /// Returns without touching the database if the user, the transaction or the custom
        /// security object is null. Otherwise it runs one command before the loop, an upsert for
        /// each custom role, and one command after the loop. With an empty CustomRoles list, only
        /// the two outer commands run.
        /// </summary>
        internal virtual void SaveCustomRoles(UserEntity user, IDbTransaction dbTransaction)
        {
            if (user == null)
                return;

            if (dbTransaction == null)
                return;

            CustomSecurity customSecurity = user.UserSecurity.GetCustomSecurityObject();
            if (customSecurity == null)
                return;

            string query = StringTable.DecodeString(55684);
            int result = Database.ExecuteCommand(string.Format(query, Database.SQLTablePrefix, Database.SQLGetUtcDate), dbTransaction,
                new IDbDataParameter[] { Database.CreateParameter(StringTable.DecodeString(36655), Database.ToDbValue(user.UserSecurity.ID, null)) }, -1);

            query = StringTable.DecodeString(55878);
            // The three per-role commands are built once on the transaction's connection, and
            // their role parameters are reused inside the loop. Setting Transaction explicitly
            // enlists each command in the open transaction that the ExecuteCommand calls also use.
            IDbCommand selectCommand = Database.CreateDbCommand(string.Format(query, Database.SQLTablePrefix), dbTransaction.Connection);
            selectCommand.Transaction = dbTransaction;
            selectCommand.Parameters.Add(Database.CreateParameter(StringTable.DecodeString(36655), Database.ToDbValue(user.UserSecurity.ID, null)));
            // This initial Guid value is overwritten with the role string on every loop iteration
            // before the command executes.
            IDbDataParameter selectRoleParameter = Database.CreateParameter(StringTable.DecodeString(56018), Database.ToDbValue(Guid.NewGuid(), null));
            selectCommand.Parameters.Add(selectRoleParameter);
            Database.ReplaceParameters(selectCommand);

            query = StringTable.DecodeString(56033);
            IDbCommand updateCommand = Database.CreateDbCommand(string.Format(query, Database.SQLTablePrefix, Database.SQLGetUtcDate), dbTransaction.Connection);
            updateCommand.Transaction = dbTransaction;
            updateCommand.Parameters.Add(Database.CreateParameter(StringTable.DecodeString(36655), Database.ToDbValue(user.UserSecurity.ID, null)));
            IDbDataParameter updateRoleParameter = Database.CreateParameter(StringTable.DecodeString(56018), Database.ToDbValue(Guid.NewGuid(), null));
            updateCommand.Parameters.Add(updateRoleParameter);
            // ReplaceParameters is applied to each prepared command after its parameters are added
            // and before it is executed.
            Database.ReplaceParameters(updateCommand);

            query = StringTable.DecodeString(56267);
            IDbCommand insertCommand = Database.CreateDbCommand(string.Format(query, Database.SQLTablePrefix, Database.SQLGetUtcDate), dbTransaction.Connection);
            insertCommand.Transaction = dbTransaction;
            insertCommand.Parameters.Add(Database.CreateParameter(StringTable.DecodeString(36655), Database.ToDbValue(user.UserSecurity.ID, null)));
            IDbDataParameter insertRoleParameter = Database.CreateParameter(StringTable.DecodeString(56018), Database.ToDbValue(Guid.NewGuid(), null));
            insertCommand.Parameters.Add(insertRoleParameter);
            Database.ReplaceParameters(insertCommand);

            ICustomSecurity securityRoles = customSecurity;
            foreach (string role in securityRoles.CustomRoles)
            {
                selectRoleParameter.Value = Database.ToDbValue(role, null);
                updateRoleParameter.Value = Database.ToDbValue(role, null);
                insertRoleParameter.Value = Database.ToDbValue(role, null);

                // ExecuteScalar returns null when the select finds no row, so that case inserts
                // the role. Any non-null result updates the existing row instead.
                if (selectCommand.ExecuteScalar() == null)
                {
                    insertCommand.ExecuteNonQuery();
                }
                else
                {
                    updateCommand.ExecuteNonQuery();
                }
            }

            // This command runs after every role has been processed and is again keyed on the
            // user's security ID.
            query = StringTable.DecodeString(56467);
            result = Database.ExecuteCommand(string.Format(query, Database.SQLTablePrefix), dbTransaction,
                new IDbDataParameter[] { Database.CreateParameter(StringTable.DecodeString(36655), Database.ToDbValue(user.UserSecurity.ID, null)) }, -1);
        }

        /// <summary>
        /// A null or empty password, or a null securityInfo, fails. Otherwise the password's hash
        /// from StringCipher.ComputeHash must equal the stored OfflineHash exactly, as an ordinal
        /// string comparison.
        /// </summary>
        internal virtual bool ValidateOfflinePassword(SecurityInfo securityInfo, System.Security.SecureString password)
        {
            if (StringUtils.IsNullOrEmpty(password))
                return false;

            if (securityInfo == null)
                return false;

            return securityInfo.OfflineHash == StringCipher.ComputeHash(password);
        }
        
        /// <summary>
        /// Domain users take the account's FullName directly. Other users get their profile names
        /// joined with one space: "Jo" and "Smith" give "Jo Smith". If only one name is set, that
        /// name alone is returned. If FirstName is empty, LastName is returned as it is, even when
        /// it is empty.
        /// </summary>
        protected static string GetDisplayName(UserEntity user)
        {
            if(user.UserSecurity.UserType == ServerUserType.Domain)
            {
                return user.UserAccount.FullName;
            }

            string fullName = user.UserProfile.FirstName;

            if(string.IsNullOrEmpty(fullName))
            {
                fullName = user.UserProfile.LastName;
            }
            else if(!string.IsNullOrEmpty(user.UserProfile.LastName))
            {
                fullName = fullName + " " + user.UserProfile.LastName;
            }

            return fullName;
        }
        
        protected void InsertGroup(GroupInfoEntity group, IDbTransaction dbTransaction)
        {
            // A fresh entity gets only the ID, Name and Description copied in. The XML metadata
            // parameter therefore serializes just these three fields.
            GroupInfoEntity newGroup = new GroupInfoEntity();
            newGroup.ID = group.ID;
            newGroup.Name = group.Name;
            newGroup.Description = group.Description;


            IDbDataParameter[] parameters = 
                {
                    Database.CreateParameter(StringTable.DecodeString(34640), Database.ToDbValue(group.ID, null)),
                    Database.CreateParameter(StringTable.DecodeString(40216), group.Name),
                    Database.CreateParameter(StringTable.DecodeString(56631), group.Description),
                    Database.CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow),
                    Database.CreateParameter(StringTable.DecodeString(46324), SqlValues.GetInt(CurrentUser2.UserName2, 0)),
                    Database.CreateParameter(StringTable.DecodeString(46287), SqlValues.GetInt(CurrentUser2.CurrentUserInfoId, 0)),
                    Database.CreateParameter(StringTable.DecodeString(39598), newGroup.ToXml())
                };

            var result = Database.ExecuteCommand(string.Format(StringTable.DecodeString(56656), Database.SQLTablePrefix), dbTransaction, parameters, -1);
        }
        
        /// <summary>
        /// Returns immediately for a null or empty array. Each role ID runs its own command and
        /// gets a new Guid as its row ID, so a role ID repeated in the array produces two separate
        /// inserts.
        /// </summary>
        protected void InsertUserGroups(Guid groupID, Guid[] rolesID, IDbTransaction dbTransaction)
        {
            if(ArrayUtils.IsNullOrEmpty(rolesID))
                return;

            foreach (Guid roleID in rolesID)
            {
                IDbDataParameter[] parameters =
                {
                    Database.CreateParameter(StringTable.DecodeString(34640), Database.ToDbValue(Guid.NewGuid(), null)),
                    Database.CreateParameter(StringTable.DecodeString(51639), groupID),
                    Database.CreateParameter(StringTable.DecodeString(48328), roleID),
                    Database.CreateParameter(StringTable.DecodeString(40304), DateTime.UtcNow)
                };

                int result = Database.ExecuteCommand(
                    string.Format(StringTable.DecodeString(56942), Database.SQLTablePrefix), dbTransaction, parameters, -1);
            }
        }
    }
}
