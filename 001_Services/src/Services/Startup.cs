/*
 * Narrows, resolves and prepares Connection objects before they are opened, as helpers of a static
 * partial connection service. Lists flow through ProcessConnections, which hides invisible entries
 * and expands groups. When filtering is requested, they then pass through GetAccessibleConnections
 * (security groups, then user access) and the rights and general filters. Other helpers adjust a
 * single connection: choosing a jump host, picking among alternate hosts, deriving the host
 * domain, and applying RDP display and gateway settings. They read shared static state such as
 * CurrentUser2, AppRuntime, OptionManager and the connectionCache2 collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public static partial class ConnectionService2
    {
        /// <summary>
        /// Removes the connections under each inherited security group whose groups share none of
        /// the current user's group ids, doing the removal through RemoveGroupChildren.
        /// Administrators see everything. Online, the security groups come from the current data
        /// source and fall back to the runtime copy when that is empty; offline, only the runtime
        /// copy and the offline cache of group ids are used.
        /// </summary>
        private static Connection[] FilterBySecurityGroup(Connection[] connections, bool isOffline)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {//0 elements or null
                // A null or empty input gives a new empty array, so callers never receive null
                // from here.
                return new Connection[0];
            }

            if (CurrentUser2.IsAdministrator)
            {
                return connections;
            }

            // Removal happens on a copied list, so the caller's array is left untouched even when
            // entries are filtered out.
            var filteredConnections = connections.ToList();

            Connection[] securityGroups;
            if (isOffline)
            {
                securityGroups = AppRuntime.GetSecurityGroups();
            }
            else
            {
                securityGroups = CurrentDataSource.GetSecurityGroups();
                if (ArrayUtils.IsNullOrEmpty(securityGroups))
                {
                    securityGroups = AppRuntime.GetSecurityGroups();
                }
            }

            // With no security group definitions at all, nothing restricts access and the input
            // array is returned as is.
            if (ArrayUtils.IsNullOrEmpty(securityGroups))
            {
                return connections;
            }

            // Stays empty when the user has no UserInfoID, so such a user is checked against an
            // empty id list.
            var groupIds = new Guid[0];

            if (CurrentUser2.UserInfoID.HasValue)
            {
                if (isOffline)
                {
                    groupIds = OfflineCache.GetUserGroupIds();
                }
                else
                {
                    groupIds = CurrentUser2.GetUserGroupIds(CurrentUser2.UserInfoID.Value, true);
                }
            }
            
            foreach (var securityGroup in securityGroups)
            {
                // Only groups flagged as inherited are checked; non-inherited groups never cause
                // removals here.
                if (securityGroup.SecurityGroupInherited)
                {
                    if (!CurrentUser2.ContainsAnyGroup(securityGroup.SecurityGroup, groupIds))
                    {//If we don't have the good credential remove it from the selection list
                        RemoveGroupChildren(securityGroup, filteredConnections, false);
                    }
                }
            }
            return filteredConnections.ToArray();
        }

        /// <summary>
        /// Applies the security group filter and then the per-user access filter, in that order.
        /// Any exception is logged and yields an empty array, so a failure hides every connection
        /// rather than returning the unfiltered list.
        /// </summary>
        private static Connection[] GetAccessibleConnections(Connection[] connections, bool isOffline = false)
        {
            // Restricted mode changes nothing in the filtering; it only logs a warning, and only
            // when online.
            if (AppRuntime.IsRestricted)
            {
                if (!isOffline)
                    Logger.LogWarning("Kiosk environment is deprecated");
            }

            try
            {
                if (connections.Length == 0)
                {//0 elements || null
                    return new Connection[0];
                }

                //Removes connection we are not supposed to see for group/rights.
                connections = FilterBySecurityGroup(connections, isOffline);

                return FilterByUserAccess(connections, isOffline);
            }
// ReSharper disable once CatchAllClause
            catch (Exception ex)
            {
                Logger.LogWarning(ex);
                return new Connection[0];
            }
        }

        /// <summary>
        /// A VPN of the Jump application type takes precedence and is resolved through its
        /// ExistingSessionID. Otherwise the connection's Jump.JumpType decides: Connection looks up
        /// Jump.ConnectionID, MultipleConnections walks the parents, and any other type returns
        /// null.
        /// </summary>
        private static Connection ResolveJumpHost(Connection connection)
        {
            if (connection.VPN.Application == VPNApplication.Jump)
            {
                return FindConnection(connection.VPN.ExistingSessionID);
            }

            switch (connection.Jump.JumpType)
            {
                case JumpType.MultipleConnections:
                    {
                        Connection jumpHost = null;

                        var parentConnections = ConnectionTracker.GetParentConnections(connection, true, false).ToList();
                        // The parent list is reversed before the walk. The first parent flagged as
                        // a jump host wins, and parents that are themselves MultipleConnections
                        // are skipped.
                        parentConnections.Reverse();
                        foreach (var parentConnection in parentConnections)
                        {
                            if (parentConnection.MetaInformation.IsJumpHost)
                            {
                                jumpHost = parentConnection;
                                break;
                            }

                            switch (parentConnection.Jump.JumpType)
                            {
                                case JumpType.MultipleConnections:
                                    //Continue
                                    continue;
                                case JumpType.Connection:
                                    // A parent whose jump target is this very connection yields
                                    // null instead of pointing the connection at itself.
                                    jumpHost = parentConnection.Jump.ConnectionID == connection.ID ? null : FindConnection(parentConnection.Jump.ConnectionID, null);
                                    break;
                                default:
                                    jumpHost = null;
                                    break;
                            }

                            // The walk ends at the first parent that is neither a jump host nor
                            // skipped, whatever that parent resolved to.
                            break;
                        }

                        return jumpHost;
                    }
                case JumpType.Connection:
                    return FindConnection(connection.Jump.ConnectionID, null);
            }

            return null;
        }

        /// <summary>
        /// Returns the text before the first backslash, for example "CORP\srv01" gives "CORP".
        /// Null, empty or backslash-free values come back unchanged.
        /// </summary>
        private static string RemoveDomainSuffix(string value)
        {
            if (string.IsNullOrEmpty(value) || !value.Contains(@"\"))
            {
                return value;
            }

            var separatorIndex = value.IndexOf(@"\", StringComparison.Ordinal);
            return value.Substring(0, separatorIndex);
        }

        /// <summary>
        /// Empty when the process has no architecture suffix, so callers can append the result
        /// unconditionally.
        /// </summary>
        private static string GetSessionTag()
        {
            if (!string.IsNullOrEmpty(AppInfo.ProcessArchitectureSuffix))
            {
                return @"/location " + AppInfo.ProcessArchitectureSuffix;
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks up a weakly referenced Connection under a lock on the dictionary itself, so code
        /// that mutates the same cache has to lock that object too. Null or dead entries are
        /// removed on lookup, and a live target that is not a Connection gives null.
        /// </summary>
        private static Connection TryGetCachedConnection(Dictionary<string, WeakReference> cache, string key)
        {
            if (cache == null)
            {
                return null;
            }

            lock (cache)
            {
                try
                {
                    if (cache.TryGetValue(key, out var weakReference))
                    {
                        if (weakReference != null)
                        {
                            if (weakReference.IsAlive)
                            {
                                return weakReference.Target as Connection;
                            }
                        }

                        // Reached only when the entry is null or its target has been collected.
                        cache.Remove(key);
                    }
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
            }

            return null;
        }
        #region Credentials

        /// <summary>
        /// Returns entries only in kiosk mode; in every other mode the result is null, which
        /// callers have to handle.
        /// </summary>
        private static List<IConnectionEntry> GetSessionEntries(DataSourceBase dataSource)
        {
            if (AppRuntime.IsKiosk)
            {
                Profiler.FormatTrace(@"Kiosk - Connection.GetCredentialsName", DebugLevel.Debug);
                return AppRuntime.GetSessionEntries(dataSource);
            }
            return null;
        }

        /// <summary>
        /// Data source errors propagate to the caller. Any other failure is reported as busy, so
        /// callers wait rather than proceed on an unknown state.
        /// </summary>
        private static bool IsSessionBusySafe(DataSourceBase dataSource)
        {
            try
            {
                return dataSource.IsSessionBusy();
            }
            catch (DataSourceException)
            {
                throw;
            }
            catch
            {
                return true;
            }
        }
        /// <summary>
        /// A null data source counts as not connected. Non-data-source exceptions are logged and
        /// also reported as not connected.
        /// </summary>
        private static bool IsConnectedSafe(DataSourceBase dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }
            try
            {
                return dataSource.IsConnected();
            }
            catch (DataSourceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the opening state only when the source can go online or is already going online.
        /// The return value tells the caller whether the state was changed.
        /// </summary>
        private static bool TryMarkOnline(DataSourceBase dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }

            if (dataSource.CanGoOnline() || dataSource.IsGoingOnline)
            {
                dataSource.ConnectionStatus = DataSourceBase.OpeningState;
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// True for the three External open modes only.
        /// </summary>
        private static bool IsSpecialOpenMode(OpenConnectionMode openMode)
        {
            return openMode == OpenConnectionMode.External ||
                openMode == OpenConnectionMode.External_Kernel ||
                openMode == OpenConnectionMode.External_Admin;
        }

        // ReSharper disable once UnusedParameter.Local
        private static void ApplyOpenParameters(OpenConnectionParameter parameter, OpenResult result)
        {
        }

        /// <summary>
        /// Closes any previously opened cache entries for the same connection that carry a host. It
        /// syncs the cache or refreshes group children, optionally updates the runtime, and
        /// disposes connections marked for deletion.
        /// </summary>
        private static void OpenConnection(Connection connection, bool update, bool forceOpen = false)
        {
            if (connection == null)
            {
                return;
            }

            // The snapshot is taken before the cache is updated, so a connection added just below
            // is not among the entries marked closed unless it was already cached.
            var openedConnections = connectionCache2.Items.Where(m => (m.IsSameConnection(connection) && !string.IsNullOrEmpty(m.HostFull))).ToList();

            if (connection.IntelligentCacheAction == IntelligentCacheAction.Sync)
            {
                connectionCache2.Add(connection);
            }
            else if (AuditConstants.IsGroup(connection, false))
            {
                RefreshChildren(connection, connectionCache2, true);
            }

            openedConnections.ForEach(x => x.State = DataSourceBase.ClosedState);
       
            if (update)
            {
                AppRuntime.UpdateConnection(connection, null);
            }

            // Disposal comes last, after the runtime update has used the connection.
            if (connection.IntelligentCacheAction == IntelligentCacheAction.Delete)
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Compares the data domains of both connections, with null treated as empty. If either
        /// connection is null, they are reported as not different.
        /// </summary>
        private static bool AreHostsDifferent(Connection connection, Connection otherConnection)
        {
            if (connection == null || otherConnection == null)
            {//one is null
                return false;
            }

            var otherDomain = StringUtils.NullToEmpty(GetDataDomain(otherConnection, false));
            var domain = StringUtils.NullToEmpty(GetDataDomain(connection, false));

            return otherDomain != domain;
        }

        #region OfflineMode

        /// <summary>
        /// Returns false without pinging when no host name can be found.
        /// </summary>
        private static bool PingVpnHost(Connection connection, ref OpenResult2 onlineState)
        {
            if (string.IsNullOrEmpty(ConnectionHandlerRegistry.GetHostName2(connection)))
            {
                Logger.LogMessage(Messages.UnableToDetectTheHostAvailability);
                return false;
            }

            bool result = false;
            // A ref parameter cannot be captured by a lambda, so the state is copied to a local
            // for the progress callback and written back after the dialog returns.
            var pingState = onlineState;

            Diagnostics2.Dialogs.ShowWaitProgress(Messages.PingForVPN, () => result = connection.RetryAlternateHost(null, false, pingState), null);

            onlineState = pingState;
            return result;
        }

        /// <summary>
        /// Returns false only when the user cancels the host selection; every other path returns
        /// true. The candidate list is the normalized original host followed by the normalized
        /// alternates, with empty results dropped.
        /// </summary>
        private static bool ResolveAlternateHosts(Connection connection)
        {
            if (ArrayUtils.IsNullOrEmpty(connection.AlternateHostList))
            {//no alternate host
                return true;
            }

            var hosts = new List<string>();

            var host = PathNormalizer.NormalizeHost(connection.HostFull, connection, 0, true);

            if (!string.IsNullOrEmpty(host))
            {
                hosts.Add(host);
            }

            foreach (var alternateHost in connection.AlternateHostList)
            {
                host = PathNormalizer.NormalizeHost(alternateHost, connection, 0, true);
                if (!string.IsNullOrEmpty(host))
                {
                    hosts.Add(host);
                }
            }

            // For example, an original host "a" plus an alternate that normalizes to empty leaves
            // one candidate, so there is nothing to choose and HostFull stays as it is.
            if (hosts.Count < 2)
            {//0 or 1 host + original host
                return true;
            }

            switch (connection.AlternateHostMode)
            {
                case AlternateHostMode.TryOriginalDefinedBeforeAndEvaluateFaster:
                case AlternateHostMode.TryOriginalDefinedBeforeAndEvaluatePublicFaster:
                    {
                        // Tcp is the default ping; the public variant of the mode switches to
                        // Http.
                        var pingMethod = PingConnectionMethod.Tcp;
                        if (connection.AlternateHostMode == AlternateHostMode.TryOriginalDefinedBeforeAndEvaluatePublicFaster)
                        {
                            pingMethod = PingConnectionMethod.Http;
                        }

                        var availableHost = ConnectionChecker.PingFirstAvailableHost(connection, hosts, pingMethod);

                        // When no candidate answers, HostFull keeps its previous value.
                        if (!string.IsNullOrEmpty(availableHost))
                        {
                            connection.HostFull = availableHost;
                        }
                    }

                    break;
                // This mode asks the user to choose from the candidates instead of pinging.
                // Alternate host modes not listed leave the host unchanged.
                case AlternateHostMode.TryOriginalHostAlwaysFirst:
                    var selectedHost = Diagnostics2.Dialogs.ShowSelection(Messages.SelectHost, LabelSource.lblHost, hosts.ToArray());
                    if (string.IsNullOrEmpty(selectedHost))
                    {
                        return false;
                    }

                    connection.HostFull = selectedHost;
                    break;
            }

            return true;
        }
        #endregion

        #region Validations

        /// <summary>
        /// Null or empty input is returned unchanged, including null. With the default skipFilter
        /// of true, only visibility filtering and group expansion run. The access filters run after
        /// expansion, so expanded members are filtered as well.
        /// </summary>
        private static Connection[] ProcessConnections(Connection[] connections, bool skipFilter=true)
        {
            if (connections == null || connections.Length == 0)
            {
                return connections;
            }

            connections = FilterVisible(connections);
            connections = ExpandGroupedConnections(connections);

            if (!skipFilter)
            {
                connections = GetAccessibleConnections(connections);
                connections = RightsService.GetAccessibleConnections(connections);
                connections = FilterConnections(connections);
            }

            return connections;
        }
        #endregion

        #region Protocol Option

        /// <summary>
        /// Affects RDPConfigured connections only. The UsePrevious option leaves the connection's
        /// own display mode and monitor in place.
        /// </summary>
        private static void ApplyRdpDisplaySettings(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.RDPConfigured)
            {
                return;
            }

            if (OptionManager.CurrentOption.RDPDisplayMode != ConnectionDisplayMode.UsePrevious)
            {
                connection.DisplayMode = OptionManager.CurrentOption.RDPDisplayMode;
                connection.DisplayMonitor = OptionManager.CurrentOption.RDPDisplayMonitor;
            }
        }
        #endregion

        private static void ResolveHostDomain(Connection connection)
        {
            // Skipped when the host is empty, or when the override type is Host and no
            // DomainHostOverride is set.
            if ((!connection.DomainHostOverride && connection.DomainOverrideType == DomainOverrideType.Host) || string.IsNullOrEmpty(connection.Host))
            {
                return;
            }

            var resolvedHost = ConnectionChecker.ResolveHostName(connection.Host, true);

            // A host that cannot be resolved leaves HostDomain unchanged for every override type,
            // including Metadata and Mixed, which do not use the resolved value.
            if (string.IsNullOrEmpty(resolvedHost))
            {
                return;
            }

            // Host override or the UserName type takes the text before the first backslash of the
            // resolved host. Metadata uses the metadata domain when it is set. Mixed takes the
            // domain from HostUserName. Other types change nothing.
            if (connection.DomainHostOverride || connection.DomainOverrideType == DomainOverrideType.UserName)
            {
                //Extract domain from host
                var hostDomain = RemoveDomainSuffix(resolvedHost);
                if (!string.IsNullOrEmpty(hostDomain))
                {
                    connection.HostDomain = hostDomain;
                }
            }
            else if (connection.DomainOverrideType == DomainOverrideType.Metadata)
            {
                if (!string.IsNullOrEmpty(connection.MetaInformation.Domain))
                {
                    connection.HostDomain = connection.MetaInformation.Domain;
                    return;
                }
            }
            else if (connection.DomainOverrideType == DomainOverrideType.Mixed)
            {
                var userDomain = StringHelper.ExtractDomain(connection.HostUserName);

                if (!string.IsNullOrEmpty(userDomain))
                {
                    connection.HostDomain = userDomain;
                }
            }
        }

        /// <summary>
        /// Affects RDPConfigured connections only. It copies credentials from an existing gateway
        /// and resolves them, then, if gateway pinging is enabled and the ping succeeds, switches
        /// the connection to direct use without a gateway profile.
        /// </summary>
        private static void PrepareGatewayAndVpn(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.RDPConfigured)
            {
                return;
            }

            if (!string.IsNullOrEmpty(connection.VPN.ExistingGatewayID))
            {
                // The credential connection id is read before the gateway credentials are copied,
                // so ResolveCredentials receives the value that was set beforehand.
                var credentialConnectionId = connection.VPN.VPNCredentialConnectionID;
                ClientHelper.CopyGatewayCredentials(connection, connection.VPN.ExistingGatewayID);
                CredentialHelper.ResolveCredentials(connection, credentialConnectionId, CredentialRepositoryDestination.Gateway, null, CredentialResolveMode.UsePreviousCanCreate);
            }

            //If the connection  have a gateway and ping for gateway is enabled
            if (!connection.RDP.PingForGateway)
            {
                return;
            }

            var gatewayPingInfo = connection.GetGatewayPingInfo();

            // A failed ping leaves the gateway settings exactly as configured.
            if (!ConnectionChecker.PingByMethod(gatewayPingInfo))
            {
                return;
            }

            connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.None;
            connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Direct;
        }
    }
}
