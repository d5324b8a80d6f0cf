/*
 * Exposes the current repository's identity and entity operations through IRepositoryAccess,
 * reading each property from the static ConnectionIdentity and forwarding each method to it.
 * Nothing is cached, so every read of RepositoryId, IsReadOnly or ParentId returns whatever
 * ConnectionIdentity holds at that moment. DisplayName alone comes from the string table.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
    public sealed class RepositoryAccess : IRepositoryAccess, IConnectionType
    {
        public string RepositoryName
        {
            get
            {
                return ConnectionIdentity.RepositoryName;
            }
        }

        public Guid RepositoryId
        {
            get
            {
                return ConnectionIdentity.RepositoryId;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ConnectionIdentity.IsReadOnly;
            }
        }

        public Guid ParentId
        {
            get
            {
                return ConnectionIdentity.ParentId;
            }
        }

        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(953755);
            }
        }

        public string RepositoryPath
        {
            get
            {
                return ConnectionIdentity.RepositoryPath;
            }
        }

        /// <summary>
        /// parentId may be null and is forwarded unchanged along with id.
        /// </summary>
        public bool CheckPermission(Guid id, Guid? parentId)
        {
            return ConnectionIdentity.CheckPermission(id, parentId);
        }

        public RepositoryEntity[] GetAllEntities()
        {
            return ConnectionIdentity.GetAllEntities();
        }

        public bool ExistsEntity(Guid id)
        {
            return ConnectionIdentity.ExistsEntity(id);
        }

        /// <summary>
        /// The security facade is passed through, so how the credential is stored is decided by
        /// ConnectionIdentity.
        /// </summary>
        public bool StoreCredential(string name, string value, ISecurityFacade security)
        {
            return ConnectionIdentity.StoreCredential(name, value, security);
        }

        /// <summary>
        /// Unlike StoreCredential's bool, the outcome here is a SaveDataRowResult, which callers
        /// must inspect.
        /// </summary>
        public SaveDataRowResult SaveEntity(RepositoryEntity entity)
        {
            return ConnectionIdentity.SaveEntity(entity);
        }
    }
}
