/*
 * Implements IRoleDataAccess as a stateless pass-through. Every role query and save goes to the
 * static RoleStore with the same arguments, and its result is returned unchanged.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;

namespace App
{
    public sealed class RoleDataAccess : IRoleDataAccess, IConnectionType
    {
        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(954068);
            }
        }

        public bool HasRole(RoleEntity role)
        {
            return RoleStore.HasRole(role);
        }

        public string[] GetRoleNames()
        {
            return RoleStore.GetRoleNames();
        }

        public RoleEntity[] GetRoles()
        {
            return RoleStore.GetRoles();
        }

        /// <summary>
        /// Returns the array RoleStore produces from the given names. Which names are kept is
        /// decided there.
        /// </summary>
        public string[] FilterRoleNames(string[] roleNames)
        {
            return RoleStore.FilterRoleNames(roleNames);
        }

        /// <summary>
        /// Member ids and the SaveRoleElement travel with the role in one call, so the role and its
        /// membership are saved through a single RoleStore.SaveRole.
        /// </summary>
        public SaveDataRowResult SaveRole(RoleEntity role, Guid[] memberIds, SaveRoleElement element)
        {
            return RoleStore.SaveRole(role, memberIds, element);
        }
    }
}
