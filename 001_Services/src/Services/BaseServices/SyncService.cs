/*
 * Serves the list of synchronizers and lookups by SyncConnectionType and id, backed entirely by
 * the static SyncManager. ToolConnections is typed as ApplicationGroup[], while both explicit
 * interface properties return that same array cast to Synchronizer[] through object. The factory
 * and array-source interfaces therefore see one shared list.
 */
using System.Data.Common;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
    public sealed class ConnectionTypeSync : ConnectionTypeFactory<SyncConnectionType, Synchronizer>, IConnectionTypeSync, IConnectionType, IConnectionTypeArraySource
    {
        public ApplicationGroup[] ToolConnections
        {
            get
            {
                return SyncManager.Synchronizers;
            }
        }

        Synchronizer[] ConnectionTypeFactory<SyncConnectionType, Synchronizer>.Handlers
        {
            get
            {
                // The cast through object lets the compiler accept an array cast between these
                // element types. At run time it succeeds only if the array's actual element type
                // is compatible with Synchronizer, and otherwise throws InvalidCastException.
                return (Synchronizer[])(object)ToolConnections;
            }
        }

        Synchronizer[] IConnectionTypeArraySource.ConnectionTypes
        {
            get
            {
                return (Synchronizer[])(object)ToolConnections;
            }
        }

        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(952147);
            }
        }

        public Synchronizer FindConnectionType(SyncConnectionType type, string Id)
        {
            return SyncManager.FindSynchronizer(type, Id);
        }

        /// <summary>
        /// The returned name is the key that SyncManager.BuildSyncKey builds from the type and id.
        /// </summary>
        public string GetConnectionTypeName(SyncConnectionType type, string Id)
        {
            return SyncManager.BuildSyncKey(type, Id);
        }
    }
}
