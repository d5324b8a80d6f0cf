/*
 * Exposes the static ConnectionRegistry through the IConnectionListProvider and IConnectionType
 * interfaces, so callers can depend on an instance instead of the static class. Every member is a
 * one-line forward. Properties re-read the registry on each access, and methods pass their
 * arguments through unchanged. The adapter therefore holds no state, and any number of instances
 * see the same data. Results, nulls and exceptions are whatever the registry produces.
 */
using Daldevel.RemoteDesktopManager.Business;


using Daldevel;

namespace App
{
    sealed public class ConnectionListAdapter : IConnectionListProvider, IConnectionType
    {
        public ConnectionListAdapter() { }

        /// <summary>
        /// The array comes straight from the registry on every read and is neither cached nor
        /// copied here, so two reads may return different arrays if the registry changed in
        /// between.
        /// </summary>
        public Connection[] RecentConnections
        {
            get { return ConnectionRegistry.AvailableConnections; }
        }

        public Connection[] FavoriteConnections
        {
            get { return ConnectionRegistry.LoadedConnections; }
        }

        public Connection[] SelectedConnections
        {
            get { return ConnectionRegistry.ConnectionsWithChildren; }
        }

        public Connection[] ExpandedConnections
        {
            get { return ConnectionRegistry.DataEntryConnections; }
        }

        public int ConnectionCount
        {
            get { return ConnectionRegistry.TotalItemCount; }
        }

        public bool IsReady
        {
            get { return ConnectionRegistry.IsPrivateVaultMode; }
        }

        public bool IsDefault
        {
            get { return ConnectionRegistry.IsSourceReadOnly; }
        }

        public bool IsDirty
        {
            get { return ConnectionRegistry.IsDataSourceLogged; }
        }

        public bool IsReadOnly
        {
            get { return ConnectionRegistry.IsVaultAvailable; }
        }

        public string DisplayName {
            // The name is looked up in StringTable by its numeric key on each read rather than
            // stored.
            get { return StringTable.DecodeString(952872); }
        }

        public Connection[] GetAllConnections()
        {
            return ConnectionRegistry.GetGroupPathConnections();
        }

        public Connection GetConnectionByName(string id)
        {
            return ConnectionRegistry.FindConnectionById(id);
        }

        public Connection FindConnection(string groupName, bool includeSubGroups = true)
        {
            // The default of true for includeSubGroups applies only to callers whose compile-time
            // type is this class; the value, defaulted or not, is passed to FindGroupConnection as
            // is.
            return ConnectionRegistry.FindGroupConnection(groupName, includeSubGroups);
        }

        public Connection[] GetConnectionsByFolder(string groupName)
        {
            return ConnectionRegistry.GetGroupConnections(groupName);
        }

        public Connection[] SearchConnections(string groupName)
        {
            return ConnectionRegistry.GetConnectionsUnderGroup(groupName);
        }

        public string ResolvePath(string name, bool ignoreCase)
        {
            return ConnectionRegistry.GetConnectionIdByName(name, ignoreCase);
        }

        public string GetDefaultPath()
        {
            return ConnectionRegistry.GetCurrentUserKey();
        }

        public bool CanEdit(Connection connection)
        {
            return ConnectionRegistry.ContainsConnection(connection);
        }

        public void Reload()
        {
            ConnectionRegistry.LoadConnections();
        }

        public void Open(string key)
        {
            ConnectionRegistry.SaveUserKey(key);
        }
    }
}
