/*
 * Writes user security rows and group rows to tables whose names start with
 * Database.SQLTablePrefix, and turns save failures into messages shown to the user. The security
 * and group updates run inside a transaction the caller owns. The repository-only save opens its
 * own connection and transaction, commits on success and sends any exception to the handler, which
 * rolls back before reporting. Updates stamp the current UTC time together with the current
 * session's user id. The two lookup methods count any returned ID as a match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Data;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Data.Common;
namespace App
{
    public partial class UserRepository : RepositoryBase
    {
        /// <summary>
        /// Overwrites every security column of an existing USERSECURITY row from user.UserSecurity.
        /// The caller owns the transaction's commit or rollback. No row is inserted here, so an
        /// unknown ID simply updates nothing.
        /// </summary>
        protected virtual void SaveUserSecurity(UserEntity user, IDbTransaction transaction)
        {
            // {0} takes the table prefix, {1} the optional SET columns built below, and {2} is
            // filled with an empty string. WHERE stays last, so the extra columns land after
            // HASACCESSLAUNCHER.
            string sqlCommandFormat = "UPDATE {0}USERSECURITY Set REPOSITORIES = @REPOSITORIES, DATAMODIFICATION = @DATAMODIFICATION, DATAMODIFIER = @DATAMODIFIER, NAME = @NAME, USERTYPE = @USERTYPE, ISADMIN = @ISADMIN, ISENABLED = @ISENABLED, CANADD = @CANADD, CANDELETE = @CANDELETE, CANEDIT = @CANEDIT, PROTECTCUSTOMSECURITY = @PROTECTCUSTOMSECURITY, LASTUSEDATTEMPT = @LASTUSEDATTEMPT, LASTUSEDCOOLDOWN = @LASTUSEDCOOLDOWN, LASTACCESS = @LASTACCESS, LASTCONNECTION = @LASTCONNECTION, SVRUSERTYPE = @SVRUSERTYPE, HASACCESSRDM = @HASACCESSRDM, HASACCESSPVM = @HASACCESSPVM, HASACCESSWEB = @HASACCESSWEB, HASACCESSWEBLOGIN = @HASACCESSWEBLOGIN, HASACCESSLAUNCHER = @HASACCESSLAUNCHER {1} {2} WHERE ID = @ID";

            String sqlCommand = sqlCommandFormat;
            Object SVRUSERTYPE = user.UserSecurity.ServerUserType;

            List<IDbDataParameter> par = new List<IDbDataParameter>();
            par.Add(Database.CreateParameter("ID", Database.ToDbValue(user.UserSecurity.ID, null)));
            par.Add(Database.CreateParameter("NAME", user.UserSecurity.Name));
            par.Add(Database.CreateParameter("USERTYPE", user.UserSecurity.UserType));
            par.Add(Database.CreateParameter("ISADMIN", user.UserSecurity.IsAdministrator));
            par.Add(Database.CreateParameter("ISENABLED", user.UserSecurity.IsEnabled));
            par.Add(Database.CreateParameter("CANADD", user.UserSecurity.CanAdd));
            par.Add(Database.CreateParameter("CANDELETE", user.UserSecurity.CanDelete));
            par.Add(Database.CreateParameter("CANEDIT", user.UserSecurity.CanEdit));
            par.Add(Database.CreateParameter("PROTECTCUSTOMSECURITY", user.UserSecurity.GetProtectCustomSecurity()));
            // LASTUSEDATTEMPT, LASTCONNECTION and DATAMODIFICATION each call DateTime.UtcNow
            // separately, so their values can differ by a few ticks.
            par.Add(Database.CreateParameter("LASTUSEDATTEMPT", (object)DateTime.UtcNow));
            // Session ids go through ValueConverter.GetInt with 0 passed as the fallback value.
            par.Add(Database.CreateParameter("LASTUSEDCOOLDOWN", (object)ValueConverter.GetInt(UserSession.CurrentUserId, 0)));
            par.Add(Database.CreateParameter("LASTACCESS", (object)ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)));
            par.Add(Database.CreateParameter("LASTCONNECTION", (object)DateTime.UtcNow));
            par.Add(Database.CreateParameter("REPOSITORIES", user.UserSecurity.Repositories));
            par.Add(Database.CreateParameter("DATAMODIFICATION", (object)DateTime.UtcNow));
            par.Add(Database.CreateParameter("DATAMODIFIER", (object)ValueConverter.GetInt(UserSession.CurrentUserId, 0)));
            par.Add(Database.CreateParameter("DATAMODIFIERID", (object)ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)));
            par.Add(Database.CreateParameter("SVRUSERTYPE", SVRUSERTYPE));
            par.Add(Database.CreateParameter("HASACCESSRDM", user.UserSecurity.HasAccessRDM));
            par.Add(Database.CreateParameter("HASACCESSPVM", user.UserSecurity.HasAccessPVM));
            par.Add(Database.CreateParameter("HASACCESSWEB", user.UserSecurity.HasAccessWeb));
            par.Add(Database.CreateParameter("HASACCESSWEBLOGIN", user.UserSecurity.HasAccessWebLogin));
            par.Add(Database.CreateParameter("HASACCESSLAUNCHER", user.UserSecurity.HasAccessLauncher));
            par.Add(Database.CreateParameter("UPN", user.UserSecurity.UPN.Length > 0 ? user.UserSecurity.UPN : null));

            string setClause = string.Empty;
            string valuesClause = string.Empty;
            // Optional columns join the statement only when the matching HasAccessTo flag is set.
            // Each one is added as SET text together with its parameter.
            if (HasAccessToLoginEmail)
            {
                // if the login email is empty, null is saved instead.
                string loginEmailData = string.Empty;
                if(!string.IsNullOrEmpty(user.UserSecurity.LoginEmail))
                {
                    loginEmailData = user.UserSecurity.LoginEmail.Trim();
                }
                // The leading comma lets this text follow the last fixed assignment in the format
                // string directly.
                setClause += ", LOGINEMAIL = @LOGINEMAIL";
                valuesClause += ", @LOGINEMAIL";
                par.Add(Database.CreateParameter("LOGINEMAIL", !string.IsNullOrEmpty(loginEmailData) ? loginEmailData : (object)DBNull.Value));
            }

            if (HasAccessToRepository)
            {
                valuesClause += ", @LOGINEMAIL";
                par.Add(Database.CreateParameter("Repos", user.UserSecurity.Repositories));

            }

            // With both flags set, the statement ends "HASACCESSLAUNCHER = @HASACCESSLAUNCHER ,
            // LOGINEMAIL = @LOGINEMAIL, USERLICENCETYPE = @USERLICENCETYPE  WHERE ID = @ID".
            if (HasAccessToLicenseType)
            {
                setClause += ", USERLICENCETYPE = @USERLICENCETYPE";
                valuesClause += ", @LOGINEMAIL";
                par.Add(Database.CreateParameter("USERLICENCETYPE", user.UserSecurity.UserLicenceType));
            }

            // Formatting runs only after every optional clause is built. The prefix is inserted as
            // text, while all values travel as parameters.
            sqlCommand = String.Format(sqlCommand, Database.SQLTablePrefix, setClause, string.Empty);

            Database.ExecuteCommand(sqlCommand, transaction, par.ToArray(), -1);
        }

        /// <summary>
        /// Does another user already use this login email?
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userLoginEmail"></param>
        /// <returns></returns>
        protected bool LoginEmailExists(string userId, string userLoginEmail)
        {
            // An empty or null email never counts as taken, which fits empty emails being stored
            // as DBNull.
            if (string.IsNullOrEmpty(userLoginEmail))
            {
                return false;
            }

            IDbDataParameter[] parameters = new IDbDataParameter[]{Database.CreateParameter("LOGINEMAIL", userLoginEmail),
                                                         Database.CreateParameter("ID", Database.ToDbValue(userId, null))};
            // The NOT ID = @ID filter skips the user's own row, so saving a user with an unchanged
            // email is not reported as a clash.
            string cmd = string.Format("SELECT ID From {0}USERSECURITY WHERE LOGINEMAIL LIKE @LOGINEMAIL AND NOT ID = @ID", Database.SQLTablePrefix);
            // Any non-null scalar means some other row already holds the email.
            object result = Database.ExecuteScalar<object>(cmd, parameters);
            return result != null;
        }

        /// <summary>
        /// Treat Save DataRow Exception
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        protected SaveDataRowResult HandleSaveError(IDbTransaction transaction, Exception ex)
        {
            // The transaction is rolled back first, so its work is undone before the connection
            // check runs and the error is shown.
            SqlDataSource2.RollbackQuietly(transaction);
            // The reset check receives the original exception, not a wrapped one.
            bool bReset = this.Parent.CheckConnectionIsReset(ex, true);

            // The exception text follows the generic save-failure message.
            AppHost.Dialogs.ShowOutput(Messages.UnableToSaveTheUserInTheDatabaseCrLfCrLf + ex.Message);

            return SaveDataRowResult.Error;
        }

        protected SaveDataRowResult HandleSaveException(Exception ex)
        {
            // Overload for failures that happen outside a transaction. It hands null as the
            // transaction to the full handler.
            return HandleSaveException(null, ex);
        }

        protected SaveDataRowResult HandleSaveException(IDbTransaction transaction, Exception ex)
        {
            SqlDataSource2.RollbackQuietly(transaction);
            // SQL Server path: error 2601 is a duplicate key in a unique index. When the message
            // names IX_USERSECURITY, the failure is reported as a duplicate login email and the
            // method returns at once, skipping the connection-reset check.
            SqlException sqlEx = ex as SqlException;
            if (sqlEx != null)
            {
                if (sqlEx.Number == 2601 && sqlEx.Message.Contains("IX_USERSECURITY"))
                {
                    AppHost.Dialogs.ShowOutput(Messages.UnableToSaveUserDuplicateLoginEmail);
                    return SaveDataRowResult.Error;
                }
            }

            bool bReset = this.Parent.CheckConnectionIsReset(ex, true);

            // MySQL path: the failure is recognised only from the text "Duplicate entry" plus
            // "LOGINEMAIL", and the message is formatted with the instance name. Any other error
            // gets the generic message. Both add the raw exception text after two line breaks.
            string errorMsg = ex.Message.Contains("Duplicate entry") && ex.Message.Contains("LOGINEMAIL") ? string.Format(Messages.MySQLUnableToSaveTheUserInTheDatabase, AppEnvironment.InstanceName) : Messages.UnableToSaveTheUserInTheDatabaseCrLfCrLf;
            AppHost.Dialogs.ShowOutput(errorMsg + "\r\n\r\n" + ex.Message);

            return SaveDataRowResult.Error;
        }

        /// <summary>
        /// The lookup runs inside the given transaction, so it sees rows written earlier in that
        /// uncommitted transaction. role must really be a UserEntity, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected virtual bool UserIdExists(RoleEntity role, IDbTransaction transaction)
        {
            string cmd = "SELECT ID FROM {0}USERSECURITY WHERE ID = @ID";

            IDbDataParameter[] parameters = new IDbDataParameter[] { Database.CreateParameter("ID", Database.ToDbValue(((UserEntity)role).UserSecurity.ID, null)) };
            object result = Database.ExecuteScalar<object>(String.Format(cmd, Database.SQLTablePrefix), transaction, parameters);
            return result != null;
        }


        /// <summary>
        /// Saves the user's repositories and modification stamp.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        protected virtual SaveDataRowResult SaveUser(UserEntity user)
        {
            // This method owns the connection: it is opened, used for its own transaction, and
            // disposed in the finally block whatever the outcome.
            IDbConnection con = Database.OpenConnection(null, false);
            try
            {
                Database.OpenConnection(con);
                IDbTransaction transaction = con.BeginTransaction();
                try
                {

                    // Only REPOSITORIES and the modification stamp change. All other security
                    // columns keep their stored values, unlike the full update in
                    // SaveUserSecurity.
                    string sqlCommand = string.Format("UPDATE {0}USERSECURITY Set REPOSITORIES = @Repos, DATAMODIFICATION = @DATAMODIFICATION, DATAMODIFIER = @DATAMODIFIER WHERE ID = @ID", Database.SQLTablePrefix);
                    IDbDataParameter[] parameters = new IDbDataParameter[]{Database.CreateParameter("Repos",user.UserSecurity.Repositories),
                                                                           Database.CreateParameter("DATAMODIFICATION",(object)DateTime.UtcNow),
                                                                           Database.CreateParameter("DATAMODIFIER", (object)ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
                                                                           Database.CreateParameter("DATAMODIFIERID", (object)ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)),
                                                                           Database.CreateParameter("ID",Database.ToDbValue(user.UserSecurity.ID, null))};
                    int result = Database.ExecuteCommand(sqlCommand, transaction,parameters.ToArray(), -1);
                    // Commit is reached only after the update succeeds. An exception from the
                    // update or the commit is caught below, rolled back by the handler and
                    // returned as SaveDataRowResult.Error instead of being rethrown.
                    transaction.Commit();

                    return SaveDataRowResult.Success;
                }
                catch (Exception ex)
                {

                    // The open transaction is passed along so the handler can roll it back before
                    // it shows the error.
                    return HandleSaveException(transaction, ex);
                }
            }
            finally
            {
                con?.Dispose();
            }
        }

        /// <summary>
        /// Updates an existing GROUPINFO row inside the caller's transaction. A null node does
        /// nothing.
        /// </summary>
        protected void SaveGroup(GroupInfoEntity node, IDbTransaction transaction)
        {
            if (node == null)
            {
                return;
            }

            string sqlCommand;

            IDbDataParameter[] parameters;

            // In XML mode, OBJECTXML gets the serialized clone, which holds only Name, Description
            // and ID, and the row is stamped with modification time and user. The other branch
            // writes ORIGINALNAME instead and sets no stamp.
            if (UseTransformXML)
            {
                GroupInfoEntity clone = new GroupInfoEntity();
                clone.Name = node.Name;
                clone.Description = node.Description;
                clone.ID = node.ID;

                sqlCommand = "UPDATE {0}GROUPINFO SET NAME = @NAME, DESCRIPTION = @DESCRIPTION, DATAMODIFICATION = @DATAMODIFICATION, DATAMODIFIER = @DATAMODIFIER, OBJECTXML = @OBJECTXML WHERE ID = @ID";
                parameters = new IDbDataParameter[]{  Database.CreateParameter("NAME", node.Name)
                                                    , Database.CreateParameter("DESCRIPTION", node.Description)
                                                    , Database.CreateParameter("DATAMODIFICATION", (object)DateTime.UtcNow)
                                                    , Database.CreateParameter("DATAMODIFIER", (object)ValueConverter.GetInt(UserSession.CurrentUserId, 0))
                                                    , Database.CreateParameter("DATAMODIFIERID", (object)ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0))
                                                    , Database.CreateParameter("OBJECTXML", clone.ToXml())
                                                    , Database.CreateParameter("ID", Database.ToDbValue(node.ID, null)) };
            }
            else
            {
                sqlCommand = "UPDATE {0}GROUPINFO SET NAME = @NAME, DESCRIPTION = @DESCRIPTION, ORIGINALNAME = @ORIGINALNAME WHERE ID = @ID";
                parameters = new IDbDataParameter[] { 
                                                         Database.CreateParameter("NAME", node.Name)
                                                       , Database.CreateParameter("DESCRIPTION", node.Description)
                                                       , Database.CreateParameter("ORIGINALNAME", node.OriginalName)
                                                       , Database.CreateParameter("ID", Database.ToDbValue(node.ID, null))};
            }

            // The table prefix is inserted only after a branch has chosen its statement, so both
            // statements share this one execution call.
            int result = Database.ExecuteCommand(String.Format(sqlCommand, Database.SQLTablePrefix), transaction, parameters, -1);
        }
    }
}
