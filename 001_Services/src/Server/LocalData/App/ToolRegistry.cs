/*
 * Holds a fixed, process-wide list of tool descriptors, built once when the class is first used,
 * and looks them up by connection type plus sub-type. The Connection-based helpers all go through
 * FindTool. When the connection is null or no descriptor matches, they fall back to a default:
 * ShowByDefault, false or null. CopyToolCredentials builds a copy of an old connection through an
 * XML round trip with path normalization, then puts the payload's credentials back on it.
 * ExecuteTool asks the matched descriptor for an executor and runs it on the old and new
 * connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;
using Daldevel.Utils;

namespace App
{
    public static class ToolRegistry
    {
        /// <summary>
        /// The list has to exist before RegisterHandlers fills it. The runtime runs this once,
        /// before any member is used, so every lookup sees the full set.
        /// </summary>
        static ToolRegistry()
        {
            handlers = new List<SessionToolConnectionTypeDescriptor>();
            RegisterHandlers();
        }

        /// <summary>
        /// Each read returns a new array copy, so callers cannot change the shared list through it.
        /// </summary>
        public static SessionToolConnectionTypeDescriptor[] AllTools
        {
            get { return handlers.ToArray(); }
        }

        /// <summary>
        /// Scans in registration order and returns the first match, or null when nothing matches.
        /// Each descriptor must implement ISubTypedDocumentHandler, or the cast throws. Sub-types
        /// compare case-insensitively, and null equals empty: a null argument matches a descriptor
        /// whose sub-type is "".
        /// </summary>
        public static SessionToolConnectionTypeDescriptor FindTool(SessionToolConnectionType connectionType, string connectionSubType)
        {
            foreach (SessionToolConnectionTypeDescriptor descriptor in handlers)
            {
                if (descriptor.ConnectionType == connectionType)
                {
                    if (StringUtils.NullToEmpty(((ISubTypedDocumentHandler)descriptor).ConnectionSubType).ToUpper() == StringUtils.NullToEmpty(connectionSubType).ToUpper())
                    {
                        return descriptor;
                    }
                }
            }

            return null;
        }

        public static MacroScriptToolVisibility GetToolVisibility(Connection connection)
        {
            if (connection == null)
            {
                return MacroScriptToolVisibility.ShowByDefault;
            }
            SessionToolConnectionTypeDescriptor descriptor = FindTool(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
            if (descriptor == null)
            {
                return MacroScriptToolVisibility.ShowByDefault;
            }
            return descriptor.DefaultVisibility;
        }

        /// <summary>
        /// Prefix, then the enum name, then the sub-type with no separator; a null sub-type adds
        /// nothing to the concatenation.
        /// </summary>
        public static string BuildToolKey(SessionToolConnectionType connectionType, string connectionSubType)
        {
            return StringTable.DecodeString(881511) + connectionType + connectionSubType;
        }

        public static string GetToolKey(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return GetToolKey(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
        }

        /// <summary>
        /// Unlike BuildToolKey, this has no prefix and keeps the sub-type's case. An enum value A
        /// with sub-type "b" gives "Ab", while an empty sub-type gives "A".
        /// </summary>
        public static string GetToolKey(SessionToolConnectionType connectionType, string connectionSubType)
        {
            if (string.IsNullOrEmpty(connectionSubType))
            {
                return connectionType.ToString();
            }
            return connectionType.ToString() + connectionSubType;
        }

        /// <summary>
        /// True only for a ToolConnection-type connection whose tool has a registered descriptor
        /// that reports IsSupported.
        /// </summary>
        public static bool IsToolSupported(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            if (connection.ConnectionType != ConnectionType.ToolConnection)
            {
                return false;
            }
            SessionToolConnectionTypeDescriptor descriptor = FindTool(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
            if (descriptor == null)
            {
                return false;
            }
            return descriptor.IsSupported;
        }

        /// <summary>
        /// Also requires ConnectionActionRules.CanAddOrEdit on the matched descriptor; the overload
        /// below only checks that a descriptor is registered.
        /// </summary>
        public static bool HasTool(ToolConnection connection)
        {
            var descriptor = FindTool(connection.ConnectionType, connection.ConnectionSubType);
            if (descriptor != null)
            {
                return ConnectionActionRules.CanAddOrEdit(descriptor);
            }
            return false;
        }

        public static bool HasTool(SessionToolConnectionType connectionType, string connectionSubType)
        {
            return FindTool(connectionType, connectionSubType) != null;
        }

        public static Connection CopyToolCredentials(
            Connection oldConnection /* old connection to be migrated */,
            Connection connection /* payload */)
        {
            if (oldConnection == null)
            {
                return null;
            }

            // The copier is built from the old connection before serialization and applied to the
            // deserialized result afterwards.
            ConnectionCopier copier = new ConnectionCopier(oldConnection);
            
            // Serializing and deserializing yields a separate Connection object. Its XML is first
            // normalized against the payload, then also against the old connection when that
            // connection has a parent.
            string xml = ObjectSerializer.Serialize(oldConnection);
            xml = PathNormalizer.Normalize(xml, connection, 0, true);
            if (oldConnection.Parent != null)
            {
                xml = PathNormalizer.Normalize(xml, oldConnection, 0, true);
            }
            Connection result = ObjectSerializer.Deserialize<Connection>(xml, false);
            // A failed deserialization ends the copy with null, as does a null old connection.
            if (result == null)
            {
                return null;
            }

            copier.Apply(result);

            // preserve credentials (exemple: we don't want to overwrite the old username or password by an empty managed one)
            result.Tools.UserName = connection.Tools.UserName;
            result.Tools.Domain = connection.Tools.Domain;
            result.Tools.Password = connection.Tools.Password;

            // A copy made from a connection with a parent keeps the old connection's ID.
            if (oldConnection.Parent != null)
            {
                result.ID = oldConnection.ID;
            }
            return result;
        }

        /// <summary>
        /// Returns null when no descriptor matches or the descriptor creates no executor; otherwise
        /// returns the executor's result.
        /// </summary>
        public static ToolExecuteResult ExecuteTool(Connection oldConnection /* old connection to be migrated */, Connection newConnection /* new connection */)
        {
            var descriptor = FindTool(oldConnection.Tools.ConnectionType, oldConnection.Tools.ConnectionSubType);
            if (descriptor == null)
            {
                return null;
            }

            ToolExecutor executor = descriptor.CreateExecutor();
            if (executor == null)
            {
                return null;
            }

            return executor.Execute(oldConnection, newConnection);
        }

        /// <summary>
        /// Registration order is the order in which FindTool scans and AllTools reports. Of two
        /// handlers with the same type and sub-type, only the earlier one is ever found.
        /// </summary>
        private static void RegisterHandlers()
        {

            handlers.Add(new PingToolHandler());
            handlers.Add(new PortScannerToolHandler());
            handlers.Add(new IpScannerToolHandler());
            handlers.Add(new SshTunnelToolHandler());
            handlers.Add(new RemoteCommandToolHandler());
            handlers.Add(new TraceRouteToolHandler());
            handlers.Add(new NameLookupToolHandler());
            handlers.Add(new WhoisToolHandler());
            handlers.Add(new DnsRecordsToolHandler());
            handlers.Add(new HttpHeadersToolHandler());
            handlers.Add(new TlsCertificateToolHandler());
            handlers.Add(new PortCheckToolHandler());
            handlers.Add(new ContinuousPingToolHandler());
            handlers.Add(new WebPortScannerToolHandler());
            handlers.Add(new RemoteControlPortScannerToolHandler());
        }
        
        /// <summary>
        /// Filled only by the static constructor; no member here adds to or removes from it
        /// afterwards.
        /// </summary>
        private static readonly List<SessionToolConnectionTypeDescriptor> handlers;
    }
}
