/*
 * Puts connection import, export, save and lookup operations behind one object by forwarding each
 * call to the static ConnectionFileIO class, whose method names often differ from the ones exposed
 * here. The facade keeps no fields, so each call depends only on its arguments and on
 * ConnectionFileIO. Arrays, file names and flags pass through unchanged. The two SearchConnections
 * overloads choose between a path-based and an in-memory preparation of connections.
 */
using System.Collections.Generic;
using System.Security;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class ConnectionFacade : IConnectionFacade, IConnectionType
    {
        public string DisplayName { get { return StringTable.DecodeString(950059); } }

        public void AppendConnectionDetails(StringBuilder sb, string title, string rootPath, bool toUri = false)
        {
            // Nothing is returned, so any output from ConnectionFileIO.AppendXmlElement has to
            // land in the supplied sb; toUri is false unless the caller passes true.
            ConnectionFileIO.AppendXmlElement(sb, title, rootPath, toUri);
        }

        public string JoinValues(string first, string second)
        {
            // Returns whatever ConnectionFileIO.FindConnectionNamesByHost gives for the two
            // strings, passed in the same order.
            return ConnectionFileIO.FindConnectionNamesByHost(first, second);
        }

        public void UpdateConnections(IEnumerable<Connection> connections, string fileName, string sourceName)
        {
            ConnectionFileIO.ExportEncryptedDataSource(connections, fileName, sourceName);
        }

        /// <summary>
        /// Differs from UpdateConnections in two ways: it needs an array rather than any sequence,
        /// and it calls SaveEncryptedConnections with a literal true as the fourth argument.
        /// </summary>
        public void UpdateConnectionsForced(Connection[] connections, string fileName, string sourceName)
        {
            ConnectionFileIO.SaveEncryptedConnections(connections, fileName, sourceName, true);
        }

        public void ApplyConnections(Connection[] connections, string fileName, string sourceName)
        {
            ConnectionFileIO.SaveXmlConnections(connections, fileName, sourceName);
        }

        public void SetConnectionSetting(string fileName, DataSourceBase dataSource)
        {
            ConnectionFileIO.SaveDataSource(fileName, dataSource);
        }

        public void SetConnectionsEnabled(string fileName, Connection[] connections, bool enabled)
        {
            ConnectionFileIO.ExportHostList(fileName, connections, enabled);
        }

        public void LaunchConnections(string fileName, Connection[] connections, bool askUser, bool overrideCache, bool asyncResolve,
            SecureString masterPassword = null, bool isMasterPasswordSensitive = false)
        {
            // masterPassword is optional and may be null; the SecureString is passed by reference,
            // so the caller keeps ownership and must not dispose it before this call returns.
            ConnectionFileIO.SaveConnectionsFile(fileName, connections, askUser, overrideCache, asyncResolve, masterPassword, isMasterPasswordSensitive);
        }

        public void OpenConnection(Connection connection, string fileName, OpenConnectionMode mode)
        {
            ConnectionFileIO.SaveRdpConnectionFile(connection, fileName, mode);
        }

        public string ReadSetting(string title, string rootPath)
        {
            return ConnectionFileIO.FormatXmlElement(title, rootPath);
        }

        public DataSourceBase[] GetConnectionSettings(string fileName)
        {
            return ConnectionFileIO.LoadDataSources(fileName);
        }

        /// <summary>
        /// Overload resolution picks the path: a string file name reaches
        /// PrepareConnectionsFromPath, and a Connection array reaches PrepareConnectionsForImport;
        /// options is null unless given in both.
        /// </summary>
        public ConnectionQueryResult SearchConnections(string dataName, string fileName, SearchOptions options = null)
        {
            return ConnectionFileIO.PrepareConnectionsFromPath(dataName, fileName, options);
        }

        /// <summary>
        /// includeInformation defaults to true, so a call with only dataName and connections
        /// requests it.
        /// </summary>
        public ConnectionQueryResult SearchConnections(string dataName, Connection[] connections, bool includeInformation = true, SearchOptions options = null)
        {
            return ConnectionFileIO.PrepareConnectionsForImport(dataName, connections, includeInformation, options);
        }

        public void ValidateNames(IEnumerable<string> lookupId, bool isSensitive, string dataName)
        {
            // lookupId and dataName go to ImportFromRepository with null as its last argument, and
            // nothing is returned.
            ConnectionFileIO.ImportFromRepository(lookupId, dataName, null);
        }

        public Connection[] GetConnectionsByName(string fileName)
        {
            return ConnectionFileIO.LoadConnectionsFromFile(fileName);
        }

        public string GetConnectionUrl(Connection connection, OpenConnectionMode mode)
        {
            // Unlike OpenConnection it takes no file name and returns the built content to the
            // caller.
            return ConnectionFileIO.BuildRdpFileContent(connection, mode);
        }
    }
}
