/*
 * Implements IConnectionStringProvider by handing a Connection to
 * ConnectionUriParser.BuildConnectionUri and returning its string; DisplayName is read from
 * StringTable by numeric key on each access.
 */
using Daldevel.RemoteDesktopManager.Business;

using Daldevel;

namespace App
{
    sealed public class ConnectionStringAdapter : IConnectionStringProvider, IConnectionType
    {
        public ConnectionStringAdapter() { }

        public string DisplayName {
            get { return StringTable.DecodeString(952683); }
        }

        public string GetConnectionString(Connection connection)
        {
            return ConnectionUriParser.BuildConnectionUri(connection);
        }
    }
}
