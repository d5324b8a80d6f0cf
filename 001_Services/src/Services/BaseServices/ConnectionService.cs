/*
 * Implements IConnectionFilter by delegating to the static ConnectionGrouping. Appending returns
 * the array it builds, and filtering returns the group roots it collects.
 */
using System.Collections.Generic;
using System.Data.Common;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Newtonsoft.Json;

namespace App
{
    public sealed class ConnectionFilter : IConnectionFilter, IConnectionType
    {
        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(953710);
            }
        }

        public Daldevel.RemoteDesktopManager.Business.Connection[] AppendConnection(Connection[] connections, Connection connectionToAdd)
        {
            // The result is whatever array WithConnectionAdded returns. Nothing here changes the
            // input array.
            return ConnectionGrouping.WithConnectionAdded(connections, connectionToAdd);
        }

        /// <summary>
        /// By default nested connections are excluded and the result is sorted. Both flags are
        /// forwarded as given.
        /// </summary>
        public List<Connection> FilterConnections(Connection[] connections, bool includeNested = false, bool sorted = true)
        {
            return ConnectionGrouping.CollectGroupRoots(connections, includeNested, sorted);
        }
    }
}
