/*
 * Bridges ICredentialProvider to the static PMProClient and keeps no state of its own. User name
 * and password are read from a CredentialsConnection. GetCredentialValue passes a raw string to
 * ResolveToken and returns its result.
 */
using Daldevel.RemoteDesktopManager.Business;

using Daldevel;

namespace App
{
    sealed public class CredentialAdapter : ICredentialProvider, IConnectionType
    {
        public CredentialAdapter() { }

        public string DisplayName {
            get { return StringTable.DecodeString(952923); }
        }

        public string GetUserName(CredentialsConnection connection)
        {
            return PMProClient.GetAccountName(connection);
        }

        public string GetPassword(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection)
        {
            return PMProClient.GetPassword(connection);
        }

        public string GetCredentialValue(string value)
        {
            return PMProClient.ResolveToken(value);
        }
    }
}
