/*
 * Exposes group operations through IGroupDataAccess by forwarding each call with its arguments to
 * the static GroupStore and returning its result, so the class keeps no state and any instance
 * behaves the same. DisplayName is read from the string table on each access rather than held in a
 * field.
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Common;
using Daldevel.RemoteDesktopManager.Data;
using System.Security;
using Daldevel.RemoteDesktopManager.Common.Preferences;

namespace App
{
    public sealed class GroupDataAccess : IGroupDataAccess, IConnectionType
    {
        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(954012);
            }
        }

        public DataTable GetGroupTable()
        {
            return GroupStore.GetGroupTable();
        }

        public bool DeleteGroup(Guid groupId)
        {
            return GroupStore.DeleteGroup(groupId);
        }

        public bool SaveGroup(string name, Guid id, ISecurityFacade security)
        {
            return GroupStore.SaveGroup(name, id, security);
        }

        public GroupInfoEntity[] GetAllGroups()
        {
            return GroupStore.GetAllGroups();
        }

        /// <summary>
        /// Always passes true as GroupStore's second argument, so callers of this interface cannot
        /// choose that flag.
        /// </summary>
        public GroupInfoEntity[] GetChildGroups(Guid parentId)
        {
            return GroupStore.GetChildGroups(parentId, true);
        }
    }
}
