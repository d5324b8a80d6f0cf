/*
 * Adapts a group connection type to the resolver and connection-type interfaces by forwarding
 * every member straight to the static ConnectionTracker. The class keeps no fields, so every read,
 * lookup and write acts on whatever state the tracker holds, and two instances behave the same.
 * Nothing here imposes a call order, and null or missing input is handled, or not, by the tracker.
 */
namespace App {
    using Daldevel.RemoteDesktopManager;

    /// <summary>
    /// Binds the generic resolver and factory to GroupConnectionType and its descriptor, so typed
    /// members such as FindItem and GetFormattedName take that type.
    /// </summary>
    public sealed class GroupConnectionTypeProvider : ConnectionResolver<GroupConnectionType, GroupConnectionTypeDescriptor>, IConnectionTypeInfo, ConnectionTypeFactory<GroupConnectionType, GroupConnectionTypeDescriptor>, IConnectionTypeSync, IConnectionType {
        /// <summary>
        /// Left empty because the class has no state to set up.
        /// </summary>
        public GroupConnectionTypeProvider() {
        }

        /// <summary>
        /// Hands back the tracker's ConnectionItems array as the list of tool connections.
        /// </summary>
        public override ApplicationGroup[] ToolConnections {
            get {
                return ConnectionTracker.ConnectionItems;
            }
        }

        public override string DisplayName {
            get {
                // Looks the display name up in the string table by its numeric key on each read,
                // with no caching here.
                return StringTable.DecodeString(949785);
            }
        }

        /// <summary>
        /// Returns whatever descriptor the tracker finds for this type and name, including its
        /// result when none matches.
        /// </summary>
        public override GroupConnectionTypeDescriptor FindItem(GroupConnectionType type, string name) {
            return ConnectionTracker.FindItem(type, name);
        }

        public override string GetAddress(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return ConnectionTracker.GetAddress(connection);
        }

        public override string GetUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true) {
            return ConnectionTracker.GetUserName(connection);
        }

        public override string GetPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true) {
            return ConnectionTracker.GetPassword(connection);
        }

        public override string GetDomainName(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolve = true) {
            return ConnectionTracker.GetDomainName(connection);
        }

        public override string GetPath(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            return ConnectionTracker.GetPath(connection);
        }

        public void Reset(Daldevel.RemoteDesktopManager.Business.Connection connection) {
            ConnectionTracker.Reset(connection);
        }

        /// <summary>
        /// The tracker's third argument is fixed to false here, so callers of this method can only
        /// choose recursion.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection[] GetChildConnections(Daldevel.RemoteDesktopManager.Business.Connection connection, bool recursive) {
            return ConnectionTracker.GetChildConnections(connection, recursive, false);
        }

        public string[] GetGroupNames(string groupName) {
            return ConnectionTracker.GetGroupNames(groupName);
        }

        public string FormatPath(string path) {
            return ConnectionTracker.FormatPath(path);
        }

        public string GetFormattedName(GroupConnectionType type, string name) {
            return ConnectionTracker.GetFormattedName(type, name);
        }

        public bool IsValidGroupName(string groupName) {
            return ConnectionTracker.IsValidGroupName(groupName);
        }

        public override void SetHost(Daldevel.RemoteDesktopManager.Business.Connection connection, string value) {
            ConnectionTracker.SetHost(connection, value);
        }

        public override void SetPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, string password) {
            ConnectionTracker.SetPassword(connection, password);
        }

        /// <summary>
        /// Unlike SetPassword, this passes the tracker's success flag back to the caller.
        /// </summary>
        public override bool TrySetPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, string password) {
            return ConnectionTracker.TrySetPassword(connection, password);
        }

        public override void SetPath(Daldevel.RemoteDesktopManager.Business.Connection connection, string path) {
            bool i = ConnectionTracker.SetPath(connection, path);
        }

        public override void SetUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, string value) {
            ConnectionTracker.SetUserName(connection, value);
        }

        /// <summary>
        /// Stores the array as given. Any splitting of a single group string is done separately by
        /// ParseGroupNames.
        /// </summary>
        public void SetGroupNames(Daldevel.RemoteDesktopManager.Business.Connection connection, string[] groupNames) {
            ConnectionTracker.SetGroupNames(connection, groupNames);
        }

        public string[] ParseGroupNames(string groupName) {
            return ConnectionTracker.ParseGroupNames(groupName);
        }

        /// <summary>
        /// When includeGroups is omitted, false is passed to the tracker.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection[] FindConnections(string groupName, bool recursive, bool includeGroups = false) {
            return ConnectionTracker.FindConnections(groupName, recursive, includeGroups);
        }
    }
}
