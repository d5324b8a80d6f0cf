/*
 * Adapts a data-entry connection type to the resolver, factory and data-entry interfaces by
 * forwarding each member to the static DataEntryRegistry, keeping no state of its own. Callers can
 * read the registry's templates and pass one to CreateConnection to get a new connection. Lookups,
 * display-mode conversion and clipboard actions come from the registry. The remaining members each
 * pass their connection and other arguments to a registry method and return nothing. Results and
 * handling of null or unknown input depend entirely on the registry.
 */
namespace App {
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;

    /// <summary>
    /// Binds the generic resolver and factory to DataEntryConnectionType and its descriptor, and
    /// adds the data-entry interface on top of the common connection-type ones.
    /// </summary>
    public sealed class DataEntryConnectionTypeProvider : ConnectionResolver<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>, IDataEntryConnectionType, IConnectionType, ConnectionTypeFactory<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>, IConnectionTypeSync {
        /// <summary>
        /// Left empty because the class holds no fields.
        /// </summary>
        public DataEntryConnectionTypeProvider() {
        }

        public override ApplicationGroup[] ToolConnections {
            get {
                // Tool connections are the registry's descriptor array.
                return DataEntryRegistry.Descriptors;
            }
        }

        public override string DisplayName {
            get {
                // Looks the display name up in the string table by numeric key on every read.
                return StringTable.DecodeString(949838);
            }
        }

        /// <summary>
        /// Exposes the registry's templates, which are the values CreateConnection expects as
        /// input.
        /// </summary>
        public ConnectionTemplate[] Templates {
            get {
                return DataEntryRegistry.Templates;
            }
        }

        /// <summary>
        /// Builds the connection in the registry from the given template and returns it as is.
        /// </summary>
        public Connection CreateConnection(ConnectionTemplate template) {
            return DataEntryRegistry.CreateConnection(template);
        }

        /// <summary>
        /// Searches the registry's descriptors by type and name.
        /// </summary>
        public override DataEntryConnectionTypeDescriptor FindItem(DataEntryConnectionType type, string name) {
            return DataEntryRegistry.FindDescriptor(type, name);
        }

        /// <summary>
        /// Returns the display mode the registry resolves for the requested one, which may differ
        /// from the input.
        /// </summary>
        public ConnectionDisplayMode ConvertDisplayMode(ConnectionDisplayMode displayMode) {
            return DataEntryRegistry.ResolveDisplayMode(displayMode);
        }

        /// <summary>
        /// Returns the clipboard actions the registry offers for this connection.
        /// </summary>
        public ClipboardAction[] GetFieldValues(Connection connection) {
            return DataEntryRegistry.GetClipboardActions(connection);
        }

        public override string GetAddress(Connection connection) {
            return DataEntryRegistry.GetFormattedName(connection);
        }

        public override string GetUserName(Connection connection, bool resolve = true) {
            return DataEntryRegistry.GetFormattedAddress(connection);
        }

        public override string GetPassword(Connection connection, bool resolve = true) {
            return DataEntryRegistry.GetFormattedPath(connection);
        }

        public override int GetTimeout(Connection connection) {
            return DataEntryRegistry.GetDefaultOrder(connection);
        }

        public override string GetDomainName(Connection connection, bool resolve = true) {
            return DataEntryRegistry.GetFormattedUrl(connection);
        }

        public override string GetPath(Connection connection) {
            return DataEntryRegistry.GetDisplayName(connection);
        }

        /// <summary>
        /// Combines type and name into the key the registry builds for descriptors.
        /// </summary>
        public string GetFormattedName(DataEntryConnectionType type, string name) {
            return DataEntryRegistry.BuildDescriptorKey(type, name);
        }

        public void SetUserName2(Connection connection, string value) {
            DataEntryRegistry.LogSuppliedCredentials(connection, value);
        }

        public void SetField(Connection connection, ConnectionComment comment) {
            DataEntryRegistry.LogConnectionStringViewed(connection, comment);
        }

        public void SetDescription(Connection connection, string description) {
            DataEntryRegistry.LogCopiedToClipboard(connection, description);
        }

        public void SetFieldValue(Connection connection, ConnectionComment comment, string value) {
            DataEntryRegistry.LogCopiedDomain(connection, comment, value);
        }

        public void SetFieldLabel(Connection connection, ConnectionComment comment, string value) {
            DataEntryRegistry.LogCopiedPassword(connection, comment, value);
        }

        public void SetFieldAlias(Connection connection, ConnectionComment comment, string value) {
            DataEntryRegistry.LogCopiedUsername(connection, comment, value);
        }

        /// <summary>
        /// Passes source, target connection and destination to the registry in the same order they
        /// are received.
        /// </summary>
        public void CopyCredentials(Connection source, Connection connection, CredentialRepositoryDestination destination) {
            DataEntryRegistry.LogCredentialUsage(source, connection, destination);
        }

        public void ClearField(Connection connection, ConnectionComment comment) {
            DataEntryRegistry.LogTypingMacro(connection, comment);
        }

        public void ResetField(Connection connection, ConnectionComment comment) {
            DataEntryRegistry.LogCredentialsUsedForLogin(connection, comment);
        }

        /// <summary>
        /// Only the connection is taken, and null is passed as the registry call's second argument.
        /// </summary>
        public void ClearPassword(Connection connection) {
            DataEntryRegistry.LogPasswordViewed(connection, null);
        }
    }
}
