/*
 * Keeps a static registry of VPN handlers and their clients, filled by the static constructor and
 * later by add-ons, and uses it to open and close VPN connections for connection entries. Connect
 * resolves credentials, picks the client by application and subtype, opens it, and then may go
 * offline, count the group, wait for the tunnel and start an auto-close timer. The Disconnect
 * overloads use the per-group counters so only the last holder, or a forced call, actually tears
 * the tunnel down. The lists are shared static state, and the auto-close timers call back into
 * Disconnect from System.Timers threads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

using RemoteDesktopManager.AddOn;

using Timer = System.Timers.Timer;

namespace App
{
    public static class VpnManager
    {
        /// <summary>
        /// Registration order matters: FindHandler returns the first handler whose application and
        /// subtype match, so earlier entries win over later ones with the same key.
        /// </summary>
        private static readonly List<VpnApplicationDescriptor> handlers = new List<VpnApplicationDescriptor>();

        /// <summary>
        /// Holds only the clients that handlers actually returned, so it can be shorter than the
        /// handler list; GetClient scans it in registration order.
        /// </summary>
        private static readonly List<VpnClient> m_clients = new List<VpnClient>();
        /// <summary>
        /// One entry per active VPN group name; its Count is how many connections currently share
        /// that group's tunnel.
        /// </summary>
        private static readonly List<VpnGroupEntry> m_counters = new List<VpnGroupEntry>();
        /// <summary>
        /// Auto-close timers for connections opened with CloseConnectionAfterTime above zero;
        /// Disconnect and the timers themselves remove entries by connection ID.
        /// </summary>
        private static readonly List<VpnAutoCloseTimer> m_connectedVPNs = new List<VpnAutoCloseTimer>();
        /// <summary>
        /// Reference count raised by AddReference and lowered by ReleaseReference, which clamps it
        /// so it never drops below zero.
        /// </summary>
        private static int m_dialogOpen;

        /// <summary>
        /// Runs before any member is first used, so the built-in handlers are registered ahead of
        /// anything added through RegisterAddOn and take precedence on an equal application and
        /// subtype.
        /// </summary>
        static VpnManager()
        {
            AddVPNElement(new VPNAddOnElementSSTPVPN());
            AddVPNElement(new VPNAddOnElementCiscoAnyConnect());
            AddVPNElement(new VPNAddOnElementForticlientVPN());
            AddVPNElement(new VPNAddOnElementIPSecVPN());
            AddVPNElement(new VPNAddOnElementLogMeInManager());
            AddVPNElement(new VPNAddOnElementNCP());
            AddVPNElement(new VPNAddOnElementOpenVPN());
            AddVPNElement(new VPNAddOnElementPulseVPN());
            AddVPNElement(new VPNAddOnElementRasDialer());
            AddVPNElement(new VPNAddOnElementSecureClient());
            AddVPNElement(new VPNAddOnElementTeamViewer());
            AddVPNElement(new VPNAddOnElementVasco());
            AddVPNElement(new VPNAddOnElementVpnLibAddOn());
        }

        /// <summary>
        /// Returns a new array on each call, so callers can't add or remove handlers through it.
        /// </summary>
        public static VpnApplicationDescriptor[] Handlers
        {
            get
            {
                return handlers.ToArray();
            }
        }

        /// <summary>
        /// Joins a group tunnel that is already up: when a counter exists for the group name, its
        /// Count goes up by one and the OpenResult2 stored by the first Connect is returned. Null
        /// means there is no group name or no live entry, so the caller has to open the VPN itself.
        /// Example: group count 1 becomes 2, and two Disconnect calls are then needed before the
        /// tunnel closes.
        /// </summary>
        public static OpenResult2 AcquireGroupSession(Connection connection)
        {
            if (connection == null || string.IsNullOrEmpty(connection.VPN.VPNGroupName))
            {
                return null;
            }

            var vpnCount = GetVPNCount(connection.VPN.VPNGroupName);
            if (vpnCount == null)
            {
                return null;
            }

            vpnCount.Count++;

            return vpnCount.VpnResult;
        }

        /// <summary>
        /// Each parent whose mode is neither VPN_ONLY nor VPN_SAME_TAB overwrites the VPN settings
        /// with its own clone, so the last qualifying parent in GetParents order wins; with no
        /// qualifying parent the connection keeps its own settings.
        /// </summary>
        public static void InheritVpnSettings(Connection connection)
        {
            foreach (var parent in ConnectionTracker.GetParents(connection, true, false))
            {
                if (parent.VPN.Mode != VPNMode.VPN_ONLY && parent.VPN.Mode != VPNMode.VPN_SAME_TAB)
                {
                    connection.VPN = parent.VPN.Clone();
                }
            }
        }

        public static void AddReference()
        {
            m_dialogOpen++;
        }

        /// <summary>
        /// Group handling comes first. With a group name but no counter, an unforced call returns
        /// true without touching the tunnel. With a count above one, an unforced call only
        /// decrements and returns true. Otherwise the entry is removed and the real disconnect
        /// follows. Example: count 3 takes two calls to reach 1, and the third removes the entry
        /// and disconnects; force skips the counting and removes the entry at once.
        /// </summary>
        public static bool Disconnect(Connection connection, bool force = false)
        {
            if (connection == null)
            {
                return false;
            }

            var vpn = connection.VPN;
            if (!string.IsNullOrEmpty(vpn.VPNGroupName))
            {
                var vpnCount = GetVPNCount(vpn.VPNGroupName);

                if (vpnCount == null && !force)
                {
                    return true;
                }

                if (vpnCount != null)
                {
                    if (vpnCount.Count > 1 && !force)
                    {
                        vpnCount.Count--;
                        return true;
                    }

                    m_counters.Remove(vpnCount);
                }
            }

            var vpnClient = GetClient(vpn.Application, vpn.ApplicationSubType);
            if (vpnClient == null)
            {
                return false;
            }

            ToggleKeepAlive(connection);

            var result = vpnClient.DisconnectVPN(vpn.VPNName, connection);

            if (result)
            {
                Logger.LogVpnDisconnected(connection, connection);

                // Walks backwards because entries are removed inside the loop; every timer for
                // this connection ID is removed and closed, not just the first one.
                for (int i = m_connectedVPNs.Count - 1; i >= 0; i--)
                {
                    var connectedVPN = m_connectedVPNs[i];
                    if (connectedVPN.VPNConnection.ID != connection.ID)
                    {
                        continue;
                    }

                    m_connectedVPNs.Remove(connectedVPN);
                    connectedVPN.Close();
                }

                DisposeVPNToolTip(connection);
            }

            return result;
        }

        /// <summary>
        /// Applies the same group rules as the other overload, but never forced and only after a
        /// client is found for the result's application. When the result has no VPNConnection, the
        /// group step is skipped and the timer loop removes nothing.
        /// </summary>
        public static bool Disconnect(OpenResult2 openResult)
        {
            var vpnClient = GetClient(openResult.Application, openResult.ApplicationSubType);
            if (vpnClient == null)
            {
                return false;
            }

            var r = openResult.VPNConnection;

            if (r != null)
            {
                if (!string.IsNullOrEmpty(r.VPN.VPNGroupName))
                {
                    var vpnCount = GetVPNCount(r.VPN.VPNGroupName);

                    if (vpnCount == null)
                    {
                        return true;
                    }

                    if (vpnCount.Count > 1)
                    {
                        vpnCount.Count--;
                        return true;
                    }

                    m_counters.Remove(vpnCount); 
                }
            }

            ToggleKeepAlive(r);

            var result = vpnClient.DisconnectVPN(openResult.Name, r);

            if (result)
            {
                Logger.LogVpnDisconnected(openResult.Owner, r);

                for (int i = m_connectedVPNs.Count - 1; i >= 0; i--)
                {
                    var connectedVPN = m_connectedVPNs[i];

                    if (r == null || connectedVPN.VPNConnection.ID != openResult.Owner.ID)
                    {
                        continue;
                    }

                    m_connectedVPNs.Remove(connectedVPN);
                    connectedVPN.Close();
                }

                // Going back online needs both the global keep-alive option and this VPN's
                // GoOnlineOnDisconnect flag, and happens only after a successful disconnect.
                if (AppRuntime.KeepAliveGoOnlineWhenVPNGoOffline && r != null)
                {
                    if (r.VPN.GoOnlineOnDisconnect)
                    {
                        AppRuntime.KeepAliveGoOnline();
                    }
                }
            }

            DisposeVPNToolTip(r);

            return result;
        }

        /// <summary>
        /// Clamping keeps unmatched releases from driving the count negative.
        /// </summary>
        public static void ReleaseReference()
        {
            m_dialogOpen--;
            if (m_dialogOpen < 1)
            {
                m_dialogOpen = 0;
            }
        }

        /// <summary>
        /// Subtypes are compared with null and empty treated as equal, so a handler with a null
        /// subtype matches a request for "".
        /// </summary>
        public static VpnApplicationDescriptor FindHandler(VPNApplication application, string subType)
        {
            foreach (var vpnAddOnElement in handlers)
            {
                if (vpnAddOnElement.Application == application)
                {
                    if (StringUtils.NullToEmpty(vpnAddOnElement.ApplicationSubType) == StringUtils.NullToEmpty(subType))
                    {
                        return vpnAddOnElement;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collects distinct non-empty group names in first-seen order; a null or empty input gives
        /// an empty array rather than null.
        /// </summary>
        public static string[] GetVpnGroupNames(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return new string[0];
            }

            var groupNames = new List<string>();

            foreach (var connection in connections)
            {
                var groupName = connection.VPN.VPNGroupName;
                if (string.IsNullOrEmpty(groupName))
                {
                    continue;
                }

                if (groupNames.Exists(name => name == groupName))
                {
                    continue;
                }

                groupNames.Add(groupName);
            }
            return groupNames.ToArray();
        }

        /// <summary>
        /// Concatenates the items of every handler in registration order, skipping handlers that
        /// return null or an empty array.
        /// </summary>
        public static VpnItem[] GetAllVpnItems()
        {
            var all = new List<VpnItem>();

            foreach (var handler in handlers)
            {
                var items = handler.GetAllVpnItems();
                if (!ArrayUtils.IsNullOrEmpty(items))
                {
                    all.AddRange(items);
                }
            }
            return all.ToArray();
        }
        
        /// <summary>
        /// The type counts as supported when either the current options or the data source settings
        /// enable its TypeID; the data source settings are only checked when present.
        /// </summary>
        public static bool IsSupportedType(VpnApplicationDescriptor handler)
        {
            if (OptionManager.CurrentOption.IsTypeEnabled(handler.TypeID))
            {
                return true;
            }

            if (DataSourceManager.CurrentSettings != null)
            {
                if (DataSourceManager.CurrentSettings.IsTypeEnabled(handler.TypeID))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsVpnOnline(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return IsOnline(connection.VPN);
        }

        public static bool CanDisconnect(Connection connection)
        {
            var handler = FindHandler(connection.VPN.Application, connection.VPN.ApplicationSubType);
            if (handler == null)
            {
                return false;
            }
            return handler.CanDisconnect(connection);
        }

        /// <summary>
        /// Asks connectivity diagnostics about the matching handler, cast to ApplicationGroup; an
        /// application and subtype with no registered handler is reported offline.
        /// </summary>
        public static bool IsOnline(VPNConnection vpn)
        {
            var handler = FindHandler(vpn.Application, vpn.ApplicationSubType);
            if (handler != null)
            {
                return Diagnostics2.Connectivity.IsOnline((ApplicationGroup)handler);
            }
            return false;
        }

        public static bool IsOnline(VPNApplication application, string subType)
        {
            var handler = FindHandler(application, subType);
            if (handler != null)
            {
                return Diagnostics2.Connectivity.IsOnline((ApplicationGroup)handler);
            }
            return false;
        }

        /// <summary>
        /// Credentials are resolved before the client lookup, and the local port is chosen before
        /// Open so the handler can write it into the connection first. Null means no client is
        /// registered for the application and subtype.
        /// </summary>
        public static OpenResult2 Connect(Connection connection)
        {
            var vpn = connection.VPN;

            CredentialHelper.ResolveCredentials(connection, connection.VPN.VPNCredentialConnectionID, CredentialRepositoryDestination.PRIVATE_VAULT, connection.VPN.PrivateVaultSearchString, CredentialResolveMode.NORMAL);

            Logger.HandleError(StringTable.DecodeString(913716), DebugLevel.Verbose, false);

            var vpnClient = GetClient(vpn.Application, vpn.ApplicationSubType);
            if (vpnClient == null)
            {
                Logger.HandleError(StringTable.DecodeString(913763), DebugLevel.Verbose, false);

                return null;
            }

            Logger.HandleError(StringTable.DecodeString(913810), DebugLevel.Verbose, false);

            var forceLocalhost = DefaultBoolean.FALSE;
            var preferredLocalPort = GetPreferredLocalPort(connection, vpn, ref forceLocalhost);

            Logger.HandleError(StringTable.DecodeString(913873), DebugLevel.Verbose, false);

            var result = vpnClient.Open(connection);

            if (result != null)
            {
                Logger.HandleError(StringTable.DecodeString(913920), DebugLevel.Verbose, false);

                // A result that did not open, or one already Ready, is returned as is, so group
                // counting, the wait, the auto-close timer and the port fields are all skipped for
                // it.
                if (!result.Opened || result.Ready)
                {
                    Logger.HandleError(StringTable.DecodeString(913975), DebugLevel.Verbose, false);

                    return result;
                }

                if (vpn.GoOfflineOnConnect)
                {
                    Logger.HandleError(StringTable.DecodeString(914058), DebugLevel.Verbose, false);

                    AppRuntime.GoOffline(ConnectionService2.CurrentDataSource, true);

                    Logger.HandleError(StringTable.DecodeString(914125), DebugLevel.Verbose, false);
                }

                Logger.LogVpnConnected(connection);

                // The first Connect of a group creates its counter with this result, and later
                // connects of the same group increase the count.
                if (!string.IsNullOrEmpty(vpn.VPNGroupName))
                {
                    IncrementVPNCounter(connection, result);
                }

                Logger.HandleError(StringTable.DecodeString(914168), DebugLevel.Verbose, false);

                // Blocks the caller for the configured post-connect delay before the result is
                // handed back.
                VPNOpenedTimer(connection);

                // A timer is created only for a positive minute count; zero or negative values
                // never close the VPN automatically.
                if (vpn.CloseConnectionAfterTime > 0)
                {
                    var connectedVPN = new VpnAutoCloseTimer(connection);
                    m_connectedVPNs.Add(connectedVPN);
                    connectedVPN.Start();
                }

                // DynamicPort is -1 when no port was chosen, and ForceLocalhost stays FALSE unless
                // GetPreferredLocalPort set it.
                result.DynamicPort = preferredLocalPort;
                result.ForceLocalhost = forceLocalhost;
            }

            Logger.HandleError(StringTable.DecodeString(914227), DebugLevel.Verbose, false);

            return result;
        }

        /// <summary>
        /// Add-ons that are null or have an empty AddOnID are silently ignored; valid ones are
        /// wrapped and appended after the built-in handlers.
        /// </summary>
        public static void RegisterAddOn(IVPNAddOn addOn, bool isAddOn) 
        {
            if (addOn == null || ((IAddOn)addOn).AddOnID == Guid.Empty)
            {
                return;
            }

            var handler = new AddOnHandler(addOn);
            handler.IsAddOn = isAddOn;

            AddVPNElement(handler); 
        }

        /// <summary>
        /// Integer division drops the remainder: 5500 waits 5 seconds, and anything under 1000
        /// waits 0.
        /// </summary>
        public static void WaitMilliseconds(int waitTime)
        {
            Diagnostics2.Dialogs.WaitSeconds(waitTime / 1000);
        }

        public static bool GetAddOnFlag(VPNApplication application, string subType)
        {
            var vpnAddOnElement = FindHandler(application, subType);
            if (vpnAddOnElement == null)
            {
                return false;
            }

            return vpnAddOnElement.GetAddOnFlag;
        }
        
        /// <summary>
        /// A custom host replaces the connection's host, and a positive custom port also switches
        /// the ping method to a TCP port check; the packet count always comes from the current
        /// options.
        /// </summary>
        public static PingConnection CreatePingConnection(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var settings = connection.ToPingConnection();
            if (!string.IsNullOrEmpty(connection.VPN.PingCustomHost))
            {
                settings.Host = connection.VPN.PingCustomHost;
            }

            if (connection.VPN.PingCustomPort > 0)
            {
                settings.Port = connection.VPN.PingCustomPort;
                settings.LibPingConnectionMethod = PingConnectionMethod.TCP_PORT;
            }

            settings.PacketCount = OptionManager.CurrentOption.IsOnlineVPNPacketCount;

            return settings;
        }

        // Private Methods

        private static void IncrementVPNCounter(Connection connection, OpenResult2 openResult)
        {
            // A missing entry is created with count 1 together with this open result; an existing
            // one just gains one holder.
            var vpnGroupName = connection.VPN.VPNGroupName;
            var vpnCount = GetVPNCount(vpnGroupName);

            if (vpnCount == null)
            {
                m_counters.Add(new VpnGroupEntry(vpnGroupName, openResult));
            }
            else
            {
                vpnCount.Count++;
            }
        }

        private static void ToggleKeepAlive(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            bool isPaidEdition = LicenseManager.IsPaidEdition;
        }

        /// <summary>
        /// Only the DELAY and USE_OS_DEFAULT wait types wait at all, and Pulse Secure never does.
        /// Hamachi and TeamViewer skip the wait when the existing session ID is a valid name.
        /// </summary>
        private static void VPNOpenedTimer(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            var vpn = connection.VPN;

            if (vpn.VPNConnectionWaitType == VPNConnectionWaitType.DELAY 
                || vpn.VPNConnectionWaitType == VPNConnectionWaitType.USE_OS_DEFAULT)
            {
                if (vpn.Application == VPNApplication.PULSE_SECURE)
                {
                    return;
                }

                if (vpn.Application == VPNApplication.LOGMEIN_HAMMACHI || vpn.Application == VPNApplication.TEAMVIEWER)
                {
                    if (ConnectionService2.ContainsValidName(vpn.ExistingSessionID, true))
                    {
                        return;
                    }
                }

                // Base delay in milliseconds. A per-connection ExistingSessionWaitTime above zero
                // adds seconds; -1 falls back to the global value; values below -1 add nothing.
                // Example: delay 2 and wait 3 give 2000 + 500 + 3000 = 5500.
                var set = OptionManager.CurrentOption.VPNOpenedDelay * 1000 + 500;
                if (vpn.ExistingSessionWaitTime > -1)
                {
                    if (vpn.ExistingSessionWaitTime > 0)
                    {
                        set += vpn.ExistingSessionWaitTime * 1000;
                    }
                }
                else if (vpn.ExistingSessionWaitTime == -1)
                {
                    if (OptionManager.CurrentOption.VPNExistingSessionWaitTime > 0)
                    {
                        set += OptionManager.CurrentOption.VPNExistingSessionWaitTime * 1000;
                    }
                }

                // Longer waits go through WaitMilliseconds in whole seconds (5500 gives 5);
                // shorter ones, such as the 500 left when both settings are zero, pass the raw
                // value to Dialogs.Wait.
                if (set > 1000)
                {
                    WaitMilliseconds(set);
                    return;
                }

                Diagnostics2.Dialogs.Wait(set);
            }
        }

        private static void DisposeVPNToolTip(Connection connection)
        {
        }

        /// <summary>
        /// The handler is always registered, but its client is added only when GetVPNClient returns
        /// one, so a handler can exist that Connect cannot use.
        /// </summary>
        private static void AddVPNElement(VpnApplicationDescriptor handler)
        {
            handlers.Add(handler);
        
            var vpnClientCreator = handler.GetVPNClient();
            if (vpnClientCreator != null)
            {
                m_clients.Add(vpnClientCreator);
            }
        }

        /// <summary>
        /// Uses the same match as FindHandler, applied to clients: same application and same
        /// subtype, with null and empty treated as equal.
        /// </summary>
        private static VpnClient GetClient(VPNApplication application, string subType)
        {
            foreach (var vpnClient in m_clients)
            {
                if (vpnClient.Application == application)
                {
                    if (StringUtils.NullToEmpty(vpnClient.ApplicationSubType) == StringUtils.NullToEmpty(subType))
                    {
                        return vpnClient;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the string equality operator, so group names must match exactly, including case.
        /// </summary>
        private static VpnGroupEntry GetVPNCount(string groupName)
        {
            foreach (var vpnCount in m_counters)
            {
                if (vpnCount.Name == groupName)
                {
                    return vpnCount;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns -1 when dynamic ports are off, when no handler exists or it doesn't want a
        /// preferred port, or when no free port is found between 10000 and 65535. Otherwise the
        /// port goes to the VPN handler and, if one is registered, to the connection handler.
        /// </summary>
        private static int GetPreferredLocalPort(Connection connection, VPNConnection vpn, ref DefaultBoolean forceLocalhost)
        {
            if (!connection.VPN.UseDynamicPort)
            {
                return -1;
            }

            var handler = FindHandler(vpn.Application, vpn.ApplicationSubType);

            if (handler != null && handler.PreferredPort)
            {
                var num = PortFinder.FindAvailablePort(10000, 65535, true, true, true, null);
                
                if (num <= 0)
                {
                    return -1;
                }

                handler.SetPreferredPort(connection, num);
                var connectionHandler = ConnectionHandlerRegistry.FindHandler(connection);
                
                if (connectionHandler != null)
                {
                    // The VPN's own TRUE wins; UNDEFINED defers to the global option. The flag is
                    // set only when a connection handler exists, though the port is returned
                    // either way.
                    if (vpn.ForceLocalhostWithDynamicPort == DefaultBoolean.TRUE || vpn.ForceLocalhostWithDynamicPort == DefaultBoolean.UNDEFINED && OptionManager.CurrentOption.ForceLocalhostWithDynamicPort == DefaultBoolean.TRUE)
                    {
                        forceLocalhost = DefaultBoolean.TRUE;
                    }

                    connectionHandler.SetDynamicPort(connection, num);
                }

                return num;
            }

            return -1;
        }

        // Subclasses

        private sealed class VpnGroupEntry
        {
            private int m_count;
            private string m_name;
            private OpenResult2 m_vpnResult;

            /// <summary>
            /// A new entry starts at count 1, which stands for the connection whose open created
            /// it.
            /// </summary>
            public VpnGroupEntry(string name, OpenResult2 openResult)
            {
                this.Name = name;
                this.Count = 1;
                this.VpnResult = openResult;
            }

            /// <summary>
            /// Public setter, because the manager raises and lowers the count in place.
            /// </summary>
            public int Count
            {
                get
                {
                    return this.m_count;
                }
                set
                {
                    this.m_count = value;
                }
            }

            public string Name
            {
                get
                {
                    return this.m_name;
                }
                private set
                {
                    this.m_name = value;
                }
            }

            public OpenResult2 VpnResult
            {
                get
                {
                    return this.m_vpnResult;
                }
                private set
                {
                    this.m_vpnResult = value;
                }
            }
        }

        /// <summary>
        /// Counts whole minutes for one connection and, once CloseConnectionAfterTime is reached,
        /// asks the user whether to close the VPN. It stays disabled until Start is called.
        /// </summary>
        private sealed class VpnAutoCloseTimer
        {
            private int m_minutesElapsed;
            private Connection m_vpnConnection;
            private Timer m_timer = new Timer();

            public VpnAutoCloseTimer(Connection connection)
            {
                m_timer.Elapsed += OnElapsedEvent;
                // 60000 ms, so each Elapsed event adds one minute.
                m_timer.Interval = 60000;
                m_timer.Enabled = false;

                VPNConnection = connection;
            }

            public int MinutesElapsed
            {
                get
                {
                    return m_minutesElapsed;
                }
                set
                {
                    m_minutesElapsed = value;
                }
            }

            public Connection VPNConnection
            {
                get
                {
                    return this.m_vpnConnection;
                }
                private set
                {
                    this.m_vpnConnection = value;
                }
            }

            /// <summary>
            /// After Close the timer is gone and the connection cleared, so Start becomes a no-op
            /// and the object is not meant to be reused.
            /// </summary>
            public void Close()
            {
                m_timer.Enabled = false;
                m_timer.Dispose();
                m_timer = null;
                VPNConnection = null;
            }

            public void Start()
            {
                if (m_timer == null)
                {
                    return;
                }

                m_timer.Enabled = true;
            }

            /// <summary>
            /// With CloseConnectionAfterTime 30, ticks 1 to 29 return early and tick 30 stops the
            /// timer and shows the prompt.
            /// </summary>
            private void OnElapsedEvent(object sender, EventArgs e)
            {
                Console.WriteLine(MinutesElapsed);
                MinutesElapsed++;

                if (VPNConnection.VPN.CloseConnectionAfterTime > MinutesElapsed)
                {
                    return;
                }

                m_timer.Enabled = false;

                try
                {
                    switch (Diagnostics2.Dialogs.AskCloseVpn(VPNConnection))
                    {
                        case DialogResult.OK:
                            // Forced, so group counting is bypassed; Disconnect then removes and
                            // closes this timer through its connection ID match.
                            VpnManager.Disconnect(VPNConnection, true);
                            break;
                        // Resetting to zero and re-enabling starts a full new countdown.
                        case DialogResult.None:
                            MinutesElapsed = 0;
                            m_timer.Enabled = true;
                            break;
                        // Keeps the VPN open but drops this timer for good; any other dialog
                        // result leaves it disabled and still in the list.
                        case DialogResult.Cancel:
                            m_connectedVPNs.Remove(this);
                            Close();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the dialog or the disconnect are only logged, so they don't
                    // escape the timer callback.
                    Diagnostics2.DebugLogger.LogException(ex);
                }
            }
        }
    }
}
