/*
 * Exposes credential operations through several interfaces by passing every call to the static
 * CredentialHelper and returning its result. The class holds no state of its own, so each answer
 * comes from the helper. The resolver list is read from CredentialHelper.Resolvers on each access
 * and is returned under three members, two of which retype it as a CredentialItem array. Whichever
 * interface a caller uses, it reaches the same helper.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    /// <summary>
    /// Sealed and without fields, so any two instances behave the same; Handlers and Resolvers can
    /// be reached only through their interface types.
    /// </summary>
    public sealed class CredentialResolverProxy : ConnectionTypeFactory<CredentialResolverConnectionType, CredentialItem>, IConnectionTypeSync, IConnectionType, ICredentialResolverList
    {
        public ApplicationGroup[] ToolConnections
        {
            get { return CredentialHelper.Resolvers; }
        }

        public string DisplayName { get { return StringTable.DecodeString(950160); } }

        CredentialItem[] ConnectionTypeFactory<CredentialResolverConnectionType, CredentialItem>.Handlers
        {
            // The cast relies on array covariance: it succeeds only if the array from
            // CredentialHelper.Resolvers was created with CredentialItem or a derived element
            // type, and otherwise throws InvalidCastException on every read; the cast itself makes
            // no copy.
            get { return (CredentialItem[])ToolConnections; }
        }

        CredentialItem[] ICredentialResolverList.Resolvers
        {
            // Same cast as Handlers, so both views return the very array that ToolConnections
            // returns.
            get { return (CredentialItem[])ToolConnections; }
        }

        public void BindConnections(Connection source, Connection target)
        {
            CredentialHelper.BindConnections(source, target);
        }

        public CredentialMatch MatchCredentials(Connection connection, Connection source, string userName, string domain)
        {
            return CredentialHelper.MatchCredentials(connection, source, userName, domain);
        }

        public CredentialItem ResolveCredential(Connection connection)
        {
            return CredentialHelper.ResolveCredential(connection);
        }

        public CredentialItem ResolveCredentialByType(CredentialResolverConnectionType connectionType, string value)
        {
            return CredentialHelper.ResolveCredentialByType(connectionType, value);
        }

        /// <summary>
        /// resolveMode defaults to CredentialResolveMode.Default, and that default is written into
        /// each call site at compile time, so changing it here needs callers rebuilt.
        /// </summary>
        public CredentialInfo GetCredentialInfo(Connection connection, string dataSourceName, CredentialRepositoryDestination repositoryDestination, CredentialResolveMode resolveMode = CredentialResolveMode.Default)
        {
            return CredentialHelper.GetCredentialInfo(connection, dataSourceName, repositoryDestination, resolveMode);
        }

        public Connection GetParentConnection(Connection connection)
        {
            return CredentialHelper.GetParentConnection(connection);
        }

        public string GetCredentialValue(CredentialResolverConnectionType connectionType, string value)
        {
            return CredentialHelper.GetCredentialValue(connectionType, value);
        }

        /// <summary>
        /// credentialName may be null, which is its default, and is handed on unchanged with the
        /// other arguments; this method checks nothing itself.
        /// </summary>
        public void StoreCredential(Connection connection, string dataSourceName, CredentialRepositoryDestination repositoryDestination, string credentialName = null, CredentialResolveMode resolveMode = CredentialResolveMode.Default)
        {
            CredentialHelper.StoreCredential(connection, dataSourceName, repositoryDestination, credentialName, resolveMode);
        }

        public void RemoveCredential(Connection connection, string dataSourceName, CredentialRepositoryDestination repositoryDestination)
        {
            CredentialHelper.RemoveCredential(connection, dataSourceName, repositoryDestination);
        }

        public CredentialResolution ResolveCredentialPair(Connection first, Connection second, CredentialRepositoryDestination repositoryDestination, CredentialResolveMode resolveMode = CredentialResolveMode.Default)
        {
            return CredentialHelper.ResolveCredentialPair(first, second, repositoryDestination, resolveMode);
        }

        public bool IsValidCredentialName(string name, bool allowEmpty = false)
        {
            // Nothing is checked here; name and allowEmpty, which is false unless given, go
            // straight to CredentialHelper and its answer is returned.
            return CredentialHelper.IsValidCredentialName(name, allowEmpty);
        }
    }
}
