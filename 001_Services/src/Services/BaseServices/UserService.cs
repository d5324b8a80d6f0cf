/*
 * Implements IUserDataAccess by forwarding user listing, lookup, deletion, saving and password
 * changes unchanged to the static UserStore, keeping no state between calls. DisplayName comes
 * from the string table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;

namespace App
{
    public sealed class UserDataAccess : IUserDataAccess, IConnectionType
    {
        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(954045);
            }
        }

        public DataTable GetUserTable()
        {
            return UserStore.GetUserTable();
        }

        public bool DeleteUser(UserEntity user)
        {
            return UserStore.DeleteUser(user);
        }

        /// <summary>
        /// loadAll defaults to true, so callers must pass false explicitly to change how UserStore
        /// loads.
        /// </summary>
        public UserEntity[] GetUsers(bool loadAll = true)
        {
            return UserStore.GetUsers(loadAll);
        }

        public string GetUserName(Guid userId)
        {
            return UserStore.GetUserName(userId);
        }

        public List<KeyValuePair<string, Guid>> GetUserLookup()
        {
            return UserStore.GetUserLookup();
        }

        /// <summary>
        /// isNew, password, options, group ids and element all go in one call, so creating and
        /// updating a user share the same UserStore.SaveUser path.
        /// </summary>
        public SaveDataRowResult SaveUser(UserEntity user, bool isNew, string password, RepositoryBase.SaveUserOptions options, Guid[] groupIds, SaveUserElement element)
        {
            return UserStore.SaveUser(user, isNew, password, options, groupIds, element);
        }

        /// <summary>
        /// Identifies the user by name, whereas GetUserName takes an id and DeleteUser takes an
        /// entity. The security facade is passed through unchanged.
        /// </summary>
        public bool ChangeUserPassword(string userName, string password, ISecurityFacade security)
        {
            return UserStore.ChangeUserPassword(userName, password, security);
        }
    }
}
